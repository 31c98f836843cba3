/*
 * Controls a wrench in the engine scene: it follows the pointer while dragged, and when dragged
 * over the wrench spot of a broken engine or fan it snaps there and swings while calling that
 * part's Engine solve method each frame. Drag events, engine events and Update share the mecking,
 * rotateStatic and dropLean flags, which decide whether the tool follows, swings or falls. When
 * the repair finishes, when it is dropped away from a part, or when an engine "Start" event
 * arrives during a repair, it tumbles off screen. End then spawns a fresh copy that slides back
 * into the tool box.
 */
using ZENVEFEN;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WrenchTool : MonoBehaviour {
 
	public bool autoAttach = false;
	private bool inited = false;
	private Transform throatOfCanTransform;
	private Transform toolBoxTransform;
	private Transform _transform;
	private GameObject _gameObject;
	private DragDropper dragDropper;
	
	public float vibrateTimerLegacy = 0.02f;
	private bool rotateStatic = false;
	
	public static float MAX_SCALE = 1.25f;
	public static float MIN_SCALE = 0.6f;
	
	
	/// <summary>
	/// Set once the fall starts, so a solve that reports success on a later frame does not start
	/// the fall again.
	/// </summary>
	private bool dropLean = false;
	public float max = 0.03f;
	public float min = -0.11f;
	
	private Vector3 originalPosition;
	private Vector3 originalLocalPosition;

	/// <summary>
	/// Resting positions passed in by the instance that spawned this one. Vector3.zero means none
	/// were passed, and LateStart reads the transform instead.
	/// </summary>
	private Vector3 vector3UsedToSmoothLerpingToOriginalPosition = Vector3.zero;
	private Vector3 localVector3UsedToSmoothLerpingToOriginalPosition = Vector3.zero;

	public void SetVector3UsedToSmoothLerpToOriginalPosition (Vector3 v3, Vector3 lv3){
		vector3UsedToSmoothLerpingToOriginalPosition = v3;
		localVector3UsedToSmoothLerpingToOriginalPosition = lv3;
	}
	
	private bool lastColliderBoolCheckup = false;
	
	private Engine engine;

	public iTween.EaseType aesTyp = iTween.EaseType.linear;
	public string issueStr = string.Empty;
	public string issueStr2 = string.Empty;
	
	private Vector3 latestBrokenPartPosition;
	
	/// <summary>
	/// Latch that gives each mouse press at most one raycast. issueClickley is the cooldown that
	/// must run out after release before the latch clears.
	/// </summary>
	private bool issueClicklean = false;
	private float issueClickley;
	
	private bool mecking = false;
	private bool meckDir = false;
	
	private string latestMeckingPartName = string.Empty;
	
	bool wrenchSoundPlaying = false;
	
	private float delayMeck = 0.4f;
	private float meckTimer = 0.5f;
	
	private void Awake(){
		EngineEventManager.Instance.EngineEvent += OnEngineEvent;
	}
	
	/// <summary>
	/// Any engine event whose text contains "Start" stops a repair in progress and sends the tool
	/// falling.
	/// </summary>
	private void OnEngineEvent(string evt){
		if (evt.Contains("Start")){
			if (mecking){
				mecking = false;
				EndThisToolProcedure();
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		_gameObject = gameObject;
		_transform = transform;
		toolBoxTransform = _transform.parent;
		StartCoroutine(LateStart());
	}
	
	private IEnumerator LateStart(){
		
		yield return new WaitForEndOfFrame();
		
		// Without a passed-in position, the current position is used with z forced to the depth
		// the dragged tool also keeps.
		if (vector3UsedToSmoothLerpingToOriginalPosition == Vector3.zero){
			originalPosition = _transform.position;
			originalPosition.z = -2204.314f;
		}else{
			originalPosition = vector3UsedToSmoothLerpingToOriginalPosition;
		}
		
		if (localVector3UsedToSmoothLerpingToOriginalPosition == Vector3.zero){
			originalLocalPosition = _transform.localPosition;
		}else{
			originalLocalPosition = localVector3UsedToSmoothLerpingToOriginalPosition;
		}
		
		if (!inited){
			Init();
		}
		collider.isTrigger = true;
		
		if (!name.Contains("ENGINE") || !name.Contains("FAN")){
			dragDropper.onDragDropperEvent += OnDragDropperEvent;
		}
		
		engine = GameObject.Find("EngineScene").GetComponent<Engine>();
		lastColliderBoolCheckup = engine.canUseTools;
		SetCollidersTo(engine.canUseTools);
		
	}

	private Transform FindSpeceficObjectInTransformNamed(string name){
		Transform theTransform = null;
		foreach (Transform tf in gameObject.GetComponentsInChildren<Transform>()){
			if (tf.name.Contains(name)){theTransform = tf;break;}
		}
		return theTransform;
	}
	
	private float CalcDeppthOfObject(){
		float leftMostZ = 7777.7f;
		float rightMostZ = -7777.7f;
		foreach (Renderer r in gameObject.GetComponentsInChildren<Renderer>()){
			if (r.bounds.min.z < leftMostZ){leftMostZ = r.bounds.min.z;}
			if (r.bounds.max.z > rightMostZ){rightMostZ = r.bounds.max.z;}
		}
		return rightMostZ - leftMostZ;
	}
	
	private void TurnParticlesEmittingTo(bool boolean){
		foreach (ParticleSystem emitter in gameObject.GetComponentsInChildren<ParticleSystem>()){
			if (boolean){
			emitter.Simulate(0.005f, true);
			
			emitter.loop = boolean;
			emitter.Play();
			
			}
			else{
			
			emitter.loop = boolean;
			emitter.Stop();
			
			}
		}
	}
	
	/// <summary>
	/// Checks canUseTools every frame but only switches the colliders when the value differs from
	/// lastColliderBoolCheckup.
	/// </summary>
	private void AdjustColliders(){
		if (engine != null){
			if (engine.canUseTools){
				if (lastColliderBoolCheckup != engine.canUseTools){
					SetCollidersTo(true);
					lastColliderBoolCheckup = engine.canUseTools;
				}
			}else{
				if (lastColliderBoolCheckup != engine.canUseTools){
					SetCollidersTo(false);
					lastColliderBoolCheckup = engine.canUseTools;
				}
			}
		}
	}
	
	public void Init(){
		dragDropper = GetComponent<DragDropper>();
		if (dragDropper == null){
			dragDropper = gameObject.AddComponent<DragDropper>();
		}
		inited = true;
	}
	
	public void OnDragDropperEvent(DragDropEvent _event, Vector3 position){
		switch(_event){
			case DragDropEvent.PickUp:
				dropLean = false;
				break;
			case DragDropEvent.Drag:
				
				// Once mecking is set, further drag moves are ignored, so the tool stays on the
				// part.
				Vector3 partPosition = GetBrokenPartTransformIfAboveIt(Input.mousePosition);
				
				if (!mecking){
					if (partPosition != Vector3.zero){
						_transform.position = partPosition;
						latestBrokenPartPosition = _transform.position;
						mecking = true;
						rotateStatic = false;
						// The guard stops the looping sound from being started again while
						// PlayWrenchSound waits out the returned length.
						if (!wrenchSoundPlaying){
							StartCoroutine(PlayWrenchSound(SoundManager.Instance.PlaySound("Motorrummet/Skiftnyckel", true)));
						}
						
					}else{
						_transform.position = new Vector3(position.x, position.y, originalPosition.z);
						rotateStatic = true;
						mecking = false;
					}
				}
				
				break;
			case DragDropEvent.Drop:
				// A drop during a repair does nothing. The repair goes on in Update until it is
				// solved or the part is no longer broken.
				if (!mecking){
					EndThisToolProcedure();						
				}
			break;
		}
	}
	
	private void EndThisToolProcedure(){
		dropLean = true;
		rotateStatic = false;
		
		FallOffScreenAndRemove();
	}
	
	public void SetDroppedTo(bool boolean){
		dropLean = boolean;
	}
	
	/// <summary>
	/// After a pulse sets issueClickley to 0.8, the next press counts only after the button has
	/// been released for more than 0.8 s.
	/// </summary>
	private void BounchIfClickedIssueBubble(){
		if (Input.GetMouseButton(0)){
			if (!issueClicklean) {
				issueClicklean = true;
				RaycastHit rh;
				if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out rh, 1000))
				{
					if (rh.collider.transform.root != null)
					if (rh.collider.transform.root.gameObject.name == issueStr){
						ClickIndicate();
					}else if (rh.collider.transform.root != null){if (rh.collider.transform.root.gameObject.name == issueStr2){
						ClickIndicate();
					}}
				}
			}
		}else{
			if (issueClicklean){
				if (issueClickley < 0){
					issueClicklean = false;
				}else{issueClickley -= Time.deltaTime;}
			}
		}
	}
	
	private void ClickIndicate(){
		StartCoroutine(ClickAnim());
	}
	
	private IEnumerator ClickAnim(){
		issueClickley = 0.8f;
		Vector3 oScale = transform.localScale;
		Holoville.HOTween.HOTween.To(transform, 0.337f, new Holoville.HOTween.TweenParms().Ease(Holoville.HOTween.EaseType.EaseInExpo).Prop("localScale", oScale * 1.337f));
		yield return new WaitForSeconds(0.4f);
		Holoville.HOTween.HOTween.To(transform, 0.337f, new Holoville.HOTween.TweenParms().Ease(Holoville.HOTween.EaseType.EaseOutExpo).Prop("localScale", oScale));
	}
	
	public void EnableDragdropping(bool enable){
		dragDropper.EnableDragDrop(enable);
	}
	
	private void Update () {
		
		BounchIfClickedIssueBubble();
		AdjustColliders();
		
		if (rotateStatic){
			LerpRotationTowardsIssue();
		}else if (mecking){
			LerpMeckRotation();
			
			if (latestMeckingPartName.Equals("engine") && !engine.brokenEngine){
				mecking = false;
				rotateStatic = true;
			}else if (latestMeckingPartName.Equals("fan") && !engine.brokenFan){
				mecking = false;
				rotateStatic = true;
			}
			
		}
	}
	
	/// <summary>
	/// Alternates two phases. With meckDir set, it lerps toward -80° z for 0.5 s. Otherwise it
	/// slerps toward -230° while delayMeck lasts (0.4 s) and holds for the rest of a 0.6 s phase;
	/// the first such phase lasts 0.5 s.
	/// </summary>
	private void LerpMeckRotation(){
		
		if (meckDir){
			_transform.rotation = Quaternion.Lerp(_transform.rotation,Quaternion.Euler(0f,0f,-80f), Time.smoothDeltaTime * 5f);
			if (meckTimer < 0f){
				meckTimer = 0.5f; meckDir = !meckDir;
			}else{
				meckTimer -= Time.deltaTime;
			}
			
		}
		else{
			if (delayMeck > 0f){
				_transform.rotation = Quaternion.Slerp(_transform.rotation,Quaternion.Euler(0f,0f,-230f), Time.smoothDeltaTime * 7f);
			}
			if (meckTimer < 0f){delayMeck = 0.4f; meckTimer = 0.6f; meckDir = !meckDir;}else{delayMeck -= Time.deltaTime; 
			meckTimer -= Time.deltaTime;}
		}
		
		// Any name other than "engine" goes to SolveFan. Until the solve returns true, the tool is
		// pinned to the part.
		if (latestMeckingPartName.Equals("engine")){
			if (engine.SolveEngine(Time.deltaTime)){
				if (!dropLean){
					EndThisToolProcedure();
				}
			}else{
				_transform.position = latestBrokenPartPosition;
			}
		}else{
			if (engine.SolveFan(Time.deltaTime)){
				if (!dropLean){
					EndThisToolProcedure();
				}
			}else{
				_transform.position = latestBrokenPartPosition;
			}
		}
		
		
		
	}
	
	private void LerpRotationTowardsIssue(){
		_transform.rotation = Quaternion.Slerp(_transform.rotation,Quaternion.Euler(0f,0f,-160f), Time.smoothDeltaTime * 6f);
	}
	
	/// <summary>
	/// The fan is checked before the engine, so if both spots are hit and both parts are broken,
	/// the engine wins. Vector3.zero is the "no part" result.
	/// </summary>
	private Vector3 GetBrokenPartTransformIfAboveIt(Vector3 position){
		
		Vector3 partPosition = Vector3.zero;
		
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit[] rh = Physics.RaycastAll(ray, 1000f);
		
		if (engine.brokenFan){
			foreach (RaycastHit r in rh){
				if (r.collider.gameObject.name.Contains("FanWrenchLocation")){
					partPosition = r.collider.transform.position;
					latestMeckingPartName = "fan";
					break;
				}
			}
		}
		
		if (engine.brokenEngine){
			foreach (RaycastHit r in rh){
				if (r.collider.gameObject.name.Contains("EngineWrenchLocation")){
					partPosition = r.collider.transform.position;
					latestMeckingPartName = "engine";
					break;
				}
			}
		}
		
		return partPosition;
		
	}
	
	/// <summary>
	/// Disables all colliders so the falling tool cannot be grabbed, drops it to y -2000 over 1.337
	/// s, and has iTween call End when it arrives. Random.Range(0,2) returns 0 or 1, which picks
	/// the spin direction.
	/// </summary>
	private void FallOffScreenAndRemove(){
		SoundManager.Instance.StopSound("Motorrummet/Skiftnyckel");
		collider.enabled = false;
		SetCollidersTo(false);
		Vector3 pos = transform.position;
		pos.y = -2000;
		
		iTween.MoveTo(gameObject, iTween.Hash(
			"position", pos,
			"time", 1.337f,
			"easetype", iTween.EaseType.easeInSine,
			"oncomplete", "End"));
		
		float spint = 180;
		if (Random.Range(0,2) == 1){
			spint = -180;
		}else{
			spint = 180;
		}
		iTween.RotateTo(gameObject, iTween.Hash(
			"z", _transform.rotation.eulerAngles.z + spint,
			"time", 1.337f,
			"easetype", iTween.EaseType.easeInSine));
	}
	
	private void SetCollidersTo(bool boolean){
		foreach (Collider col in _gameObject.GetComponentsInChildren<Collider>())
		{
			col.enabled = boolean;
		}
	}
	
	private void End(){
  		CreateNewOriginalInstance();
		Destroy(gameObject);
	}
	
	IEnumerator PlayWrenchSound(float playsoundFunctionReturningClipLengthInFloat){
		wrenchSoundPlaying = true;
		yield return new WaitForSeconds(playsoundFunctionReturningClipLengthInFloat);
		wrenchSoundPlaying = false;
	}
	
	/// <summary>
	/// The prefab is loaded by this object's name. Positions are passed on explicitly because the
	/// copy starts 400 units lower, so its own transform at LateStart would not show where it
	/// should rest.
	/// </summary>
	private void CreateNewOriginalInstance(){
		GameObject newInstance =(GameObject) Instantiate(Resources.Load("EngineScene/FinishedPrefabs/" + gameObject.name));
		newInstance.name = gameObject.name;
		newInstance.transform.position = originalPosition;
		newInstance.transform.parent = toolBoxTransform;
		newInstance.transform.localPosition = originalLocalPosition;

		vector3UsedToSmoothLerpingToOriginalPosition = newInstance.transform.position;
		localVector3UsedToSmoothLerpingToOriginalPosition = newInstance.transform.localPosition;
		newInstance.GetComponent<WrenchTool>().SetVector3UsedToSmoothLerpToOriginalPosition(vector3UsedToSmoothLerpingToOriginalPosition, localVector3UsedToSmoothLerpingToOriginalPosition);
		newInstance.GetComponent<WrenchTool>().issueStr = issueStr;
		newInstance.GetComponent<WrenchTool>().issueStr2 = issueStr2;
		LerpSmothlyToThisPosition(newInstance.transform);
	}
	
	/// <summary>
	/// Moves the transform 400 units below the resting y, then eases it up to the resting position
	/// over 0.337 s.
	/// </summary>
	public void LerpSmothlyToThisPosition(Transform theNewInstance){
		Vector3 yAdjustedPos = theNewInstance.position;
		yAdjustedPos.y = vector3UsedToSmoothLerpingToOriginalPosition.y - 400f;
		theNewInstance.position = yAdjustedPos;
		Holoville.HOTween.HOTween.To(theNewInstance,0.337f,new Holoville.HOTween.TweenParms().Ease(Holoville.HOTween.EaseType.EaseOutExpo).Prop("position",vector3UsedToSmoothLerpingToOriginalPosition));
	}
	
	public void AttachToDragDropper(DragDropper _dragDropper){
		dragDropper = _dragDropper;
	}
	
	void OnDestroy(){
		if (dragDropper != null){
			dragDropper.onDragDropperEvent -= OnDragDropperEvent;
		}
		EngineEventManager.Instance.EngineEvent -= OnEngineEvent;
	}
}
