/*
 * Animates an oil dipstick: while a finger holds it, it slides from a hidden spot to its placed
 * position, and it slides back when released. The fill level is shown by moving the child "oil1"
 * diagonally, through SetToInitialValue or SetToValue. A particle emitter plays briefly when a
 * value is set while the level already stands at exactly 1. Initiate must run before either
 * setter: SetToInitialValue runs it on demand, while SetToValue returns early until it has run.
 */
using UnityEngine;
using ZENVEFEN;
using Holoville.HOTween;

public class OilTankMeter : TouchHandler {
	Transform _transform;
	Vector3 originalPosition;
	GameObject _engine;
	float oilTankAmount = 0.01f;
	Vector3 startPosition;
	Vector3 endPosition;
	Transform oilMeter;
	Vector3 meterStart;
	Vector3 meterEnd;
	float meterLegacy;
	/// <summary>
	/// True while a finger holds the stick; Update uses it to choose where the stick slides.
	/// </summary>
	bool clicklean = false;
	/// <summary>
	/// -7777 marks that no finger holds the stick.
	/// </summary>
	int currentFingerId = -7777;
	public AudioClip clip;
	bool inited = false;
	ParticleSystem overFill;
	float overFillTimerLegacy = 0.1f;
	float overFillTimer;
	
	protected override void Start () {
		base.Start();
		
		if(!inited){
			Initiate();
		}
	}
	
	void Initiate(){
		inited = true;
		_transform = transform;
		originalPosition = _transform.position;
		oilMeter = _transform.FindChild("oil1");
		meterEnd = oilMeter.localPosition;
		// Both hidden positions sit 53 units lower in x and y, so meterLegacy is 53·√2 ≈ 74.95.
		meterStart = new Vector3(oilMeter.localPosition.x - 53f, oilMeter.localPosition.y - 53f, oilMeter.localPosition.z);
		startPosition = new Vector3(_transform.position.x - 53f, _transform.position.y - 53f, _transform.position.z);
		meterLegacy = Vector3.Distance(meterStart, meterEnd);
		
		oilMeter.localPosition = meterStart;
		_transform.position = startPosition;
		endPosition = originalPosition;
		overFill = transform.parent.FindChild("OilParticleEmitter").gameObject.GetComponent<ParticleSystem>();
	}
	
	public void SetToInitialValue(float fillPercentage){
		if(!inited) {
			Initiate();
		}
		
		oilTankAmount = fillPercentage;
		// Values above 1.001 clamp to 1; values up to 1.001 and negatives are stored unchanged.
		if(oilTankAmount > 1.001f){
			oilTankAmount = 1f;		
		}
		
		// At fill 1, x and y each rise by 0.5·74.95 ≈ 37.5 of the 53 units between meterStart and
		// meterEnd.
		oilMeter.localPosition = new Vector3(meterStart.x + (meterLegacy * .5f) * oilTankAmount, meterStart.y + (meterLegacy * .5f) * oilTankAmount, meterStart.z);
		
		
	}
	
	public void SetToValue(float fillPercentage){
		if(_transform == null) {
			return;
		}
		
		// Reads the level before storing the new one, so the emitter fires when a value arrives
		// while the meter already shows exactly 1.
		if(oilTankAmount == 1) {
			overFillTimer = overFillTimerLegacy;
			overFill.Play();
		}
		
		oilTankAmount = fillPercentage;
		if(oilTankAmount > 1.001f){
			oilTankAmount = 1f;		
		}
		oilMeter.localPosition = new Vector3(meterStart.x + (meterLegacy * .5f) * oilTankAmount, meterStart.y + (meterLegacy * .5f) * oilTankAmount, meterStart.z);
	}
	
	void Update() {
		if(clicklean) {
			// Eases a fraction of the remaining distance each frame; it slides out at rate 4 and
			// back at rate 6.
			_transform.position = Vector3.Lerp(_transform.position, endPosition, Time.smoothDeltaTime * 4);
		} else {
			_transform.position = Vector3.Lerp(_transform.position, startPosition, Time.smoothDeltaTime * 6);	
		}
		
		// The countdown runs only while the level equals exactly 1.
		if(oilTankAmount == 1) {
			if(overFillTimer < 0) {
				overFill.Stop();
			} else {
				overFillTimer -= Time.deltaTime;
			}
		}
	}
	
	protected override void OnBeganTouch(GenericTouch touch, int fingerId) {
		// Only one finger can grab the stick at a time, and only by a raycast hit on the stick or
		// its children.
		if(currentFingerId == -7777){
			RaycastHit hit;
			Ray ray = Camera.main.ScreenPointToRay(touch.position);
			if(Physics.Raycast(ray, out hit, 1000)){
				if(hit.collider.transform.IsChildOf(_transform)){
					currentFingerId = fingerId;
					clicklean = true;
					SoundManager.Instance.PlaySoundAtPoint("Motorrummet/Get_oil_stick", 1f);
				}
			}
		}
	}
	
	protected override void OnMovedTouch (GenericTouch touch, int fingerId) {
		if(fingerId == currentFingerId){
		}		
	}

	protected override void OnStationaryTouch (GenericTouch touch, int fingerId) {
		if(fingerId == currentFingerId){
		}		
	}
	
	void TouchEndedOrCanceledLogic(int fingerId) {
		// Only the finger that grabbed the stick can release it.
		if(fingerId == currentFingerId) {
			SoundManager.Instance.PlaySoundAtPoint("Motorrummet/Drop_oil_stick", 1f);
			clicklean = false;
			currentFingerId = -7777;
		}
	}
	
	protected override void OnEndedTouch (GenericTouch touch, int fingerId) {
		TouchEndedOrCanceledLogic(fingerId);
	}
	
	protected override void OnCanceledTouch (GenericTouch touch, int fingerId) {
		TouchEndedOrCanceledLogic(fingerId);
	}
}
