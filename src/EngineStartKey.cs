/*
 * Drives an ignition key that starts and stops a simulated engine by touch and plays the matching
 * feedback. Each touch first closes the engine's lids, then goes to ClickLogic, which either tries
 * to start the engine or broadcasts "Stop" through EngineEventManager. OnEngineEvent keeps
 * motorIsRunning and startEngine in step with those events, and on "Stop" it turns the key back
 * and stops the looping sounds, smoke and most coroutines the start path began. TryStartEngine
 * reads the engine's fault flags to decide whether the start fails, runs with fault effects, or is
 * cut short by StopEngineAfterAWhile. Coroutines are started and stopped by string name, so those
 * strings must match the method names.
 */
using UnityEngine;
using System.Collections;
using ZENVEFEN;
using Holoville.HOTween;

public class EngineStartKey : TouchHandler {
	Transform _transform;
	/// <summary>
	/// True while the key is in the on position; ClickLogic uses it to choose between starting and
	/// broadcasting "Stop".
	/// </summary>
	bool startEngine;
	GameObject on, off;
	/// <summary>
	/// Changed only by engine events; while false a touch must hit the key, while true any touch
	/// stops the engine.
	/// </summary>
	bool motorIsRunning;
	Engine engine;
	
	void Awake() {
		// Subscribed in Awake and removed in OnDestroy, so the handler lives exactly as long as
		// this component.
		EngineEventManager.Instance.EngineEvent += OnEngineEvent;
	}
	
	protected override void Start () {
		base.Start();
		_transform = transform;
		// Reparents the sibling "keyhole" under the key, so the IsChildOf test in OnBeganTouch
		// also accepts hits on the keyhole.
		AddColliders();
		
		on = _transform.FindChild("on").gameObject;
		off = _transform.FindChild("off").gameObject;
		
		SetRenderersOnThisObject(off, true);
		SetRenderersOnThisObject(on, false);
		
		engine = Engine.GetEngineGameObject().GetComponentInChildren<Engine>();
	}
	
	void AddColliders() {
		_transform.parent.FindChild("keyhole").parent = _transform;
	}
	
	void SetRenderersOnThisObject(GameObject g, bool boolean){
		g.SetActive(boolean);
		foreach(Renderer renderer in g.GetComponentsInChildren<Renderer>()) {
			renderer.enabled = boolean;
		}
	}
	
	void OnEngineEvent(string evt){
		// Matching uses Contains, so any event name holding "Start" or "Stop" triggers these
		// branches; a name holding both runs both in order.
		if(evt.Contains("Start")){
			motorIsRunning = true;
			startEngine = true;
		}
		if(evt.Contains("Stop")){
			motorIsRunning = false;
			
			// Reset button.
			TurnStartKey(false);
			StopCoroutine("TurnBackKeyAfterAWhile");
			
			// Turn off lights.
			engine.StopFlashBattery();
				
			SoundManager.Instance.StopSound("BilFel/Starta_misslyckas");
			// The current car's sounds are looked up again here, so they must be the same ones
			// TryStartEngine played.
			SoundManager.Instance.StopSound(Settings.currentCar.carEngine.GetStartSound());
			SoundManager.Instance.StopSound(Settings.currentCar.carEngine.GetRunningSound());

			StopCoroutine("PlayEngineRunningSound");
			engine.StopSmoke();
			
			// Stop trasig motor ljudet..
			SoundManager.Instance.StopSound("BilFel/Trasig_motor");
			StopCoroutine("StopEngineAfterAWhile");
			
			SoundManager.Instance.StopSound("BilFel/Low_on_oil");
			SoundManager.Instance.StopSound("BilFel/Flaktrem_loop");
			SoundManager.Instance.StopSound("BilFel/Skrap_som_skakar_1");
			SoundManager.Instance.StopSound("BilFel/Skrap_som_skakar_2");
			
			startEngine = false;
		}
	}
	
	protected override void OnBeganTouch(GenericTouch touch, int fingerId) {
		// Runs for every touch anywhere, before any hit test, and cancels a pending CloseLids.
		engine.CloseAllLids();
		StopCoroutine("CloseLids");
		
		if(!motorIsRunning){			
			RaycastHit hit;
			Ray ray = Camera.main.ScreenPointToRay(touch.position);
			if(Physics.Raycast(ray, out hit, 1000)){
				if(hit.collider.transform.IsChildOf(_transform)) {
					ClickLogic();
				}
			}	
		}
		else{
			// After a Start event startEngine is true, so any touch anywhere broadcasts "Stop".
			ClickLogic();
		}		
	}
	
	void ClickLogic(){
		if(!startEngine){
			bool didStart = TryStartEngine();
			if(didStart){
				// "Start" is broadcast only on success; on failure a coroutine turns the key back
				// instead.
				EngineEventManager.Instance.ThrowEngineEvent("Start");	
			}
		}
		else{
			EngineEventManager.Instance.ThrowEngineEvent("Stop");	
		}
	}
	
	public void TurnStartKey(bool _state){
		if(_state){
			SetRenderersOnThisObject(on, true);
			SetRenderersOnThisObject(off, false);
			SoundManager.Instance.PlaySoundAtPoint("GUI/Knapptryck_1", 1f);
			
			startEngine = true;
		}
		else{
			SetRenderersOnThisObject(on, false);
			SetRenderersOnThisObject(off, true);	
			SoundManager.Instance.PlaySoundAtPoint("GUI/Knapptryck_1", 1f);
			
			startEngine = false;
		}
	}
	
	bool TryStartEngine() {
		// The key turns on even when the start fails, so until TurnBackKeyAfterAWhile fires, a
		// further touch sees startEngine true and broadcasts "Stop".
		TurnStartKey(true);
		
		if(!engine.HasAEngine()) {
			StartCoroutine("TurnBackKeyAfterAWhile", 0.25f);
			return false;
		}
			
		if(engine.brokenBattery){
			// With a dead battery the start fails and the key returns after 1.5 s.
			engine.FlashBattery(0.15f, 1.5f);
			SoundManager.Instance.PlaySound("BilFel/Starta_misslyckas", false, 1f);
			
			StartCoroutine("TurnBackKeyAfterAWhile", 1.5f);
			
			return false;
		}
		else{
			// The value returned by PlaySound delays the running-sound loop until the start sound
			// has finished.
			float startSoundLength = SoundManager.Instance.PlaySound(Settings.currentCar.carEngine.GetStartSound(), false, 1f);
			StartCoroutine("PlayEngineRunningSound", startSoundLength);
			
			if(engine.engineReallyIsBroken){
				engine.DoubleShakeEngineDependingOnIssueState();
				engine.PlaySmoke();
				SoundManager.Instance.PlaySound("BilFel/Trasig_motor", true, 1f);
			}
			else{
				//Falskur feedback fyri spilleikaranum
				engine.DoubleShakeEngineDependingOnIssueState();
			}
						
			// A missing fan or a broken oil or cooler tank lets the engine run only 2.5 s before
			// StopEngineAfterAWhile stalls it.
			if(!engine.HasAFan() || engine.brokenOilTank || engine.brokenCoolerTank) {
				StartCoroutine("StopEngineAfterAWhile",2.5f);
				
				if(engine.brokenOilTank) {
					SoundManager.Instance.PlaySound("BilFel/Low_on_oil", true, 1f);
				}
			}
			// Both branches shake the fan; only a fan flagged as really broken adds the looping
			// fan sound.
			if(engine.fanReallyIsBroken){
				engine.DoubleShakeFanDependingOnIssueState();
				SoundManager.Instance.PlaySound("BilFel/Flaktrem_loop", true, 1f);
			}
			else{
				engine.DoubleShakeFanDependingOnIssueState();
			}
			
			if(engine.brokenJunk) {
					SoundManager.Instance.PlaySound("BilFel/Skrap_som_skakar_1", true, 1f);
					SoundManager.Instance.PlaySound("BilFel/Skrap_som_skakar_2", true, 1f);
			}
			
			return true;
		}
	}
	
	/// <summary>
	/// After the delay, adds smoke for each fault, disables the cap collider of a broken tank, then
	/// throws "Stop" so OnEngineEvent runs its teardown.
	/// </summary>
	IEnumerator StopEngineAfterAWhile(float _time){
		yield return new WaitForSeconds(_time);
		
		if(!engine.HasAFan()) {
			engine.StartFanSmoke();
		}
		
		if(engine.brokenOilTank){
			engine.StartOilSmoke();
			engine.UnEnableOnlyThisCapCollider("oil");
		}
		if(engine.brokenCoolerTank){
			engine.StartCoolerSmoke();
			engine.UnEnableOnlyThisCapCollider("cool");
			SoundManager.Instance.StopSound("BilFel/Low_on_oil");
		}
		
		SoundManager.Instance.PlaySoundAtPoint("BilFel/Rokpuff_1", 1f);
		
		if(engine.brokenOilTank || engine.brokenCoolerTank){
			// The lids close 2 s later, unless a touch closes them first and cancels this
			// coroutine.
			StartCoroutine("CloseLids", 2f);
		}
		
		EngineEventManager.Instance.ThrowEngineEvent("Stop");
	}
	
	IEnumerator CloseLids(float _time){
		yield return new WaitForSeconds(_time);
		engine.CloseAllLids();
	}
	
	IEnumerator PlayEngineRunningSound(float _time){
		yield return new WaitForSeconds(_time);
		SoundManager.Instance.PlaySound(Settings.currentCar.carEngine.GetRunningSound(), true, 1f);
	}

	IEnumerator TurnBackKeyAfterAWhile(float _time){
		yield return new WaitForSeconds(_time);
		TurnStartKey(false);
	}
	
	void TouchEndedOrCanceledLogic(int fingerId) {
		
	}
	
	protected override void OnDestroy () {
		EngineEventManager.Instance.EngineEvent -= OnEngineEvent;
		base.OnDestroy ();
	}
	
	/// <summary>
	/// Touch end and cancel both go to an empty handler, so the key reacts only when a touch
	/// begins.
	/// </summary>
	protected override void OnEndedTouch (GenericTouch touch, int fingerId) {
		TouchEndedOrCanceledLogic(fingerId);
	}
	
	protected override void OnCanceledTouch (GenericTouch touch, int fingerId) {
		TouchEndedOrCanceledLogic(fingerId);
	}
}
