/*
 * Builds and runs a vehicle made of up to three body parts (front, middle and back), two wheels
 * and a group of add-ons, all placed under child groups that Init creates beneath the BaseLine and
 * frame children. Init must run before AssembleVehicle, because assembly parents parts and wheels
 * into those groups and places wheels at the wheel markers. AssembleVehicle reads a CarData, picks
 * an engine, draws issues for non-custom cars and applies their effects, such as dirt, low gas or
 * a mis-sized tire. Afterwards, drag-and-drop callers swap parts, wheels and add-ons through the
 * Add and Remove methods, which keep the slot fields, the fuel or socket cap and the tilt in step.
 * Overlap tests switch colliders on only long enough to read their bounds. GetCarData and the Save
 * and Load methods store the car in PlayerPrefs under keys built from the car name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZENVEFEN {
	public class Car : Vehicle {
		/// <summary>
		/// Copied into repaintAmountNeeded only when the Repaint issue is drawn; otherwise that
		/// field keeps -1.
		/// </summary>
		private const float REPAINT_REQUIRED_AMOUNT = 5;
		
		public Transform baseSpline;
		
		/// <summary>
		/// Added as a component during assembly. Its engine type decides whether the back part gets
		/// a fuel cap or a socket cap, both here and in AddCarPart.
		/// </summary>
		public CarEngine carEngine;
		
		/// <summary>
		/// Overwritten in Init with the "frame" child of BaseLine; the add-ons group hangs under
		/// it.
		/// </summary>
		public Transform frame;
		
		/// <summary>
		/// The BaseLine child. AdjustToWheelSize tilts it, and it parents the bubble, wheel and
		/// part groups and both wheel markers, so they all tilt together. Its collider also takes
		/// part in every overlap test.
		/// </summary>
		private Transform carBase;
		
		/// <summary>
		/// Set only when the CarData name starts with "Custom". Custom cars keep their saved
		/// engine, skip issue generation and use the numbered custom paint material.
		/// </summary>
		private bool isCustomCar;
		
		/// <summary>
		/// Filled by IssueManager.GenerateIssues for non-custom cars, and exchanged with
		/// IssueManager through UpdateIssueManager and UpdateIssues.
		/// </summary>
		private List<Issue> issues;
		private List<MajorIssue> majorIssues;
		
		/// <summary>
		/// Null while a slot is empty. The methods that touch these fields check for null, except
		/// GetBounds.
		/// </summary>
		private CarPart front;
		private CarPart middle;
		private CarPart back;
		
		private Wheel frontWheel;
		private Wheel backWheel;
		
		/// <summary>
		/// Empty markers copied from the frame's wheel positions at Init. Wheels snap to them, and
		/// the distance tests measure from them rather than from the wheels themselves.
		/// </summary>
		private Transform backWheelPos;
		private Transform frontWheelPos;
		
		private Transform issueBubblesGroup;
		private Transform carPartsGroup;
		private Transform wheelsGroup;
		private Transform addOnsGroup;
		
		private Vector3 frontEnd;
		private Vector3 backEnd;
		
		/// <summary>
		/// Lowest world z of the RageSpline children at Init time, and never above the car's own z.
		/// Parts, wheels and add-ons are given depths at fixed offsets from it.
		/// </summary>
		private float smallestZ;
		private bool inited;
		
		/// <summary>
		/// Static, so the limit is shared by every car. Once Start lowers it to 1 on a low-end
		/// system, it stays 1 for every later car as well.
		/// </summary>
		public static int MAX_ADDONS_ALLOWED = 8;
		
		/// <summary>
		/// Which cap is set follows the engine type: gas adds a fuel cap to the back part, any
		/// other type adds a socket cap. OnEngineTypeChanged destroys the cap that no longer fits.
		/// </summary>
		private FuelCap fuelCap;
		private FuelCap socketCap;
		
		/// <summary>
		/// Also serves as the PlayerPrefs key stem, and its last character gives the custom car
		/// number.
		/// </summary>
		private string carName;
		private string paletteName;
		private int carID;
		
		/// <summary>
		/// Largest xy distance at which AddWheel still accepts a dropped wheel.
		/// </summary>
		private float wheelSnappingSensitivity = 100;
		
		//Dirty stuff
		public DirtMaster dirtMaster;
		
		//Foam
		public ParticleSystem foam;
		public Transform foamTransform;
		
		//Wash stuff
		public Transform washData;
		/// <summary>
		/// World bounds of the DirtGroup box collider, read once in Init before that collider is
		/// switched off.
		/// </summary>
		public Bounds carPartsBounds;
		
		/// <summary>
		/// Counts attached add-ons against MAX_ADDONS_ALLOWED. AddAddOn and LoadCustomCarAddons
		/// increment it.
		/// </summary>
		public int addOnCount;
		
		/// <summary>
		/// Fill levels on a 0 to 1 scale. The LowOnGas and LowCharge issues lower them, and
		/// RefillGasTank caps gas at 1.
		/// </summary>
		private float amountOfGas = 0.66f;
		private float batteryChargeLevel = 0.76f;
		/// <summary>
		/// -1 means no repaint is needed.
		/// </summary>
		public float repaintAmountNeeded = -1;
		
		/// <summary>
		/// Loop flag of AnimateTiresRoutine. Clearing it ends the coroutine at its next frame.
		/// </summary>
		private bool animateTires;
		
		void Start() {
			if(Settings.IS_LOW_END_SYSTEM)
				MAX_ADDONS_ALLOWED = 1; 

			// The creator may already have called Init itself. The flag keeps the groups and
			// components from being built twice.
			if (!inited) {
				Init();
			}
		}
		
		/// <summary>
		/// Needs BaseLine, BaseLine/frame, the frame's two wheel children and a DirtGroup with a
		/// BoxCollider. If any of these is missing, the FindChild result is null and the next
		/// access throws.
		/// </summary>
		public void Init() {
			gameObject.name = "Car";
			carBase = transform.FindChild("BaseLine");
			frame = carBase.FindChild("frame");
			
			// Measured before the groups and foam are added, so only the authored splines count.
			smallestZ = FindSmallestZ();
			
			issueBubblesGroup = new GameObject("IssueBubbles").transform;
			issueBubblesGroup.parent = carBase;
			
			
			wheelsGroup = new GameObject("Wheels").transform;
			wheelsGroup.parent = carBase;
			
			carPartsGroup = new GameObject("CarParts").transform;
			carPartsGroup.parent = carBase;
			
			addOnsGroup = new GameObject("AddOns").transform;
			addOnsGroup.parent = frame;
			
			
			
			backWheelPos = new GameObject("BackWheelPosition").transform;
			// The world position is set before parenting. Because assigning Transform.parent keeps
			// world position, the marker stays exactly over the frame's wheel point.
			backWheelPos.position = carBase.FindChild("frame/Group/BackWheel").position;
			backWheelPos.parent = carBase;
			
			frontWheelPos = new GameObject("FrontWheelPosition").transform;
			frontWheelPos.position = carBase.FindChild("frame/Group/FrontWheel").position;
			frontWheelPos.parent = carBase;
			
			//Dirt stuff
			washData = carBase.FindChild("DirtGroup");
			
			// Bounds are read while the collider is still enabled, because a disabled collider
			// reports empty bounds.
			BoxCollider boxColli = washData.gameObject.GetComponent<BoxCollider>();
			carPartsBounds = boxColli.bounds;
			boxColli.enabled = false;
			
			
			// CoverWithDirt relies on this component, so it must exist before AssembleVehicle
			// applies the WashCar issue.
			dirtMaster = gameObject.AddComponent<DirtMaster>();
			dirtMaster.Init(this);

			//Foam
			GameObject foamObj = Instantiate(Resources.Load("Wash/Particle/FoamParticleSystem")) as GameObject;
			foamObj.transform.parent = frame;
			foamTransform = foamObj.transform;
			
			foam = foamObj.GetComponent<ParticleSystem>();
			// The system keeps playing with emission off, so switching emission on later shows
			// foam without another Play call.
			foam.enableEmission = false;
			foam.Play();
			
			inited = true;
		}
		
		/// <summary>
		/// Parses only the last character of the name. For example, "Custom3" gives 3 and
		/// "Custom12" gives 2, a name ending in a non-digit throws FormatException, and non-custom
		/// cars get -1.
		/// </summary>
		public int GetCustomCarNr() {
			return isCustomCar ? int.Parse(carName.Substring(carName.Length-1)) : -1;
		}
		
		/// <summary>
		/// Makes one new Material from the numbered custom asset, puts the stored texture at index
		/// number minus one into _MainTex2, and hands that same instance to each present part. Only
		/// custom cars fit here: for others the number is -1 and the index is -2.
		/// </summary>
		public void AppyCustomCarMaterial() {
			Material cCarMat = new Material(Resources.Load("Paint/Material/PaintOnCustomMaterial"+GetCustomCarNr()) as Material);
			cCarMat.SetTexture("_MainTex2", Settings.gameController.customCarTexture[GetCustomCarNr()-1]);
			
			if(front != null) {
				front.MakePaintable(cCarMat);
			}
			if(middle != null) {
				middle.MakePaintable(cCarMat);
			}
			if(back != null) {
				back.MakePaintable(cCarMat);
			}
		}
		
		public void CoverWithDirt() {
			dirtMaster.AddDirt();
		}
		
		/// <summary>
		/// Walks only the direct children of the add-ons group. Each child that has an
		/// AddOnAnimationHelper first starts its sound, then starts the animation chosen by its
		/// type; object and sprite animations play their first listed clip.
		/// </summary>
		public void PlayAddOnAnimations() {
			if(addOnsGroup != null) {
				Transform obj = null;
				AddOnAnimationHelper helper = null;
				
				for (int i = 0; i < addOnsGroup.childCount; i++) {
					obj = addOnsGroup.GetChild(i);
					
					helper = obj.GetComponent<AddOnAnimationHelper>();
					if(helper != null) {
						// A null or empty clip name means the add-on has no sound.
						if(helper.audioClipName != null && helper.audioClipName.Length > 0)
							SoundManager.Instance.PlaySound(helper.audioClipName, helper.loopingAudio);
						switch(helper.type) {
						case AddOnType.unityAnimated:
							helper.targetObject.animation.Play();
							break;
						case AddOnType.objectAnimation:
							ObjectAnimator objectAnimator = helper.targetObject.GetComponent<ObjectAnimator>();
							objectAnimator.PlayAnimation(objectAnimator.objectAnimations[0].name);
							break;
						case AddOnType.toggleObject:
							helper.targetObject.SetActive(true);
							break;
						case AddOnType.spriteAnimation:
							exSpriteAnimation spriteAnimation = helper.targetObject.GetComponent<exSpriteAnimation>();
							spriteAnimation.Play(spriteAnimation.animations[0].name);
							break;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Stops the sound of every helper, but stops the animation only when
		/// stopAnimOnTransitionEnd is set. For Unity-animated add-ons it also stops every
		/// ObjectAnimator under the add-on.
		/// </summary>
		public void StopAddOnAnimations() {
			if(addOnsGroup != null) {
				Transform obj = null;
				AddOnAnimationHelper helper = null;
				
				for (int i = 0; i < addOnsGroup.childCount; i++) {
					obj = addOnsGroup.GetChild(i);
					
					helper = obj.GetComponent<AddOnAnimationHelper>();
				
					if(helper != null) {
						if(helper.audioClipName != null && helper.audioClipName.Length > 0)
							SoundManager.Instance.StopSound(helper.audioClipName);
						
						if(helper.stopAnimOnTransitionEnd) {
							switch(helper.type) {
							case AddOnType.unityAnimated:
								helper.targetObject.animation.Stop();
								ObjectAnimator[] objAnimators = obj.GetComponentsInChildren<ObjectAnimator>();
								for (int j = 0; j < objAnimators.Length; j++) {
									objAnimators[j].StopAnimation();
								}
								break;
							case AddOnType.objectAnimation:
								ObjectAnimator objectAnimator = helper.targetObject.GetComponent<ObjectAnimator>();
								objectAnimator.StopAnimation();
								break;
							case AddOnType.toggleObject:
								helper.targetObject.SetActive(false);
								break;
							case AddOnType.spriteAnimation:
								exSpriteAnimation spriteAnimation = helper.targetObject.GetComponent<exSpriteAnimation>();
								spriteAnimation.Stop();
								break;
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// The order matters. The engine comes first because the back part's cap depends on it;
		/// parts and wheels need the groups from Init; the tilt needs both wheels; and colliders
		/// are switched off last.
		/// </summary>
		public void AssembleVehicle(CarData carData) {	
			carName = carData.name;
			paletteName = carData.paletteName;
			carID = carData.id;
			
			if (carData.name.StartsWith("Custom")) {
				isCustomCar = true;
			}
			
			carEngine = gameObject.AddComponent<CarEngine>();
			
			if(!isCustomCar) {
				carEngine.SetRandomEngine();
			
				// Issues are drawn for the chosen engine type, so they follow the engine set just
				// above.
				IssueManager.GenerateIssues(carEngine.GetEngineType(), out issues, out majorIssues);
			} else {
				carEngine.SetCustomEngine(carData.engine, carData.fan);
			}
			CarPart carPart = null;
			
			// One palette colour is drawn once and shared by all three parts.
			Color randColor = GetRandomColor(carData);
			// Builds the slots in the order back, front, middle; a prefab name of "None" leaves
			// that slot empty.
			for(int i=0; i<3; i++) {
				switch(i) {
				case 0:
					if(carData.backPrefab != "None") {
						carPart = VehicleFactory.GetSpecificCarPart(carData.backPrefab, CarPartType.Back);
						back = carPart;
						if(carEngine.GetEngineType() == EngineType.Gas)
							fuelCap = back.AddFuelCap();
						else
							socketCap = back.AddSocketCap();
					}
					break;
				case 1:
					if(carData.frontPrefab != "None") {
						carPart = VehicleFactory.GetSpecificCarPart(carData.frontPrefab, CarPartType.Front);
						front = carPart;
					}
					break;
				case 2:
					if(carData.middlePrefab != "None") {
						carPart = VehicleFactory.GetSpecificCarPart(carData.middlePrefab, CarPartType.Middle);
						middle = carPart;
					}
					break;
				}
				if(carPart != null) {
					carPart.autoAttach = true;
					carPart.Init(randColor);
					carPart.AttachDragDropper();
					carPart.transform.parent = carPartsGroup;	
					// x and y come from the part itself; z comes from smallestZ through
					// GetLocalPositionForCarPart.
					carPart.transform.localPosition = GetLocalPositionForCarPart(carPart);
					carPart.transform.localEulerAngles = Vector3.zero;
				}
			}
			
			Wheel wheel = null;
			
			float frontScale = carData.frontWheelScale;
			float backScale = carData.backWheelScale;
			// An uneven-pressure issue replaces that wheel's saved scale with MIN_SCALE or
			// MAX_SCALE. Random.Range(0,100) yields 0 to 99, so values below 50 give an even
			// chance of each.
			if(IssueManager.IsThisAnIssue(IssueType.UnevenAirPreasureBack, issues)) {
				int rand = UnityEngine.Random.Range(0,100);
				
				if(rand<50)
					backScale = Wheel.MIN_SCALE;
				else 
					backScale = Wheel.MAX_SCALE;
			}
			if(IssueManager.IsThisAnIssue(IssueType.UnevenAirPressureFront, issues)) {
				int rand = UnityEngine.Random.Range(0,100);
				
				if(rand<50)
					frontScale = Wheel.MIN_SCALE;
				else 
					frontScale = Wheel.MAX_SCALE;
			}
			
			for (int i = 0; i < 2; i++) {
				if(i == 0) {
					// Each wheel is placed at its marker's world position, its Rubber1 child is
					// scaled in x and y only, and the wheel is then parented under the wheels
					// group.
					wheel = VehicleFactory.GetSpecificWheel(carData.frontWheelPrefab);
					wheel.transform.position = frontWheelPos.position;
					wheel.transform.FindChild("Rubber1").localScale = new Vector3(frontScale, frontScale, 1);
					wheel.transform.parent = wheelsGroup;
					frontWheel = wheel;
				} else {
					wheel = VehicleFactory.GetSpecificWheel(carData.backWheelPrefab);
					wheel.transform.position = backWheelPos.position;
					wheel.transform.FindChild("Rubber1").localScale = new Vector3(backScale, backScale, 1);
					wheel.transform.parent = wheelsGroup;
					backWheel = wheel;
				}
			}
			
			// The tilt comes from both wheels' rubber heights, so it is computed only after both
			// wheels exist.
			AdjustToWheelSize();
			
			// Issue effects apply only to generated cars; custom cars keep their stored state.
			if(!isCustomCar) {
				if(IssueManager.IsThisAnIssue(IssueType.WashCar, issues))
					CoverWithDirt();
				
				if(IssueManager.IsThisAnIssue(IssueType.Repaint, issues))
					repaintAmountNeeded = REPAINT_REQUIRED_AMOUNT;
				
				if(IssueManager.IsThisAnIssue(IssueType.LowOnGas, issues))
					amountOfGas = 0.2f;
				
				if(IssueManager.IsThisAnIssue(IssueType.LowCharge, issues))
					batteryChargeLevel = 0.0f;
			}
			
			// Colliders stay off after assembly. The bounds helpers switch them on only while they
			// read.
			SetCollidersEnabled(false);
		}
		
		public void AdjustToWheelSize() {
			// The markers are children of carBase, so their world positions depend on its
			// rotation. Resetting the rotation first makes them give level, untilted positions.
			carBase.localRotation = Quaternion.identity;
			
			// Each marker's y is raised by its wheel's rubber height. A missing wheel leaves its
			// marker at the bare frame height.
			Vector3 backWheelVec = backWheelPos.position;
			Vector3 frontWheelVec = frontWheelPos.position;
			
			if(backWheel != null) {
				backWheelVec = new Vector3(backWheelVec.x, backWheelVec.y + backWheel.GetRubberHeight(), backWheelVec.z);
			}
			if(frontWheel != null) {
				frontWheelVec = new Vector3(frontWheelVec.x, frontWheelVec.y + frontWheel.GetRubberHeight(), frontWheelVec.z);
			}
			Vector3 dif = frontWheelVec - backWheelVec;
			
			// The tilt in degrees is the arctangent of the slope |dy|/|dx|; for dy 10 and dx 100
			// that gives about 5.7. A zero dx gives 90.
			float angle = Mathf.Rad2Deg*(Mathf.Atan((Mathf.Abs(dif.y)) / (Mathf.Abs(dif.x))));
			
			// The base tilts down toward the lower wheel. For example, a back wheel 10 units
			// higher than the front wheel over 100 units gives a z rotation of about -5.7.
			if (backWheelVec.y > frontWheelVec.y) {
				carBase.localEulerAngles = new Vector3(0, 0, -angle); //from front to back
			} else {
				carBase.localEulerAngles = new Vector3(0, 0, angle); //from back to front
			}
		}
		
		public Vector3 GetRotation() {
			return carBase.localRotation.eulerAngles;
		}
		
		/// <summary>
		/// Returns null for an empty slot or for a type that is not listed.
		/// </summary>
		public CarPart GetCarPart(CarPartType carPartType) {
			CarPart carPart = null;
			switch(carPartType) {
				case CarPartType.Front:
					carPart = front;
					break;
				case CarPartType.Middle:
					carPart = middle;
					break;
				case CarPartType.Back:
					carPart = back;
					break;
			}
			
			return carPart;
		}
		
		/// <summary>
		/// Collects only the direct children of the wheels group, in sibling order.
		/// </summary>
		public Transform[] GetWheelTransforms() {
			Transform[] wheelTransforms = new Transform[wheelsGroup.GetChildCount()];
			for (int i = 0; i < wheelsGroup.GetChildCount(); i++) {
				wheelTransforms[i] = wheelsGroup.GetChild(i);
			}
			return wheelTransforms;
		}
		
		/// <summary>
		/// Returns the fill colour of the part's spline named "Body". It gives Color.clear when the
		/// slot is empty, when the part is already prepared for painting, or when no spline is
		/// named "Body".
		/// </summary>
		public Color GetPartColor(CarPartType carPartType) {
			Color res = Color.clear;
			CarPart part = GetCarPart(carPartType);
			if(part != null && !part.isReadyForPainting) {
				RageSpline[] splines = part.carPartHelper.bodyRageSplines;
				if(splines.Length > 0) {
					RageSpline spline = null;
					for (int i = 0; i < splines.Length; i++) {
						spline = splines[i];
						if(spline.name == "Body") {
							res = spline.fillColor1;
							break;
						}
					}
				}
			}
			return res;
		}
		
		public Bounds GetBounds(CarPartType carPartType) {
			// A type not listed in the switch returns this zero-size box at the origin.
			Bounds b = new Bounds(Vector3.zero, Vector3.zero);
			// Every car collider is on just while the bounds are read. A missing part of the
			// requested type throws.
			SetCollidersEnabled(true);
			
			switch(carPartType) {
				case CarPartType.Front:
					b = GetColliderBounds(front.gameObject.GetComponent<BoxCollider>());
					break;
				case CarPartType.Middle:
					b = GetColliderBounds(middle.gameObject.GetComponent<BoxCollider>());
					break;
				case CarPartType.Back:
					b = GetColliderBounds(back.gameObject.GetComponent<BoxCollider>());
					break;
			}
			
			SetCollidersEnabled(false);
			return b;
		}
		
		/// <summary>
		/// Switches the collider on only while reading, since a disabled collider reports empty
		/// bounds, then restores its earlier state.
		/// </summary>
		private Bounds GetColliderBounds(BoxCollider colli) {
			bool enabbled = colli.enabled;
			if(!enabbled)
				colli.enabled = true;
			Bounds b = colli.bounds;
			colli.enabled = enabbled;
			
			return b;
		}
	
		/// <summary>
		/// Locking switches off drag-and-drop on each present part; unlocking switches it back on.
		/// </summary>
		public override void LockParts(bool _lock) {
			if(front != null)
				front.EnableDragdropping(!_lock);
			if(middle != null) 
				middle.EnableDragdropping(!_lock);
			if(back != null)
				back.EnableDragdropping(!_lock);
		}
		
		public void SetWheelCollidersEnabled(bool isEnabled) {
			if(frontWheel != null)
				frontWheel.collider.enabled = isEnabled;
			if(backWheel != null)
				backWheel.collider.enabled = isEnabled;
		}
		
		public void SetCarPartsCollidersEnabled(bool isEnabled) {
			if(front != null)
				front.collider.enabled = isEnabled;
			if(middle != null)
				middle.collider.enabled = isEnabled;
			if(back != null)
				back.collider.enabled = isEnabled;
		}
		
		public void SetAddOnCollidersEnabled(bool isEnabled) {
			Collider[] objColliders = addOnsGroup.GetComponentsInChildren<Collider>();
			if(objColliders != null) {
				for (int i = 0; i < objColliders.Length; i++) {
					objColliders[i].enabled = isEnabled;
				}
			}
		}
		
		/// <summary>
		/// Covers the three parts, the base collider and every collider found under the wheel and
		/// add-on groups. Issue bubbles and the frame are not touched.
		/// </summary>
		public void SetCollidersEnabled(bool isEnabled) {
			if(front != null)
				front.collider.enabled = isEnabled;
			if(middle != null)
				middle.collider.enabled = isEnabled;
			if(back != null)
				back.collider.enabled = isEnabled;
			if(carBase != null)
				carBase.collider.enabled = isEnabled;
			
			Collider[] objColliders = wheelsGroup.GetComponentsInChildren<Collider>();
			if(objColliders != null) {
				for (int i = 0; i < objColliders.Length; i++) {
					objColliders[i].enabled = isEnabled;
				}
			}
			
			
			objColliders = addOnsGroup.GetComponentsInChildren<Collider>();
			if(objColliders != null) {
				for (int i = 0; i < objColliders.Length; i++) {
					objColliders[i].enabled = isEnabled;
				}
			}
			

			
		}
		
		/// <summary>
		/// Random.Range with int arguments excludes the upper bound, so the index stays inside the
		/// colour list. An empty or "None" palette gives Color.clear.
		/// </summary>
		private Color GetRandomColor(CarData carData) {
			Color col = Color.clear;
			if(carData.paletteName.Length > 0 && carData.paletteName != "None") {
				PaletteData pdata = Database.paletteDatabase.GetPaletteData(carData.paletteName);
				col = pdata.colors[UnityEngine.Random.Range(0,pdata.colors.Count)];
			}
			return col;
		}
		
		/// <summary>
		/// Returns the loaded asset itself, whereas AppyCustomCarMaterial builds a new Material
		/// from it.
		/// </summary>
		public Material DeterminePaintMaterial() {
			Material cPaintMaterial = null;
			if(!isCustomCar) {
				cPaintMaterial = Resources.Load("Paint/Material/PaintOnCarMaterial") as Material;
			} else {
				cPaintMaterial = Resources.Load("Paint/Material/PaintOnCustomMaterial"+GetCustomCarNr()) as Material;
			}
			
			return cPaintMaterial;
		}
		
		public void MakeCarPaintable() {
			Material mat = DeterminePaintMaterial();
			if(front != null)
				front.MakePaintable(mat);
			if(middle != null)
				middle.MakePaintable(mat);
			if(back != null)
				back.MakePaintable(mat);
		}
		
		/// <summary>
		/// Starts the coroutine only when it is not already running. Stopping only clears the flag,
		/// and the loop exits on its next frame.
		/// </summary>
		public void AnimateTires(bool animate) {
			if(animate && !animateTires) {
				StartCoroutine(AnimateTiresRoutine());
			} else if(!animate && animateTires) {
				animateTires = false;
			}
		}
		
		/// <summary>
		/// The spin per frame grows by smoothDeltaTime until it passes -4. At 60 frames per second
		/// that takes about 240 frames. The wheel list is taken once, so wheels added later do not
		/// spin.
		/// </summary>
		IEnumerator AnimateTiresRoutine() {
			animateTires = true;
			float angle = 0;
			Wheel[] wheels = wheelsGroup.GetComponentsInChildren<Wheel>();
			while(animateTires) {
				if(angle>-4)
					angle -= Time.smoothDeltaTime;
				foreach (Wheel wheel in wheels) {
					wheel.transform.Rotate(new Vector3(0,0,angle));
				}
				yield return null;
			}
		}
		
		public float GetAmountOfGasInTank() {
			return amountOfGas;
		}
		
		/// <summary>
		/// Meant to be called once per frame: it adds 0.15 of a tank per second and clamps at 1.
		/// Filling from 0.2 to full takes about 5.3 seconds.
		/// </summary>
		public float RefillGasTank() {
			float amount = 0.15f;
			
			amountOfGas += amount * Time.smoothDeltaTime;
			if(amountOfGas>1.0f)
				amountOfGas = 1.0f;
			
			return amountOfGas;
		}
		
		public float GetBatteryCharge() {
			return batteryChargeLevel;
		}
		
		public void SetBatteryChargeLevel(float chargeLevel) {
			batteryChargeLevel = chargeLevel;
		}
		
		/// <summary>
		/// Returns false and a zero position when the car has no fuel cap.
		/// </summary>
		public bool GetFuelCapPosition(out Vector3 position) {
			bool exists = fuelCap != null;
			position = exists ? fuelCap.transform.position : Vector3.zero;
			return exists;
		}
		
		public bool GetElectricChargerPlugPosition(out Vector3 position) {
			bool exists = socketCap != null;
			position = exists ? socketCap.transform.position : Vector3.zero;
			return exists;
		}
		
		/// <summary>
		/// The effect appears over the wheel, 10 units in front of the camera's z. Pressure back in
		/// range fixes the matching issue, or makes a present customer happy when there is none.
		/// Pressure out of range sends a random reaction.
		/// </summary>
		public void OnChangedAirPressure(Wheel wheel) {
			Vector3 effectPos = new Vector3(wheel.transform.position.x, wheel.transform.position.y, Camera.main.transform.position.z+10);
			if(wheel == frontWheel) {
				if(frontWheel.IsAirPressureInNormalRange()) {
					if(IssueManager.IsThisAnIssue(IssueType.UnevenAirPressureFront)) {
						IssueManager.ReportIssueFixed(IssueType.UnevenAirPressureFront, effectPos);
					} else if(Settings.currentCustomer != null) {
						Settings.gameController.ThrowReactionEvents(CustomerReactionEvent.Happy);
					}
				} else if(Settings.currentCustomer != null) {
					Settings.gameController.ThrowRandomReactionEvents();
				}
			} else if(wheel == backWheel) {
				if(backWheel.IsAirPressureInNormalRange()) {
					if(IssueManager.IsThisAnIssue(IssueType.UnevenAirPreasureBack)) {
						IssueManager.ReportIssueFixed(IssueType.UnevenAirPreasureBack, effectPos);
					} else if(Settings.currentCustomer != null) {
						Settings.gameController.ThrowReactionEvents(CustomerReactionEvent.Happy);
					}
				} else if(Settings.currentCustomer != null) {
					Settings.gameController.ThrowRandomReactionEvents();
				}
			}
		}
		
		//Point is in relation to Camera
		public Wheel IsInRangeOfWheel(Vector3 position) {
			// Uses xy distance to the slot's marker, and only for an occupied slot. The front is
			// checked first, so it wins when both wheels are within 80.
			if(frontWheel != null) {
				Vector3 frontWheelDif = position - frontWheelPos.position;
				float distanceFront = Mathf.Sqrt (Mathf.Pow (frontWheelDif.x, 2) + Mathf.Pow (frontWheelDif.y, 2));
				
				if (distanceFront <= 80)
					return frontWheel;
			}
			
			if(backWheel != null) {
				Vector3 backWheelDif = position - backWheelPos.position;
				float distanceBack = Mathf.Sqrt (Mathf.Pow (backWheelDif.x, 2) + Mathf.Pow (backWheelDif.y, 2));
				
				if (distanceBack <= 80)
					return backWheel;
			}
			return null;
		}
		
		/// <summary>
		/// The nearer marker picks the slot, and ties go to the front. For example, a drop 60 units
		/// from the back marker and 150 from the front goes to the back slot and is accepted, since
		/// 60 is within 100. A drop near the car's origin alone is also accepted.
		/// </summary>
		public bool AddWheel(Wheel wheel) {
			Vector3 frontWheelDif = wheel.transform.position - frontWheelPos.position;
			Vector3 backWheelDif = wheel.transform.position - backWheelPos.position;
			Vector3 dif = wheel.transform.position - transform.position;
			float distanceFront = Mathf.Sqrt (Mathf.Pow (frontWheelDif.x, 2) + Mathf.Pow (frontWheelDif.y, 2));
			float distanceBack = Mathf.Sqrt (Mathf.Pow (backWheelDif.x, 2) + Mathf.Pow (backWheelDif.y, 2));
			float distance = Mathf.Sqrt (Mathf.Pow (dif.x, 2) + Mathf.Pow (dif.y, 2));
			bool frontWheelAttached = true;
			
			if(distanceBack < distanceFront) {
				frontWheelAttached = false;
			}

			if(distanceBack <= wheelSnappingSensitivity  || distanceFront <= wheelSnappingSensitivity || distance <= wheelSnappingSensitivity) {
				// The rotation is reset before the wheel is snapped, so it lands on the untilted
				// marker position.
				carBase.localRotation = Quaternion.identity;
				
				if(frontWheelAttached) {
					// A wheel already in the chosen slot is destroyed. Attaching then reports that
					// slot's uneven-pressure issue as fixed.
					if(frontWheel != null)
						Destroy(frontWheel.gameObject);
					wheel.transform.position = frontWheelPos.position;
					frontWheel = wheel;
	
					IssueManager.ReportIssueFixed(IssueType.UnevenAirPressureFront, new Vector3(frontWheelPos.position.x, frontWheelPos.position.y, Camera.main.transform.position.z+10));
				} else {
					if(backWheel != null)
						Destroy(backWheel.gameObject);
					wheel.transform.position = backWheelPos.position;
					backWheel = wheel;
	
					IssueManager.ReportIssueFixed(IssueType.UnevenAirPreasureBack, new Vector3(backWheelPos.position.x, backWheelPos.position.y, Camera.main.transform.position.z+10));
				}
				
				wheel.transform.parent = wheelsGroup;				
				AdjustToWheelSize();
				
				return true;
			}
				
			return false;
		}
		
		/// <summary>
		/// Detaches the wheel and clears its slot without destroying the wheel or changing the
		/// tilt.
		/// </summary>
		public void RemoveWheel(Wheel wheel) {
			wheel.transform.parent = null;
			if(wheel == frontWheel) {
				frontWheel = null;
			} else if(wheel == backWheel) {
				backWheel = null;
			}
		}
		
		public void AddIssueBubble(Transform bubble) {
			bubble.parent = issueBubblesGroup;
		}
		
		/// <summary>
		/// The new part is parented and positioned before the old part of the same type is detached
		/// and destroyed. A new back part gets the cap that matches the engine.
		/// </summary>
		public void AddCarPart(CarPart part) {
			part.transform.parent = carPartsGroup;	
			part.transform.localPosition = GetLocalPositionForCarPart(part);
			part.transform.localEulerAngles = Vector3.zero;
			
			switch(part.type) {
				case CarPartType.Back:
					if(back != null) {
						back.transform.parent = null;
						Destroy(back.gameObject);
					}
					back = part;
					if(carEngine.GetEngineType() == EngineType.Gas)
						fuelCap = back.AddFuelCap();
					else
						socketCap = back.AddSocketCap();
					break;
				case CarPartType.Front:
					if(front != null) {
						front.transform.parent = null;
						Destroy(front.gameObject);
					}
					front = part;
					break;
				case CarPartType.Middle:
					if(middle != null) {
						middle.transform.parent = null;
						Destroy(middle.gameObject);
					}
					middle = part;
					break;
			}
		}
		
		/// <summary>
		/// Clears the slot, then drops every add-on that no longer overlaps the base or a remaining
		/// part.
		/// </summary>
		public void RemoveCarPart(CarPart part) {
			part.transform.parent = null;
			part.transform.localEulerAngles = Vector3.zero;
						
			switch(part.type) {
				case CarPartType.Back:
					back = null;
					break;
				case CarPartType.Front:
					front = null;
					break;
				case CarPartType.Middle:
					middle = null;
					break;
			}
			RemoveLooseAddOns();
		}
		
		private void RemoveLooseAddOns() {
			// Each add-on's collider is tested against the car outline. Add-ons that overlap
			// nothing are handed to their own Remove.
			CarAddOn[] addOns = addOnsGroup.GetComponentsInChildren<CarAddOn>();
			
			foreach (CarAddOn addOn in addOns) {
				if(!BoundsIntersectsCarBounds(addOn.collider)) {
					addOn.Remove();
				}
			}
			
		}
	
		public bool GetWheels(out Wheel[] wheels) {
			wheels = wheelsGroup.GetComponentsInChildren<Wheel>();
			if(wheels.Length > 0)
				return true;
			return false;
		}
	
		/// <summary>
		/// Starts from the car's own z, so the result is never above it.
		/// </summary>
		private float FindSmallestZ() {
			RageSpline[] splines = GetComponentsInChildren<RageSpline>();
			float distance = transform.position.z;
			foreach (RageSpline spline in splines) {
				if(spline.transform.position.z < distance) {
					distance = spline.transform.position.z;
				}
			}
			
			return distance;
		}
		
		/// <summary>
		/// With smallestZ at 0, a middle part sits at z -1, front and back parts at -5, wheels at
		/// -1 and add-ons at -9.
		/// </summary>
		private Vector3 GetLocalPositionForCarPart(CarPart part) {
			float customDist = 0;
			switch(part.type) {
			case CarPartType.Middle:
				customDist = smallestZ - 1f;
				break;
			default:
				customDist = smallestZ - 5f;
				break;
			}
			Vector3 pos = part.GetPositionOnCar();
			return new Vector3(pos.x, pos.y, customDist);
		}
		
		public float GetWheelsZPosition() {
			return smallestZ - 1f;
		}
		
		
		public float GetAddOnsZPosition() {
			return smallestZ - 9f;
		}
		
		/// <summary>
		/// Does nothing when the car has no fuel cap, for example on an electric car.
		/// </summary>
		public void OpenFuelCap(bool open) {
			if(fuelCap != null) {
				if(open) {
					fuelCap.Open();
					SoundManager.Instance.PlaySoundAtPoint("Allmant/Oppna_tanklock");
				} else {
					fuelCap.Close();
					SoundManager.Instance.PlaySoundAtPoint("Allmant/Stanga_tanklock");
				}
			}
		}
		
		public void OpenSocketCap(bool open) {
			if(socketCap != null) {
				if(open) {
					socketCap.Open();
					SoundManager.Instance.PlaySoundAtPoint("Allmant/Oppna_tanklock");
				} else {
					socketCap.Close();
					SoundManager.Instance.PlaySoundAtPoint("Allmant/Stanga_tanklock");
				}
			}
		} 
		
		/// <summary>
		/// The add-on must overlap the car. Under the limit, a new add-on raises the count. At the
		/// limit, a new add-on evicts the first child of the group and the count stays put. Moving
		/// an add-on that is already attached never changes the count; for example, a ninth add-on
		/// on eight replaces the first one.
		/// </summary>
		public bool AddAddOn(CarAddOn addOn) {
			if(BoundsIntersectsCarBounds(addOn.collider)) {
				if(addOnCount < MAX_ADDONS_ALLOWED) {
					if(!addOn.isAttachedToCar)
						addOnCount++;
				} else {
					
					if(!addOn.isAttachedToCar) {
						Transform firstChild = addOnsGroup.GetChild(0);
						if(firstChild != null) {
							CarAddOn removedAddon = firstChild.GetComponent<CarAddOn>();
							removedAddon.isAttachedToCar = false;
							removedAddon.Remove();							
						}
					}
				}

				// Every attached add-on is pushed to the shared add-on depth, whatever its
				// previous z.
				addOn.transform.position = new Vector3(addOn.transform.position.x, addOn.transform.position.y, GetAddOnsZPosition());
				addOn.transform.parent = addOnsGroup;
				addOn.isAttachedToCar = true;
				
				return true;
			}
			return false;
		}
		
		public bool IsCustomCar() {
			return isCustomCar;
		}
		
		//Point is already in world space
		public bool PointIntersectsCarBounds(Vector3 point) {
			if(ColliderBoundsContainsPoint(carBase.collider, point))
				return true;
			if(front != null) {
				if(ColliderBoundsContainsPoint(front.gameObject.collider, point)) {
					return true;
				}
			}
			if(middle != null) {
				if(ColliderBoundsContainsPoint(middle.gameObject.collider, point)) {
					return true;
				}
			}
			if(back != null) {
				if(ColliderBoundsContainsPoint(back.gameObject.collider, point)) {
					return true;
				}
			}
			return false;
		}
		
		//Bounds are already in world space	
		private bool BoundsIntersectsCarBounds(Collider colli) {

			// The first collider that overlaps ends the test. The add-on's collider is switched on
			// for the check and then restored.
			bool hitSomething = false;
			
			bool colliEnabled = colli.enabled;
			colli.enabled = true;

			if(BoundsIntersects(carBase.collider, colli)) {
				hitSomething = true;
			} else if(front != null && BoundsIntersects(front.gameObject.collider, colli)) {
				hitSomething = true;
			} else if(middle != null && BoundsIntersects(middle.gameObject.collider, colli)) {
				hitSomething = true;
			} else if(back != null && BoundsIntersects(back.gameObject.collider, colli)) {
				hitSomething = true;
			}
			
			colli.enabled = colliEnabled;
			
			return hitSomething;
		}

		//BoundsIntersects only takes X and Y axis into account, works perfectly fine with 2D!
		private bool BoundsIntersects(Collider _collider, Collider _collider2) {
			bool intersect = false;
			bool currentEnabled = _collider.enabled;
			bool collider2Enabled = _collider2.enabled;
			_collider.enabled = true;
			_collider2.enabled = true;
			
			float spanX = Mathf.Abs(Mathf.Max(_collider.bounds.max.x, _collider2.bounds.max.x) - Mathf.Min(_collider.bounds.min.x, _collider2.bounds.min.x));
			float spanY = Mathf.Abs(Mathf.Max(_collider.bounds.max.y, _collider2.bounds.max.y) - Mathf.Min(_collider.bounds.min.y, _collider2.bounds.min.y));
			
			float sizeSumX = _collider.bounds.size.x + _collider2.bounds.size.x;
			float sizeSumY = _collider.bounds.size.y + _collider2.bounds.size.y;

			if(spanX < sizeSumX && spanY < sizeSumY)
				intersect = true;
			
			_collider.enabled = currentEnabled;
			_collider2.enabled = collider2Enabled;
				
			return intersect;
		}
		
		/// <summary>
		/// Edges count as inside. A collider that was off is switched on only for the test and then
		/// switched back off.
		/// </summary>
		private bool ColliderBoundsContainsPoint(Collider collider, Vector3 point) {
			bool colliderEnabled = false;
			
			bool containsPoint = false;
			if(!collider.enabled) {
				collider.enabled = true;
				colliderEnabled = true;
			}
				
			if (point.x >= collider.bounds.min.x && point.x <= collider.bounds.max.x && point.y >= collider.bounds.min.y && point.y <= collider.bounds.max.y) {
				containsPoint = true;
			}
				
			if(colliderEnabled) {
				collider.enabled = false;
			}
			
			return containsPoint;
		}

		
		/// <summary>
		/// Empty part slots are written as "None", which AssembleVehicle skips. Object names become
		/// the prefab names that assembly passes to VehicleFactory. An empty wheel slot leaves its
		/// fields at their defaults.
		/// </summary>
		public CarData GetCarData() {
			CarData cdata = new CarData();
			
			cdata.name = carName;
			cdata.id = carID;
			cdata.paletteName = paletteName;
			
			if(back != null) {
				cdata.backPrefab = back.gameObject.name;
			} else {
				cdata.backPrefab = "None";
			}
				
			if(front != null) {
				cdata.frontPrefab = front.gameObject.name;
			} else {
				cdata.frontPrefab = "None";
			}
			
			if(middle != null) {
				cdata.middlePrefab = middle.gameObject.name;
			} else {
				cdata.middlePrefab = "None";
			}	

			if(frontWheel != null) {
				cdata.frontWheelPrefab = frontWheel.gameObject.name;
				cdata.frontWheelScale = frontWheel.GetScale();
			}
			
			if(backWheel != null) {
				cdata.backWheelPrefab = backWheel.gameObject.name;
				cdata.backWheelScale = backWheel.GetScale();
			}
			
			if(carEngine != null) {
				cdata.engine = carEngine.GetEngineName();
				cdata.fan = carEngine.GetFanName();
			}
			
			return cdata;
		}
		
		//Triggered by TabsContainer when car's engine has changed (and this car is beeing dragdropped)
		//Handles adding fuelCap/socketCap implicitly
		public void OnEngineTypeChanged(EngineType toType) {
			if(toType == EngineType.Gas) {
				if(socketCap != null) {
					Destroy(socketCap.gameObject);
					socketCap = null;
				}
				
				if(back != null && fuelCap == null) {
					fuelCap = back.AddFuelCap();
				}
			} else if(toType == EngineType.Electric) {
				if(fuelCap != null) {
					Destroy(fuelCap.gameObject);
					fuelCap = null;
				}
				
				if(back != null && socketCap == null) {
					socketCap = back.AddSocketCap();
				}
			}
		}
		
		/// <summary>
		/// Every bubble shows for 4 seconds, or 2 when short. Solved bubbles get delays of 0, 0.5,
		/// 1.0 and so on, in the order found.
		/// </summary>
		public void ShowAndRewardIssues(bool showShortTime) {
			IssueBubble[] bubbles = issueBubblesGroup.GetComponentsInChildren<IssueBubble>();
			
			float time = 4f;
			if(showShortTime)
				time = 2f;
			
			
			
			float delay = 0f;
			if(bubbles != null) {
				for (int i = 0; i < bubbles.Length; i++) {
					if(bubbles[i].problemSolved) {
						bubbles[i].delay = delay;
						delay += 0.5f;
					}
					bubbles[i].ShowForSeconds(time);
				}
			}			
		}
		
		/// <summary>
		/// Marks only the first bubble whose issue matches. Returns null when none matches.
		/// </summary>
		public IssueBubble OnIssueFixed(MajorIssueType issueType) {
			IssueBubble[] bubbles = issueBubblesGroup.GetComponentsInChildren<IssueBubble>();
			IssueBubble retBubble = null;
			if(bubbles != null) {
				for (int i = 0; i < bubbles.Length; i++) {
					if(bubbles[i].issue == issueType) {
						bubbles[i].OnIssueFixed();
						retBubble = bubbles[i];
						break;
					}
				}
			}
			return retBubble;
		}
		
		/// <summary>
		/// Pushes this car's lists into IssueManager. UpdateIssues reads them back and overwrites
		/// the car's own lists.
		/// </summary>
		public void UpdateIssueManager() {
			IssueManager.SetCurrentIssues(issues, majorIssues);
		}
		
		public void UpdateIssues() {
			IssueManager.GetCurrentIssues(out issues, out majorIssues);
			if(issues == null) {
				print("Car: Issues list is null :(");
			}
			if(majorIssues == null) {
				print("Car: MajorIssues list is null :(");
			}
		}
		
		/// <summary>
		/// Destroys every issue bubble under the bubble group, solved or not.
		/// </summary>
		public void DestroyIssueBubbles() {
			IssueBubble[] bubbles = issueBubblesGroup.GetComponentsInChildren<IssueBubble>();
			if(bubbles != null) {
				for (int i = 0; i < bubbles.Length; i++) {
					Destroy(bubbles[i].gameObject);
				}
			}
		}
		
		public void HideFixedIssues() {
			IssueBubble[] bubbles = issueBubblesGroup.GetComponentsInChildren<IssueBubble>();
			if(bubbles != null) {
				for (int i = 0; i < bubbles.Length; i++) {
					if(bubbles[i].problemSolved) {
						bubbles[i].Disappear(false);
					}
				}
			}
		}
		
		public void SaveAllCustomCarData() {
			// Saves the car data first, then the add-on list, then the painted texture.
			SaveCarData();
			SaveCustomCarAddonsData();
			// The texture is saved under the custom car number minus one, as the numbers start at 1.
			SaveCustomCarTexture();
		}
		
		/// <summary>
		/// Builds a temporary draw plane through the PaintSceneLogic on "_GameController" and bakes
		/// the part vertex colours into the paint texture. It then destroys the plane and saves the
		/// texture at index number minus one, so it needs a custom car.
		/// </summary>
		public void SaveCustomCarTexture() {
			int carNr = GetCustomCarNr();
			
			PaintSceneLogic paintLogic = GameObject.Find("_GameController").GetComponent<PaintSceneLogic>();
			
			Transform paintPlane = paintLogic.InitDrawPlane(this, SceneManager.GetSceneOffset(SceneManager.GetCurrentSceneName()));
			paintPlane.parent = null;
			paintLogic.ApplyCarVertColorsToPaintTexture(this);
			paintLogic.DestroyDrawPlane();
			
			CustomCarTexturesManager.SaveTexture(Settings.gameController.customCarTexture[carNr-1], carNr-1);
		}
			
		public void SaveCarData() {
			// Stored under "CARDATA_" followed by the car name.
			PlayerPrefs.SetString("CARDATA_" +carName, RageToolsExtension.Serialize<CarData>(GetCarData()));
		}
		
		public void SaveCustomCarAddonsData() {
			// Takes one entry for each direct child of the add-ons group, in sibling order, and
			// stores them under the car name followed by "_ADDONS".
			CarAddOn[] addOns = new CarAddOn[addOnsGroup.childCount];
			
			for (int i = 0; i < addOnsGroup.childCount; i++) {
				addOns[i] = addOnsGroup.GetChild(i).GetComponent<CarAddOn>();
			}
		
			string key = carName + "_ADDONS";
			CarAddOnData[] addOnDatas = new CarAddOnData[addOns.Length];
			for (int i = 0; i < addOns.Length; i++) {
				addOnDatas[i] = new CarAddOnData(addOns[i]);
			}
			PlayerPrefs.SetString(key, RageToolsExtension.Serialize<CarAddOnData[]>(addOnDatas));
		}
		
		/// <summary>
		/// Loads each saved prefab from CarParts/AddOns by name, hands it its data and this car as
		/// owner, and counts it. It does not parent add-ons here or check MAX_ADDONS_ALLOWED.
		/// </summary>
		public void LoadCustomCarAddons() {
			string key = carName + "_ADDONS";
			if(PlayerPrefs.HasKey(key)) {
				CarAddOnData[] datas = RageToolsExtension.Deserialize<CarAddOnData[]>(PlayerPrefs.GetString(key));
				if(datas != null) {
					print ("addondatas is not null!");
					foreach (CarAddOnData data in datas) {
						print("addon: " + data.addonPrefabName);
						GameObject obj = (GameObject)Instantiate(Resources.Load("CarParts/AddOns/" + data.addonPrefabName));
						CarAddOn addon = obj.GetComponent<CarAddOn>();
						addon.data = data;
						addon.owner = this;
						
						addOnCount++;
					}
				}
			}
		}
		
		public Transform GetAddOnsGroup() {
			return addOnsGroup;
		}
		
		/// <summary>
		/// Sets both gas and battery charge to zero.
		/// </summary>
		public void EmptyTanks() {
			amountOfGas = 0.0f;
			batteryChargeLevel = 0.0f;
		}
	}
}
