/*
 * Drives a fill meter drawn by two gas materials whose texture offsets scroll. The vertical offset
 * encodes the fill level, and each UpdateMeter call drifts the horizontal offsets in opposite
 * directions to animate the gas. Start finds the materials and a particle emitter in the
 * hierarchy, applies any offset SetStartValue already stored, and scales the meter in with a tween
 * that sets isUp when it finishes. When UpdateMeter reaches full, it plays the overfill particles.
 * Update stops them once a short timer runs out without being refreshed.
 */
using UnityEngine;
using Holoville.HOTween;

namespace ZENVEFEN{
public class CoolerTankMeter : MonoBehaviour
{
	
	private bool isUp;
	
	/// <summary>
	/// A fill of 0 maps to offset 0.45 and a fill of 1 maps to 0, so the offset falls as the level
	/// rises.
	/// </summary>
	private float minTextureOffset = 0.45f;
	private float maxTextureOffset = 0f;
	private Material gasLayer1;
	private Material gasLayer2;
	private float currentTextureOffsetY;
	private float currentTextureOffsetX1;
	private float currentTextureOffsetX2;
	
	ParticleSystem overFill;
	private float overFillTimerLegacy = 0.1f;
	private float overFillTimer;
	private bool isOverFilled = false;
	
	
	
	private void Start()
	{	
		gameObject.name = "FuelTankMeter";
		HOTween.Init();
		
		gasLayer1 = gameObject.GetChildByName("Layer").GetChildByName("Effects").GetChildByName("Gas1").GetComponent<Renderer>().material;
		gasLayer2 = gameObject.GetChildByName("Layer").GetChildByName("Effects").GetChildByName("Gas2").GetComponent<Renderer>().material;
		gasLayer1.mainTextureOffset = new Vector2(currentTextureOffsetX1,currentTextureOffsetY);
		gasLayer2.mainTextureOffset = new Vector2(currentTextureOffsetX2,currentTextureOffsetY);
		
		// The emitter is looked up by name two levels up the hierarchy.
		overFill = transform.parent.parent.FindChild("coolerParticleEmitter").gameObject.GetComponent<ParticleSystem>();
		
		Appear();
	}
	
	public void SetStartValue(float fillPercentage)
	{
		float total = minTextureOffset - maxTextureOffset;
		// For example, a fill of 0.5 gives 0.45 - 0.45 * 0.5 = 0.225.
		currentTextureOffsetY = minTextureOffset-(total*fillPercentage);
		
		// Before Start this only stores the offset, which Start shows; after it the materials
		// show it at once. A tiny Simulate call primes the particle system without starting the
		// spray.
		if(gasLayer1 != null)
			SetMeterTo(fillPercentage);
		if(overFill != null)
			overFill.Simulate(0.0001f, false);
	}
	public void UpdateMeter(float toPercentage)
	{
		float textureMoveUpSpeed = 0.5f;
		// Both layers scroll 0.5 texture units per second, in opposite directions.
		currentTextureOffsetX1 += textureMoveUpSpeed*Time.smoothDeltaTime;
		currentTextureOffsetX2 -= textureMoveUpSpeed*Time.smoothDeltaTime;
		
		SetMeterTo(toPercentage);
		
		// The comparison is exact. A percentage of exactly 1 gives 0.45 - 0.45 = 0 and counts,
		// while 1.1 gives a negative offset and does not.
		if(IsAtMax())
		{
			isOverFilled = true;
			overFillTimer = overFillTimerLegacy;
			overFill.Play();
		}
		
	}
	
	public void Appear()
	{
		// At zero scale it tweens up to one. Otherwise From animates from zero back to the current
		// scale. Both paths set isUp on completion.
		if(transform.localScale == Vector3.zero)
			HOTween.To(	transform, 0.5f,
						new TweenParms().Ease(EaseType.EaseOutSine)
										.Prop("localScale", Vector3.one)
										.OnComplete(() => {
										                    isUp = true;})
					);
		else
			HOTween.From(	transform, 0.5f,
						new TweenParms().Ease(EaseType.EaseOutSine)
										.Prop("localScale", Vector3.zero)
										.OnComplete(() => {
										                    isUp = true;})
					);
	}
	
	public void Disappear(bool selfDestruct)
	{
		// isUp is cleared at once, before the shrink runs.
		isUp = false;
		if(selfDestruct)
			HOTween.To(	transform, 0.25f,
						new TweenParms().Ease(EaseType.EaseInSine)
										.Prop("localScale", Vector3.zero)
										.OnComplete(SelfDestruct)
					);
		else
			HOTween.To(	transform, 0.25f,
						new TweenParms().Ease(EaseType.EaseInSine)
										.Prop("localScale", Vector3.zero)
					);
	}
	
	public void SetMeterTo(float percentage)
	{
		float total = minTextureOffset - maxTextureOffset;
		currentTextureOffsetY = minTextureOffset-(total*percentage);
		
		gasLayer1.mainTextureOffset = new Vector2(currentTextureOffsetX1,currentTextureOffsetY);
		gasLayer2.mainTextureOffset = new Vector2(currentTextureOffsetX2,currentTextureOffsetY);
	}
	
	private void Update()
	{
		if(isOverFilled)
		{
			// Each UpdateMeter call at full resets the timer to 0.1, so the spray stops about 0.1
			// seconds after the last full-level update.
			if(overFillTimer < 0)
			{
				isOverFilled = false;
				overFill.Stop();
			}
			else
			{
				overFillTimer -= Time.deltaTime;
			}
		}
	}
	
	public bool IsAtMax()
	{
		if(currentTextureOffsetY == maxTextureOffset)
			return true;
		return false;
	}
	
	public bool IsAtMin()
	{
		if(currentTextureOffsetY == minTextureOffset)
			return true;
		return false;
	}
	
	public bool IsUp()
	{
		return isUp;
	}
	
	public void SelfDestruct()
	{
		Destroy(gameObject);
	}
}
}
