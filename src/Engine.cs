/*
 * Runs the engine-bay scene. Awake instantiates its collider, position and smoke prefabs and hides
 * everything. StartEngineScene fades the screen out, and FadeInEngine then calls ShowEngine, which
 * moves the camera in and rebuilds the bay from IssueManager's unresolved issues: issue flags,
 * bubbles, tank levels, battery color and junk. Tools then call the Solve, Refill and Fix methods,
 * which report each repair to IssueManager once and play the solved-bubble animation.
 * ExitEngineScene fades back, moves the camera out and destroys the object, and OnDestroy removes
 * the prefabs never parented under it. The static _gameObject lets the static placement methods
 * act on the latest awakened Engine.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using ZENVEFEN;
using System.Collections.Generic;

public class Engine : MonoBehaviour {
	
	/// <summary>
	/// Scene name passed to TransitionEventManager as the target when entering and as the source
	/// when leaving.
	/// </summary>
	public const string ENGINE_SCENE_NAME = "EngineScene";
	/// <summary>
	/// Used both as the edge length of the engine-position colliders and as part of the camera z
	/// travel when entering in ShowEngine and leaving in FadeInGame.
	/// </summary>
	public const float ENGINE_SCENE_DEPTH = 300;
	/// <summary>
	/// Awake places the particle colliders at z = -(SCENES_OFFSET_VERTICAL + this), since they are
	/// not parented under the engine and do not move with it.
	/// </summary>
	public const float ENGINE_COLLIDER_Z = 311.603f;
	
	/// <summary>
	/// Order matters here: _gameObject and _transform must be set first, because the later lookups
	/// such as GetWasherTank and SetBatteryTo walk _gameObject. The position prefabs are parented
	/// before SetRenderersTo(false) so their renderers are hidden along with the rest.
	/// </summary>
	void Awake () {
        _gameObject = this.gameObject;
        _transform = this.transform;
		engineIssueBubbles = new List<GameObject>();
        bubbleTailRotation = new Vector3(0, 0, 185.4765f);
		engineIndex = gameObject.GetChildByName("EngineIndex").transform;
        // Kept outside the engine hierarchy, so its renderers are hidden by the loop below and it
        // is destroyed in OnDestroy rather than together with the engine.
        engineColliders = (GameObject)Instantiate(Resources.Load("EngineScene/EngineColliders/ParticleColliders"));
        enginePositions = gameObject.GetChildByName("enginePosition");
        pourColliders = (GameObject)Instantiate(Resources.Load("EngineScene/EngineColliders/PourColliders"));
        // Pour colliders start disabled until SetPourCollidersTo(true) is called.
        SetPourCollidersTo(false);
        toolBox = transform.FindChild("toolboxFront");

        // Gives each child of enginePosition a box collider before any engine prefab is placed
        // under it.
        CreateBoxColliderForEnginePosition(enginePositions);
        junkPositions = (GameObject)Instantiate(Resources.Load("EngineScene/EngineLocations/junk_positions"));
        junkPositions.transform.parent = _transform;
        fanPositions = (GameObject)Instantiate(Resources.Load("EngineScene/EngineLocations/fan_positions"));
        fanPositions.transform.parent = _transform;
        CreateBoxColliderForFanPosition(fanPositions);

        foreach (Renderer r in engineColliders.GetComponentsInChildren<Renderer>())
            r.enabled = false;
		Vector3 p = engineColliders.transform.position;
		p.z = - SceneManager.SCENES_OFFSET_VERTICAL - ENGINE_COLLIDER_Z;
		engineColliders.transform.position = p;
		
        engineIndex.parent = _transform;
        // Everything under the engine starts invisible, including the junk and fan positions
        // parented just above; ShowEngine turns the renderers back on.
        SetRenderersTo(false);
		
		washerTankMeter = GetWasherTank("washerTank");
		coolerTankMeter = GetCoolerTank("coolerTank");
		
        // SetBatteryTo finds batteryLAMP on its own, so it can run before batteryObject is cached
        // below. It also records originalBatteryColor, which battery flashing returns to.
        SetBatteryTo(false);
        // If several transforms are named batteryLAMP, the last one in hierarchy order wins.
        foreach (Transform t in _gameObject.GetComponentsInChildren<Transform>())
            if (t.name.Equals("batteryLAMP"))
                batteryObject = t.gameObject;
		
		SetupSmokeParticleSystem();
	}
	

    /// <summary>
    /// Puts the engine at the current scene's offset and sets its z to -SCENES_OFFSET_VERTICAL.
    /// </summary>
    public void UpdateScenePosition() {
		Vector3 p = SceneManager.GetSceneOffset(SceneManager.GetCurrentSceneName());
		p.z = -SceneManager.SCENES_OFFSET_VERTICAL;
        transform.position = p;
    }

    public void SetPourCollidersTo(bool boolean) {
        foreach (Collider c in pourColliders.GetComponentsInChildren<Collider>())
            c.enabled = boolean;
    }
	
	/// <summary>
	/// The smoke keeps its prefab y and is set to x = 0. It takes the engine's z as it is during
	/// Awake, before UpdateScenePosition moves the engine, and stays stopped until PlaySmoke.
	/// </summary>
	void SetupSmokeParticleSystem() {
		engineSmoke =  (GameObject)Instantiate(Resources.Load("EngineScene/EngineParticles/Smoke"));
		engineSmoke.GetComponent<ParticleSystem>().Stop();
		Vector3 p = _transform.position;
		p.y = engineSmoke.transform.position.y;
		p.x = 0;
		engineSmoke.transform.position = p;
	}

	public void PlaySmoke() {
		if (engineSmoke != null)
			engineSmoke.GetComponent<ParticleSystem>().Play();
	}
	
	public void StopSmoke() {
		if (engineSmoke != null)
			engineSmoke.GetComponent<ParticleSystem>().Stop();
	}

    /// <summary>
    /// Destroys every object in the list and ignores a null list. The list itself is left holding
    /// the destroyed entries, so InitEngineIssues replaces it right after.
    /// </summary>
    private void KillAndDestroyAllGameObjectsInThis(List<GameObject> gList) {
        if (gList != null) {
            foreach (GameObject g in gList) {
                Destroy(g);
            }
        }
    }

    /// <summary>
    /// Rebuilds issue state from scratch each time the bay is shown. All flags are cleared and old
    /// bubbles destroyed, then each unresolved issue sets one flag and adds one bubble.
    /// JunkStuckInEngine only sets its flag, since SpawnJunk creates a bubble per junk piece.
    /// </summary>
    private void InitEngineIssues() {
        brokenFan = false;
        brokenEngine = false;
        brokenBattery = false;
		brokenWasherTank = false;
		brokenCoolerTank = false;
		brokenOilTank = false;
        brokenJunk = false;

        engineReallyIsBroken = false;
        fanReallyIsBroken = false;

        KillAndDestroyAllGameObjectsInThis(engineIssueBubbles);
        engineIssueBubbles = new List<GameObject>();

        IssueType[] arr = IssueManager.GetUnresolvedIssuesForEngineScene();
        
        // A null or empty array skips the loop and leaves every flag false, apart from the two
        // forced after it.
        bool weHaveSomeEngineIssues = (arr != null && arr.Length != 0);

        if (weHaveSomeEngineIssues) {

            // Duplicate issues of one type each add another bubble.
            foreach (var issue in arr) {

                if (issue == IssueType.BrokenFanBelt) {
                    brokenFan = true;
                    fanReallyIsBroken = true;
                    // Each repair starts from the full countdown.
                    fanSolveTimer = fanSolveTimerLegacy;
                    engineIssueBubbles.Add(CreateEngineIssueBubble("Fan"));
                }
                if (issue == IssueType.BrokenEngine) {
                    engineSolveTimer = engineSolveTimerLegacy;
                    brokenEngine = true;
                    engineReallyIsBroken = true;
                    engineIssueBubbles.Add(CreateEngineIssueBubble("Engine"));
                }
                if (issue == IssueType.LowBatteryCharge) {
                    brokenBattery = true;
                    engineIssueBubbles.Add(CreateEngineIssueBubble("Battery"));
                }
				if (issue == IssueType.LowOnWindshieldWasherFluid){
					brokenWasherTank = true;
					engineIssueBubbles.Add(CreateEngineIssueBubble("Washer"));
				}
				if (issue == IssueType.LowOnCoolingFluid){
					brokenCoolerTank = true;
					engineIssueBubbles.Add(CreateEngineIssueBubble("Cooler"));
				}
				if (issue == IssueType.LowOnMotorOil){
					brokenOilTank = true;
					engineIssueBubbles.Add(CreateEngineIssueBubble("Oil"));
				}
				if (issue == IssueType.JunkStuckInEngine){
					brokenJunk = true;
				}
            }
        }
		
        brokenEngine = true; //If this is setted to true, it will indicate englines issue bubbles all the time!        
        // After these lines only engineReallyIsBroken and fanReallyIsBroken still follow the
        // unresolved-issue list; brokenEngine and brokenFan hold true regardless.
        brokenFan = true;
        engineSolveTimer = engineSolveTimerLegacy;
        fanSolveTimer = fanSolveTimerLegacy;
	}

    /// <summary>
    /// Loads IssueBubbles/Broken{name}IssueBubble and writes the new instance's name into the
    /// matching tool's issue string. The instance name contains the issue word, for example Fan
    /// gives BrokenFanIssueBubble(Clone), which is what IndicateThisIssueIsSolved matches on.
    /// </summary>
    private GameObject CreateEngineIssueBubble(string name) {
        GameObject g = (GameObject)Instantiate(Resources.Load("IssueBubbles/Broken" + name + "IssueBubble"));

        if(name.Contains("Fan")) {
			// Fan and Engine share the wrench tool, stored in issueStr and issueStr2 respectively.
			toolBox.FindChild("wrenchTOOL").gameObject.GetComponent<WrenchTool>().issueStr = g.name;
		}
		if(name.Contains("Engine")) {
			toolBox.FindChild("wrenchTOOL").gameObject.GetComponent<WrenchTool>().issueStr2 = g.name;
		}
		if(name.Contains("Battery")) {
			Transform t = toolBox.FindChild("batteryChargerTOOL");
			// The charger may carry Unity's (Clone) suffix, so both names are tried.
			if (t == null) t = toolBox.FindChild("batteryChargerTOOL(Clone)");
			t.gameObject.GetComponent<EnginePart>().issueStr = g.name;
		}
		if(name.Contains("Washer")) {
			toolBox.FindChild("washerCanTOOL").gameObject.GetComponent<EnginePart>().issueStr = g.name;
		}
		if(name.Contains("Cooler")) {
			toolBox.FindChild("coolerCanTOOL").gameObject.GetComponent<EnginePart>().issueStr = g.name;
		}
		if(name.Contains("Oil")) {
			toolBox.FindChild("oilCanTOOL").gameObject.GetComponent<EnginePart>().issueStr = g.name;
		}

        return g;
    }
	
    private GameObject CreateEngineJunkIssueBubble() {
        return (GameObject)Instantiate(Resources.Load("IssueBubbles/JunkIssueBubble"));
	}
	
	/// <summary>
	/// Moves each bubble to 40 units along the main camera's own z, keeping its camera-space x and
	/// y. It does this by briefly parenting the bubble to the camera and then restoring the old
	/// parent. Unity keeps world position on reparenting, so the new depth survives, and destroyed
	/// entries are skipped.
	/// </summary>
	private void SetGameObjectsInThisCloseToCamera(List<GameObject> gList) {
		foreach (GameObject g in gList) {
			if (g != null){
				Transform parent = g.transform.parent;
				g.transform.parent = Camera.main.transform;
				Vector3 p = g.transform.localPosition;
				p.z = 0;
				g.transform.localPosition = p;
				p.z += 40;
				g.transform.localPosition = p;
				g.transform.parent = null;
				if (parent != null) g.transform.parent = parent;
			}
		}
	}

    /// <summary>
    /// Filters IssueManager.currentEngineIssues down to the seven engine issue types, keeping their
    /// order and duplicates and dropping every other type.
    /// </summary>
    public List<IssueType> GetCurrentEngineIssues() {
        List<IssueType> l = new List<IssueType>();
        foreach (var issue in IssueManager.currentEngineIssues) {

            if (issue == IssueType.BrokenFanBelt) {
                l.Add(issue);
            }
            if (issue == IssueType.BrokenEngine) {
                l.Add(issue);
            }
            if (issue == IssueType.LowBatteryCharge) {
                l.Add(issue);
            }
			if (issue == IssueType.LowOnWindshieldWasherFluid){
				l.Add(issue);
            }
			if (issue == IssueType.LowOnCoolingFluid){
				l.Add(issue);
            }
			if (issue == IssueType.LowOnMotorOil){
				l.Add(issue);
            }
			if (issue == IssueType.JunkStuckInEngine){
				l.Add(issue);
            }
        }
        return l;
    }
	
	/// <summary>
	/// Called repeatedly with a work amount, and the fan counts as fixed only once the countdown
	/// drops below zero. Starting from 3 with an amount of 0.5, six calls reach exactly 0 and the
	/// seventh returns true. At that point the shaking component added in
	/// GetLatestUpdateOfFanFromCurrentCar is removed.
	/// </summary>
	public bool SolveFan(float amount) {
		bool solved = false;
		fanSolveTimer -= amount;
		if(fanSolveTimer < 0){
			FixFan(Vector3.zero);
			if(currentFan != null && currentFan.GetComponent<RotateAnimationOnStartStop>() != null)
				Destroy(currentFan.GetComponent<RotateAnimationOnStartStop>());
			solved = true;
		}
		return solved;
	}
	
	/// <summary>
	/// Returns true only on the call that crosses below zero. FixEngine refills the countdown, so
	/// further calls start over.
	/// </summary>
	public bool SolveEngine(float amount) {
		bool solved = false;
		engineSolveTimer -= amount;
		// Same countdown as the fan, 3 units, reset by FixEngine.
		if (engineSolveTimer < 0) {
			FixEngine(Vector3.zero);
			solved = true;
		}
		return solved;
	}
	
	/// <summary>
	/// Starting value for both countdowns, restored by InitEngineIssues and by each FixEngine or
	/// FixFan call.
	/// </summary>
	private float engineSolveTimerLegacy = 3;
	private float fanSolveTimerLegacy = 3;

	/// <summary>
	/// The broken flag makes the IssueManager report and the solved animation happen once, while
	/// the countdown and fanReallyIsBroken are reset on every call. startKeyBubbleLocation must
	/// already be set by AddEngineScripts, which ShowEngine runs on first show.
	/// </summary>
	public void FixFan(Vector3 p) {
		if (brokenFan){
			brokenFan = false;
			IssueManager.ReportIssueFixed(IssueType.BrokenFanBelt, startKeyBubbleLocation.position, bubbleTailRotation, false);
			IndicateThisIssueIsSolved(engineIssueBubbles, "Fan");
        }
        fanReallyIsBroken = false;
        fanSolveTimer = fanSolveTimerLegacy;
	}
    
    /// <summary>
    /// True once FixBattery has run, or when no low-charge issue was loaded.
    /// </summary>
    public bool BatteryWorking() {
        return !brokenBattery;
    }
	
	/// <summary>
	/// Same pattern as FixFan for the engine. It also clears engineReallyIsBroken, which
	/// DoubleShakeEngineDependingOnIssueState reads.
	/// </summary>
	public void FixEngine(Vector3 p) {
		if (brokenEngine){
			brokenEngine = false;
			Debug.Log("engineFixed");
			IssueManager.ReportIssueFixed(IssueType.BrokenEngine, startKeyBubbleLocation.position, bubbleTailRotation, false);
			IndicateThisIssueIsSolved(engineIssueBubbles, "Engine");
        }
        engineReallyIsBroken = false;
        engineSolveTimer = engineSolveTimerLegacy;
	}
	
	/// <summary>
	/// Reports only while brokenBattery is set; there is no countdown as with the fan and engine.
	/// </summary>
	public void FixBattery() {
		if (brokenBattery){
			brokenBattery = false;
			IssueManager.ReportIssueFixed(IssueType.LowBatteryCharge, startKeyBubbleLocation.position, bubbleTailRotation, false);
			IndicateThisIssueIsSolved(engineIssueBubbles, "Battery");
		}
	}
	
	/// <summary>
	/// RefillOilTank calls this on every call above 0.67; the flag makes every call after the first
	/// do nothing.
	/// </summary>
	public void FixOil(Vector3 p) {
		if (brokenOilTank){
			brokenOilTank = false;
			IssueManager.ReportIssueFixed(IssueType.LowOnMotorOil, startKeyBubbleLocation.position, bubbleTailRotation, false);
			IndicateThisIssueIsSolved(engineIssueBubbles, "Oil");
		}
	}
	
	/// <summary>
	/// Reached from RefillWasherTank; the flag limits the report and animation to the first call.
	/// </summary>
	public void FixWasher(Vector3 p) {
		if (brokenWasherTank){
			brokenWasherTank = false;
			IssueManager.ReportIssueFixed(IssueType.LowOnWindshieldWasherFluid, startKeyBubbleLocation.position, bubbleTailRotation, false);
			IndicateThisIssueIsSolved(engineIssueBubbles, "Washer");
		}
	}
	
	/// <summary>
	/// Reached from RefillCoolerTank; the flag limits the report and animation to the first call.
	/// </summary>
	public void FixCooler(Vector3 p) {
		if (brokenCoolerTank){
			brokenCoolerTank = false;
			IssueManager.ReportIssueFixed(IssueType.LowOnCoolingFluid, startKeyBubbleLocation.position, bubbleTailRotation, false);
			IndicateThisIssueIsSolved(engineIssueBubbles, "Cooler");
		}
	}
	
	/// <summary>
	/// Reached from TryFixJunk once no junk position holds an object. There is no bubble animation
	/// here, because TryFixJunk animates each junk bubble on its own.
	/// </summary>
	public void FixJunk(Vector3 p) {
		if (brokenJunk){
			IssueManager.ReportIssueFixed(IssueType.JunkStuckInEngine, startKeyBubbleLocation.position, bubbleTailRotation, false);
			brokenJunk = false;
		}
	}
	
	/// <summary>
	/// Starts the solved animation for every listed bubble whose name contains issueName, relying
	/// on the naming from CreateEngineIssueBubble. Entries already destroyed compare equal to null
	/// and are skipped.
	/// </summary>
	private void IndicateThisIssueIsSolved(List<GameObject> engineIssueBubbleList, string issueName) {

		foreach(GameObject go in engineIssueBubbleList) {
			if(go != null && go.name.Contains(issueName)){
				StartCoroutine(IndicateIssueAndRemove(go, "SmallStarBurst"));
			}
		}
	
	}
	
	/// <summary>
	/// Used for a single junk bubble, with the smaller burst prefab.
	/// </summary>
	private void IndicateThisIssueBubbleSolved(GameObject engineIssueBubble) {

		StartCoroutine(IndicateIssueAndRemove(engineIssueBubble, "VerrySmallStarBurst"));

	}
	
	/// <summary>
	/// Returns the first transform in depth-first order, g itself included, whose name matches
	/// exactly, or null if none does.
	/// </summary>
	private Transform GetACenterdTransformByName(GameObject g, string name) {
		
		Transform centerTransform = null;
		foreach(Transform t in g.GetComponentsInChildren<Transform>()) {
			if(t.name.Equals(name)){
				centerTransform = t;
				break;
			}
		}

		return centerTransform;
	}
	
	/// <summary>
	/// Plays the solved sequence on one bubble: detach, sound and punch, a particle burst at the
	/// bubble body and a green recolor. After 2 seconds the bubble shrinks to zero over 0.437 s.
	/// The burst is destroyed 2.337 s and the bubble 1.337 s after that wait, so the bubble goes
	/// 0.9 s after the shrink ends.
	/// </summary>
	private IEnumerator IndicateIssueAndRemove(GameObject g, string particleBurstName) {

		// Detaching first keeps the bubble from moving with, or being destroyed along with, its
		// junk or engine parent during the animation.
		g.transform.parent = null;
		
		
		if(g.transform.name.Contains("Junk")){
			foreach(Transform t in g.GetComponentsInChildren<Transform>()) {
				// && binds tighter than ||, so this removes any BubbleSplineTail, but only those
				// <Path1> transforms whose parent is Bubbla.
				if(t.name.Contains("BubbleSplineTail") || t.name.Contains("<Path1>") && t.parent.name == "Bubbla")
					Destroy(t.gameObject);
			}
		}

		SoundManager.Instance.PlaySound("GUI/Lasa_upp_nytt", false, UnityEngine.Random.Range(1.201f, 1.305f));
		iTween.PunchScale(g, new Vector3(1,1,1), 1.737f);
	
		Transform aTransformInTheCenterOfTheBubble = GetACenterdTransformByName(g, "BubbleSplineBody");

		Vector3 gPsPosition = aTransformInTheCenterOfTheBubble.position;
		// The burst sits 30 lower in z and 10 higher in y than the body center. It is then
		// parented to the body so it follows the punch and shrink.
		gPsPosition.z -= 30;
		gPsPosition.y += 10;

		GameObject gPs = (GameObject) Instantiate(Resources.Load("IssueBubbles/" + particleBurstName ), 
													gPsPosition, Quaternion.identity);
		
		SetBubbleColor(g);
		gPs.transform.parent = aTransformInTheCenterOfTheBubble;
		
		yield return new WaitForSeconds(2f);
		
		Vector3 toScale = g.transform.localScale;
		toScale.x = 0;
		toScale.y = 0;
		HOTween.To(g.transform, 0.437f, new TweenParms()
			.Ease(EaseType.EaseInSine)
			.Prop("localScale", Vector3.zero));

		Destroy(gPs, 2.337f);
		Destroy(g, 1.337f);

	}

    /// <summary>
    /// Recolors a bubble part from the IssueBubbleGreen palette: the body takes colors 0 and 1 as
    /// its two fill colors, and the tail takes color 2. RefreshMesh rebuilds the spline so the
    /// change shows.
    /// </summary>
    private void IfProblemSolvedSetColorDependingOnThat(RageSpline rs, bool isBody) {

        if (isBody) {
            rs.fillColor1 = Database.paletteDatabase.GetPaletteData("IssueBubbleGreen").colors[0];
            rs.fillColor2 = Database.paletteDatabase.GetPaletteData("IssueBubbleGreen").colors[1];
        } else {
            rs.fillColor1 = Database.paletteDatabase.GetPaletteData("IssueBubbleGreen").colors[2];
        }
        rs.RefreshMesh();
    }

    /// <summary>
    /// Every descendant whose name contains the body or tail marker is recolored, so a bubble with
    /// several tails gets all of them.
    /// </summary>
    private void SetBubbleColor(GameObject g) {

        foreach (Transform t in g.GetComponentsInChildren<Transform>()) {

            if (t.name.Contains("BubbleSplineBody")) {
                IfProblemSolvedSetColorDependingOnThat(t.gameObject.GetComponent<RageSpline>(), true);
            }
            if (t.name.Contains("BubbleSplineTail")) {
                IfProblemSolvedSetColorDependingOnThat(t.gameObject.GetComponent<RageSpline>(), false);
            }
        }
	}
    
    /// <summary>
    /// Counts junkPOS transforms that still hold a child and returns true for zero or one; for
    /// example, 2 pieces left gives false and 1 gives true.
    /// </summary>
    public bool ThisLastJunk() {
        bool retBool = false;
        int jCount = 0;

        foreach (Transform t in _gameObject.GetComponentsInChildren<Transform>()) {
            if (t.name.Contains("junkPOS") && t.GetChildCount() != 0) {
                jCount++;
            }
        }
        if (jCount == 1 || jCount == 0)
            retBool = true;
        return retBool;
    }
	
    /// <summary>
    /// Animates the given junk bubble at once, then reports JunkStuckInEngine fixed only if no
    /// junkPOS still has a child. An object passed to Destroy stays a child until the end of the
    /// frame, so it still counts here unless it has been unparented.
    /// </summary>
    public void TryFixJunk(Vector3 p, GameObject issueBubble) {

        bool issueFixed = true;

		IndicateThisIssueBubbleSolved(issueBubble);
				
        foreach (Transform t in _gameObject.GetComponentsInChildren<Transform>()) {
            if (t.name.Contains("junkPOS") && t.GetChildCount() != 0) {
                issueFixed = false;
            }
        }
        if (issueFixed) {
            FixJunk(p);
        }
    }

    /// <summary>
    /// Only the first transform in hierarchy order whose name contains enginePosition is checked;
    /// the loop stops there whether or not that transform has a child.
    /// </summary>
    public bool HasAEngine() {
        bool retBool = false;

        foreach (Transform t in _gameObject.GetComponentsInChildren<Transform>()) {
            if (t.name.Contains("enginePosition")) {
                if (t.GetChildCount() != 0) {
                    retBool = true;
                }
                break;
            }
        }
        return retBool;
    }

    /// <summary>
    /// Same first-match rule as HasAEngine, applied to fanPosition.
    /// </summary>
    public bool HasAFan() {
        bool retBool = false;

        foreach (Transform t in _gameObject.GetComponentsInChildren<Transform>()) {
            if (t.name.Contains("fanPosition")) {
                if (t.GetChildCount() != 0) {
                    retBool = true;
                }
                break;
            }
        }
        return retBool;
    }

    /// <summary>
    /// Static, so it returns the gameObject of whichever Engine ran Awake last, or null before any
    /// has.
    /// </summary>
    public static GameObject GetEngineGameObject() {
        return _gameObject;
    }

    /// <summary>
    /// Each smoke start or stop method plays or stops every descendant particle system with the
    /// given exact name.
    /// </summary>
    public void StartOilSmoke() {
        EmitFromParticleSystemNamed("oilSmoke");
    }

    public void StartCoolerSmoke() {
        EmitFromParticleSystemNamed("coolerSmoke");
    }

    public void StartFanSmoke() {
        EmitFromParticleSystemNamed("fanSmoke");
    }

    public void StopOilSmoke() {
		StopEmitFromParticleSystemNamed("oilSmoke");
    }

    public void StopCoolerSmoke() {
		StopEmitFromParticleSystemNamed("coolerSmoke");
    }

    public void StopFanSmoke() {
		StopEmitFromParticleSystemNamed("fanSmoke");
    }

    /// <summary>
    /// Holding Q or W starts or stops the oil smoke, A or S the cooler smoke, and Z or X the fan
    /// smoke; the call repeats every frame while the key is down.
    /// </summary>
    public void LateUpdate() {
        
        if (Input.GetKey(KeyCode.Q)) {
            StartOilSmoke();
        }
        if (Input.GetKey(KeyCode.W)) {
            StopOilSmoke();
        }
        if (Input.GetKey(KeyCode.A)) {
            StartCoolerSmoke();
        }
        if (Input.GetKey(KeyCode.S)) {
            StopCoolerSmoke();
        }
        if (Input.GetKey(KeyCode.Z)) {
            StartFanSmoke();
        }
        if (Input.GetKey(KeyCode.X)) {
            StopFanSmoke();
        }
	}
	
	/// <summary>
	/// Every descendant with the exact name is played, and each is expected to carry a
	/// ParticleSystem.
	/// </summary>
	private void EmitFromParticleSystemNamed(string name) {
		foreach (Transform t in _gameObject.GetComponentsInChildren<Transform>()) {
            if (t.name.Equals(name)) {
                t.gameObject.GetComponent<ParticleSystem>().Play();
            }
        }
	}
	
	private void StopEmitFromParticleSystemNamed(string name) {
		foreach (Transform t in _gameObject.GetComponentsInChildren<Transform>()) {
            if (t.name.Equals(name)) {
                t.gameObject.GetComponent<ParticleSystem>().Stop();
            }
        }	
	}
    
    /// <summary>
    /// Both coroutines are started by name so StopFlashBattery can stop them with
    /// StopCoroutine(string), which only affects coroutines started that way. With an interval of
    /// 0.25 and a completeTime of 2, the lamp toggles about every 0.25 s until
    /// DoAtEndOfBatteryFlash runs at 2 s.
    /// </summary>
    public void FlashBattery(float interval, float completeTime) {
        Debug.Log("starting to flash battery");
        batteryIsSupposeToFlash = true;
        StartCoroutine("FlashBatteryBlackInInterVall", interval);
        StartCoroutine("WaitForThisTimeThenReset", completeTime);
    }

    public void StopFlashBattery() {
        StopCoroutine("FlashBatteryBlackInInterVall");
        StopCoroutine("WaitForThisTimeThenReset");
        DoAtEndOfBatteryFlash();
    }

    /// <summary>
    /// Each tick toggles between black and originalBatteryColor and then restarts itself by name
    /// instead of looping, so the string-based StopCoroutine still finds it. Once the flag is
    /// cleared, the next tick restores the original color and ends the chain.
    /// </summary>
    private IEnumerator FlashBatteryBlackInInterVall(float interval) {

        yield return new WaitForSeconds(interval);

        if (batteryIsSupposeToFlash) {
            if (batteryObject.GetComponent<RageSpline>().fillColor1 != Color.black) {
                batteryObject.GetComponent<RageSpline>().fillColor1 = Color.black;
            } else {
                batteryObject.GetComponent<RageSpline>().fillColor1 = originalBatteryColor;
            }
            batteryObject.GetComponent<RageSpline>().RefreshMesh();
            StartCoroutine("FlashBatteryBlackInInterVall", interval);
        } else {
            batteryObject.GetComponent<RageSpline>().fillColor1 = originalBatteryColor;
            batteryObject.GetComponent<RageSpline>().RefreshMesh();
        }
    }

    private IEnumerator WaitForThisTimeThenReset(float completeTime) {

        yield return new WaitForSeconds(completeTime);

        DoAtEndOfBatteryFlash();
    }

    /// <summary>
    /// Clears the flag and restores the color at once. A pending toggle then finishes on its next
    /// tick without flipping again.
    /// </summary>
    private void DoAtEndOfBatteryFlash() {
        batteryIsSupposeToFlash = false;
        batteryObject.GetComponent<RageSpline>().fillColor1 = originalBatteryColor;
        batteryObject.GetComponent<RageSpline>().RefreshMesh();
    }

    /// <summary>
    /// Loads the engine prefab named by the current car into the enginePosition slot.
    /// </summary>
    private void GetLatestUpdateOfEngineFromCurrentCar() {
		PlaceEngine(ZENVEFEN.Settings.currentCar.carEngine.GetEngineName());
    }

    /// <summary>
    /// InitEngineIssues leaves brokenFan true, so a placed fan without the component always gets
    /// one here, set to shake with shakingPart2. SolveFan removes it again.
    /// </summary>
    private void GetLatestUpdateOfFanFromCurrentCar() {
		currentFan = PlaceFan (ZENVEFEN.Settings.currentCar.carEngine.GetFanName());
		if (brokenFan && currentFan.GetComponent<RotateAnimationOnStartStop>() == null){
			RotateAnimationOnStartStop rotateAnimationOnStartStopScript = currentFan.AddComponent<RotateAnimationOnStartStop>();
			rotateAnimationOnStartStopScript.rotatingPart = false;
			rotateAnimationOnStartStopScript.shakingPart = false;
			rotateAnimationOnStartStopScript.shakingPart2 = true;
		}
    }

    /// <summary>
    /// Must run after oilTankMeter exists, because the tank block below writes to it; ShowEngine
    /// creates the meter first. Issue flags are loaded before anything else because every later
    /// step reads them.
    /// </summary>
    private void SetEngineProperties() {
		//Must be initiated
		InitEngineIssues();
        GetLatestUpdateOfEngineFromCurrentCar();
        GetLatestUpdateOfFanFromCurrentCar();


		if(chargerTOOL != null && chargerTOOL.GetComponent<EnginePart>() != null)
			chargerTOOL.GetComponent<EnginePart>().End(); //Need to have this, because the prefab has the cap activated when we start the scene.
        // The fan belt starts hidden on every show.
        SetFanBeltTo(false);


		
		// A low tank starts empty, and any other tank starts at 0.67, the level at which the
		// Refill methods report a fix.
		if(brokenOilTank) {
			oilTankAmount = 0;
			oilTankMeter.SetToInitialValue(0);
		} else {
			oilTankAmount = 0.67f;
			oilTankMeter.SetToInitialValue(0.67f);
		}
		if(brokenWasherTank) {
			washerTankMeter.SetMeterTo(0);
			washerTankMeter.SetStartValue(0);
			washerTankAmount = 0;
		} else {
			washerTankMeter.SetMeterTo(0.67f);
			washerTankMeter.SetStartValue(0.67f);
			washerTankAmount = 0.67f;
		}
		if(brokenCoolerTank) {
			coolerTankMeter.SetMeterTo(0);
			coolerTankMeter.SetStartValue(0);
			coolerTankAmount = 0;
		} else {
			coolerTankMeter.SetMeterTo(0.67f);
			coolerTankMeter.SetStartValue(0.67f);
			coolerTankAmount = 0.67f;
		}
		
		// SetBatteryTo also resets originalBatteryColor, so a later flash returns to the color
		// chosen here.
		if(brokenBattery) {
			SetBatteryTo(false);
		} else {
			SetBatteryTo(true);
		}

		// Existing junk is cleared in both branches. When the issue is present, 2 to 4 new pieces
		// are spawned, since the int overload of Random.Range excludes its upper bound of 5.
		if(brokenJunk){
			foreach(Transform t in _gameObject.GetComponentsInChildren<Transform>()) {
				if(t.name.Contains("junkPOS") && t.GetChildCount() != 0){
					Destroy(t.GetChild(0).gameObject);
				}	
			}
			SpawnJunk(UnityEngine.Random.Range(2, 5));
		} else {
			foreach(Transform t in _gameObject.GetComponentsInChildren<Transform>()) {
				if(t.name.Contains("junkPOS") && t.GetChildCount() != 0){
					Destroy(t.GetChild(0).gameObject);
				}	
			}
		}
	}
	
	/// <summary>
	/// Colors the last batteryLAMP found with palette EngineBatteryColors color 0 when true and
	/// color 1 when false, then stores the result as originalBatteryColor.
	/// </summary>
	public void SetBatteryTo(bool boolean) {
		GameObject battery = null;
        foreach (Transform t in _gameObject.GetComponentsInChildren<Transform>()) {
            if (t.name.Equals("batteryLAMP")) {
                battery = t.gameObject;
            }
        }
        if (boolean) {
            battery.GetComponent<RageSpline>().fillColor1 = Database.paletteDatabase.GetPaletteData("EngineBatteryColors").colors[0];
            battery.GetComponent<RageSpline>().RefreshMesh();
        } else {
            battery.GetComponent<RageSpline>().fillColor1 = Database.paletteDatabase.GetPaletteData("EngineBatteryColors").colors[1];
            battery.GetComponent<RageSpline>().RefreshMesh();
        }
		originalBatteryColor = battery.GetComponent<RageSpline>().fillColor1;
	}
	
	/// <summary>
	/// Adds a new OilTankMeter to each oilStick not nested in another oilStick and returns the last
	/// one. Each call adds further components, and ShowEngine calls it only on first show.
	/// </summary>
	private OilTankMeter SetupOilTankMeter() {
		OilTankMeter m = null;
		foreach (Transform t in _gameObject.GetComponentsInChildren<Transform>()) {
			if (t.name.Equals("oilStick") && !t.parent.name.Contains("oilStick")){
				m = t.gameObject.AddComponent<OilTankMeter>();
			}
		}
		return m;
	}
	
	/// <summary>
	/// Takes the last transform whose name contains nameOfTank and returns the first
	/// CoolerTankMeter on it or below it.
	/// </summary>
	private CoolerTankMeter GetCoolerTank(string nameOfTank) {
		GameObject tank = null;
		foreach (Transform t in _gameObject.GetComponentsInChildren<Transform>()) {
			if (t.name.Contains(nameOfTank)){
				tank = t.gameObject;
			}
		}
		return tank.GetComponentInChildren<CoolerTankMeter>();
	}
	
	/// <summary>
	/// Same lookup as GetCoolerTank, returning a WasherTankMeter.
	/// </summary>
	private WasherTankMeter GetWasherTank(string nameOfTank) {
		GameObject tank = null;
		foreach (Transform t in _gameObject.GetComponentsInChildren<Transform>()) {
			if (t.name.Contains(nameOfTank)){
				tank = t.gameObject;
			}
		}
		return tank.GetComponentInChildren<WasherTankMeter>();
	}
	
	public void SetCoolerTankStartValue(float f) {
		coolerTankMeter.SetStartValue(f);
	}
	
	/// <summary>
	/// Each call adds one frame's worth of fluid and passes the new level to the meter.
	/// </summary>
	public void FillCoolerTank() {
		coolerTankMeter.UpdateMeter(RefillCoolerTank());
	}
	
	public void FillWasherTank() {
		washerTankMeter.UpdateMeter(RefillWasherTank());
	}
	
	public void FillOilTank() {
		oilTankMeter.SetToValue(RefillOilTank());
	}

	/// <summary>
	/// Picks the tank by case-sensitive substring, checked in the order cool, wash, oil; a type
	/// that matches none does nothing.
	/// </summary>
	public void FillThisTank(string tankType) {
		if (tankType.Contains("cool")) {
			FillCoolerTank();
		} else if (tankType.Contains("wash")) {
			FillWasherTank();
		} else if (tankType.Contains("oil")) {
			FillOilTank();
		}
	}
	
	/// <summary>
	/// Adds 0.25 units per second of smoothed frame time. From empty, the level passes 0.67 after
	/// about 2.7 s of pouring and reaches the cap of 1 after 4 s. FixOil is called on each call
	/// above 0.67, but its flag lets only the first call report.
	/// </summary>
	public float RefillOilTank() {
		float speed = 0.25f;
		oilTankAmount += speed * Time.smoothDeltaTime;
		if (oilTankAmount > 0.67f) {
			FixOil(GetRecalculatedPositionOf("oilLid"));
		}
		if (oilTankAmount > 1) {
			oilTankAmount = 1;
		}
		return oilTankAmount;
	}
	
	public float GetAmountOfCoolerWaterInTank() {
		return coolerTankAmount;
	}
		
	/// <summary>
	/// Same rate and threshold as RefillOilTank, reporting through FixCooler.
	/// </summary>
	public float RefillCoolerTank() {
		float speed = 0.25f;
		coolerTankAmount += speed * Time.smoothDeltaTime;
		if (coolerTankAmount > 0.67f) {
			FixCooler(GetRecalculatedPositionOf("coolerLid"));
		}
		if (coolerTankAmount > 1) {
			coolerTankAmount = 1;
		}
		return coolerTankAmount;
	}
	
	/// <summary>
	/// The threshold is tested before adding, so the fix is reported on the call after the level
	/// first passes 0.67. Reaching the cap of 1 also calls FixWasher.
	/// </summary>
	public float RefillWasherTank() {
		float speed = 0.25f;
		if (washerTankAmount > 0.67f) {
			FixWasher(GetRecalculatedPositionOf("WasherFluidWater"));
		}
		washerTankAmount += speed * Time.smoothDeltaTime;
		if (washerTankAmount > 1) {
			washerTankAmount = 1;
			FixWasher(GetRecalculatedPositionOf("WasherFluidWater"));
		}
		return washerTankAmount;
	}
	
	/// <summary>
	/// Builds the fix report position from the x and y of the first child named exactly objectName,
	/// with z set to the camera's z plus 50. With no match, x and y stay 0.
	/// </summary>
	private Vector3 GetRecalculatedPositionOf(string objectName) {
		Vector3 f = Vector3.zero;
		f.z = Camera.main.transform.position.z + 50;
		foreach (Transform t in _gameObject.GetComponentsInChildren<Transform>()) {
			if(t.name == objectName){
				f.x = t.position.x;
				f.y = t.position.y;
				break;
			}
		}
		return f;
	}

	/// <summary>
	/// Adds a box collider to each direct child if one is missing, and sizes it 300 by 300 by 1,
	/// centered 100 units along local z.
	/// </summary>
	private void CreateBoxColliderForEnginePosition(GameObject g) {
        for (int i = 0; i < g.transform.GetChildCount(); i++) {
            Transform t = g.transform.GetChild(i);
            if(t.gameObject.GetComponent<BoxCollider>() == null) {
                t.gameObject.AddComponent<BoxCollider>();
            }
            
			BoxCollider c1 = t.gameObject.GetComponent<BoxCollider>();
			c1.size = new Vector3(ENGINE_SCENE_DEPTH, ENGINE_SCENE_DEPTH, 1);
			c1.center = new Vector3(0, 0, 100);
			c1.transform.position = t.position;
			
			c1.transform.parent = t;
		}
	}
	
	/// <summary>
	/// Fan slots always get a new 200 by 200 by 1 collider, centered 100 units along local z.
	/// </summary>
	private void CreateBoxColliderForFanPosition(GameObject g) {
        for (int i = 0; i < g.transform.GetChildCount(); i++) {
            Transform t = g.transform.GetChild(i);
            BoxCollider c = t.gameObject.AddComponent<BoxCollider>();

            c.size = new Vector3(200, 200, 1);
            c.center = new Vector3(0, 0, 100);
			c.transform.position = t.position;
			
			c.transform.parent = t;
		}
	}
	
	/// <summary>
	/// Switches every renderer under the engine, including the positions parented in Awake but not
	/// the separately instantiated collider and smoke objects.
	/// </summary>
	private void SetRenderersTo(bool boolean) {
		foreach(Renderer r in _gameObject.GetComponentsInChildren<Renderer>())
			r.enabled = boolean;
	}
	
    /* BEGIN - EXTERNAL API */
	public void StartEngineScene() {
		// hasStartedScene makes this run once per Engine instance; FadeInGame destroys the
		// instance on exit.
		if (!hasStartedScene) {

			hasStartedScene = true;
			
			TransitionEventManager.Instance.ThrowTransitionEvent(TransitionStatus.began, SceneManager.GetCurrentSceneName(), ENGINE_SCENE_NAME);
			UpdateScenePosition();
			TransitionManager.isTransitioning = true;
			SceneManager.CURRENT_VERTICAL_SCENE = 1;
			isInTransition = true;
			// Camera state is saved now and put back in ShowEngine before the camera is moved into
			// the bay.
			savedCameraPosition = Camera.main.transform.position;
			savedCameraOrtoSize = Camera.main.orthographicSize;
			// This is 1.34 s, just over the 1.337 s fade below, so ShowEngine runs only after the
			// fade has finished.
			float time = .67f * 2;
			FadeScreen.Fade(0, 1, 1.337f, Camera.main.transform.position.z + 1);
			FadeScreen.UpdatePosition();
			
			// TransitionManager.isTransitioning, set above, stays true through entry; only
			// EngineSceneTransitionCompleted, started from HideEngine, sets it false.
			StartCoroutine(FadeInEngine(time, 0.667f));
		}
	}

	/// <summary>
	/// Returns at once when no Engine has run Awake. Otherwise it shows or hides the first child
	/// renderer of the first transform named fanbelt.
	/// </summary>
	public static void SetFanBeltTo(bool boolean) {
		if(_gameObject == null)
			return;
	
        foreach (Transform t in Engine.GetEngineGameObject().GetComponentsInChildren<Transform>()) {
            if (t.name == "fanbelt") {
				t.GetChild(0).gameObject.renderer.enabled = boolean;
				break;
			}
		}
	}
	
	/// <summary>
	/// Returns the first FrontWheelPosition under the Car object, raised 100 units, at the camera's
	/// current z.
	/// </summary>
	private Vector3 GetFocalPointFromWheel() {
		GameObject carGameObject = GameObject.Find("Car");
		Transform wheel = null;
        foreach (Transform t in carGameObject.GetComponentsInChildren<Transform>()) {
            if (t.gameObject.name.Contains("FrontWheelPosition")) {
                wheel = t;
                break;
            }
        }
		return new Vector3(wheel.position.x, wheel.position.y + 100, Camera.main.transform.position.z);
	}
	
    /// <summary>
    /// Only starts EndCogs, which waits for the given time and does nothing else.
    /// </summary>
    public void CameraFocus(Vector3 focalPoint, float time) {
        StartCoroutine(EndCogs(time));
    }
	
	/// <summary>
	/// Configures the first RotateAnimationOnStartStop under the engine slot. It shakes with
	/// shakingPart2 only while engineReallyIsBroken, within ±0.11 and with a 0.01 vibrate timer.
	/// </summary>
	public void DoubleShakeEngineDependingOnIssueState() {
		
		enginePositions.GetComponentInChildren<RotateAnimationOnStartStop>().shakingPart2 = engineReallyIsBroken;
		enginePositions.GetComponentInChildren<RotateAnimationOnStartStop>().min = -0.11f;
		enginePositions.GetComponentInChildren<RotateAnimationOnStartStop>().max = 0.11f;
		enginePositions.GetComponentInChildren<RotateAnimationOnStartStop>().vibrateTimerLegacy = .01f;
	}
	/// <summary>
	/// Returns when the fan has no such component. Otherwise shakingPart2 is turned off and
	/// back-and-forth shaking follows fanReallyIsBroken.
	/// </summary>
	public void DoubleShakeFanDependingOnIssueState() {
		
		if (fanPositions.GetComponentInChildren<RotateAnimationOnStartStop>() == null) return;
		fanPositions.GetComponentInChildren<RotateAnimationOnStartStop>().shakingPart2 = false;
		fanPositions.GetComponentInChildren<RotateAnimationOnStartStop>().shakingFanBackAndForth = fanReallyIsBroken;
	}
	
	private IEnumerator EndCogs(float t) {
		yield return new WaitForSeconds(t);
	}

    private void UnFocus(Vector3 focalPoint, float firstHalf, float secondHalf) {
		StartCoroutine(FadeInGame(firstHalf, secondHalf));
	}
	
	/// <summary>
	/// Exit sequence: fade out over delayTime, hide the bay and move the camera back by the
	/// distance ShowEngine moved it, then fade in over fadeTime and destroy the Engine 0.1 s before
	/// that fade ends. With the 1.337 s halves from ExitEngineScene, the object goes after 2.574 s.
	/// </summary>
	private IEnumerator FadeInGame(float delayTime, float fadeTime) {
        FadeScreen.Fade(0, 1, delayTime, Camera.main.transform.position.z + 1);
		FadeScreen.UpdatePosition();
		
		yield return new WaitForSeconds(delayTime);
		HideEngine(fadeTime);
		StopSmoke();
		Camera.main.transform.Translate(0, 0, SceneManager.SCENES_OFFSET_VERTICAL + ENGINE_SCENE_DEPTH);
		FadeScreen.Fade(1, 0, fadeTime, Camera.main.transform.position.z + 1);
        FadeScreen.UpdatePosition();
        yield return new WaitForSeconds(fadeTime - 0.1f);
        // HideEngine's routine that resets the vertical scene is cut off by this Destroy.
        SceneManager.CURRENT_VERTICAL_SCENE = SceneManager.NO_SCENE;
        Destroy(gameObject);

        // This line still runs after Destroy, because Unity removes the object at the end of the
        // frame.
        TransitionEventManager.Instance.ThrowTransitionEvent(TransitionStatus.ended, ENGINE_SCENE_NAME, SceneManager.GetCurrentSceneName());
	}

	/// <summary>
	/// Strips Unity's (Clone) suffix, so petrolSmallENGINE(Clone) becomes petrolSmallENGINE. It
	/// then loads that prefab from EngineScene/FinishedPrefabs and puts it in the first
	/// enginePosition slot, destroying whatever was there. The clone is always marked as dropped
	/// through EnginePart.
	/// </summary>
	public static void PlaceEngine(string eName) { //Update incase engine is currently placed, this prevents the world to create another engine inside the enginescene.
		string s = eName;
		if (s.Contains("(Clone)")) { //Unity add this to the name when you instantiate, this must be removed.
			s = s.Replace("(Clone)", string.Empty);
		}  
		
		// The name is processed first, but nothing is instantiated while no Engine exists.
		if (GetEngineGameObject() == null)
			return;

        string prefabName = "EngineScene/FinishedPrefabs/" + s;
        GameObject engineClone = (GameObject)Instantiate(Resources.Load(prefabName));
        

		foreach (Transform t in GetEngineGameObject().GetComponentsInChildren<Transform>()) {
			if (t.name.Contains("enginePosition")) {
				if (t.GetChildCount() != 0) {
					Destroy(t.GetChild(0).gameObject);						
				}
				// If no enginePosition is found, the clone stays unparented where the prefab put
				// it.
				engineClone.transform.position = t.position;
                engineClone.transform.parent = t;
				
				break;
			}
        }

		if(engineClone.GetComponent<EnginePart>() == null) {
            engineClone.AddComponent<EnginePart>();
		}
		engineClone.GetComponent<EnginePart>().SetDroppedTo(true);
	}
	
	/// <summary>
	/// Places the fan the same way PlaceEngine places the engine, using the fanPosition slot, but
	/// returns the clone and falls back to hypnoFAN when the named prefab cannot be instantiated.
	/// </summary>
	public static GameObject PlaceFan(string fName) {
		
		string s = fName;
		if (s.Contains("(Clone)")) { //Unity add this to the name when you instantiate, this must be removed.
			s = s.Replace("(Clone)", string.Empty);
		}  

        if (GetEngineGameObject() == null)
            return null;
		
        string prefabName = "EngineScene/FinishedPrefabs/" + s;
		GameObject fanClone = null;
		try{
        	fanClone = (GameObject)Instantiate(Resources.Load(prefabName));
		} catch(System.Exception) {
			prefabName = prefabName.Replace(s, string.Empty);
			prefabName += "hypnoFAN";
			fanClone = (GameObject)Instantiate(Resources.Load(prefabName));
		}
        

        foreach (Transform t in GetEngineGameObject().GetComponentsInChildren<Transform>()) {
            if (t.name.Contains("fanPosition")) {
                if (t.GetChildCount() != 0) {
                    Destroy(t.GetChild(0).gameObject);
                }
                fanClone.transform.position = t.position;
                fanClone.transform.parent = t;

                break;
            }
        }

        if (fanClone.GetComponent<EnginePart>() == null) {
            fanClone.AddComponent<EnginePart>();
		}
        fanClone.GetComponent<EnginePart>().SetDroppedTo(true);

		return fanClone;
	}

	/// <summary>
	/// Entry sequence after the screen has faded out: play the sound, wait delayTime, build and
	/// show the bay, then fade in over fadeTime and throw the ended event. isInTransition clears
	/// after fadeTime through TransitionComplet.
	/// </summary>
	private IEnumerator FadeInEngine(float delayTime, float fadeTime) {
		
		SoundManager.Instance.PlaySoundAtPoint("Allmant/Oppna_motorhuv", 1);
		
		yield return new WaitForSeconds(delayTime);
		ShowEngine();
		StartCoroutine(TransitionComplet(fadeTime));
		// The fade is 0.01 s shorter than the wait below, so it is done before the ended event is
		// thrown.
		FadeScreen.Fade(1, 0, fadeTime - .01f, Camera.main.transform.position.z + 1);
		FadeScreen.UpdatePosition();
		yield return new WaitForSeconds(fadeTime);

        TransitionEventManager.Instance.ThrowTransitionEvent(TransitionStatus.ended, SceneManager.GetCurrentSceneName(), ENGINE_SCENE_NAME);
    }

	private IEnumerator TransitionComplet(float time) {
        yield return new WaitForSeconds(time);
        isInTransition = false;
	}
	
	/// <summary>
	/// Started only from HideEngine; it puts the vertical scene back to 0 and ends the global
	/// transition.
	/// </summary>
	private IEnumerator EngineSceneTransitionCompleted(float time) {
        yield return new WaitForSeconds(time);
		TransitionManager.isTransitioning = false;
		SceneManager.CURRENT_VERTICAL_SCENE = 0;
	}
	
	private float CalcScale() {
		float topPoint = -7777;
		float bottpmPoint = 7777;
		foreach (Renderer r in _gameObject.GetComponentsInChildren<Renderer>()) {
			if(topPoint < r.bounds.max.y)
				topPoint = r.bounds.max.y;
			if(bottpmPoint > r.bounds.min.y)
				bottpmPoint = r.bounds.min.y;
		}
		float sceneY = topPoint - bottpmPoint;
		float reseY = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height)).y - Camera.main.ScreenToWorldPoint(new Vector2(0, 0)).y;
		return reseY / sceneY;
	}
	
	/// <summary>
	/// Turns a tool name into a tank prefix, so washerCanTOOL(Clone) becomes washer and oilCanTOOL
	/// becomes oil. A washerFluidLid-style match closes with the washer sound, and a plain
	/// oilLid-style match closes silently here. Both kinds pass prefix plus CAP to
	/// UnEnableCapCollider.
	/// </summary>
	public void CloseMyLid(GameObject gObj) {
		string name = gObj.name.Replace("CanTOOL", string.Empty).Replace("(Clone)", string.Empty);
        foreach (Transform t in _gameObject.GetComponentsInChildren<Transform>()) {
            if (t.name.Contains("Lid")) {
                if (t.name == name + "FluidLid") {
                    iTween.RotateTo(t.gameObject, iTween.Hash(
						"rotation", new Vector3(0, 0, 0), 
						"time", .337f,
						"easetype", iTween.EaseType.easeOutSine));
					SoundManager.Instance.PlaySoundAtPoint("Motorrummet/Washer_liquid_lid_close", 1);
					UnEnableCapCollider(name + "CAP");
                } else {
					if (t.name == name + "Lid") {
						iTween.RotateTo(t.gameObject, iTween.Hash(
							"rotation", new Vector3(0, 0, 0),
							"time", .337f,
							"easetype", iTween.EaseType.easeOutSine));
						UnEnableCapCollider(name + "CAP");
					} else if (t.name == name + "Lid") {
						iTween.RotateTo(t.gameObject, iTween.Hash(
							"rotation", new Vector3(0, 0, 0),
							"time", .337f,
							"easetype", iTween.EaseType.easeOutSine));
						UnEnableCapCollider(name + "CAP");
					}
					// Evaluated for every Lid transform outside the FluidLid match; the sound
					// plays whenever the coolerCAP or oilCAP collider is disabled at that moment.
					if(!IsThisLidColliderEnabled("coolerCAP") || !IsThisLidColliderEnabled("oilCAP")) {
						SoundManager.Instance.PlaySoundAtPoint("Allmant/Stanga_tanklock", 1);
					}
				}
            }
        }
	}
	
	/// <summary>
	/// Rotates every Lid transform back to z 0 over 0.337 s, with no sounds or collider changes.
	/// </summary>
	public void CloseAllLids() {
		foreach (Transform t in _gameObject.GetComponentsInChildren<Transform>()) {
			if (t.name.Contains("Lid")) {
				iTween.RotateTo(t.gameObject, iTween.Hash(
					"rotation", new Vector3(0, 0, 0),
					"time", .337f,
					"easetype", iTween.EaseType.easeOutSine));
			}
		}
	}

	/// <summary>
	/// Returns the enabled state of the first collider under engineColliders with that exact name,
	/// or false when none matches.
	/// </summary>
	private bool IsThisLidColliderEnabled(string objName) {
        bool retBool = false;

        foreach (Collider c in engineColliders.gameObject.GetComponentsInChildren<Collider>()) {
            if (c.name.Equals(objName)) {
                retBool = c.enabled;
                break;
            }
        }

        return retBool;
	}

    /// <summary>
    /// Re-enables every engine collider first, so only the named cap ends up disabled, while
    /// FILLAREA colliders whose names contain capName stay enabled. It then opens, with a sound,
    /// each transform whose name contains both capName and Lid.
    /// </summary>
    public void UnEnableCapCollider(string capName) {
		if (engineColliders == null) return;

        foreach (Collider c in engineColliders.gameObject.GetComponentsInChildren<Collider>()) {
			c.enabled = true;
        }
		foreach (Collider c in engineColliders.gameObject.GetComponentsInChildren<Collider>()) {
			if(c.gameObject.name.Contains(capName) && !c.transform.name.Contains("FILLAREA"))
				c.enabled = false;
		}
		
        foreach (Transform t in _gameObject.GetComponentsInChildren<Transform>()) {
            if (t.name.Contains(capName)) {
                if (t.name.Contains("Lid")) {
					OpenLid(t.gameObject);
					if(t.name == "washerFluidLid")
						SoundManager.Instance.PlaySoundAtPoint("Motorrummet/Washer_liquid_lid_open", 1);
					else
						SoundManager.Instance.PlaySoundAtPoint("Allmant/Oppna_tanklock", 1);
				}
            }
		}
	}
	
	/// <summary>
	/// Same as UnEnableCapCollider, except the other colliders are not re-enabled first, so caps
	/// disabled earlier stay disabled.
	/// </summary>
	public void UnEnableOnlyThisCapCollider(string capName) {
		if (engineColliders == null) return;

		foreach (Collider c in engineColliders.gameObject.GetComponentsInChildren<Collider>()) {
			if(c.gameObject.name.Contains(capName) && !c.transform.name.Contains("FILLAREA"))
				c.enabled = false;
		}
		
        foreach (Transform t in _gameObject.GetComponentsInChildren<Transform>()) {
            if (t.name.Contains(capName) && t.name.Contains("Lid")) {
                    OpenLid(t.gameObject);
					if(t.name == "washerFluidLid")
						SoundManager.Instance.PlaySoundAtPoint("Motorrummet/Washer_liquid_lid_open", 1);
					else
						SoundManager.Instance.PlaySoundAtPoint("Allmant/Oppna_tanklock", 1);
            } 
		}
	}
	
	/// <summary>
	/// Swings the lid to z -90 with a bounce over 0.337 s.
	/// </summary>
	public void OpenLid(GameObject g) {
		if (g.transform.rotation.eulerAngles != new Vector3(0, 0, -90)) {
			iTween.RotateTo(g, iTween.Hash(
				"rotation", new Vector3(0, 0, -90),
				"time", .337f,
				"easetype", iTween.EaseType.easeOutBounce));
		}
	}


	/// <summary>
	/// Order matters: camera state is restored before the translate, the oil meter exists before
	/// SetEngineProperties, and bubbles are moved near the camera only after it has moved. One-time
	/// setup (meter, key script, tools) runs on first show only; issues and parts are reloaded
	/// every time.
	/// </summary>
	private void ShowEngine() {
		Camera.main.orthographicSize = savedCameraOrtoSize;
		Camera.main.transform.position = savedCameraPosition;
		SetupExitButton();
		if (!inited) {
			oilTankMeter = SetupOilTankMeter();
			SetEngineProperties();
			AddEngineScripts();
            AddTools();
		} else {
			SetEngineProperties();
		}
		canUseTools = true;
		// Undone by the opposite Translate in FadeInGame.
		Camera.main.transform.Translate(0, 0, -SceneManager.SCENES_OFFSET_VERTICAL - ENGINE_SCENE_DEPTH);
		SetRenderersTo(true);
        // Marker objects are hidden after SetRenderersTo(true) has turned everything on.
        SetAllRenderersNamedTo("pivot", false);
		SetAllRenderersNamedTo("junkPOS_", false);
		
		SetGameObjectsInThisCloseToCamera(engineIssueBubbles);
		
        inited = true;
	}

    /// <summary>
    /// Matches by substring and expects every match to have a renderer.
    /// </summary>
    private void SetAllRenderersNamedTo(string name, bool boolean) {
        foreach (Transform t in base.gameObject.GetComponentsInChildren<Transform>()) {
            if (t.name.Contains(name)) {
                t.gameObject.renderer.enabled = boolean;
            }
        }
    }

    private void AddScrollMenue() {
    }
	
	private void AddTools() {
		
	}
	
	private IEnumerator InitScrollMenu() {
		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// Uses the last transform named key, adds EngineStartKey to it once and caches its
	/// StartKeyBubbleLocation child, the position every Fix method reports from.
	/// </summary>
	private void AddEngineScripts() {
		GameObject k = null;
		foreach (Transform t in _gameObject.GetComponentsInChildren<Transform>()) {
            if (t.name.Equals("key")) {
                k = t.gameObject;
            }
		}
        if (k.GetComponent<EngineStartKey>() == null) {
            k.AddComponent<EngineStartKey>();
        }

        startKeyBubbleLocation = k.transform.FindChild("StartKeyBubbleLocation");
    }

    /// <summary>
    /// Chooses amount distinct junk positions and amount distinct prefab names by removing each
    /// pick from its list, then spawns one piece per position with its own junk bubble.
    /// junkPositions must have at least amount junkPOS children, and amount can be at most 15, the
    /// number of names.
    /// </summary>
    private void SpawnJunk(int amount) {
        List<Transform> transListForJunkSpawn = new List<Transform>();
        List<string> prefabNameList = new List<string>();
        List<Transform> junkTransformParts = new List<Transform>();
		
		List<string> junkTransformPartNames = new List<string>
		{
			"ballJUNK",
            "bananaskinJUNK",
			"bottleJUNK",
            "branchJUNK",
            "brickJUNK",
			"canJUNK",
            "flowerpotJUNK",
            "hatJUNK",
            "knighthelmetJUNK",
			"shoeJUNK",
            "stoneJUNK",
            "teacupJUNK",
            "teapotJUNK",
            "turtleshellJUNK",
            "weightJUNK"
		};
		
		// Only direct children of junkPositions are candidates.
		for(int i = 0; i < junkPositions.transform.childCount; i++) {
			Transform t = junkPositions.transform.GetChild(i);
			if(t.name.Contains("junkPOS")) {
				junkTransformParts.Add(t);
			}
		}
		
		Debug.Log("junkTransformPartNames.count: " + junkTransformPartNames.Count + " junkPositions.transform.childCount: " + junkPositions.transform.childCount);

        for (int i = 0; i < amount; i++) {
            transListForJunkSpawn.Add(junkTransformParts[Random.Range(0, junkTransformParts.Count)]);
            junkTransformParts.Remove(transListForJunkSpawn[transListForJunkSpawn.Count - 1]);
            
            //Add random junk from the list, trying to avoid duplicates
            prefabNameList.Add(junkTransformPartNames[Random.Range(0, junkTransformPartNames.Count)]);
            junkTransformPartNames.Remove(prefabNameList[prefabNameList.Count - 1]);
        }

        foreach (Transform pos in transListForJunkSpawn) {
			GameObject newJunk;
			// Names are used in pick order; the first entry is removed after each spawn, so index
			// 0 is always the next unused name.
			newJunk = (GameObject)Instantiate(Resources.Load("EngineScene/FinishedPrefabs/" + prefabNameList[0]));
			newJunk.transform.position = pos.position;
            newJunk.transform.parent = pos;
            EngineJunk j = newJunk.AddComponent<EngineJunk>();
			// The bubble is tracked in engineIssueBubbles so InitEngineIssues and OnDestroy clear
			// it, and it is parented to the junk so it moves with it.
			j.myEngineIssueBubble = CreateEngineJunkIssueBubble();
			j.myEngineIssueBubble.transform.position = newJunk.transform.position;
			engineIssueBubbles.Add(j.myEngineIssueBubble);
			j.myEngineIssueBubble.transform.parent = newJunk.transform;
			prefabNameList.RemoveAt(0);
		}
	}
	/// <summary>
	/// A new back button is created on every show and destroyed in HideEngine.
	/// </summary>
	private void SetupExitButton() {
		backButton = (GameObject)Instantiate(Resources.Load("backButton"));
	}
	
    /// <summary>
    /// Tools are disabled and the bay is hidden at once; the two coroutines reset the transition
    /// flags after the given time.
    /// </summary>
    private void HideEngine(float time) {
		if (backButton != null)
			Destroy(backButton);
        canUseTools = false;
		SetRenderersTo(false);

		RemoveTrash();

        StartCoroutine(TransitionComplet(time));
        StartCoroutine(EngineSceneTransitionCompleted(time));
    }
	
	/// <summary>
	/// The began event and the navigator call happen on every call. The fade out starts only when
	/// no transition is in progress, using 1.337 s for each half.
	/// </summary>
	public void ExitEngineScene() {
		TransitionEventManager.Instance.ThrowTransitionEvent(TransitionStatus.began, ENGINE_SCENE_NAME, SceneManager.GetCurrentSceneName());
        ZENVEFEN.Settings.navigatorMenu.ReturnFromEngineScene();

		if (!isInTransition) {
			isInTransition = true;
			UnFocus(GetFocalPointFromWheel(), 1.337f, 1.337f);
		}
	}

    /// <summary>
    /// Destroys objects created in Awake and elsewhere that are not children of the engine and
    /// would otherwise outlive it. engineColliders is static, so the object it refers to is
    /// destroyed for every user of the field.
    /// </summary>
    protected void OnDestroy() {

        if (pourColliders != null)
            Destroy(pourColliders);

        if (engineColliders != null)
            Destroy(engineColliders);

		if (engineSmoke != null)
			Destroy(engineSmoke);

		for (int i = 0; i < engineIssueBubbles.Count; i++)
			Destroy(engineIssueBubbles[i]);
    }
	
	private void RemoveTrash() {
	}
	
    private Transform _transform;
	/// <summary>
	/// Static, shared by all Engine instances and set by the latest Awake; the static placement
	/// methods rely on it.
	/// </summary>
	private static GameObject _gameObject;
    private Vector3 savedCameraPosition;
    private float savedCameraOrtoSize;
    private GameObject backButton;
	private GameObject batteryObject;
	private GameObject currentFan;
	/// <summary>
	/// True from StartEngineScene until the entry fade ends, and from exit until HideEngine's delay
	/// elapses; ExitEngineScene checks it.
	/// </summary>
	public bool isInTransition;
	/// <summary>
	/// False until the first ShowEngine has done its one-time setup.
	/// </summary>
	private bool inited = false;
    private Transform engineIndex;
    public static GameObject engineColliders = null;
    private GameObject enginePositions;
    private GameObject junkPositions;
    private static GameObject fanPositions;
	private CoolerTankMeter coolerTankMeter;
	private WasherTankMeter washerTankMeter;
	private OilTankMeter oilTankMeter;
	/// <summary>
	/// Tank levels run from 0 to 1, and 0.67 is the fix threshold in the Refill methods.
	/// </summary>
	private float coolerTankAmount;
	private float washerTankAmount;
	private float oilTankAmount;
	/// <summary>
	/// Countdowns consumed by SolveEngine and SolveFan.
	/// </summary>
	private float engineSolveTimer;
	private float fanSolveTimer;
	/// <summary>
	/// Set by SetBatteryTo; battery flashing toggles between this color and black.
	/// </summary>
	private Color originalBatteryColor;
	private Transform startKeyBubbleLocation;
    /// <summary>
    /// Each flag is set by InitEngineIssues and cleared by the matching Fix method, which reports
    /// to IssueManager only while it is set.
    /// </summary>
    public bool brokenFan;
    public bool brokenEngine;
    public bool brokenBattery;
	public bool brokenWasherTank;
	public bool brokenCoolerTank;
	public bool brokenOilTank;
    public bool brokenJunk;

    //Thoose are used by the Wrench tool, disable this bool to make wrenc pistol remove issues in engine!
    public bool engineReallyIsBroken;
    public bool fanReallyIsBroken;
    private Vector3 bubbleTailRotation;

    private GameObject pourColliders;

    public GameObject chargerTOOL;

    //This is because the OneFingerDragController can get the rib the Engine when draging a CanTool above the engine place, but when you wanna use Wrench Tool!
    //or any other tool to screw/unscrew something you don't really wanna drag the tool, this must be disabled when we use another tool than the CanTool!
    public bool canUseTools;
	
	private Transform toolBox;

	/// <summary>
	/// hypnoFAN is also the fallback prefab in PlaceFan.
	/// </summary>
	public static readonly string[] ENGINE_FAN_NAMES = new string[] {
		"celingFAN", "eightFAN", "fiveFAN", "fourFAN", "hypnoFAN", "knifeFAN", "treeFAN", "woodFAN"
	};
	
	public static readonly string[] ENGINE_NAMES = new string[] {
		"petrolSmallENGINE", "petrolMediumENGINE", "petrolBigENGINE", "petrolSuperENGINE", "electricSmallENGINE", "electricMediumENGINE", "electricBigENGINE", "electricSuperENGINE"
	};

    private GameObject engineSmoke;


    /// <summary>
    /// Holds both the issue bubbles and the junk bubbles; entries may already be destroyed after
    /// their solved animation.
    /// </summary>
    private List<GameObject> engineIssueBubbles;

    /// <summary>
    /// Read by FlashBatteryBlackInInterVall on each tick.
    /// </summary>
    private bool batteryIsSupposeToFlash;
	
	private bool hasStartedScene;
	
    private GameObject cogs;
    private GameObject scrollMenu;
}
