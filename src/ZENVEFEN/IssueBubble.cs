/*
 * Shows a tappable speech bubble for one major issue, colors it red or green from the palette
 * database, and scales it in and out with HOTween. Start hides the thumbs, shows the add-on icon,
 * colors the bubble, collapses its scale to (0,0,1) and records its local position, then Appear
 * grows it. A tap moves the player to the issue's scene, or spawns the engine scene for engine
 * room troubles. OnIssueFixed turns the bubble green, punches it, bursts stars and hides it.
 * ShowForSeconds shows it, can pay coins into the cash drawer, then destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using Holoville.HOTween;
using System;

public class IssueBubble : TouchHandler
{
	public ZENVEFEN.MajorIssueType issue;
	public Color bubbleColor = new Color();
	public bool isRound = false;
	public float delay = 0f;
	public string addonName = string.Empty;
	public bool pay = false;
	public bool problemSolved = false;
	public Vector3 additionalPosition = Vector3.zero;
	public Vector3 additionalTailRotation = Vector3.zero;
	/// <summary>
	/// Set true only when an appear tween completes, and set false at the start of Disappear;
	/// ShowForSecondsRoutine polls it each frame.
	/// </summary>
	private bool isUp = false;
	/// <summary>
	/// Captured in Start after any reparenting, so it is relative to the final parent; Appear
	/// restores it, undoing the engine-room move in IssueFixedRoutine.
	/// </summary>
	private Vector3 orgPos = Vector3.zero;
	public bool setTailGradiantToDark = true;
	private Quaternion oldRotationOfTail = Quaternion.identity;

	protected override void Start()
	{
		base.Start();
		SetRenderingOnThums(false);
		SetIssueIcon();
		SetBubbleColor();
		SetThumbs();
		// A scale of (0,0,1) flattens X and Y so the bubble is invisible; Appear tests for this
		// exact value to pick a To or From tween.
		transform.localScale = Vector3.forward;
		if(transform.parent == null){
			transform.parent = SceneManager.scenesParent;
			
		}
		// Only bubbles with a collider subscribe, because OnGameEvent writes to collider.enabled.
		if(collider != null){
			GameController.onGameEvent += OnGameEvent;			
		}
		orgPos = transform.localPosition;
		Appear();
	}
	public void OnGameEvent(GameEvent gameEvent){
		if(gameEvent == GameEvent.EndedUninterruptableRoutine){
			collider.enabled = true;
		}else if(gameEvent == GameEvent.StartedUninterruptableRoutine){
			collider.enabled = false;
		}
	}
	protected override void OnBeganTouch(GenericTouch touch, int fingerId){
		// The tap counts only when no navigation or transition is in progress and the ray's first
		// hit is this bubble's own collider.
		if(!GameController.isProcessingNavigationInteraction && !ZENVEFEN.TransitionManager.isTransitioning && HitBubble(touch)){
			ZENVEFEN.Settings.gameController.OnClickedIssueBubble();
			if(issue == ZENVEFEN.MajorIssueType.EngineRoomTroubles){
				// Setting isTransitioning blocks further bubble taps until something else clears
				// it.
				ZENVEFEN.TransitionManager.isTransitioning = true;
				iTween.PunchScale(this.gameObject,new Vector3(0.25f,0.25f,0),0.75f);
				ZENVEFEN.Settings.navigatorMenu.HighLightEngineButton();
				GameObject engineScene = (GameObject)Instantiate(Resources.Load("EngineScene/FinishedPrefabs/EngineScene"));
				engineScene.name = "EngineScene";
				engineScene.GetComponent<Engine>().StartEngineScene();
			}else{
				string sceneForIssue = ZENVEFEN.IssueManager.GetSceneForIssue(issue);
				// A null scene or the scene already shown leaves only the OnClickedIssueBubble
				// call and the flag reset below.
				if(sceneForIssue != null && sceneForIssue != SceneManager.GetCurrentSceneName()){
					ZENVEFEN.TransitionManager.isTransitioning = true;
					iTween.PunchScale(this.gameObject,new Vector3(0.25f,0.25f,0),0.75f);
					ZENVEFEN.Settings.navigatorMenu.HighLightButton(SceneManager.GetHorizontalSceneIndex(sceneForIssue));
					GameController.transitionManager.TransitionToHorizontalScene(sceneForIssue);
				}
			}
			// Cleared after every accepted tap, whichever branch ran.
			GameController.isProcessingNavigationInteraction = false;
		}	
	}
	private bool HitBubble(GenericTouch touch){
		Ray ray = Camera.main.ScreenPointToRay(touch.position);
		RaycastHit hit;
		// Only the nearest hit within 1000 units is checked, so any collider in front of the
		// bubble swallows the tap.
		if(Physics.Raycast(ray, out hit, 1000f)){
			if(hit.collider.gameObject == gameObject){
				return true;
			}
		}
		return false;
	}
	public void OnIssueFixed(){
		if(collider != null){
			collider.enabled = false;
		}
		this.problemSolved = true;
		pay = true;
		SetBubbleColor();
		StartCoroutine(IssueFixedRoutine());
	}
	
	private void IndicateIssueBurst(GameObject g,string particleBurstName){
		// Pitch is randomized between 1.101 and 1.205 so repeated bursts sound slightly different.
		SoundManager.Instance.PlaySound("GUI/Lasa_upp_nytt",false,UnityEngine.Random.Range(1.101f,1.205f));
		Transform centerTransform = GetACenterdTransformByName(g,"BubbleSplineBody");
		Vector3 fromPosition = centerTransform.position;
		// Spawns the burst 5 units nearer the camera and 10 units above the body's center;
		// parenting below makes it follow the bubble.
		fromPosition.z -= 5;
		fromPosition.y += 10;
		
		GameObject prefabObject = (GameObject) Instantiate(Resources.Load("IssueBubbles/" + particleBurstName),
                                                           fromPosition, Quaternion.identity);
		prefabObject.transform.parent = centerTransform;
	    Destroy(prefabObject, 2.337f);	
	}
	/// <summary>
	/// Searches g and all its descendants depth-first and returns the first exact name match, or
	/// null if there is none.
	/// </summary>
	private Transform GetACenterdTransformByName(GameObject g,string name){
		Transform centerTransform = null;
		foreach(Transform child in g.GetComponentsInChildren<Transform>()){
			
			if(child.name.Equals(name)){
				centerTransform = child;
				break;
			}
		}
		return centerTransform;
	}
	IEnumerator IssueFixedRoutine(){
		if(issue == ZENVEFEN.MajorIssueType.EngineRoomTroubles){
			// For engine room troubles the bubble jumps to a fixed spot, 20 units beyond the
			// camera's z, and its tail swings to 166 degrees.
			this.transform.localPosition = new Vector3(318.4957f,244.797f,Camera.main.transform.position.z + 20);
			this.additionalTailRotation = new Vector3(0,0,166);
			// Appear() copies the tail's saved rotation back onto the tail and the <Path1> child.
			oldRotationOfTail = this.transform.FindChild("Bubbla/BubbleSplineTail").localRotation;
			this.transform.FindChild("Bubbla/BubbleSplineTail").localRotation = Quaternion.Euler(additionalTailRotation);
			this.transform.FindChild("Bubbla/<Path1>").localRotation = Quaternion.Euler(additionalTailRotation);
			
		}
		iTween.PunchScale(this.gameObject,new Vector3(0.25f,0.25f,0),1f);
		IndicateIssueBurst(gameObject,"SmallStarBurst");
		yield return new WaitForSeconds(1.5f);
		// Hides without destroying, so Appear can reuse the bubble later.
		Disappear(false);
		if(ZENVEFEN.IssueManager.AllIssuesFixed()){
			yield return new WaitForSeconds(1f);
			ZENVEFEN.Settings.navigatorMenu.DrawAttentionToOutButton();
		}
	}
	public void Appear(){
		this.transform.localPosition = orgPos;
		if(issue == ZENVEFEN.MajorIssueType.EngineRoomTroubles){
			this.transform.FindChild("Bubbla/BubbleSplineTail").localRotation = oldRotationOfTail;
			this.transform.FindChild("Bubbla/<Path1>").localRotation = oldRotationOfTail;
		}
		// Exactly (0,0,1) means a first show from Start, so grow to one; otherwise HOTween.From
		// snaps to (0,0,1) and tweens back to the current scale.
		if(transform.localScale == Vector3.forward){
			HOTween.To(transform, 0.5f, new TweenParms().Delay(delay).Ease(EaseType.EaseOutSine).Prop("localScale", Vector3.one).OnComplete(()=>{
				isUp = true;
			}));
		}else{
			HOTween.From(transform, 0.5f, new TweenParms().Delay(delay).Ease(EaseType.EaseOutSine).Prop("localScale", Vector3.forward).OnComplete(()=>{
				isUp = true;
			}));
	
		}
		
	}
	public void ShowForSeconds(float seconds){
		StartCoroutine(ShowForSecondsRoutine(seconds));
	}
	IEnumerator ShowForSecondsRoutine(float seconds){
		float elapsedTime = 0f;
		// An already visible bubble just waits a second instead of reappearing.
		if(!isUp){
			Appear();
		}else{
			yield return new WaitForSeconds(1f);
		}
		while(!isUp){
			yield return null;
		}
		// Payment runs in its own coroutine, so the countdown below starts at once and overlaps
		// the half-second delay.
		if(pay){
			PayForJobWellDone(0.5f);
		}
		// Counts frame time after the bubble is up, then shrinks and destroys it.
		while(elapsedTime < seconds){
            yield return null;
			elapsedTime += Time.deltaTime;
		}
		Disappear(true);
	}
	void PayForJobWellDone(float delay){
		StartCoroutine(DelayThenPay(delay));
	}
	IEnumerator DelayThenPay(float delay){
		yield return new WaitForSeconds(delay);
		Bounce();
		Payment payment = ZENVEFEN.Settings.payment;
		GameObject kassaLada = payment.transform.parent.FindChild("KassaLada/moneyCompartment").gameObject;
		// Coins fly from the issue icon, or from the add-on spot when there is no icon.
		Transform somethingCenterInObject = transform.FindChild("IssueIcon");
		if(somethingCenterInObject == null){
			somethingCenterInObject = transform.FindChild("AddOnSpot");
		}
		Vector3 fromHere = somethingCenterInObject.position;
		// The start point takes the drawer's depth and moves 100 units toward the camera so the
		// coins draw in front.
		fromHere.z = kassaLada.transform.position.z;
		fromHere.z += -100;
		// The integer Random.Range excludes its upper bound, so the vertical value is 350 to 399.
		payment.Pay(fromHere, kassaLada.transform.position, new Vector3(0f, UnityEngine.Random.Range(350, 400), 0f),15, 1.337f, 0.1f);
	}
	public void Disappear(bool selfDestruct){
		isUp = false;
		// Only the self-destruct path destroys the object after its 0.25 s shrink.
		if(selfDestruct){
			HOTween.To(transform, 0.25f, new TweenParms().Ease(EaseType.EaseInSine).Prop("localScale", Vector3.forward).OnComplete(SelfDestruct));
		}else{
			HOTween.To(transform, 0.25f, new TweenParms().Ease(EaseType.EaseInSine).Prop("localScale", Vector3.forward));
		}
	}
	public void Bounce(){
		iTween.PunchScale(gameObject, Vector3.one*0.25f,1f);
	}
	public bool IsUp(){
		return this.isUp;
	}
	private void SetIssueIcon(){
		// An empty addonName leaves every renderer as it is; otherwise AddOnSpot and its
		// descendants are hidden except those named exactly addonName.
		if(addonName != string.Empty){
			foreach(Transform child in transform.FindChild("AddOnSpot").gameObject.GetComponentsInChildren<Transform>()){
				if(child.name != addonName){
					if(child.gameObject.renderer != null){
						child.gameObject.renderer.enabled = false;
					}
				}else{
					if(child.gameObject.renderer != null){
						child.gameObject.renderer.enabled = true;
					}					
				}
				
			}
		}
		
	}
	private void SetScaleToMaxAllowed(GameObject g){
		CalcSizeDependingOnCollider(g);
	}
	/// <summary>
	/// Shrinks g uniformly so its renderer bounds fit 77 units on each axis, and never enlarges it.
	/// Example: width 154, height 50 gives wMax 0.5 and hMax 1, so scale becomes (0.5,0.5,1).
	/// </summary>
	private void CalcSizeDependingOnCollider(GameObject g){
		float maxAllowed = 77;
		float reallyBig = 7777.7f;

		float height = 0;
		float widht = 0;

		float rMinX = reallyBig;
		float rMaxX = -reallyBig;

		float rMinY = reallyBig;
		float rMaxY = -reallyBig;
		
		rMinX = g.renderer.bounds.min.x;
		rMaxX = g.renderer.bounds.max.x;
		
		rMinY = g.renderer.bounds.min.y;
		rMaxY = g.renderer.bounds.max.y;
		
		widht = rMaxX - rMinX;
		height = rMaxY - rMinY;
		
		float max = 1;
		float wMax = 1;
		float hMax = 1;
		if(widht > maxAllowed){
			wMax = maxAllowed/widht;
		}
		if(height > maxAllowed){
			hMax = maxAllowed/height;
		}
		
		// The smaller factor wins so both width and height fit.
		if(hMax < wMax){
			max = hMax;
		}else{
			max = wMax;
		}
		
		g.transform.localScale = new Vector3(max,max,1);
		
	}
	private void SetRenderingOnThums(bool boolean){
		foreach(Transform child in this.gameObject.GetComponentsInChildren<Transform>()){
				// Contains matches any name holding "Thumb", including Thumb_Up and Thumb_Down;
				// each match needs a renderer.
				if(child.name.Contains("Thumb")){
					child.gameObject.renderer.enabled = boolean;
				}
				
		}
	}
	private void SetThumbs(){
		foreach(Transform child in this.gameObject.GetComponentsInChildren<Transform>()){
				if(child.name.Contains("Thumb_Down")){
					child.gameObject.renderer.enabled = false;
				}
				if(child.name.Contains("Thumb_Up")){
					child.gameObject.renderer.enabled = false;
				}
				
		}
	}
	/// <summary>
	/// Body splines get a two-color gradient from palette entries 0 and 1; tails get entry 2; green
	/// palette when solved, red otherwise. The mesh is rebuilt so the colors show.
	/// </summary>
	private void IfProblemSolvedSetColorDependingOnThat(RageSpline rs, bool isBody){
		if(problemSolved){
			if(isBody){
				
				rs.fillColor1 = Database.paletteDatabase.GetPaletteData("IssueBubbleGreen").colors[0];
				rs.fillColor2 = Database.paletteDatabase.GetPaletteData("IssueBubbleGreen").colors[1];
				
			}else if(setTailGradiantToDark){
				
				rs.fillColor1 = Database.paletteDatabase.GetPaletteData("IssueBubbleGreen").colors[2];
				
			}else{
				
				rs.fillColor1 = Database.paletteDatabase.GetPaletteData("IssueBubbleGreen").colors[2];
				
			}
		}else{
			
			if(isBody){
				
				rs.fillColor1 = Database.paletteDatabase.GetPaletteData("IssueBubbleRed").colors[0];
				rs.fillColor2 = Database.paletteDatabase.GetPaletteData("IssueBubbleRed").colors[1];
				
			}else{
				
				rs.fillColor1 = Database.paletteDatabase.GetPaletteData("IssueBubbleRed").colors[2];
				
			}
		}
		rs.RefreshMesh();
	}
	private void SetBubbleColor(){
		foreach(Transform child in this.gameObject.GetComponentsInChildren<Transform>()){
				// Names are matched by substring, so every descendant containing these words is
				// colored and must carry a RageSpline.
				if(child.name.Contains("BubbleSplineBody")){
					IfProblemSolvedSetColorDependingOnThat(child.gameObject.GetComponent<RageSpline>(),true);
				}
				if(child.name.Contains("BubbleSplineTail")){
					IfProblemSolvedSetColorDependingOnThat(child.gameObject.GetComponent<RageSpline>(),false);
				}
				
		}
	}
	public void SelfDestruct(){
	        Destroy(this.gameObject);
	}
	public void RotateTowardsPosition(Vector3 rotateTowardsPosition){
		float dx = transform.position.x - rotateTowardsPosition.x;
		float dy = transform.position.y - rotateTowardsPosition.y;
		// Atan of dy/dx yields -90 to 90 degrees; Rotate adds to the current rotation, so repeated
		// calls accumulate. Example: dx -10, dy 10 gives -45, which takes the first branch and
		// rotates by 90; dx 10, dy 10 gives 45 and rotates by 0.
		float value = Mathf.Atan( dy/dx)*Mathf.Rad2Deg;
		if(value < 0 && dx < 0){
			transform.Rotate(0,0,value + 135);	
		}else{
			transform.Rotate(0,0,value - 45);			
		}
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Unsubscribes unconditionally; removing a handler that was never added leaves the event
		// unchanged.
		GameController.onGameEvent -= OnGameEvent;
	}

}

namespace ZENVEFEN
{
	/// <summary>
	/// Holds one major issue's data: its type, its sub-issues, a customer flag, a fixed flag and an
	/// add-on name.
	/// </summary>
	public class MajorIssue
	{
		public MajorIssueType type;
		public List<Issue> issues;
		public bool isCustomerIssue = false;
		public bool isFixed = false;
		public String addonName = String.Empty;

	}
}
