using EngineHost;
using UnityEngine;
using ZENVEFEN;

namespace Game.Tests
{
	/// <summary>
	/// The backyard and what it reaches for, built with the host API on top of the garage of
	/// Scaffold: the BackyardScene prefab (four car spots and the back button, which leads on to
	/// the race menu), the race driver's body, the add-ons, the garage's backyard button, and the
	/// paint scene with the PaintSceneLogic on _GameController, which also saves a custom car's
	/// paint. The paint materials and brushes ship as blank files in src/Resources/Paint.
	///
	/// Layout: the backyard camera stands at (0, 0, -3000) (GameStateManager), the BackyardScene
	/// at z = -2000, between it and the garage camera's z = -500, so neither sees the other's
	/// content. The car spots are two rows of two, the right ones mirrored (scale x -1).
	/// </summary>
	public static class BackyardScaffold
	{
		public const string BACKYARD_BUTTON_NAME = "BackyardButton";

		/// <summary>Where the BackyardScene prefab stands.</summary>
		public static readonly Vector3 BACKYARD_POSITION = new Vector3(0, 0, -2000);

		/// <summary>The four car spots (local to the BackyardScene); slot i holds custom car i+1.</summary>
		public static readonly Vector3[] CAR_SPOTS = new Vector3[]
		{
			new Vector3(-250, 120, 0),
			new Vector3(250, 120, 0),
			new Vector3(-250, -180, 0),
			new Vector3(250, -180, 0)
		};

		/// <summary>
		/// The fade out, the switch and the fade in of GameStateManager (1.1 s, a few frames,
		/// 1 s), with some room.
		/// </summary>
		public const float STATE_SWITCH_SECONDS = 3f;

		/// <summary>
		/// A tapped car's punch (1 s after a frame) and drive off screen (1 s), then the switch
		/// to the garage.
		/// </summary>
		public const float CAR_DRIVE_OUT_SECONDS = 2.2f + STATE_SWITCH_SECONDS;

		/// <summary>The drive out through the exit door (0.5 s delay + 2 s), then the switch.</summary>
		public const float CAR_EXIT_SECONDS = 2.7f + STATE_SWITCH_SECONDS;

		/// <summary>
		/// Every prefab the backyard and a custom car in the garage load, registered on top of
		/// Scaffold.RegisterGaragePrefabs (this calls it).
		/// </summary>
		public static void RegisterBackyardPrefabs()
		{
			Scaffold.RegisterGaragePrefabs();
			RegisterBackyardScenePrefab();
			RegisterRaceDriverPrefabs();
			RegisterAddOnPrefabs();
			RegisterPaintScenePrefabs();
			RegisterCircleLoaderPrefab();
		}

		/// <summary>
		/// The garage of Scaffold.LoadGarage with the backyard's prefabs, a BackyardButton in the
		/// garage's GUI and the PaintSceneLogic on _GameController. Runs a few frames so that
		/// every Start has run.
		/// </summary>
		public static Garage LoadGarage()
		{
			RegisterBackyardPrefabs();
			Garage garage = Scaffold.LoadGarage();
			AddToGarageScene(garage);
			return garage;
		}

		/// <summary>
		/// Adds what the "Game" scene holds for the backyard to Scaffold's garage: the
		/// BackyardButton in the GUI (top right) and the PaintSceneLogic on _GameController.
		/// Called again after the game has loaded the "Game" scene anew (low-end systems).
		/// </summary>
		public static void AddToGarageScene(Garage garage)
		{
			GameObject gui = GameObject.Find(SceneManager.SCENE_MANAGER_NAME + "/GUI");
			GameObject button = Scaffold.Child(gui, BACKYARD_BUTTON_NAME, new Vector3(450, 320, -100));
			Scaffold.AddBox(button, new Vector3(60, 60, 10));
			button.AddComponent<BackyardButton>();

			garage.gameController.gameObject.AddComponent<PaintSceneLogic>();
			Host.Frames(3);
		}

		/// <summary>
		/// DynamicScenes/BackyardScene: the Backyard with CarPositions/Pos0..Pos3 and the
		/// BackButton (top left, with its collider).
		/// </summary>
		public static void RegisterBackyardScenePrefab()
		{
			GameObject scene = Host.NewPrefab("DynamicScenes/BackyardScene", "BackyardScene");
			scene.transform.position = BACKYARD_POSITION;
			GameObject positions = Scaffold.Child(scene, "CarPositions");
			for (int i = 0; i < CAR_SPOTS.Length; i++)
			{
				GameObject spot = Scaffold.Child(positions, "Pos" + i, CAR_SPOTS[i]);
				spot.transform.localScale = new Vector3(i % 2 == 0 ? 1 : -1, 1, 1);
			}
			GameObject backButton = Scaffold.Child(scene, "BackButton", new Vector3(-450, 320, -10));
			Scaffold.AddBox(backButton, new Vector3(60, 60, 10));
			backButton.AddComponent<BackButton>();
			scene.AddComponent<Backyard>();
		}

		/// <summary>
		/// Customer/Racing/Body: the race driver's body, built as the customer's body of Scaffold
		/// (the same joints and clothes).
		/// </summary>
		public static void RegisterRaceDriverPrefabs()
		{
			GameObject body = (GameObject)Object.Instantiate(Resources.Load("Customer/Body"));
			body.name = "Body";
			Host.RegisterPrefab("Customer/Racing/Body", body);
		}

		/// <summary>
		/// CarParts/AddOns/&lt;name&gt; for every add-on of the accessory menu's list: a CarAddOn
		/// with its collider.
		/// </summary>
		public static void RegisterAddOnPrefabs()
		{
			TextAsset order = (TextAsset)Resources.Load("Inventory/AddonsMenuItemOrder", typeof(TextAsset));
			foreach (string line in order.text.Split('\n'))
			{
				string name = line.Trim();
				if (name.Length == 0)
				{
					continue;
				}
				GameObject addOn = Host.NewPrefab("CarParts/AddOns/" + name);
				Scaffold.AddBox(addOn, new Vector3(60, 60, 10));
				addOn.AddComponent<CarAddOn>();
			}
		}

		/// <summary>
		/// DynamicScenes/PaintScenePrefab and Paint/Prefab/ColorPicker, which PaintSceneLogic
		/// builds when it starts. The PaintHelper holds one spray can, SprayCans/Brush0 (the
		/// default brush), with its label spline; the colour picker is an empty object.
		/// </summary>
		public static void RegisterPaintScenePrefabs()
		{
			GameObject scene = Host.NewPrefab("DynamicScenes/PaintScenePrefab");
			GameObject sprayCans = Scaffold.Child(scene, "SprayCans");
			GameObject brush = Scaffold.Child(sprayCans, "Brush0");
			RageSpline label = Scaffold.Child(brush, "Label").AddComponent<RageSpline>();
			PaintHelper helper = scene.AddComponent<PaintHelper>();
			helper.sprayCansGroup = sprayCans.transform;
			helper.defaultBrush = brush;
			helper.sprayLabels = new RageSpline[] { label };
			helper.iconRageSplineMapping = new PaintIconMapping[0];
			Host.NewPrefab("Paint/Prefab/ColorPicker");
		}

		/// <summary>
		/// CircleLoader, shown while a state switch waits for a scene load (the "Game" scene is
		/// loaded anew on low-end systems).
		/// </summary>
		public static void RegisterCircleLoaderPrefab()
		{
			GameObject loader = Host.NewPrefab("CircleLoader");
			loader.AddComponent<MeshRenderer>();
			loader.AddComponent<CircleLoader>();
		}

		#region Playing

		public static GameObject BackyardButton()
		{
			return GameObject.Find(SceneManager.SCENE_MANAGER_NAME + "/GUI/" + BACKYARD_BUTTON_NAME);
		}

		/// <summary>Taps the garage's backyard button and runs until the backyard shows.</summary>
		public static void OpenBackyard()
		{
			Host.Tap(Scaffold.ScreenOf(BackyardButton()));
			Host.Run(STATE_SWITCH_SECONDS);
		}

		/// <summary>
		/// Taps custom car number carNr (1..4) in the backyard and runs until it has driven out
		/// and the garage shows. Returns the car.
		/// </summary>
		public static Car TakeCarToGarage(int carNr)
		{
			Car car = CustomCarPool.Instance.GetCar(carNr);
			Host.Tap(Scaffold.ScreenOf(car.gameObject));
			Host.Run(CAR_DRIVE_OUT_SECONDS);
			return car;
		}

		/// <summary>
		/// Moves to the paint scene and sprays once with the default can at a world point of the
		/// scene (on the draw plane, off the car).
		/// </summary>
		public static void SprayInPaintScene(Garage garage, Vector3 worldPoint)
		{
			Scaffold.GoToScene(garage, SceneManager.PAINT_SCENE);
			Vector3 screen = Camera.main.WorldToScreenPoint(worldPoint);
			Host.Tap(new Vector2(screen.x, screen.y));
		}

		/// <summary>
		/// Lets the custom car in the garage out the way the player does: moves to the exit
		/// scene, drags the exit door handle up, and runs until the backyard shows again.
		/// </summary>
		public static void DriveOutThroughExit(Garage garage)
		{
			Scaffold.GoToScene(garage, SceneManager.EXIT_SCENE);
			Scaffold.DragUp(GameObject.Find("ExitDoorHandle"), 200);
			Host.Run(CAR_EXIT_SECONDS);
		}

		#endregion
	}
}
