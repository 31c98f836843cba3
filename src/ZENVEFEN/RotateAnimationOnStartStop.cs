/*
 * Animates an engine part while the engine runs, driven by the "Start" and "Stop" strings from
 * EngineEventManager. On Start, one of three modes begins, chosen by the first inspector flag set
 * in the order rotating, vibrating, shaking; a second shake that moves the parent can run
 * alongside it. On Stop, the rotation and positions captured in Start are restored and every mode
 * is cleared. Update advances each active mode: a continuous spin, or back-and-forth tweens
 * through iTween or HOTween that flip direction each time a timer drops below zero.
 * shakingFanBackAndForth is cleared on Stop but never set in this class.
 */
using UnityEngine;
using ZENVEFEN;
using Holoville.HOTween;

namespace ZENVEFEN {
public class RotateAnimationOnStartStop : MonoBehaviour {
	Transform _transform;
	GameObject _gameObject;
	bool rotating;
	bool vibrate;
	bool vibDir;
	Quaternion originalRotation;
	public bool vibratingPart;
	public bool rotateDir;	
	public bool shakingPart;
	float shakeTimer;
	float vibrateTimer = .02f;
	public float vibrateTimerLegacy = .02f;
	public float max = .03f;
	public float min = -.11f;
	public iTween.EaseType vibrateType = iTween.EaseType.easeInBounce;
	bool shaking;
	public bool randomShakeDirs;
	bool shakeDir;
	public bool rotatingPart = true;
	public float rotateSpeed = 500;
	public float shakeTimerLegacy = 0.337f;
	public float shakeMaxY = 5f;
	public float shakeMinY = -5f;
	public EaseType shakeType = EaseType.EaseInOutBounce;
	public bool shakingPart2;
	float shakeTimer2;
	public float shakeTimerLegacy2 = 0.337f;
	public float shakeMaxX = 5f;
	public float shakeMinX = -5f;
	public EaseType shakeType2 = EaseType.EaseInOutBounce;
	bool shaking2;
	public bool randomShakeDirs2;
	bool shakeDir2;
	Vector3 originalLocalPosition;
	Vector3 originalParentLocalPosition;
	public bool shakingFanBackAndForth;
	public bool backAndForthDir;
	public float backAndForthTimer;
	public float backAndForthTimerLegacy = .1f;
	
	void Awake () {
		EngineEventManager.Instance.EngineEvent += OnEngineEvent;
		backAndForthTimer = backAndForthTimerLegacy;
	}
	
	void OnEngineEvent(string evt){
		if(evt.Contains("Start")){
			// rotatingPart defaults to true, so a vibrating or shaking part starts its mode only
			// with rotatingPart turned off.
			if(rotatingPart){
				rotating = true;
			}
			else if(vibratingPart){
				vibrate = true;
			}
			else if(shakingPart){
				shaking = true;
			}
			
			if(shakingPart2){
				shaking2 = true;
			}
		}
		if(evt.Contains("Stop")){		
			shakingFanBackAndForth = false;
			
			// Rotation is restored for every part; positions only for parts that shake.
			_transform.rotation = originalRotation;
			if(shakingPart) {
				_transform.localPosition = originalLocalPosition;
			}
			if(shakingPart2) {
				_transform.parent.localPosition = originalParentLocalPosition;
			}
			
			vibrate = false;
			shaking = false;
			shaking2 = false;
			rotating = false;
		}
	}
	
	void Start () {
		_gameObject = gameObject;
		_transform = transform;	
		originalRotation = _transform.rotation;
		originalLocalPosition = _transform.localPosition;
		// Start needs a parent transform, because the parent's position is captured for the second
		// shake.
		originalParentLocalPosition = _transform.parent.localPosition;
		
		// Random.Range with int bounds returns 0 or 1, so this is a coin flip for the first
		// direction.
		if(Random.Range(0, 2) == 1){
			vibDir = false;
		}
		else{
			vibDir = true;
		}
		
		if(randomShakeDirs){
			if(Random.Range(0, 2) == 1){
				shakeDir = false;
			}
			else{
				shakeDir = true;
			}
		}
		
		if(randomShakeDirs2){
			if(Random.Range(0, 2) == 1){
				shakeDir2 = false;
			}
			else{
				shakeDir2 = true;
			}
		}
	}
	
	void Update () {
		if(shaking && shakingPart){
			// Each time the timer drops below zero, the direction flips and a
			// shakeTimerLegacy-second tween moves y to original+shakeMaxY or original+shakeMinY;
			// with defaults that is y±5, one half swing every 0.337 s.
			if(shakeTimer < 0) {
				shakeDir = !shakeDir;
					if(shakeDir) {
						HOTween.To(_transform, shakeTimerLegacy, new TweenParms().Ease(shakeType).Prop("localPosition", new Vector3(_transform.localPosition.x, originalLocalPosition.y + shakeMaxY, _transform.localPosition.z)));

					} else {
						HOTween.To(_transform, shakeTimerLegacy, new TweenParms().Ease(shakeType).Prop("localPosition", new Vector3(_transform.localPosition.x, originalLocalPosition.y + shakeMinY, _transform.localPosition.z)));
					}
					shakeTimer = shakeTimerLegacy;
				} else {
					shakeTimer -= Time.deltaTime;
				}
		}
		if(shaking2 && shakingPart2){
			if(shakeTimer2 < 0) {
				shakeDir2 = !shakeDir2;

				if(shakeDir2) {
					// The second shake moves the parent along x in the same way, leaving its y and
					// z as they are.
					HOTween.To(_transform.parent, shakeTimerLegacy2, new TweenParms().Ease(shakeType2).Prop("localPosition", new Vector3(originalParentLocalPosition.x + shakeMaxX, _transform.parent.localPosition.y, _transform.parent.localPosition.z)));

				} else {
					HOTween.To(_transform.parent, shakeTimerLegacy2, new TweenParms().Ease(shakeType2).Prop("localPosition", new Vector3(originalParentLocalPosition.x + shakeMinX, _transform.parent.localPosition.y, _transform.parent.localPosition.z)));

				}
				shakeTimer2 = shakeTimerLegacy2;
			} else {
				shakeTimer2 -= Time.deltaTime;
			}
		}
		
		
		if(shakingFanBackAndForth){
			if(backAndForthTimer < 0) {
				backAndForthDir = !backAndForthDir;
				if(backAndForthDir) {
					// Swings the absolute z rotation between 20° and 45°, one leg every
					// backAndForthTimerLegacy (0.1 s by default).
					iTween.RotateTo(_gameObject, iTween.Hash("rotation", new Vector3(0f, 0f, 20f), "time", backAndForthTimerLegacy, "easetype", iTween.EaseType.easeInExpo));
				} else {
					iTween.RotateTo(_gameObject, iTween.Hash("rotation", new Vector3(0f, 0f, 45f), "time", backAndForthTimerLegacy, "easetype", iTween.EaseType.easeInExpo));
				}
				backAndForthTimer = backAndForthTimerLegacy;
			}
			else{
				backAndForthTimer -= Time.deltaTime;	
			}
		}
		
		if(vibrate && vibratingPart){
			if(vibrateTimer < 0) {
				vibDir = !vibDir;
				if(vibDir) {
					// Vibration tweens the z angle between max and min (0.03 and −0.11 by
					// default), one leg every vibrateTimerLegacy seconds.
					iTween.RotateTo(_gameObject, iTween.Hash("rotation", new Vector3(0.0f, 0.0f, max), "time", vibrateTimerLegacy, "easetype", vibrateType));
				} else {
					iTween.RotateTo(_gameObject, iTween.Hash("rotation", new Vector3(0.0f, 0.0f, min), "time", vibrateTimerLegacy, "easetype", vibrateType));
				}
				vibrateTimer = vibrateTimerLegacy;
			} else {
				vibrateTimer -= Time.deltaTime;	
			}
		}
		
		if(rotating && rotatingPart) {
			// Spins at rotateSpeed degrees per second (500 by default); rotateDir set spins toward
			// negative z.
			if(rotateDir) {
				_transform.Rotate(0.0f, 0.0f, -(Time.smoothDeltaTime  * rotateSpeed));
			} else {
				_transform.Rotate(0.0f, 0.0f, Time.smoothDeltaTime * rotateSpeed);
			}
		}
	}
	
	void OnDestroy () {
		EngineEventManager.Instance.EngineEvent -= OnEngineEvent;
	}
}
}
