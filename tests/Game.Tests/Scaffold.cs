using System;
using EngineHost;
using UnityEngine;
using ZENVEFEN;

namespace Game.Tests
{
	/// <summary>
	/// The objects and prefabs that the Unity scenes and prefab files would have held, built with
	/// the host API, only as far as the game's code looks them up. Art (meshes, sprites) is left
	/// out; a collider or renderer is added only where the code reads or raycasts it.
	///
	/// Layout (world units, camera orthographic size 384 on a 1024x768 screen, so one screen pixel
	/// is one unit): the garage camera at (0, 0, -500), scene N of SceneManager.HORIZONTAL_SCENES
	/// at x = N * 1700 under "Scenes", the car in the garage at (0, -125, 0), the navigator menu
	/// at the bottom in front of everything else.
	/// </summary>
	public static class Scaffold
	{
		public const float CAMERA_Z = -500f;
		public const float CAMERA_SIZE = 384f;

		/// <summary>The lowered navigator menu's position (it starts raised 130 above).</summary>
		public static readonly Vector3 NAVIGATOR_DOWN_POSITION = new Vector3(0, -320, -100);

		/// <summary>Where the entrance door handle rests in the entry scene.</summary>
		public static readonly Vector3 DOOR_HANDLE_POSITION = new Vector3(420, -150, -60);

		/// <summary>
		/// The garage's "Game" scene: registers it with every prefab it needs (car, customer,
		/// bubbles, exit scene, character positions), loads it and runs a few frames so every
		/// Start has run and the queue is full. The first scene's persistent objects (camera,
		/// _GameController, Character) are built too, as the game was started straight in the
		/// garage (GameStateManager then starts in Garage).
		/// </summary>
		public static Garage LoadGarage()
		{
			RegisterGaragePrefabs();
			Garage garage = new Garage();
			Host.RegisterScene("Game", () => BuildGarageScene(garage));
			Host.LoadScene("Game");
			Host.Frames(3);
			return garage;
		}

		/// <summary>
		/// Every prefab the garage and its customer cycle load: car, parts, wheels, customer,
		/// issue bubbles, the exit scene with the till, the character positions, the coin, the
		/// loading circle of a scene switch.
		/// </summary>
		public static void RegisterGaragePrefabs()
		{
			RegisterCarPrefabs();
			RegisterCustomerPrefabs();
			RegisterIssueBubblePrefabs();
			RegisterExitScenePrefab();
			RegisterCharacterPositionsPrefab();
			RegisterPaymentPrefabs();
			FirstScene.RegisterCircleLoader();
		}

		#region The "Game" scene

		private static void BuildGarageScene(Garage garage)
		{
			// The first scene's objects (camera, _GameController, Character) stay when the game
			// comes from the main menu; they are made here only when missing.
			if (Settings.mainCamera == null)
			{
				garage.camera = BuildCamera();
			}
			else
			{
				garage.camera = Settings.mainCamera;
			}

			// _SceneManager with the children that SceneManager.Awake/Start look up. Its
			// components come after the children, since Awake already reads them.
			GameObject sceneManagerObject = new GameObject(SceneManager.SCENE_MANAGER_NAME);
			GameObject scenes = Child(sceneManagerObject, "Scenes");
			Child(sceneManagerObject, "PumpsGroup");
			GameObject gui = Child(sceneManagerObject, "GUI");
			garage.navigatorMenu = BuildNavigatorMenu(sceneManagerObject);

			// The background that SceneManager.PrepareHorizontalBackground finds by name.
			new GameObject("_BackgroundHorizontal");

			// The entry scene's content is part of the Game scene (EntrySceneLogic.enterSceneObj
			// is set in the scene); the exit scene is built from its prefab on first entry.
			GameObject entryScene = Child(scenes, "EntryScene");
			GameObject entranceDoor = Child(entryScene, "EntranceDoor", new Vector3(0, 0, 10));
			garage.entranceDoor = entranceDoor.AddComponent<GarageDoor>();
			garage.entranceDoor.doorType = DoorType.Entrance;
			garage.entranceHandle = BuildDoorHandle(entryScene, "EntranceDoorHandle", DOOR_HANDLE_POSITION);

			// The line of waiting cars, left of the entry scene: slot 0 is the front.
			GameObject queueObject = Child(scenes, "CustomerQueue");
			CustomerQueue queue = queueObject.AddComponent<CustomerQueue>();
			queue.positions = new Transform[3];
			for (int i = 0; i < queue.positions.Length; i++)
			{
				queue.positions[i] = Child(queueObject, "Slot" + i, new Vector3(-900 - 500 * i, -125, 0)).transform;
			}
			garage.customerQueue = queue;

			// The home button in the garage's GUI, top left.
			GameObject homeButton = Child(gui, "HomeButton", new Vector3(-450, 320, -100));
			AddBox(homeButton, new Vector3(60, 60, 10));
			garage.homeButton = homeButton.AddComponent<HomeButton>();

			// The scene's controller object: the game controller (unless the first scene made
			// it), the factories and curves that register in Settings, and the scene logics.
			GameObject controllerObject = GameObject.Find("_GameController");
			if (controllerObject == null)
			{
				controllerObject = new GameObject("_GameController");
				controllerObject.AddComponent<GameController>();
			}
			garage.gameController = controllerObject.GetComponent<GameController>();
			controllerObject.AddComponent<VehicleFactory>();
			controllerObject.AddComponent<CustomerFactory>();
			FirstScene.AddCurves(controllerObject);
			EntrySceneLogic entryLogic = controllerObject.AddComponent<EntrySceneLogic>();
			entryLogic.enterSceneObj = entryScene;
			controllerObject.AddComponent<ExitSceneLogic>();

			sceneManagerObject.AddComponent<SceneManager>();

			if (Settings.character == null)
			{
				garage.character = BuildCharacter();
			}
			else
			{
				garage.character = Settings.character;
			}
		}

		/// <summary>
		/// The persistent main camera (DestroyCameraOnLoad keeps it) with the SoundManager.
		/// </summary>
		public static Camera BuildCamera()
		{
			GameObject cameraObject = new GameObject("Main Camera");
			cameraObject.transform.position = new Vector3(0, 0, CAMERA_Z);
			Camera camera = cameraObject.AddComponent<Camera>();
			camera.orthographicSize = CAMERA_SIZE;
			cameraObject.AddComponent<DestroyCameraOnLoad>();
			cameraObject.AddComponent<SoundManager>();
			return camera;
		}

		/// <summary>
		/// _NavigatorMenu: Icons/Button0..7 and Icons/ButtonEngine with colliders (a row at the
		/// bottom), Highlight/Button0..7 and Highlight/ButtonEngine.
		/// </summary>
		private static NavigatorMenu BuildNavigatorMenu(GameObject sceneManagerObject)
		{
			GameObject menu = Child(sceneManagerObject, "_NavigatorMenu", NAVIGATOR_DOWN_POSITION);
			GameObject icons = Child(menu, "Icons");
			GameObject highlight = Child(menu, "Highlight");
			int count = SceneManager.HORIZONTAL_SCENES.Length;
			for (int i = 0; i <= count; i++)
			{
				string name = i < count ? "Button" + i : "ButtonEngine";
				Vector3 position = new Vector3(-450 + 100 * i, 0, 0);
				AddBox(Child(icons, name, position), new Vector3(80, 80, 10));
				Child(highlight, name, position);
			}
			return menu.AddComponent<NavigatorMenu>();
		}

		/// <summary>
		/// A door handle (DoorOpener with a collider and the nudge Animation in a child) beside
		/// the door that it opens; the opener finds the door among its parent's children.
		/// </summary>
		private static DoorOpener BuildDoorHandle(GameObject parent, string name, Vector3 localPosition)
		{
			GameObject handle = Child(parent, name, localPosition);
			AddBox(handle, new Vector3(60, 60, 10));
			Child(handle, "HandleAnimation").AddComponent<Animation>();
			return handle.AddComponent<DoorOpener>();
		}

		public static Character BuildCharacter()
		{
			return FirstScene.BuildCharacter();
		}

		#endregion

		#region Prefabs

		public static void RegisterCharacterPositionsPrefab()
		{
			FirstScene.RegisterCharacterPositions();
		}

		/// <summary>
		/// IssueBubbles/IssueBubble&lt;MajorIssueType&gt; (and the OutOfGasoline/OutOfPower
		/// variants of OutOfPowerOrGassoling): the IssueBubble with its collider, Bubbla with the
		/// body and tail splines and &lt;Path1&gt;, IssueIcon (where coins start) and AddOnSpot.
		/// Each prefab holds its own issue type (IssueManager.ShowCustomerMajorIssues does not set
		/// it) and its own spot above the car, so that the bubbles of one car stand apart.
		/// </summary>
		public static void RegisterIssueBubblePrefabs()
		{
			foreach (MajorIssueType type in Enum.GetValues(typeof(MajorIssueType)))
			{
				Vector3 spot = new Vector3(-300 + 100 * (int)type, 300, -50);
				if (type == MajorIssueType.OutOfPowerOrGassoling)
				{
					RegisterIssueBubble("IssueBubbleOutOfGasoline", type, spot);
					RegisterIssueBubble("IssueBubbleOutOfPower", type, spot);
				}
				RegisterIssueBubble("IssueBubble" + type, type, spot);
			}
		}

		private static void RegisterIssueBubble(string name, MajorIssueType type, Vector3 spot)
		{
			GameObject bubble = Host.NewPrefab("IssueBubbles/" + name);
			bubble.transform.localPosition = spot;
			Child(bubble, "Bubbla/BubbleSplineBody").AddComponent<RageSpline>();
			Child(bubble, "Bubbla/BubbleSplineTail").AddComponent<RageSpline>();
			Child(bubble, "Bubbla/<Path1>");
			Child(bubble, "IssueIcon");
			Child(bubble, "AddOnSpot");
			AddBox(bubble, new Vector3(80, 80, 10));
			bubble.AddComponent<IssueBubble>().issue = type;
		}

		/// <summary>
		/// DynamicScenes/ExitScenePrefab: the exit door and its handle, and the till: Heartometer
		/// (with Payment; Numbers/nr1..nr5 text) beside KassaLada with its moneyCompartment where
		/// the coins land, both straight under the scene, where BonusKatalog.CloseBook looks.
		/// </summary>
		public static void RegisterExitScenePrefab()
		{
			GameObject exitScene = Host.NewPrefab("DynamicScenes/ExitScenePrefab", "ExitScenePrefab");
			GameObject exitDoor = Child(exitScene, "ExitDoor", new Vector3(0, 0, 10));
			exitDoor.AddComponent<GarageDoor>().doorType = DoorType.Exit;
			BuildDoorHandle(exitScene, "ExitDoorHandle", DOOR_HANDLE_POSITION);

			GameObject kassaLada = Child(exitScene, "KassaLada", new Vector3(-300, -250, -50));
			kassaLada.AddComponent<MeshRenderer>();
			Child(kassaLada, "moneyCompartment", new Vector3(0, -20, 0));
			GameObject register = Child(exitScene, "Heartometer", new Vector3(-300, -170, -50));
			for (int i = 1; i <= 5; i++)
			{
				GameObject digit = Child(register, "Numbers/nr" + i, new Vector3(-40 + 20 * i, 0, 0));
				digit.AddComponent<MeshRenderer>();
				digit.AddComponent<TextMesh>();
			}
			register.AddComponent<Payment>();
			register.AddComponent<Heartometer>();
		}

		/// <summary>Payment/mynt1 and mynt2: a coin whose first child sways and has a renderer.</summary>
		public static void RegisterPaymentPrefabs()
		{
			foreach (string coin in new[] { "Payment/mynt1", "Payment/mynt2" })
			{
				Child(Host.NewPrefab(coin), "Coin").AddComponent<MeshRenderer>();
			}
		}

		#endregion

		#region Playing

		/// <summary>
		/// Lets the first car of the queue into the garage the way the player does: drags the
		/// entrance door handle up and lets go, then runs until the drive-in has ended (the
		/// issues are told and EndedUninterruptableRoutine has been raised). Returns the car.
		/// The garage must show the entry scene.
		/// </summary>
		public static Car LetCustomerIn(Garage garage)
		{
			DragUp(garage.entranceHandle.gameObject, 200);
			Host.Run(CarDriveInSeconds);
			return Settings.currentCar;
		}

		/// <summary>
		/// Enough for the drive-in (0.5 s delay + 2 s drive), up to three bubbles told one second
		/// apart, and the navigator menu sliding down (1 s).
		/// </summary>
		public const float CarDriveInSeconds = 8f;

		/// <summary>Drags an object up by that many screen pixels with finger 0, then lets go.</summary>
		public static void DragUp(GameObject target, float pixels)
		{
			Vector2 from = ScreenOf(target);
			Host.Drag(0, from, new Vector2(from.x, from.y + pixels));
		}

		/// <summary>Taps a navigator icon ("Button3", "ButtonEngine").</summary>
		public static void TapIcon(Garage garage, string iconName)
		{
			Host.Tap(ScreenOf(garage.navigatorMenu.transform.Find("Icons/" + iconName).gameObject));
		}

		public static Vector2 ScreenOf(GameObject target)
		{
			Vector3 p = Camera.main.WorldToScreenPoint(target.transform.position);
			return new Vector2(p.x, p.y);
		}

		/// <summary>
		/// Moves to a horizontal scene through its navigator icon and runs until the transition
		/// has ended (0.5 s delay + 2 s slide).
		/// </summary>
		public static void GoToScene(Garage garage, string sceneName)
		{
			TapIcon(garage, "Button" + SceneManager.GetHorizontalSceneIndex(sceneName));
			Host.Run(3f);
		}

		#endregion

		#region Building blocks

		public static void RegisterCarPrefabs()
		{
			CarPrefabs.RegisterCarPrefabs();
		}

		public static void RegisterCustomerPrefabs()
		{
			CarPrefabs.RegisterCustomerPrefabs();
		}

		public static GameObject Child(GameObject parent, string path, Vector3 localPosition = default(Vector3))
		{
			return CarPrefabs.Child(parent, path, localPosition);
		}

		public static BoxCollider AddBox(GameObject target, Vector3 size)
		{
			return CarPrefabs.AddBox(target, size);
		}

		#endregion
	}

	/// <summary>The garage's objects that tests reach for.</summary>
	public class Garage
	{
		public Camera camera;
		public GameController gameController;
		public NavigatorMenu navigatorMenu;
		public CustomerQueue customerQueue;
		public GarageDoor entranceDoor;
		public DoorOpener entranceHandle;
		public HomeButton homeButton;
		public Character character;
	}
}
