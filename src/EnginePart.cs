/*
 * Drives one draggable part or tool in the engine scene, classifying it by its game object name
 * into "ENGINE", "TOOL" or "FAN" and wiring a DragDropper for anything that is not ENGINE or FAN.
 * Drag events from the DragDropper carry the logic: pouring tools tilt, open a lid and switch
 * between a back and a front particle emitter, and a Charger snaps onto a "chargerPosition" slot
 * and starts a lamp sequence that Update steps through before marking the battery charged. A drop
 * that fails to place the object sends it falling off screen with iTween, whose "End" callback
 * spawns a fresh copy from Resources at the stored original position and destroys this one. Update
 * also watches engine.canUseTools to toggle every child collider, and engine events start or stop
 * fan rotation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZENVEFEN;
public class EnginePart : MonoBehaviour
{
	public const float PARTICLE_Z = 305.212f;
	/// <summary>
	/// World z that both particle emitters are pinned to, the negated scene vertical offset minus
	/// PARTICLE_Z; the cloned emitter sits 150 below it and the can throat 200 above it.
	/// </summary>
	private float forceFullPlacementOfParticleSystemZ = -SceneManager.SCENES_OFFSET_VERTICAL - PARTICLE_Z;

	/// <summary>
	/// The emitter whose name contains "(Clone)"; particleTransform is the other one. Both are
	/// reassigned while iterating emitters in TurnParticlesEmittingTo and the Emit methods.
	/// </summary>
	private Transform duplicatedToFront;
	private Transform particleTransform;
	private Transform throatOfCanTransform;
	private Transform toolBoxTransform;
	private Transform _transform;
	private GameObject _gameObject;
	private DragDropper dragDropper;
	private Engine engine;
	private ZENVEFEN.ScrollMenuItem menuItem;
	
	/// <summary>
	/// Set by Init from the object name, and stays empty when the name contains none of the
	/// keywords; OnEngineEvent compares it exactly while most other checks use Contains.
	/// </summary>
	string typen = string.Empty;
	public bool autoAttach;
	private bool isAttached;
	private bool inited;
	/// <summary>
	/// While true, Update counts fillTimer down and then calls engine.FillThisTank every frame; the
	/// Drag handler sets or clears it on each drag frame.
	/// </summary>
	private bool fillLean;
	private bool rotating;
	private bool vibrate;
	private bool vibDir;
	private Quaternion originalRotation;
	/// <summary>
	/// Gates the vibrate, rotate or reset-rotation block in Update: Drop sets it and PickUp clears
	/// it.
	/// </summary>
	private bool dropLean;
	string liquidType = string.Empty;

	Vector3 originalPosition;
	Vector3 originalLocalPosition;
	/// <summary>
	/// Handed to a respawned instance before its Start runs; Start treats Vector3.zero as not set,
	/// so a real stored position of exactly zero falls back to the transform's own position.
	/// </summary>
	Vector3 vector3UsedToSmoothLerpingToOriginalPosition = Vector3.zero;
	Vector3 localVector3UsedToSmoothLerpingToOriginalPosition = Vector3.zero;
	public void SetVector3UsedToSmoothLerpToOriginalPosition(Vector3 v3, Vector3 lv3)
	{
		vector3UsedToSmoothLerpingToOriginalPosition = v3;
		localVector3UsedToSmoothLerpingToOriginalPosition = lv3;
	}
	List<Vector3> history;
	/// <summary>
	/// Delay of 0.8 seconds before filling begins; it is reloaded whenever the filling condition is
	/// lost, so the tool must stay over the tank without interruption.
	/// </summary>
	float fillTimer = 0.8f;
	float vibrateTimer = 0.02f;
	/// <summary>
	/// batteryTimer is reloaded from batteryTimerLegacy (0.25 s) after each lamp step; loopTimes
	/// counts completed lamp cycles up to loopLegacy.
	/// </summary>
	float batteryTimer;
	float batteryTimerLegacy = 0.25f;
	int loopTimes = 0;
	int loopLegacy = 3;
	Color green;
	public float vibrateTimerLegacy = 0.02f;
	/// <summary>
	/// Absolute z rotation targets, in degrees, that the vibration alternates between.
	/// </summary>
	public float max = 0.03F;
	public float min = -0.11f;
	public iTween.EaseType aesTyp = iTween.EaseType.linear;
	/// <summary>
	/// Scale bounds shared by Inflate, Deflate and GetInflationRate, which maps localScale.x from
	/// 0.6..1.25 onto 0..1.
	/// </summary>
	public static float MAX_SCALE = 1.25f;
	public static float MIN_SCALE = 0.6f;

	private void Awake()
	{
		// Subscribed in Awake and removed in OnDestroy; an event that arrives before Init has set
		// typen matches neither branch.
		ZENVEFEN.EngineEventManager.Instance.EngineEvent += OnEngineEvent;
	}

	void OnEngineEvent(string evt)
	{
		// Matching is by substring, so a string containing both "Start" and "Stop" first sets
		// rotating and then clears it. Rotation only shows in Update while dropLean is true.
		if (evt.Contains("Start"))
		{
			if (typen == "FAN")
			{
				rotating = true;
			}
			else if (typen == "ENGINE")
			{
				
			}
		}
		if (evt.Contains("Stop"))
		{
			vibrate = false;
			rotating = false;
		}
	}

	private void Start()
	{
		_gameObject = gameObject;
		_transform = transform;
		originalRotation = _transform.rotation;
		toolBoxTransform = _transform.parent;

		// A respawned copy gets its resting position passed in, because by the time its Start runs
		// it is mid-tween and transform.position is not its resting spot.
		if (vector3UsedToSmoothLerpingToOriginalPosition == Vector3.zero)
			originalPosition = _transform.position;
		else
			originalPosition = vector3UsedToSmoothLerpingToOriginalPosition;

		if (localVector3UsedToSmoothLerpingToOriginalPosition == Vector3.zero)
			originalLocalPosition = _transform.localPosition;
		else
			originalLocalPosition = localVector3UsedToSmoothLerpingToOriginalPosition;

		// Init is public and may already have run; calling it twice would clone the particle
		// system a second time.
		if (!inited)
			Init();
		collider.isTrigger = true;
		// dragDropper was found or added by Init; only draggable objects listen to its events.
		if (!gameObject.name.Contains("ENGINE") && !gameObject.name.Contains("FAN"))
			dragDropper.onDragDropperEvent += OnDragDropperEvent;

		menuItem = GetComponent<ScrollMenuItem>();
		engine = GameObject.Find("EngineScene").GetComponent<Engine>();

		// The integer Range(0, 2) returns 0 or 1, so the first vibration flip goes either way.
		if (UnityEngine.Random.Range(0, 2) == 1)
		{
			vibDir = false;
		}
		else
		{
			vibDir = true;
		}

		// ENGINE and FAN objects lose any DragDropper, so they cannot be dragged.
		if (gameObject.name.Contains("ENGINE") || gameObject.name.Contains("FAN"))
		{
			if (gameObject.GetComponent<DragDropper>() != null)
				UnityEngine.Object.Destroy(gameObject.GetComponent<DragDropper>());
		}

		// The first transform in the hierarchy, this one included, whose name contains "throat";
		// it is null when none exists, and RotateToPuour moves it.
		throatOfCanTransform = FindSpeceficObjectInTransformNamed("throat");

		if (_gameObject.name.Contains("ChargerTOOL"))
			engine.chargerTOOL = _gameObject;

		// Seeding the last seen value makes AdjustColliders react only to later changes of
		// canUseTools.
		lastColliderBoolCheckup = engine.canUseTools;
		SetCollidersTo(engine.canUseTools);
	}
	/// <summary>
	/// GetComponentsInChildren includes the object itself and walks depth first, so a matching root
	/// wins over its children; returns null when nothing matches.
	/// </summary>
	private Transform FindSpeceficObjectInTransformNamed(string name)
	{
		Transform lookingForObject = null;
		foreach (Transform child in gameObject.GetComponentsInChildren<Transform>())
		{
			if (child.name.Contains(name))
			{
				lookingForObject = child;
				break;
			}
		}
		return lookingForObject;
	}
	/// <summary>
	/// Keeps the original emitter at the pinned z and places the clone 150 lower using the
	/// original's x and y; both transforms must already be assigned.
	/// </summary>
	private void ForcedParticlePlaceMent()
	{
		Vector3 pos = particleTransform.position;
		pos.z = forceFullPlacementOfParticleSystemZ;
		if (particleTransform.position != pos)
			particleTransform.position = new Vector3(pos.x, pos.y, forceFullPlacementOfParticleSystemZ);
		if (duplicatedToFront.position != pos)
			duplicatedToFront.position = new Vector3(pos.x, pos.y, forceFullPlacementOfParticleSystemZ - 150);
	}
	/// <summary>
	/// Z extent of all child renderer bounds; for renderers spanning z 10..40 and 25..60 it returns
	/// 60 - 10 = 50, and with no renderers it returns the sentinel difference -15555.4.
	/// </summary>
	private float CalcDeppthOfObject()
	{
		float min = 7777.7f;
		float max = -7777.7f;
		foreach (Renderer child in gameObject.GetComponentsInChildren<Renderer>())
		{
			if (child.bounds.min.z < min)
				min = child.bounds.min.z;
			if (child.bounds.max.z > max)
				max = child.bounds.max.z;
		}
		return max - min;
	}
	/// <summary>
	/// When turning on, each emitter is pinned, pre-simulated for 0.005 s from a restart and played
	/// looping; when turning off, looping is cleared and it stops.
	/// </summary>
	private void TurnParticlesEmittingTo(bool boolean)
	{
		foreach (ParticleSystem child in gameObject.GetComponentsInChildren<ParticleSystem>())
		{
			if (child.gameObject.name.Contains("(Clone)"))
			{
				duplicatedToFront = child.transform;
			}
			else
				particleTransform = child.transform;
			if (boolean)
			{
				ForcedParticlePlaceMent();
				child.Simulate(0.005f, true);
				child.loop = boolean;
				child.Play();
			}
			else
			{
				child.loop = boolean;
				child.Stop();
			}
		}
	}
	/// <summary>
	/// Instantiate appends "(Clone)" to the copy's name, which is how the other methods tell the
	/// front emitter from the back one; the copy shares the original's parent.
	/// </summary>
	private void CreateAdditionalParticleSystemFromOriginal()
	{
		GameObject duplicated = null;
		ParticleSystem original = gameObject.GetComponentInChildren<ParticleSystem>();
		duplicated = UnityEngine.Object.Instantiate(original.gameObject) as GameObject;
		duplicated.transform.parent = original.transform.parent;
	}
	/// <summary>
	/// Name checks run in the order ENGINE, TOOL, FAN, so a name containing both "ENGINE" and
	/// "TOOL" becomes ENGINE.
	/// </summary>
	public void Init()
	{
		if (gameObject.name.Contains("ENGINE"))
			typen = "ENGINE";
		else if (gameObject.name.Contains("TOOL"))
		{
			typen = "TOOL";
			// Only pouring tools, neither Charger nor wrench, get the extra emitter, and they
			// start with all emitters stopped.
			if (!gameObject.name.Contains("Charger") && !gameObject.name.Contains("wrench"))
			{
				CreateAdditionalParticleSystemFromOriginal();
				TurnParticlesEmittingTo(false);
			}
			else
			{
			}
		}
		else if (gameObject.name.Contains("FAN"))
			typen = "FAN";
		else
			;

		dragDropper = GetComponent<DragDropper>();
		if (dragDropper == null)
		{
			if (!typen.Contains("ENGINE") && !typen.Contains("FAN"))
			{
				dragDropper = gameObject.AddComponent<DragDropper>();
			}
			else if (dragDropper != null)
				UnityEngine.Object.Destroy(dragDropper);
		}
		// With no argument PlaceOnCar matches any hit whose name contains "nothing".
		if (autoAttach)
			PlaceOnCar("nothing");
		inited = true;
	}
	/// <summary>
	/// Keeps at most the 7 most recent positions, dropping the oldest first.
	/// </summary>
	private void UpdateHistory(Vector3 p)
	{
		if (history == null)
			history = new List<Vector3>();
		history.Add(p);
		if (history.Count > 7)
			history.RemoveAt(0);
	}
	public void OnDragDropperEvent(DragDropEvent _event, Vector3 position)
	{
		switch (_event)
		{
			case DragDropEvent.PickUp:
				dropLean = false;
				if (isAttached)
				{
					// Attached ENGINE or FAN parts ignore pickup and stay attached.
					if (typen.Contains("ENGINE") || typen.Contains("FAN"))
						return;

					SoundManager.Instance.StopSound("Motorrummet/Battery_fill_loop");
					RemoveFromCar();
					transform.localScale = Vector3.one;
					// Resets scale and moves the part in front of the camera: z = camera z + half
					// the collider depth + 50.
					transform.position = new Vector3(transform.position.x, transform.position.y, Camera.main.transform.position.z + collider.bounds.extents.z + 50);
				}
				break;
			case DragDropEvent.Drag:
				// Each drag frame of a pouring tool opens its lid once, tilts it once it is above
				// the bottom 10% of the screen, and then picks an emitter.
				if (typen == "TOOL" && !gameObject.name.Contains("Charger") && !gameObject.name.Contains("wrench"))
				{
					engine.SetPourCollidersTo(true);
					OpenLidConnectedToThisObject();
					if (IsAboveChasi())
					{
						RotateToPuour();
					}
					// True only above 40% of screen height with no PourColliders child under the
					// object; with a 1000 px screen an object at y 300 gives false, so the front
					// emitter plays and filling is reset.
					if (IsNotOnPourColliders())
					{
						
						currentFront = false;
						currentBack = true;
						if (IsFilling())
							fillLean = true;
						else
						{
							fillLean = false;
							fillTimer = 0.8f;
						}
					}
					else{
						currentFront = true;
						currentBack = false;
						fillLean = false;
						fillTimer = 0.8f;
					}
				}
				else if (gameObject.name.Contains("Charger"))
				{
					// Every drag frame reloads the lamp timer and tries to snap onto the charger
					// slot; on success the DragDropper is destroyed, so the charger can no longer
					// be moved.
					batteryTimer = batteryTimerLegacy;
					
					if (PlaceOnCar("chargerPosition"))
					{
						UnityEngine.Object.Destroy(dragDropper);
					}
				}
				break;
			case DragDropEvent.Drop:
				dropLean = true;
				if (gameObject.name.Contains("Charger"))
				{
						// The nested brace-less ifs mean placement and falling off only happen for
						// objects without a ScrollMenuItem.
						if (menuItem == null)
						if (!PlaceOnCar("chargerPosition"))
						FallOffScreenAndRemove();
				}
				else
				{
					if (menuItem == null)
					if (!PlaceOnCar())
					{
						SoundManager.Instance.StopSound("Motorrummet/Fylla_pa_spolarvatska_loop");
						SoundManager.Instance.StopSound("Motorrummet/Fylla_pa_olja_loop");
						SoundManager.Instance.StopSound("Motorrummet/Fylla_pa_spolarvatska_loop");
						CloseMyLid();
						FallOffScreenAndRemove();
						dropLean = false;
					}
				}
				
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Ensures the 0.005 s pre-simulation runs once per emitter for this instance, not on every
	/// switch.
	/// </summary>
	bool preEmitFront = true;
	bool preEmitBack = true;

	/// <summary>
	/// Plays only the cloned emitter and stops the original.
	/// </summary>
	void EmitFronEmmiterOnly(bool boolean)
	{
		foreach (ParticleSystem child in gameObject.GetComponentsInChildren<ParticleSystem>())
		{
			if (child.gameObject.name.Contains("(Clone)"))
			{
				duplicatedToFront = child.transform;
				ForcedParticlePlaceMent();
				if (preEmitFront)
				{
					child.Simulate(0.005f, true);
					preEmitFront = false;
				}
				child.loop = boolean;
				child.Play();
			}
			else
			{
				particleTransform = child.transform;
				child.loop = boolean;
				child.Stop();
			}
		}
	}
	/// <summary>
	/// The reverse of EmitFronEmmiterOnly: the clone stops and the original plays.
	/// </summary>
	void EmitBackEmiterOnly(bool boolean)
	{
		foreach (ParticleSystem child in gameObject.GetComponentsInChildren<ParticleSystem>())
		{
			if (child.gameObject.name.Contains("(Clone)"))
			{
				duplicatedToFront = child.transform;
				ForcedParticlePlaceMent();
				child.loop = boolean;
				child.Stop();
			}
			else
			{
				particleTransform = child.transform;
				if (preEmitBack)
				{
					child.Simulate(0.005f, true);
					preEmitBack = false;
				}
				child.loop = boolean;
				child.Play();
			}
		}
	}

	public void SetDroppedTo(bool boolean)
	{
		dropLean = boolean;
	}
	bool IsNotOnPourColliders()
	{
		bool ret = false;
		// Screen y is in pixels from the bottom edge, so this tests the upper 60% of the screen.
		if (Camera.main.WorldToScreenPoint(transform.position).y > Screen.height * 0.4f)
		{
			bool found = false;
			RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(transform.position)));
			foreach (RaycastHit hit in hits)
			{
				if (hit.collider.transform.parent != null && hit.collider.transform.parent.name.Contains("PourColliders"))
				{
					found = true;
					break;
				}
			}
			ret = !found;
		}
		return ret;
	}

	bool IsAboveChasi()
	{
		return (Camera.main.WorldToScreenPoint(transform.position).y > Screen.height * 0.1f);
	}
	bool lastColliderBoolCheckup = false;
	/// <summary>
	/// Edge triggered: SetCollidersTo runs only when canUseTools differs from the last value seen,
	/// so colliders toggled elsewhere are not overwritten every frame.
	/// </summary>
	private void AdjustColliders()
	{
		if (engine != null)
		{
			if (engine.canUseTools)
			{
				if (lastColliderBoolCheckup != engine.canUseTools)
				{
					SetCollidersTo(true);
					lastColliderBoolCheckup = engine.canUseTools;
				}
			}
			else
			{
				if (lastColliderBoolCheckup != engine.canUseTools)
				{
					SetCollidersTo(false);
					lastColliderBoolCheckup = engine.canUseTools;
				}
			}
		}

	}
	/// <summary>
	/// One raycast per press: the latch sets on the first held frame. After release it unlatches
	/// once issueClickley drops below zero, so after a hit ClickAnim's 0.8 s cooldown counts down
	/// only while released, and without a hit the initial 0 unlatches within about two frames.
	/// </summary>
	private void BounchIfClickedIssueBubble()
	{
		if (Input.GetMouseButton(0))
		{
			if (!issueClicklean)
			{
				issueClicklean = true;
				var ray = UnityEngine.Camera.main.ScreenPointToRay(UnityEngine.Input.mousePosition);

				var hits = Physics.RaycastAll(ray, 1000);

				foreach (var hit in hits)
				{
					// A hit counts when the root object of its collider is named issueStr.
					if (hit.collider.transform.root != null)
					if (hit.collider.transform.root.gameObject.name == issueStr)
						{
							ClickIndicate();
							break;
						}
				}
			}
		}
		else
		{
			if (issueClicklean)
			{
				if (issueClickley < 0)
					issueClicklean = false;
				else
					issueClickley -= Time.deltaTime;
			}
		}

	}
	bool issueClicklean = false;
	float issueClickley;
	private void ClickIndicate()
	{
		StartCoroutine(ClickAnim());
	}
	/// <summary>
	/// Scales up 1.337 times over 0.337 s, waits 0.4 s, then eases back to the scale captured at
	/// the start.
	/// </summary>
	IEnumerator ClickAnim()
	{
		issueClickley = 0.8f;
		var oScale = transform.localScale;
		Holoville.HOTween.HOTween.To(transform, 0.337f, new Holoville.HOTween.TweenParms().Ease(Holoville.HOTween.EaseType.EaseInExpo).Prop("localScale", oScale * 1.337f));
		yield return new WaitForSeconds(0.4f);
		Holoville.HOTween.HOTween.To(transform, 0.337f, new Holoville.HOTween.TweenParms().Ease(Holoville.HOTween.EaseType.EaseOutExpo).Prop("localScale", oScale));
	}
	/// <summary>
	/// Order per frame: click pulse, collider sync, filling, charger lamps, motion, and then
	/// emitter switching.
	/// </summary>
	private void Update()
	{
		BounchIfClickedIssueBubble();
		AdjustColliders();
		if (fillLean)
		{
			// Once the timer goes negative, FillThisTank runs on every frame while fillLean stays
			// true.
			if (fillTimer < 0)
			{
				engine.FillThisTank(liquidType);
			}
			else
			{
				fillTimer -= Time.deltaTime;
			}
		}
		// Each 0.25 s tick lights one lamp in the order lamp3, lamp2, lamp1, and a tick with all
		// three null starts the next cycle. Three cycles of four ticks plus one final tick is 13
		// ticks, about 3.25 s, before all lamps are lit and charging ends.
		if (charging)
		{
			if (batteryTimer > 0)
			{
				batteryTimer -= Time.deltaTime;
			}
			else
			{
				if (loopTimes < loopLegacy)
				{
					if (lamp3 != null)
					{
						// Colour 0 of the "EngineBatteryColors" palette is the lit colour; each
						// shadow copies its lamp's colour.
						lamp3.fillColor1 = Database.paletteDatabase.GetPaletteData("EngineBatteryColors").colors[0];
						lamp3.RefreshMesh();
						shadow3.fillColor1 = lamp3.fillColor1;
						shadow3.RefreshMesh();
						lamp3 = null;
					}
					else if (lamp2 != null)
					{
						lamp2.fillColor1 = Database.paletteDatabase.GetPaletteData("EngineBatteryColors").colors[0];
						lamp2.RefreshMesh();
						shadow2.fillColor1 = lamp2.fillColor1;
						shadow2.RefreshMesh();
						lamp2 = null;
					}
					else if (lamp1 != null)
					{
						lamp1.fillColor1 = Database.paletteDatabase.GetPaletteData("EngineBatteryColors").colors[0];
						lamp1.RefreshMesh();
						shadow1.fillColor1 = lamp1.fillColor1;
						shadow1.RefreshMesh();
						lamp1 = null;
					}
					else
					{
						loopTimes++;

						// After the third cycle the lamps are not blanked again, so the next tick
						// falls into the finishing branch.
						if (loopTimes < loopLegacy)
						{
							foreach (Transform child in gameObject.GetComponentsInChildren<Transform>())
							{
								if (child.name.Contains("LAMP1"))
								{
									lamp1 = child.gameObject.GetComponent<RageSpline>();
									lamp1.fillColor1 = new Color(0, 0, 0, 0);
									lamp1.RefreshMesh();
									shadow1.fillColor1 = lamp1.fillColor1;
									shadow1.RefreshMesh();
								}
								else if (child.name.Contains("LAMP2"))
								{
									lamp2 = child.gameObject.GetComponent<RageSpline>();
									lamp2.fillColor1 = new Color(0, 0, 0, 0);
									lamp2.RefreshMesh();
									shadow2.fillColor1 = lamp2.fillColor1;
									shadow2.RefreshMesh();
								}
								else if (child.name.Contains("LAMP3"))
								{
									lamp3 = child.gameObject.GetComponent<RageSpline>();
									lamp3.fillColor1 = new Color(0, 0, 0, 0);
									lamp3.RefreshMesh();
									shadow3.fillColor1 = lamp3.fillColor1;
									shadow3.RefreshMesh();
								}
							}
						}
					}
					batteryTimer = batteryTimerLegacy;
				}
				else
				{

					foreach (Transform child in gameObject.GetComponentsInChildren<Transform>())
					{
						if (child.name.Contains("LAMP1"))
						{
							lamp1 = child.gameObject.GetComponent<RageSpline>();
							lamp1.fillColor1 = Database.paletteDatabase.GetPaletteData("EngineBatteryColors").colors[0];
							lamp1.RefreshMesh();
							shadow1.fillColor1 = lamp1.fillColor1;
							shadow1.RefreshMesh();
						}
						else if (child.name.Contains("LAMP2"))
						{
							lamp2 = child.gameObject.GetComponent<RageSpline>();
							lamp2.fillColor1 = Database.paletteDatabase.GetPaletteData("EngineBatteryColors").colors[0];
							lamp2.RefreshMesh();
							shadow2.fillColor1 = lamp2.fillColor1;
							shadow2.RefreshMesh();
						}
						else if (child.name.Contains("LAMP3"))
						{
							lamp3 = child.gameObject.GetComponent<RageSpline>();
							lamp3.fillColor1 = Database.paletteDatabase.GetPaletteData("EngineBatteryColors").colors[0];
							lamp3.RefreshMesh();
							shadow3.fillColor1 = lamp3.fillColor1;
							shadow3.RefreshMesh();
						}
					}
					loopTimes = 0;
					charging = false;
					// The charger falls off 1.337 s after the battery is marked charged.
					StartCoroutine(WaitForThisManySecondsThenFallOfScreen(1.337f));
					SetBatteryToFullyCharged();
				}
			}
		}
		// Vibration flips between the max and min rotation every vibrateTimerLegacy seconds;
		// otherwise a fan spins at 500 degrees per smoothed second, and anything else is forced
		// back to originalRotation every frame.
		if (dropLean)
		{
			if (vibrate)
			{
				if (vibrateTimer < 0)
				{
					vibDir = !vibDir;
					if (vibDir)
					{
						iTween.RotateTo(_gameObject, iTween.Hash("rotation", new Vector3(0, 0, max), "time", vibrateTimerLegacy, "easetype", aesTyp));
					}
					else
					{
						iTween.RotateTo(_gameObject, iTween.Hash("rotation", new Vector3(0, 0, min), "time", vibrateTimerLegacy, "easetype", aesTyp));
					}
					vibrateTimer = vibrateTimerLegacy;
				}
				else
				{
					vibrateTimer -= Time.deltaTime;
				}
			}
			else if (rotating)
			{
				_transform.Rotate(0, 0, Time.smoothDeltaTime * 500);
			}
			else
				_transform.rotation = originalRotation;
		}
		ParticleSystemLogic();
	}
	bool charging;
	RageSpline lamp1;
	RageSpline lamp2;
	RageSpline lamp3;
	RageSpline shadow1;
	RageSpline shadow2;
	RageSpline shadow3;
	IEnumerator WaitForThisManySecondsThenFallOfScreen(float time)
	{
		yield return new WaitForSeconds(time);
		FallOffScreenAndRemove();
	}
	bool lastFront;
	bool currentFront;
	bool currentBack;
	bool lastBack;
	/// <summary>
	/// Edge detection: an emitter switch happens only on the frame currentFront or currentBack
	/// turns true, and Drag always sets them as opposites, so crossing the pour boundary triggers
	/// one call.
	/// </summary>
	private void ParticleSystemLogic()
	{
		if (lastFront != currentFront && currentFront)
		{
			EmitFronEmmiterOnly(true);
			lastFront = currentFront;
		}
		else
			lastFront = currentFront;
		if (lastBack != currentBack && currentBack)
		{
			EmitBackEmiterOnly(true);
			lastBack = currentBack;
		}
		else
			lastBack = currentBack;

	}
	void SetBatteryToFullyCharged()
	{
		SoundManager.Instance.StopSound("Motorrummet/Battery_fill_loop");
		SoundManager.Instance.PlaySoundAtPoint("Motorrummet/Battery_fill_end", 1);
		engine.SetBatteryTo(true);
		engine.FixBattery();
	}
	/// <summary>
	/// Casts straight down up to 1000 units from the back emitter and reports filling when the
	/// first hit's name contains liquidType.
	/// </summary>
	bool IsFilling()
	{
		bool ret = false;
		if (particleTransform == null)
			return false;
		Ray r = new Ray(particleTransform.position, Vector3.down);
		RaycastHit hit;
		if (Physics.Raycast(r, out hit, 1000))
		{
			if (hit.collider.gameObject.name.Contains(liquidType))
			{
				ret = true;
			}
		}
		return ret;
	}
	/// <summary>
	/// Disables colliders so the object cannot be picked up mid-fall, then tweens it to y -2000
	/// over 1.337 s; iTween's oncomplete sends "End" to this object.
	/// </summary>
	private void FallOffScreenAndRemove()
	{
		fillLean = false;
		collider.enabled = false;
		SetCollidersTo(false);
		Vector3 pos = transform.position;
		pos.y = -2000f;
		iTween.MoveTo(gameObject, iTween.Hash("position", pos, "time", 1.337f, "easetype", iTween.EaseType.easeInSine, "oncomplete", "End"));
		#region rotation
		float flippy = 180;
		// Picks either a +180 or a -180 degree spin to run during the fall.
		if (UnityEngine.Random.Range(0, 2) == 1)
		{
			flippy = -180;
		}
		else
		{
			flippy = 180;
		}
		iTween.RotateTo(gameObject, iTween.Hash("z", _transform.rotation.eulerAngles.z + flippy, "time", 1.337f, "easetype", iTween.EaseType.easeInSine));
		#endregion
	}
	private void SetCollidersTo(bool boolean)
	{
		foreach (Collider child in _gameObject.GetComponentsInChildren<Collider>())
		{
			child.enabled = boolean;
		}
	}
	/// <summary>
	/// Spawns the replacement before destroying this object, so the toolbox slot is refilled.
	/// </summary>
	public void End()
	{
		CreateNewOriginalInstance();
		UnityEngine.Object.Destroy(gameObject);
	}
	private void CreateNewOriginalInstance()
	{

		// The prefab is loaded by this object's name, and every respawn copies the name
		// explicitly, which keeps the "(Clone)" suffix from accumulating and breaking the lookup.
		GameObject newInstanceFromOriginal = UnityEngine.Object.Instantiate(Resources.Load("EngineScene/FinishedPrefabs/" + gameObject.name)) as GameObject;
		newInstanceFromOriginal.name = gameObject.name;
		newInstanceFromOriginal.transform.position = originalPosition;
		newInstanceFromOriginal.transform.parent = toolBoxTransform;
		// localPosition is set after parenting, so it decides the final placement over the world
		// position set above.
		newInstanceFromOriginal.transform.localPosition = originalLocalPosition;
		vector3UsedToSmoothLerpingToOriginalPosition = newInstanceFromOriginal.transform.position;
		localVector3UsedToSmoothLerpingToOriginalPosition = newInstanceFromOriginal.transform.localPosition;
		newInstanceFromOriginal.GetComponent<EnginePart>().SetVector3UsedToSmoothLerpToOriginalPosition(vector3UsedToSmoothLerpingToOriginalPosition, localVector3UsedToSmoothLerpingToOriginalPosition);
		// Copying issueStr keeps the click pulse working on the respawned part.
		newInstanceFromOriginal.GetComponent<EnginePart>().issueStr = issueStr;



		LerpSmothlyToThisPosition(newInstanceFromOriginal.transform);
	}
	public void LerpSmothlyToThisPosition(Transform theNewInstance)
	{

		Vector3 position = theNewInstance.position;
		// The new instance starts 400 units below its resting height and eases up to it in 0.337
		// s.
		position.y = vector3UsedToSmoothLerpingToOriginalPosition.y - 400;
		theNewInstance.position = position;

		Holoville.HOTween.HOTween.To(theNewInstance, 0.337f, new Holoville.HOTween.TweenParms().Ease(Holoville.HOTween.EaseType.EaseOutExpo).Prop("position", vector3UsedToSmoothLerpingToOriginalPosition));
	}

	/// <summary>
	/// Name of a root object; clicks on that root make this part pulse.
	/// </summary>
	public string issueStr = string.Empty;

	bool openedLid;
	private void OpenLidConnectedToThisObject()
	{
		// Opens at most once per drag cycle, checking wash, oil and cool in that order; the flag
		// is set even when no keyword matches.
		if (!openedLid)
		{
			if (gameObject.name.Contains("wash"))
			{
				engine.UnEnableCapCollider("wash");
			}
			else if (gameObject.name.Contains("oil"))
			{
				engine.UnEnableCapCollider("oil");
			}
			else if (gameObject.name.Contains("cool"))
			{
				engine.UnEnableCapCollider("cool");
			}
			openedLid = true;
		}
	}
	private void CloseMyLid()
	{
		// Clearing the flag lets the next drag open the lid again.
		engine.CloseMyLid(gameObject);
		openedLid = false;
	}
	private void CloseAllLids()
	{
		if (openedLid)
		{
			engine.CloseAllLids();
			openedLid = false;
		}
	}
	bool pouring;
	private void RotateToPuour()
	{
		// The throat is pushed 200 above the particle z on every call, while the tilt, liquidType
		// and loop sound are applied only once until RotateToUnPour clears pouring. Tilt angles
		// are -160 for wash, -100 for oil and -180 for cool.
		Vector3 fix = throatOfCanTransform.position;
		throatOfCanTransform.position = new Vector3(fix.x, fix.y, forceFullPlacementOfParticleSystemZ + 200f);
		if (!pouring)
		{
			if (gameObject.name.Contains("wash"))
			{
				iTween.RotateTo(gameObject, iTween.Hash("rotation", new Vector3(0, 0, -160), "time", 0.337f, "easetype", iTween.EaseType.easeOutSine));
				// liquidType is the substring IsFilling looks for in the name of the object below
				// the emitter.
				liquidType = "wash";
				SoundManager.Instance.PlaySound("Motorrummet/Fylla_pa_spolarvatska_loop", true, 1);
			}
			else if (gameObject.name.Contains("oil"))
			{
				iTween.RotateTo(gameObject, iTween.Hash("rotation", new Vector3(0, 0, -100), "time", 0.337f, "easetype", iTween.EaseType.easeOutSine));
				liquidType = "oil";
				SoundManager.Instance.PlaySound("Motorrummet/Fylla_pa_olja_loop", true, 1);
			}
			else if (gameObject.name.Contains("cool"))
			{
				iTween.RotateTo(gameObject, iTween.Hash("rotation", new Vector3(0, 0, -180), "time", 0.337f, "easetype", iTween.EaseType.easeOutSine));
				liquidType = "cool";
				SoundManager.Instance.PlaySound("Motorrummet/Fylla_pa_spolarvatska_loop", true, 1);
			}
			pouring = true;
		}
	}
	private void RotateToUnPour()
	{
		// Returns the throat to local z 39, rotates upright, stops the matching loop sound and
		// stops both emitters.
		Vector3 fix = throatOfCanTransform.localPosition;
		throatOfCanTransform.localPosition = new Vector3(fix.x, fix.y, 39f);
		if (pouring)
		{
			if (gameObject.name.Contains("wash"))
			{
				iTween.RotateTo(gameObject, iTween.Hash("rotation", new Vector3(0, 0, 0), "time", 0.337f, "easetype", iTween.EaseType.easeOutSine));
				liquidType = "wash";
				SoundManager.Instance.StopSound("Motorrummet/Fylla_pa_spolarvatska_loop");
			}
			else if (gameObject.name.Contains("oil"))
			{
				iTween.RotateTo(gameObject, iTween.Hash("rotation", new Vector3(0, 0, 0), "time", 0.337f, "easetype", iTween.EaseType.easeOutSine));
				liquidType = "oil";
				SoundManager.Instance.StopSound("Motorrummet/Fylla_pa_olja_loop");
			}
			else if (gameObject.name.Contains("cool"))
			{
				iTween.RotateTo(gameObject, iTween.Hash("rotation", new Vector3(0, 0, 0), "time", 0.337f, "easetype", iTween.EaseType.easeOutSine));
				liquidType = "cool";
				SoundManager.Instance.StopSound("Motorrummet/Fylla_pa_spolarvatska_loop");
			}
			TurnParticlesEmittingTo(false);
			pouring = false;
		}
	}

	public float Inflate()
	{
		// Each call multiplies by 1.0075; starting from 1.0 it takes 30 calls to hit the 1.25
		// clamp, which checks x only and then sets all three axes.
		Vector3 inflated = transform.localScale * 1.0075f;
		if (inflated.x > MAX_SCALE)
			inflated = Vector3.one * MAX_SCALE;
		transform.localScale = inflated;
		return GetInflationRate();
	}

	public float Deflate()
	{
		// Each call multiplies by 0.9925; from 1.0 it takes 68 calls to reach the 0.6 clamp.
		Vector3 deflated = transform.localScale * 0.9925f;
		if (deflated.x < MIN_SCALE)
			deflated = Vector3.one * MIN_SCALE;
		transform.localScale = deflated;
		return GetInflationRate();
	}

	public void WobbleScale()
	{
		// Sets x and y to 1.30..1.35, above MAX_SCALE, so GetInflationRate then returns more than
		// 1, for example (1.3 - 0.6) / 0.65 ≈ 1.08.
		float s = MAX_SCALE + UnityEngine.Random.Range(0.05f, 0.1f);
		transform.localScale = new Vector3(s, s, 1);
	}

	public void SetToMaxScale()
	{
		transform.localScale = Vector3.one * EnginePart.MAX_SCALE;
	}

	public float GetInflationRate()
	{
		float maxVal = MAX_SCALE - MIN_SCALE;
		// Example: localScale.x 0.925 gives (0.925 - 0.6) / 0.65 = 0.5.
		return (transform.localScale.x - MIN_SCALE) / maxVal;
	}

	private bool PlaceOnCar(string partPosition = "nothing")
	{
		// Casts along +z up to 2000 units and takes the first result whose name contains
		// partPosition, in RaycastAll's order, which is not sorted by distance.
		Ray r = new Ray(transform.position, Vector3.forward);
		RaycastHit[] hits = Physics.RaycastAll(r, 2000);
		foreach (var hit in hits)
		{
			if (hit.collider.gameObject.name.Contains(partPosition))
			{
				isAttached = true;
				// A slot that already holds a different first child has it destroyed before the
				// engine or fan is fixed at this object's position.
				if (hit.collider.transform.GetChildCount() != 0) // CLEAR TRANSFORM
				{
					if (hit.collider.transform.GetChild(0).gameObject != gameObject)
					{
						UnityEngine.Object.Destroy(hit.collider.transform.GetChild(0).gameObject);
						if (partPosition == "enginePosition")
						{
							engine.FixEngine(_transform.position);
						}
						if (partPosition == "fanPosition")
						{
							engine.FixFan(_transform.position);
						}
					}
				}
				else
				{
					if (partPosition == "enginePosition")
					{
						engine.FixEngine(_transform.position);
					}
					if (partPosition == "fanPosition")
					{
						engine.FixFan(_transform.position);
					}
				}
				// Engine and fan placements are recorded on the current car by name and this
				// object is destroyed; other parts are parented to the slot and a Charger starts
				// charging.
				if (partPosition == "enginePosition")
				{
					Settings.currentCar.carEngine.SetEngine(gameObject.name);
					UnityEngine.Object.Destroy(_gameObject);
				}
				else if (partPosition == "fanPosition")
				{
					Settings.currentCar.carEngine.SetFan(gameObject.name);
					UnityEngine.Object.Destroy(_gameObject);
				}
				else 
				{
					StartBatterySequenceIfPossible();
					transform.position = hit.collider.transform.position;
					transform.parent = hit.collider.transform;
				}
				SoundCollective.PlayRandomPartDropAtPoint();
				return true;
			}
		}
		return false;
	}
	void StartBatterySequenceIfPossible()
	{
		// Caches the lamp and shadow splines and blanks them with a transparent colour; setting
		// charging hands the sequence over to Update.
		if (gameObject.name.Contains("Charger"))
		{
			foreach (Transform child in gameObject.GetComponentsInChildren<Transform>())
			{
				if (child.name.Contains("LAMP1"))
				{
					lamp1 = child.gameObject.GetComponent<RageSpline>();
					lamp1.fillColor1 = new Color(0, 0, 0, 0);
					lamp1.RefreshMesh();
				}
				else if (child.name.Contains("LAMP2"))
				{
					lamp2 = child.gameObject.GetComponent<RageSpline>();
					lamp2.fillColor1 = new Color(0, 0, 0, 0);
					lamp2.RefreshMesh();
				}
				else if (child.name.Contains("LAMP3"))
				{
					lamp3 = child.gameObject.GetComponent<RageSpline>();
					lamp3.fillColor1 = new Color(0, 0, 0, 0);
					lamp3.RefreshMesh();
				}
				else if (child.name.Contains("Shadow1"))
				{
					shadow1 = child.gameObject.GetComponent<RageSpline>();
					shadow1.fillColor1 = new Color(0, 0, 0, 0);
					shadow1.RefreshMesh();
				}
				else if (child.name.Contains("Shadow2"))
				{
					shadow2 = child.gameObject.GetComponent<RageSpline>();
					shadow2.fillColor1 = new Color(0, 0, 0, 0);
					shadow2.RefreshMesh();
				}
				else if (child.name.Contains("Shadow3"))
				{
					shadow3 = child.gameObject.GetComponent<RageSpline>();
					shadow3.fillColor1 = new Color(0, 0, 0, 0);
					shadow3.RefreshMesh();
				}
			}
			SoundManager.Instance.PlaySound("Motorrummet/Battery_fill_loop", true, 1);
			charging = true;
		}
	}

	private void RemoveFromCar()
	{
		isAttached = false;
	}
	public void EnableDragdropping(bool enable)
	{
		// Throws if Init never found or added a DragDropper.
		dragDropper.EnableDragDrop(enable);
	}
	public void AttachToDragDropper(DragDropper _dragDropper)
	{
		// Replaces the reference without subscribing to its events; OnDestroy unsubscribes from
		// whichever one is held at that time.
		dragDropper = _dragDropper;
	}
	private void OnDestroy()
	{
		// dragDropper may already be destroyed, as with a Charger that snapped into place, so the
		// Unity null check guards the unsubscribe.
		if (dragDropper != null)
		{
			dragDropper.onDragDropperEvent -= OnDragDropperEvent;
		}

		ZENVEFEN.EngineEventManager.Instance.EngineEvent -= OnEngineEvent;
	}
}
