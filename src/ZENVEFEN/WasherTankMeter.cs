/*
 * Shows a fill level by sliding the vertical texture offset of two gas-layer materials from
 * minTextureOffset (empty) to maxTextureOffset (full), while UpdateMeter scrolls the two layers
 * sideways in opposite directions. Start renames the object, finds the materials and a particle
 * emitter two parents up, and scales the meter in with Appear; Disappear scales it out and can
 * destroy it. When UpdateMeter reaches the full offset, it plays the emitter, which Update stops
 * after a short countdown.
 */
using UnityEngine;
using ZENVEFEN;
using Holoville.HOTween;

namespace ZENVEFEN {
public class WasherTankMeter : MonoBehaviour
{
	bool isUp;
	
	/// <summary>
	/// The empty offset (0.9) is larger than the full offset (0.65), so the offset falls as the
	/// fill rises.
	/// </summary>
	public float minTextureOffset = 0.9f;
	public float maxTextureOffset = 0.65f;
	
	Material gasLayer1;
	Material gasLayer2;
	
	float currentTextureOffsetY;
	float currentTextureOffsetX1;
	float currentTextureOffsetX2;
	
	ParticleSystem overFill;
	float overFillTimerLegacy = 0.1f;
	float overFillTimer;
	bool isOverFilled;
	
	void Start ()
	{	
		// The object takes the name "FuelTankMeter" at Start, whatever it was called before.
		name = "FuelTankMeter";
		Holoville.HOTween.HOTween.Init();
		gasLayer1 = gameObject.GetChildByName("Layer").GetChildByName("Effects").GetChildByName("Gas1").GetComponent<Renderer>().material;
		gasLayer2 = gameObject.GetChildByName("Layer").GetChildByName("Effects").GetChildByName("Gas2").GetComponent<Renderer>().material;
		
		gasLayer1.mainTextureOffset = new Vector2(currentTextureOffsetX1, currentTextureOffsetY);		
		gasLayer2.mainTextureOffset = new Vector2(currentTextureOffsetX2, currentTextureOffsetY);
		
		overFill = transform.parent.parent.FindChild("WasherParticleEmitter").gameObject.GetComponent<ParticleSystem>();
		
		Appear();
	}
	
	public void SetStartValue(float fillPercentage) {
		float totalTextureMove = minTextureOffset - maxTextureOffset;
		// Example: at 0.5 fill the offset is 0.9 − 0.25·0.5 = 0.775. Before Start this only stores
		// the value, which Start shows; after it the materials show it at once.
		currentTextureOffsetY = minTextureOffset - (totalTextureMove * fillPercentage);
		if(gasLayer1 != null)
			SetMeterTo(fillPercentage);
		if(overFill != null)
			overFill.Simulate(0.0001f);
	}	
	
	public void UpdateMeter(float toPercentage) {
		float textureMoveSpeed = 0.5f;
		// Each call scrolls by 0.5·smoothDeltaTime, so at 60 fps each call moves about 0.0083.
		currentTextureOffsetX1 += textureMoveSpeed * Time.smoothDeltaTime;
		currentTextureOffsetX2 -= textureMoveSpeed * Time.smoothDeltaTime;
		
		SetMeterTo(toPercentage);
		// Compares with ==, so only an offset exactly equal to maxTextureOffset counts as full.
		if(IsAtMax()){
			isOverFilled = true;
			overFillTimer = overFillTimerLegacy;
			overFill.Play();
		}
	}
	
	public void Appear(){
		// From zero scale, the meter grows to one; otherwise it grows from zero back to its
		// current scale. In both cases isUp turns true only when the tween completes.
		if(transform.localScale == Vector3.zero) {
			HOTween.To(transform, 0.5f, new TweenParms().
			           Ease(EaseType.EaseOutSine).
			           Prop("localScale", Vector3.one).
			           OnComplete(()=>{
						isUp = true;		  
				}));
		
		} else {
			HOTween.From(transform, 0.5f, new TweenParms().
			           Ease(EaseType.EaseOutSine).
			           Prop("localScale", Vector3.zero).
			           OnComplete(()=>{
						isUp = true;		  
				}));
		}
	}
	
	public void Disappear(bool selfDestruct){
		// isUp turns false at once, before the shrink tween runs.
		isUp = false;
		
		if(selfDestruct) {
			// Shrinks over 0.25 s, then destroys the whole object.
			HOTween.To(transform, 0.25f,
			           new TweenParms().
			           Ease(Holoville.HOTween.EaseType.EaseInSine).
			           Prop("localScale", Vector3.zero).
			           OnComplete(SelfDestruct));		

		} else {
			HOTween.To(transform, 0.25f,
			           new TweenParms().
			           Ease(Holoville.HOTween.EaseType.EaseInSine).
			           Prop("localScale", Vector3.zero));	
		}
	}
	
	public void SetMeterTo(float percentage) {
		float totalTextureMove = minTextureOffset - maxTextureOffset;
		// Needs the materials found in Start; a percentage of 1 gives 0.65 and 0 gives 0.9.
		currentTextureOffsetY = minTextureOffset - (totalTextureMove * percentage);

		gasLayer1.mainTextureOffset = new Vector2(currentTextureOffsetX1, currentTextureOffsetY);		
		gasLayer2.mainTextureOffset = new Vector2(currentTextureOffsetX2, currentTextureOffsetY);
	}
	
	void Update() {
		// UpdateMeter resets the timer on each call while full, so the emitter keeps playing until
		// calls stop arriving at full, then stops 0.1 s later.
		if(isOverFilled){
			if(overFillTimer < 0) {
				isOverFilled = false;
				overFill.Stop();
			} else {
				overFillTimer -= Time.deltaTime;
			}
		}
	}
	
	public bool IsAtMax() {
		if(currentTextureOffsetY == maxTextureOffset) {
			return true;
		}
		
		return false;
	}
	
	public bool IsAtMin() {
		if(currentTextureOffsetY == minTextureOffset) {
			return true;	
		}
		return false;
	}
	
	/// <summary>
	/// True only after Appear's tween has finished and until Disappear is called.
	/// </summary>
	public bool IsUp(){
		return isUp;
	}
	
	public void SelfDestruct() {
		Destroy(gameObject);
	}
}
}
