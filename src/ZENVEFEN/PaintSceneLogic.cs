using System.Collections.Generic;
using UnityEngine;

namespace ZENVEFEN {
	/// <summary>
	/// Paint scene driver. It builds the paint scene, tints the brushes and repaints the draw-plane
	/// texture with touch. Entering, leaving and passing over the scene are driven by transition
	/// events. On low-end systems the scene is built on every entry and destroyed on exit;
	/// otherwise it is built once and only toggled.
	/// </summary>
	public class PaintSceneLogic : TouchHandler {
		public const int NR_OF_NORMAL_BRUSHES = 13;
		public const int NR_OF_REPEATING_BRUSHES = 9;
		public const float CAR_TEXTURE_SCALE_1 = 0.00025f;
		public const float CAR_TEXTURE_SCALE_2 = 0.001f;

		private const float DEPTH = 20f;

		public Brush _currentBrush;
		private GameObject _paintScene;

		//UI
		public Brush[] brushes;
		//UI colors
		private List<RageSpline> _brushIconsSplines;
		public Transform _brushIconsParent;
		public GameObject _selectedBrushIcon;

		//drawing
		private GameObject _drawPlane;
		private Transform _drawPlaneTrans;
		private float _drawPlaneZ = 700f;
		private GameObject _colorPicker;
		private Transform _colorPickerTransform;
		private GameObject _paintParent;

		private System.Collections.Hashtable _punchHash = iTween.Hash("x", 0.6f, "y", 0.6f, "time", 1.0f);

		private Dictionary<int, bool> paintingTouches;
		private Dictionary<int, bool> colorPickingTouches;
		private Color _sprayCanInitialColor;
		private Color _sprayCanSelectedColor;
		private Color _paintingColor;
		private static float SELECTED_BRUSH_INCREMENT = 20f;

		private bool _sceneInitialLoadDone;

		private PaintHelper _helper;
		private Vector3 _selectedBrushOriginalPosition;
		private bool someFingerIsColorPicking;

		protected override void Start()
		{
			// Low-end systems skip this and build the scene in EnteringScene, so the first entry
			// pays the load cost there.
			if(!Settings.IS_LOW_END_SYSTEM) //on low end systems we handle everything on entering/exiting, expensive but save memory
			{
				CreateScene();
			}
			TransitionEventManager.Instance.TransitionEvent += OnTransitionEvent;
		}

		private void CreateScene()
		{
			if (_paintScene == null)
			{
				// The offset is relative to the scene currently in the middle, so it is only valid
				// while CURRENT_SCENE_INDEX is unchanged.
				Vector3 sceneOffset = SceneManager.GetSceneOffset(SceneManager.PAINT_SCENE);
				_paintingColor = new Color(0.25f, 0.57f, 0.36f); //green gradient color
				paintingTouches = new Dictionary<int, bool>();
				colorPickingTouches = new Dictionary<int, bool>();
				_paintScene = Object.Instantiate(Resources.Load("DynamicScenes/PaintScenePrefab")) as GameObject;

				_paintScene.name = "PaintScenePrefab";
				_paintScene.transform.parent = SceneManager.scenesParent;
				_paintScene.transform.position = sceneOffset;

				// Stays inactive until a transition enters the scene or passes over it.
				_paintScene.SetActive(false);

				_sprayCanSelectedColor = Database.paletteDatabase.GetPaletteData("SprayCansSelectedColor").colors[0];

				InitColorPicker();
				_helper = _paintScene.GetComponent<PaintHelper>();

			}
		}

		public void DestroyDrawPlane()
		{
			Destroy(_drawPlane);
			_drawPlane = null;
		}

		private void EnteringScene()
		{
			if(Settings.IS_LOW_END_SYSTEM)
			{
				CreateScene();
			}
			
			// Scene offsets are relative to the current scene, so the plane must be moved to this
			// scene's offset on every entry, not just when it is created.
			InitDrawPlane(Settings.currentCar, SceneManager.GetSceneOffset(SceneManager.PAINT_SCENE)); //each time when loading scene need to regen, since senes move around

			if (!_sceneInitialLoadDone)
			{
				_paintScene.SetActive(true);
				AttachToSprayCansGUI();

				// The flag stays false on low-end systems, so the brushes and GUI are rebuilt on
				// every entry to match the scene recreated by CreateScene.
				if(!Settings.IS_LOW_END_SYSTEM)
					_sceneInitialLoadDone = true;
			}
			else
			{
				_paintScene.SetActive(true); //on low end systems we always do initial load
			}
		}

		private void DeterminePaintTexture(Car car)
		{
			if(car != null)
			{
				if (car.IsCustomCar ())
				{ //customcar uses Settings.gameController.customCarTexture[number-1] as textures
					// Custom car numbers start at 1, so custom car 1 uses customCarTexture[0].
					_drawPlane.renderer.material.mainTexture = Settings.gameController.customCarTexture [car.GetCustomCarNr () - 1];
				}
				else
				{
					_drawPlane.renderer.material.mainTexture = Resources.Load("Paint/Textures/PaintOnMe") as Texture2D;
				}
			}
		}

		private void EnteredScene()
		{
			if (Settings.currentCar != null)
			{
				// This needs the draw plane and its texture from InitDrawPlane in EnteringScene,
				// so it must run after the transition began.
				ApplyCarVertColorsToPaintTexture(Settings.currentCar);
				if (Settings.currentCar.IsCustomCar ())
				{
					Settings.currentCar.AppyCustomCarMaterial ();
				}
				else
				{
					Settings.currentCar.MakeCarPaintable ();
				}
			}
			
			EnableListener ();
		}

		private void ExitingScene()
		{
			SoundManager.Instance.StopSound("Mala/Spray");
			DisableListener();
		}

		private void ExitedScene()
		{
			if(Settings.IS_LOW_END_SYSTEM)
			{
				if(_paintScene != null)
				{
					CleanUp();
					Destroy(_paintScene);
					_paintScene = null;
				}
			}
			else if(_sceneInitialLoadDone)
			{
				_paintScene.SetActive(false);
			}
		}

		private void CleanUp()
		{
			DestroyDrawPlane();
			_currentBrush = null;
			brushes = null;
			_brushIconsSplines = null;
			_brushIconsParent = null;
			_selectedBrushIcon = null;
			_drawPlane = null;
			_colorPicker = null;
			_colorPickerTransform = null;
			paintingTouches = null;
			colorPickingTouches = null;
		}

		//when starts to enter a new vertical scene, either tap on the vertical button
		//or start a pass over scene
		public void OnTransitionEvent(TransitionStatus type, string fromScene, string toScene)
		{
			// A "began" event always comes before the matching "ended" event. The enter and exit
			// handlers are split across the two so that loading happens before the slide and input
			// is enabled only after it.
			if (type == TransitionStatus.began)
			{
				if (toScene == SceneManager.PAINT_SCENE)
				{
					EnteringScene();
				} 
				else if(fromScene == SceneManager.PAINT_SCENE)
				{
					ExitingScene();
				} 
				else if(!Settings.IS_LOW_END_SYSTEM && SceneManager.IsPassOverScene(SceneManager.PAINT_SCENE, fromScene, toScene))
				{
					//when pass overing this scene, enable is needed
					DisableListener();
					// Only needed for the full build, because on low-end systems _paintScene may
					// not exist while another scene is showing.
					_paintScene.SetActive(true);
				}
			}
			else if (type == TransitionStatus.ended)
			{
				if (toScene == SceneManager.PAINT_SCENE)
				{
					EnteredScene();
				} 
				else if(fromScene == SceneManager.PAINT_SCENE)
				{
					ExitedScene();
				} 
				else if(!Settings.IS_LOW_END_SYSTEM && SceneManager.IsPassOverScene(SceneManager.PAINT_SCENE, fromScene, toScene))
				{
					//after pass overing this scene, disable it again
					_paintScene.SetActive(false);
				}
			}
		}

		private void AttachToSprayCansGUI()
		{
			//prepare brushes first
			PrepareBrushes(); 

			//prepare for UI
			_brushIconsParent = _helper.sprayCansGroup;

			//this paint scene doesnt create gui brush icons here, they are in the prefab already
			//even though the brushes are populated here, but in the prefab, _BrushXX is the default spray can when scene is loaded
			//thus the default _currentBrush from "_BrushXX".name can be achieved

			_brushIconsSplines = new List<RageSpline>();
			//for each brush collects its splines inside hierarchy for color changes and stores them
			//when color change, just iterate on _brushIconsSplines and apply the change

			for (int i = 0; i < _helper.iconRageSplineMapping.Length; i++) 
			{
				_brushIconsSplines.AddRange(_helper.iconRageSplineMapping [i].iconRageSplines);
			}

			// The initial can colour is read from label 0 before any brush is highlighted, so it
			// is the unselected colour.
			_sprayCanInitialColor = _helper.sprayLabels[0].fillColor1; //getting the original sprayCan color

			SelectBrush(_helper.defaultBrush);
			// UpdateColorChoice walks _brushIconsSplines, so it must run after the list above is
			// filled.
			UpdateColorChoice(_paintingColor); //dont call before brush icons are in the game
		}

		private void SelectBrush(GameObject newSelectedBrush)
		{
			if (_selectedBrushIcon == null)
			{ //when start, change the hierarchy of brushesIcon, this is like clicking it
				_selectedBrushIcon = newSelectedBrush;

				SetBrushIconSelectedColor(_selectedBrushIcon, true);

				iTween.PunchScale(_selectedBrushIcon, _punchHash);

				_currentBrush = GetBrushByBrushIconName(_selectedBrushIcon.name);
			}
			else if (_selectedBrushIcon != newSelectedBrush)
			{ //shift hierarchy
				SetBrushIconSelectedColor(_selectedBrushIcon, false);
				SetBrushIconSelectedColor(newSelectedBrush, true);

				_selectedBrushIcon = newSelectedBrush;

				//play effect
				iTween.PunchScale(_selectedBrushIcon, _punchHash);

				_currentBrush = GetBrushByBrushIconName(_selectedBrushIcon.name);
			}
		}

		private void SetBrushIconSelectedColor(GameObject brushIcon, bool isSelected)
		{
			// Icon names follow "Brush<N>", where N indexes sprayLabels and brushes. For example,
			// "Brush7" gives 7.
			int brushNr = int.Parse(brushIcon.name.Substring("Brush".Length));
			//making selected one chosen 
			RageSpline rs = _helper.sprayLabels[brushNr];
			rs.fillColor1 = isSelected ? _sprayCanSelectedColor : _sprayCanInitialColor;
			rs.RefreshMesh();
		}

		private Brush GetBrushByBrushIconName(string iconName)
		{
			int brushNr = -1;
			if (iconName.StartsWith ("Brush")) {
				brushNr = int.Parse (iconName.Substring ("Brush".Length));
				Debug.Log ("brushIcon name: " + iconName + " " + brushNr);
			} else {
				Debug.LogError ("Invalid brushIcon name: " + iconName);
			}
			return brushes[brushNr];
		}

		//when new texture is generated, default color should be white, thus
		//the underlying car color will show through
		//then when this texture is instantiated, it should be tinted with the _paintingColor
		private void PrepareBrushes()
		{
			// 13 + 9 = 22 brushes. Indices 0-12 load from Normal/ and 13-21 from Repeating/, and
			// file names keep the global index (for example, Repeating/Brush13).
			int numberOfBrushes = NR_OF_NORMAL_BRUSHES + NR_OF_REPEATING_BRUSHES;
			brushes = new Brush[numberOfBrushes];
			for (int i = 0; i < numberOfBrushes; ++i)
			{
				string dir = i < NR_OF_NORMAL_BRUSHES ? "Normal/" : "Repeating/";
				int brushTypeInt = i >= NR_OF_NORMAL_BRUSHES ? 1 : 0;
				BrushType type = (BrushType)brushTypeInt;
				brushes[i] = new Brush(Resources.Load("Paint/Brush/" + dir + "Brush" + i) as Texture2D, type);
				// Only RGB is replaced. The brush alpha keeps the spray shape.
				ChangeBrushToColor(brushes[i].texture, _paintingColor);
			}
		}

		private void InitColorPicker()
		{
			_colorPicker = Object.Instantiate(Resources.Load("Paint/Prefab/ColorPicker")) as GameObject;
			_colorPickerTransform = _colorPicker.transform;
			_colorPicker.name = "ColorPickerColors";
			_colorPickerTransform.position += SceneManager.GetSceneOffset(SceneManager.PAINT_SCENE);
			_colorPickerTransform.parent = _paintScene.transform;
		
		}

		public Transform InitDrawPlane(Car car, Vector3 scenePosition)
		{
			Vector3 posOff = Vector3.zero;
			if (car != null)
				posOff = new Vector3(scenePosition.x, car.transform.position.y, _drawPlaneZ); //car y position can vary due to customplates
			else
				posOff = new Vector3(scenePosition.x, 0, _drawPlaneZ);

			if (_drawPlane == null)
			{
				//the paintplane matches rage's painter's 500px dimension
				float sizeFromRage = 499.99997f;
				Debug.Log("sizeFromRage: " + sizeFromRage);
				Vector2 planeSize = new Vector2(sizeFromRage, sizeFromRage);
				_drawPlane = PlaneMaker.CreatePaintPlane("DrawPlane", Color.clear, posOff, Vector3.zero, planeSize, "Unlit/Texture");
				_drawPlaneTrans = _drawPlane.transform;
				_drawPlaneTrans.parent = SceneManager.scenesParent;
			}

			// A plane reused from a previous entry must be moved to the new offset.
			_drawPlaneTrans.position = posOff; //for every time, update its position
			DeterminePaintTexture(car);
			return _drawPlaneTrans;
		}

		private RaycastHit RaycastScene(GenericTouch touch)
		{
			RaycastHit hit;
			// The ray is cast along +z from the touch's world point for up to 1500 units, so it
			// reaches the draw plane at z 700.
			Physics.Raycast(Camera.main.ScreenToWorldPoint(touch.position), Vector3.forward, out hit, 1500);
			return hit;
		}

		private void TouchLogic(GenericTouch touch)
		{
			RaycastHit hitInfo = RaycastScene(touch);

			if (hitInfo.collider != null)
			{
				GameObject go = hitInfo.collider.gameObject;

				if (go == _colorPicker)
				{
					DoColorPickingByTouch(touch, hitInfo);
				}
				else
				{
					//check brushIcons
					if (go.transform.parent == _brushIconsParent)
					{ //if clicked on parent is clicked, no problem b'cos its not null
						SelectBrush(go);
						SoundCollective.PlayRandomSpraySelectAtPoint();
					}

					PaintOnTexture(touch, hitInfo);
				}
			}
		}

		private void CheckAndUpdateRepaintIssue(Vector3 touchPoint)
		{
			//since issue fixes through painting, need to check
			if (Settings.currentCar != null && Settings.currentCar.repaintAmountNeeded > 0)
			{
				// The world point is shifted by the bounds centre before the containment test. z
				// is fixed at 0.5 so depth never excludes the point.
				Vector3 point = Camera.main.ScreenToWorldPoint(touchPoint);
				point += Settings.currentCar.carPartsBounds.center;
				point.z = 0.5f;
				if (Settings.currentCar.carPartsBounds.Contains(point))
				{  //check if touched inside the bounds of 3 car parts
					// The amount drops 1 per second of painting inside the bounds, so an amount of
					// 3 needs about 3 seconds. Once it falls below 0, the > 0 guard stops further
					// reports.
					Settings.currentCar.repaintAmountNeeded -= 1.0f*Time.deltaTime;
					if (Settings.currentCar.repaintAmountNeeded < 0)
					{
						//report issue is fixed here
						IssueManager.ReportIssueFixed(IssueType.Repaint, Vector3.zero, Vector3.zero, false);
					}
				}
			}
		}

		private RaycastHit RaycastColorPicker(GenericTouch touch)
		{
			Vector3 touchPosition = Camera.main.ScreenToWorldPoint (touch.position);
			// The ray starts 10 units in front of the picker and is 12 long, so it only hits
			// objects within 2 units behind it.
			touchPosition.z = _colorPickerTransform.position.z - 10;
			RaycastHit hit;
			Physics.Raycast (touchPosition, Vector3.forward, out hit, 12);
			return hit;
		}

		private RaycastHit RaycastDrawTexture(GenericTouch touch)
		{
			Vector3 touchPosition = Camera.main.ScreenToWorldPoint(touch.position);
			//update Z only, not x or y
			touchPosition.z = _drawPlaneZ - 10;
			RaycastHit hit;
			Physics.Raycast(touchPosition, Vector3.forward, out hit, 12);
			return hit;
		}

		private RaycastHit RaycastDrawTexture(Vector3 position)
		{
			// Here the position is an offset from the plane's origin, not a screen point.
			Vector3 rayOrigin = new Vector3(_drawPlaneTrans.position.x + position.x, _drawPlaneTrans.position.y + position.y, _drawPlaneZ - 10);
			RaycastHit hit;
			Physics.Raycast(rayOrigin, Vector3.forward, out hit, 12);
			return hit;
		}

		private void PaintOnTexture(GenericTouch touch)
		{
			RaycastHit hitInfo = RaycastDrawTexture(touch);
			PaintOnTexture (touch, hitInfo);
		}

		private void PaintOnTexture(GenericTouch touch, RaycastHit hitInfo)
		{
			if (hitInfo.collider != null && hitInfo.collider.gameObject == _drawPlane)
			{
				Vector2 textureCoord = hitInfo.textureCoord;
				// UV is converted to texel coordinates. For example, u 0.5 on a 512-wide texture
				// gives x 256.
				textureCoord.x *= ((Texture2D)_drawPlane.renderer.material.mainTexture).width;
				textureCoord.y *= ((Texture2D)_drawPlane.renderer.material.mainTexture).height;

				Texture2D touchedTexture = _drawPlane.renderer.material.mainTexture as Texture2D;

				if (_currentBrush.brushType == BrushType.Normal)
					AddToTexture(touchedTexture, _currentBrush, textureCoord);
				else
					AddToTextureWithRepeatingTextureBrush(touchedTexture, _currentBrush, textureCoord);

				CheckAndUpdateRepaintIssue(touch.position);

				// Spray sound and painting state start only on the first frame of a touch that
				// lands on the plane.
				if (touch.phase == TouchPhase.Began)
				{
					SoundManager.Instance.PlaySound("Mala/Spray", true, 1.0f);
					paintingTouches[touch.fingerId] = true;
				}

			}
		}

		private void DoColorPickingByTouch(GenericTouch touch, RaycastHit hitInfo)
		{
			// The flag is cleared before returning, so it only guards re-entry within this call.
			if (hitInfo.collider.gameObject == _colorPicker && ! someFingerIsColorPicking) //Performance Optimization: when picking a color, dont let more than one fingers do the same
			{
				someFingerIsColorPicking = true;
				Vector2 textureCoord = hitInfo.textureCoord;
				Texture2D cpt = _colorPicker.renderer.material.mainTexture as Texture2D;
				textureCoord.x *= cpt.width;
				textureCoord.y *= cpt.height;
				Color pickedColor = cpt.GetPixel((int)textureCoord.x, (int)textureCoord.y);
				// Only fully opaque picker texels count as colours, so transparent picker edges
				// are ignored.
				if (Mathf.Approximately(pickedColor.a, 1))
				{
					UpdateColorChoice(pickedColor);
				}

				if (touch.phase == TouchPhase.Began)
				{
					SoundCollective.PlayRandomColorSelectAtPoint();
					// Marks the finger so its moves keep picking colours instead of painting.
					colorPickingTouches[touch.fingerId] = true;
				}
				someFingerIsColorPicking = false;
			}
		}

		private void DoColorPickingByTouch(GenericTouch touch)
		{
			RaycastHit hitInfo = RaycastColorPicker(touch);
			// hitinfo is at local spot on a texture
			if (hitInfo.collider != null)
			{
				DoColorPickingByTouch(touch, hitInfo);
			}
		}

		private void ChangeBrushToColor(Texture2D brush, Color newColor)
		{
			// This writes every texel through GetPixel/SetPixel, so it needs a readable brush
			// texture and costs width×height per call.
			for (int widthIdx = 0; widthIdx < brush.width; widthIdx++)
			{
				for (int heightIdx = 0; heightIdx < brush.height; heightIdx++)
				{
					Color brushTexelColor = brush.GetPixel(widthIdx, heightIdx);
					brushTexelColor.r = newColor.r;
					brushTexelColor.g = newColor.g;
					brushTexelColor.b = newColor.b;
					brush.SetPixel(widthIdx, heightIdx, brushTexelColor);
				}
			}
			brush.Apply();
		}

		/// ////////////////////////////////
		///  INPUT HOOKS
		/// 
		protected override void OnBeganTouch(GenericTouch touch, int fingerId)
		{
			TouchLogic (touch);
		}

		protected override void OnMovedTouch(GenericTouch touch, int fingerId)
		{
			bool pt = false;
			bool cpt = false;
			// Unknown fingers read false, so a move that never began on the picker is treated as
			// painting.
			colorPickingTouches.TryGetValue(fingerId, out cpt);
			paintingTouches.TryGetValue(fingerId, out pt);
			if (cpt)
			{
				DoColorPickingByTouch(touch);
			}
			else
			{
				if (!pt)
				{ //if no painting before
					// A finger that slid onto the plane without a Began on it starts the sound
					// here.
					SoundManager.Instance.PlaySound("Mala/Spray", true, 1.0f);
					paintingTouches[touch.fingerId] = true;
				}
				PaintOnTexture(touch);
			}
		}

		protected override void OnStationaryTouch(GenericTouch touch, int fingerId)
		{
			bool pt = false;
			paintingTouches.TryGetValue(fingerId, out pt);
			if(pt)
			{
				PaintOnTexture(touch);
			}
		}

		protected override void OnCanceledTouch(GenericTouch touch, int fingerId)
		{
			OnEndedTouch(touch, fingerId);
		}

		protected override void OnEndedTouch(GenericTouch touch, int fingerId)
		{
			bool cpt = false;
			colorPickingTouches.TryGetValue(fingerId, out cpt);
			if (cpt)
			{
				// Brush textures are retinted only when the picking finger lifts, not on every
				// move, because the full texel loop is expensive.
				for (int i = 0; i < brushes.Length; i++)
				{
					ChangeBrushToColor(brushes[i].texture, _paintingColor);
				}
				colorPickingTouches.Remove(fingerId);
			}
			else
			{
				paintingTouches.Remove(fingerId);
				SoundManager.Instance.StopSound("Mala/Spray");
			}
		}

		private void AddToTexture(Texture2D stencil, Brush brush, Vector2 point)
		{
			// The brush is centred on the point. For example, a 32×32 brush at y 100 covers rows
			// 84-115.
			float halfBrushHeight = brush.texture.height/2.0f;
			float halfBrushWidth = brush.texture.width/2.0f;

			int count = 0;
			for (int targetY = (int)(point.y - halfBrushHeight); targetY < (int)(point.y - halfBrushHeight) + brush.texture.height; ++targetY)
			{
				for (int targetX = (int)(point.x - halfBrushWidth); targetX < (int)(point.x - halfBrushWidth) + brush.texture.width; ++targetX)
				{
					int brushX = targetX - (int)(point.x - halfBrushWidth);
					int brushY = targetY - (int)(point.y - halfBrushHeight);
					Color brushColor = brush.texture.GetPixel(brushX,brushY);
					// Texels with near-zero alpha are skipped so transparent brush areas leave the
					// stencil untouched.
					if (brushColor.a > 0.01f)
					{
						count++;
						Color stencilColor = stencil.GetPixel(targetX,targetY);
						stencil.SetPixel(targetX,targetY,AlphaCompose(brushColor,stencilColor));
					}
				}
			}
			// Mipmaps are not regenerated for each stroke.
			stencil.Apply(false);
		}

		private void AddToTextureWithRepeatingTextureBrush(Texture2D stencil, Brush brush, Vector2 point)
		{
			float halfBrushHeight = brush.texture.height/2.0f;
			float halfBrushWidth = brush.texture.width/2.0f;

			for (int targetY = (int)(point.y - halfBrushHeight); targetY < (int)(point.y - halfBrushHeight) + brush.texture.height; ++targetY)
			{
				for (int targetX = (int)(point.x - halfBrushWidth); targetX < (int)(point.x - halfBrushWidth) + brush.texture.width; ++targetX)
				{
					// Sampling is offset by the point modulo the brush size, so the pattern stays
					// fixed to the texture instead of moving with the finger. For example, x 70 on
					// a 32-wide brush shifts sampling by 6.
					int brushX = targetX - (int)(point.x - halfBrushWidth) + (int)(point.x % brush.texture.width);
					int brushY = targetY - (int)(point.y - halfBrushHeight) + (int)(point.y % brush.texture.height);
					Color brushColor = brush.texture.GetPixel(brushX,brushY);
					if (brushColor.a > 0.01f)
					{
						Color stencilColor = stencil.GetPixel(targetX,targetY);
						stencil.SetPixel(targetX,targetY,AlphaCompose(brushColor,stencilColor));
					}
				}
			}
			stencil.Apply(false);
		}

		private Color AlphaCompose(Color c1, Color c2)
		{
			// This is the "over" operator with c1 on top. Brush alpha 0.5 over an opaque stencil
			// gives alpha 1 and an even mix of RGB.
			c1.r = c1.r * c1.a + c2.r * c2.a * (1.0f - c1.a);
			c1.g = c1.g * c1.a + c2.g * c2.a * (1.0f - c1.a);
			c1.b = c1.b * c1.a + c2.b * c2.a * (1.0f - c1.a);
			c1.a = c1.a + c2.a * (1.0f - c1.a);
			return c1;
		}

		private bool IsColorsEqual(Color c1, Color c2)
		{
			return Mathf.Approximately(c1.r, c2.r) && Mathf.Approximately(c1.g, c2.g) && Mathf.Approximately(c1.b, c2.b) && Mathf.Approximately(c1.a, c2.a);
		}

		public void UpdateColorChoice(Color newColor)
		{
			_paintingColor = newColor;

			for (int i = 0; i < _brushIconsSplines.Count; i++) 
			{
				_brushIconsSplines [i].SetFillColor1 (newColor);
				_brushIconsSplines [i].RefreshMesh ();
			}
		}

		/*
		 * Pre-condition Conditions
		 * 1. has a car
		 * 2. has a draw plane
		 */
		private Bounds CalculateMiddlePartBounds()
		{
			Bounds middleBounds;

			if (Settings.currentCar != null)
			{
				//let middle width determines the middle part vertex color
				GameObject middlePartPrefab = Instantiate(Resources.Load("CarParts/Middles/Middle2Group")) as GameObject;
				//correct the position by its parent trans pos
				Vector3 cachedPosition = middlePartPrefab.transform.position;
				middlePartPrefab.transform.localPosition = cachedPosition;
				middlePartPrefab.transform.localRotation = Quaternion.identity; //everything should be identity
				middleBounds = middlePartPrefab.GetComponent<BoxCollider>().bounds;
				Destroy(middlePartPrefab);
			}
			else
			{
				middleBounds = new Bounds(); //middle bounds includes most of the car
			}

			return middleBounds;
		}

		/*
		 * All pre-condition Conditions
		 * 1. is a car
		 * 2. has a texture instance
		 * 3. texture size is power of 2, > 1
		 * 4. max, min raycast hit to the drawPlane, also on texture
		 * From 4, it will ensure that car bounds is valid
		 */
		public void ApplyCarVertColorsToPaintTexture(Car car)
		{
			Texture2D tex = _drawPlane.renderer.material.mainTexture as Texture2D;

			Bounds middleBounds = CalculateMiddlePartBounds();

			RaycastHit hitInfoMin = RaycastDrawTexture(middleBounds.min);
			RaycastHit hitInfoMax = RaycastDrawTexture(middleBounds.max);

			if (car != null && hitInfoMin.collider != null && hitInfoMax.collider != null)
			{
				if (hitInfoMin.collider.gameObject == _drawPlane && hitInfoMax.collider.gameObject == _drawPlane)
				{ //collider to drawplane only
					// Only the x texel columns of the middle part's bounds are used. The split is
					// vertical, so every row is cut at the same columns.
					int m_min = (int)(hitInfoMin.textureCoord.x * tex.width);
					int m_max = (int)(hitInfoMax.textureCoord.x * tex.width);

					RecolorPaintTextureWithCarPartChanges(car, tex, m_min, m_max);
				}
				else
				{
					Debug.LogError("Missed drawplane on recolor car! Not supposed to happen! Min: " + hitInfoMin.collider.gameObject.name + " Max: " + hitInfoMax.collider.gameObject.name); 
				}
			}
			else
			{
				Debug.LogWarning("Failed to apply vert colors, car null or missed drawplane");
			}
		}

		private void RecolorPaintTextureWithCarPartChanges(Car car, Texture2D tex, int middleMin, int middleMax)
		{
			Color32[] pixels = tex.GetPixels32(); //performance, was inside for loop, the less you call, the faster your code runs

			//do this for each car part, so it can be accessed inside for loop
			Color32[] carPartColors = new Color32[3];
			carPartColors[0] = car.GetPartColor(CarPartType.Front);
			carPartColors[1] = car.GetPartColor(CarPartType.Middle);
			carPartColors[2] = car.GetPartColor(CarPartType.Back);
	
			bool[] carPartColorsBool = new bool[carPartColors.Length];
			for (int i = 0; i < carPartColors.Length; i++) {
				// Color32 converts implicitly to Color here. A clear part colour means "leave that
				// part's columns as they are".
				carPartColorsBool [i] = !IsColorsEqual(carPartColors [i], Color.clear);
			}

			//For performance
			//local declaration is faster than in side the for loop
			Color32 chosenColor;
			int minIndex = 0;
			int maxIndex = 0;

			// i steps row by row. Each row is coloured back [0,middleMin), middle
			// [middleMin,middleMax), front [middleMax,width). This relies on middleMin <=
			// middleMax <= width.
			for (int i = 0; i < pixels.Length; i += tex.width)
			{
				if (carPartColorsBool[2])
				{ //back
					chosenColor = carPartColors [2];
					minIndex = i;
					maxIndex = i + middleMin;
					for (int j = minIndex; j < maxIndex; ++j)
					{
						pixels[j] = chosenColor;
					}
				}

				if (carPartColorsBool[1])
				{
					chosenColor = carPartColors [1];
					minIndex = i + middleMin;
					maxIndex = i + middleMax;
					for (int j = minIndex; j < maxIndex; ++j)
					{
						pixels[j] = chosenColor;
					}
				}

				if (carPartColorsBool[0])
				{//front
					chosenColor = carPartColors [0];
					minIndex = i + middleMax;
					maxIndex = i + tex.width;
					for (int j = minIndex; j < maxIndex; ++j)
					{
						pixels[j] = chosenColor;
					}
				}
			}

			tex.SetPixels32(pixels);
			tex.Apply(false);
		}

		protected override void OnDestroy () {
			// The handler must be unsubscribed because the event manager outlives this component.
			TransitionEventManager.Instance.TransitionEvent -= OnTransitionEvent;
			base.OnDestroy ();
		}
	}
}
