using System.Collections.Generic;
using EngineHost;
using UnityEngine;
using ZENVEFEN;
using static CarPrefabs;

/// <summary>
/// The engine's part of the start: the objects of the first scene ("MainMenu") with the game's
/// own components, and the prefabs the start path instantiates. In Unity these come from the
/// scene file and the project's assets; here the host builds them. No game logic lives here.
/// </summary>
public static class FirstScene
{
	public const string NAME = "MainMenu";

	// Where GameStateManager puts the camera in the main menu; the menu sits in front of it,
	// within the 1000 units that the buttons' ray casts reach.
	static readonly Vector3 CAMERA_POSITION = new Vector3(0, 0, -3000);
	static readonly Vector3 MENU_POSITION = new Vector3(0, 0, -2500);

	// Every clip the character's controller plays by name.
	/// <summary>Registers the scene and its prefabs, then loads it as the engine loads the first scene.</summary>
	public static void Load()
	{
		RegisterPrefabs();
		Host.RegisterScene(NAME, Build);
		Host.LoadScene(NAME);
	}

	public static void RegisterPrefabs()
	{
		RegisterCharacterPositions();
		RegisterCircleLoader();

		// The queue on the menu builds its cars from these.
		CarPrefabs.RegisterCarPrefabs();
		CarPrefabs.RegisterCustomerPrefabs();
	}

	/// <summary>
	/// Character/CharacterPositions: one anchor per scene (main menu, then the eight garage
	/// scenes), each at the same spot of its scene; ApplySceneOffsets moves them by the
	/// scene offsets.
	/// </summary>
	public static void RegisterCharacterPositions()
	{
		GameObject prefab = Host.NewPrefab("Character/CharacterPositions");
		string[] anchors = new string[SceneManager.HORIZONTAL_SCENES.Length + 1];
		anchors[0] = "MainMenu";
		System.Array.Copy(SceneManager.HORIZONTAL_SCENES, 0, anchors, 1, SceneManager.HORIZONTAL_SCENES.Length);
		Transform[] positions = new Transform[anchors.Length];
		for (int i = 0; i < anchors.Length; i++)
		{
			positions[i] = Child(prefab, anchors[i], new Vector3(-300, -150, -20)).transform;
		}
		prefab.AddComponent<CharacterPositions>().characterPositions = positions;
	}

	/// <summary>The loading circle that LoadingScreen.ShowCircleLoader shows at a scene switch.</summary>
	public static void RegisterCircleLoader()
	{
		GameObject loader = Host.NewPrefab("CircleLoader");
		loader.AddComponent<MeshRenderer>();
		loader.AddComponent<CircleLoader>();
	}

	public static void Build()
	{
		BuildCamera();
		BuildGameController();
		BuildMainMenu();
		BuildCharacter();
		BuildCustomerQueue();
	}

	public static void BuildCamera()
	{
		GameObject cameraObject = new GameObject("Main Camera");
		cameraObject.transform.position = CAMERA_POSITION;
		cameraObject.AddComponent<Camera>().orthographicSize = 384;
		cameraObject.AddComponent<DestroyCameraOnLoad>();
		cameraObject.AddComponent<SoundManager>();
	}

	public static void BuildGameController()
	{
		GameObject controller = new GameObject("_GameController");
		controller.AddComponent<GameController>();
		controller.AddComponent<VehicleFactory>();
		controller.AddComponent<CustomerFactory>();
		AddCurves(controller);
	}

	/// <summary>
	/// The ease curves that the scene set on AnimationCurves: the scenes and wheels ease in and out,
	/// the car trails the camera and comes back, the body shakes up and down again.
	/// </summary>
	public static void AddCurves(GameObject controller)
	{
		AnimationCurves curves = controller.AddComponent<AnimationCurves>();
		curves.horizontalTransitions = Host.Curve(0, 0, 1, 1);
		curves.wheelsTransition = Host.Curve(0, 0, 1, 1);
		curves.horizontalTransitionsCar = Host.Curve(0, 0, 0.5f, 1, 1, 0);
		curves.carVibrateTransition = Host.Curve(0, 0, 0.5f, 1, 1, 0);
	}

	public static void BuildMainMenu()
	{
		GameObject menu = new GameObject("MainMenu");
		menu.transform.position = MENU_POSITION;
		menu.AddComponent<MainMenuLogic>();
		Child(menu, "LogoPos").transform.localPosition = new Vector3(0, 200, 0);
		Button(menu, "StartGameButton", new Vector3(0, -150, 0)).AddComponent<StartGameButton>();
		Button(menu, "SettingsButton", new Vector3(-450, 300, 0)).AddComponent<SettingsButton>();
	}

	// Three slots outside the garage, the first in front.
	public static void BuildCustomerQueue()
	{
		GameObject queue = new GameObject("CustomerQueue");
		Transform[] slots = new Transform[3];
		for (int i = 0; i < slots.Length; i++)
		{
			slots[i] = Child(queue, "Slot" + (i + 1)).transform;
			slots[i].localPosition = new Vector3(-1700 - 700 * i, -125, 0);
		}
		queue.AddComponent<CustomerQueue>().positions = slots;
	}

	static GameObject Button(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject button = Child(parent, name);
		button.transform.localPosition = localPosition;
		button.transform.localScale = new Vector3(200, 100, 1);
		button.AddComponent<BoxCollider>();
		return button;
	}

	/// <summary>
	/// The Character with what it reads: a collider for pokes, its AnimationController with
	/// the ControllerMain Animation holding its clips, eye and mouth animators, and the outfit
	/// groups (5 bodies and head items, 3 trousers and upper sleeves, 2 lower sleeves and hat
	/// symbols).
	/// </summary>
	public static Character BuildCharacter()
	{
		GameObject characterObject = new GameObject("Character");
		AddBox(characterObject, new Vector3(100, 200, 10));

		GameObject controllerMain = Child(characterObject, "ControllerMain");
		Animation animation = controllerMain.AddComponent<Animation>();
		foreach (string clip in new[] {
			"CharHappy1", "CharHappy2", "CharBye1", "CharBye2", "CharPoked1", "CharPoked2", "CharHi1",
			"CharFright1", "CharFright2", "CharIdle1", "CharIdle2", "CharIdle3", "CharIdle4",
			"CharSurprised1", "CharSurprised2", "EyesLeft", "EyesMiddle", "EyesRight", "CharListening1" })
		{
			Host.AddAnimationClip(animation, clip, 1f);
		}
		characterObject.AddComponent<AnimationController>();

		Character character = characterObject.AddComponent<Character>();
		character.eyeLeftAnimator = Animator(characterObject, "EyeL", "x1");
		character.eyeRightAnimator = Animator(characterObject, "EyeR", "x1");
		character.mouthAnimator = Animator(characterObject, "Mouth", "x1");
		character.bodyOutfit = Outfit(characterObject, "Body", 5);
		character.headAccessories = Outfit(characterObject, "Head", 5);
		character.byxaLOOutfit = Outfit(characterObject, "ByxaLO", 3);
		character.byxaROOutfit = Outfit(characterObject, "ByxaRO", 3);
		character.byxaLUOutfit = Outfit(characterObject, "ByxaLU", 3);
		character.byxaRUOutfit = Outfit(characterObject, "ByxaRU", 3);
		character.sleeveLOOutfit = Outfit(characterObject, "SleeveLO", 3);
		character.sleeveROOutfit = Outfit(characterObject, "SleeveRO", 3);
		character.sleeveLUOutfit = Outfit(characterObject, "SleeveLU", 2);
		character.sleeveRUOutfit = Outfit(characterObject, "SleeveRU", 2);
		character.hatSymbols = Outfit(characterObject, "HatSymbol", 2);
		return character;
	}

	static ObjectAnimator Animator(GameObject parent, string name, string defaultFrame)
	{
		GameObject animated = Child(parent, name);
		Child(animated, defaultFrame);
		ObjectAnimator animator = animated.AddComponent<ObjectAnimator>();
		animator.animatorIdentifier = name;
		animator.defaultFrameName = defaultFrame;
		return animator;
	}

	static GameObject[] Outfit(GameObject parent, string group, int count)
	{
		GameObject groupObject = Child(parent, group);
		GameObject[] items = new GameObject[count];
		for (int i = 0; i < count; i++)
		{
			items[i] = Child(groupObject, group + i);
		}
		return items;
	}
}
