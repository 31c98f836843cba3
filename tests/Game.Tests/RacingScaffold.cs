using System.Collections.Generic;
using System.Reflection;
using EngineHost;
using UnityEngine;
using ZENVEFEN;

namespace Game.Tests
{
	/// <summary>
	/// Racing and what it reaches for, built with the host API on top of the garage of Scaffold:
	/// the RaceMenuButton in the garage's GUI, the "RaceTrackMenu" scene (three TrackSelectButtons)
	/// and the "RaceTrack1..3" scenes (RaceController with GUI/StartRaceButton, GUI/startLights,
	/// GUI/Timer and GUI/HomeButton, the TrackManager and Track1 with its path and, if asked, a
	/// danger zone), and the RacingGame prefabs: Speedometer1..4 (the player buttons), Driver,
	/// Prizes/Pokal1..4 and GoalTime.
	///
	/// Layout: the race camera stands at (0, 0, -600) (GameStateManager), so one unit is one
	/// screen pixel and the screen shows x -512..512, y -384..384. The track is a loop of
	/// 500 x 300 around the centre, the start button in its middle, the player buttons in the
	/// screen's corners (1 lower left, 2 lower right, 3 upper left, 4 upper right) in front of
	/// the cars that they park behind them.
	/// </summary>
	public static class RacingScaffold
	{
		public const string RACE_MENU_BUTTON_NAME = "RaceMenuButton";

		/// <summary>The loop's corners; the first is the start and the path closes on it.</summary>
		public static readonly Vector3[] TRACK_NODES = new Vector3[]
		{
			new Vector3(0, -150, 0),
			new Vector3(250, -150, 0),
			new Vector3(250, 150, 0),
			new Vector3(-250, 150, 0),
			new Vector3(-250, -150, 0),
			new Vector3(0, -150, 0)
		};

		/// <summary>The fade out, the switch with its scene load and the fade in, with some room.</summary>
		public const float STATE_SWITCH_SECONDS = 3f;

		/// <summary>
		/// The player buttons' start: three frames, then the slide in (0.1 s delay + 1 s), whose
		/// end makes them tappable.
		/// </summary>
		public const float BUTTONS_IN_SECONDS = 1.5f;

		/// <summary>The start button's grow (0.75 s), whose end makes it tappable.</summary>
		public const float START_BUTTON_SECONDS = 1f;

		/// <summary>
		/// From the tap on the start button to green: the shrink (0.55 s delay + 0.5 s), then one
		/// second each for the light's rise, red and yellow.
		/// </summary>
		public const float COUNTDOWN_SECONDS = 4.2f;

		/// <summary>
		/// The garage of Scaffold.LoadGarage with the race menu button in its GUI and the race
		/// scenes and prefabs registered; laps is each track's RaceTrack.nrofLaps, withDangerZone
		/// puts a danger zone over the whole track.
		/// </summary>
		public static Garage LoadGarage(int laps, bool withDangerZone)
		{
			RegisterRacingPrefabs();
			Host.RegisterScene("RaceTrackMenu", BuildRaceTrackMenuScene);
			for (int i = 1; i <= 3; i++)
			{
				Host.RegisterScene("RaceTrack" + i, () => BuildRaceTrackScene(laps, withDangerZone));
			}
			Garage garage = Scaffold.LoadGarage();

			GameObject gui = GameObject.Find(SceneManager.SCENE_MANAGER_NAME + "/GUI");
			GameObject button = Scaffold.Child(gui, RACE_MENU_BUTTON_NAME, new Vector3(450, 200, -100));
			Scaffold.AddBox(button, new Vector3(60, 60, 10));
			button.AddComponent<RaceMenuButton>();
			Host.Frames(3);
			return garage;
		}

		/// <summary>
		/// RacingGame/Speedometer1..4, Driver, Prizes/Pokal1..4, GoalTime, the custom cars' paint
		/// materials' stand-ins (shipped) and the circle loader shown while a scene loads.
		/// </summary>
		public static void RegisterRacingPrefabs()
		{
			RegisterSpeedometer(1, AlignmentX.LEFT, AlignmentY.LOWER);
			RegisterSpeedometer(2, AlignmentX.RIGHT, AlignmentY.LOWER);
			RegisterSpeedometer(3, AlignmentX.LEFT, AlignmentY.UPPER);
			RegisterSpeedometer(4, AlignmentX.RIGHT, AlignmentY.UPPER);
			Host.NewPrefab("RacingGame/Driver");
			for (int place = 1; place <= 4; place++)
			{
				Scaffold.AddBox(Host.NewPrefab("RacingGame/Prizes/Pokal" + place), new Vector3(80, 100, 10));
			}
			Host.NewPrefab("RacingGame/GoalTime").AddComponent<TextMesh>();

			GameObject loader = Host.NewPrefab("CircleLoader");
			loader.AddComponent<MeshRenderer>();
			loader.AddComponent<CircleLoader>();
		}

		/// <summary>
		/// A player's button: the collider that is tapped and held, the PlaceComponent that puts
		/// it in its corner, the Speedometer with its slice, cover and pedal icon, and
		/// CarPosition, behind the button, where the player's car parks.
		/// </summary>
		private static void RegisterSpeedometer(int player, AlignmentX alignmentX, AlignmentY alignmentY)
		{
			GameObject prefab = Host.NewPrefab("RacingGame/Speedometer" + player, "Speedometer" + player);
			prefab.transform.position = new Vector3(0, 0, -100);
			Scaffold.AddBox(prefab, new Vector3(120, 120, 10));
			Scaffold.Child(prefab, "CarPosition", new Vector3(0, 0, 50));
			PlaceComponent place = prefab.AddComponent<PlaceComponent>();
			place.alignmentX = alignmentX;
			place.alignmentY = alignmentY;
			place.margin = new Vector2(100, 100);
			Speedometer speedometer = prefab.AddComponent<Speedometer>();
			speedometer.meterSlice = Scaffold.Child(prefab, "MeterSlice").AddComponent<exSprite>();
			speedometer.meterCover = Scaffold.Child(prefab, "MeterCover");
			speedometer.pedalIcon = Scaffold.Child(prefab, "PedalIcon");
			prefab.AddComponent<AddPlayerButton>();
		}

		/// <summary>
		/// The race menu: a TrackSelectButton per track, each tapped on its first child, and the
		/// BackButton (top left) back to the garage.
		/// </summary>
		private static void BuildRaceTrackMenuScene()
		{
			GameObject menu = new GameObject("RaceTrackMenu");
			GameObject backButton = Scaffold.Child(menu, "BackButton", new Vector3(-450, 320, 0));
			Scaffold.AddBox(backButton, new Vector3(60, 60, 10));
			backButton.AddComponent<BackButton>();
			for (int i = 1; i <= 3; i++)
			{
				GameObject button = Scaffold.Child(menu, "Track" + i + "Button", new Vector3(-300 + 300 * (i - 1), 0, 0));
				Scaffold.AddBox(Scaffold.Child(button, "Sign"), new Vector3(200, 150, 10));
				button.AddComponent<TrackSelectButton>().state = GameState.RaceTrack1 + (i - 1);
			}
			menu.AddComponent<RaceTrackMenu>();
		}

		/// <summary>
		/// A race track: RaceController (RaceManager) with the GUI, Track1 (the RaceTrack with its
		/// path and, if asked, a DangerZone whose area covers the whole track, behind everything so
		/// that it takes no taps) and the TrackManager.
		/// </summary>
		private static void BuildRaceTrackScene(int laps, bool withDangerZone)
		{
			GameObject controller = new GameObject("RaceController");
			GameObject gui = Scaffold.Child(controller, "GUI");

			GameObject startButton = Scaffold.Child(gui, "StartRaceButton", new Vector3(0, 0, -100));
			Scaffold.AddBox(startButton, new Vector3(100, 100, 10));
			startButton.AddComponent<StartRaceButton>();

			GameObject lights = Scaffold.Child(gui, "startLights", new Vector3(0, 100, -100));
			foreach (string light in new[] { "redOn", "redOff", "yellowOn", "yellowOff", "greenOn", "greenOff" })
			{
				Scaffold.Child(lights, "lights/" + light);
			}
			lights.AddComponent<TrafficLight>();

			GameObject timer = Scaffold.Child(gui, "Timer", new Vector3(0, 330, -100));
			Scaffold.Child(timer, "Numbers/SecondsText").AddComponent<TextMesh>();
			Scaffold.Child(timer, "Numbers/DecisecondsText").AddComponent<TextMesh>();
			timer.AddComponent<Timer>();

			GameObject homeButton = Scaffold.Child(gui, "HomeButton", new Vector3(-450, 330, -100));
			Scaffold.AddBox(homeButton, new Vector3(60, 60, 10));
			homeButton.AddComponent<RaceTrackHomeButton>();

			GameObject track = Scaffold.Child(controller, "Track1");
			iTweenPath path = Scaffold.Child(track, "Path").AddComponent<iTweenPath>();
			path.pathName = "RaceTrackPath";
			SetPathNodes(path, TRACK_NODES);
			if (withDangerZone)
			{
				GameObject zone = Scaffold.Child(track, "DangerZone");
				Scaffold.AddBox(Scaffold.Child(zone, "Area", new Vector3(0, 0, 300)), new Vector3(800, 600, 10));
				zone.AddComponent<DangerZone>();
			}
			track.AddComponent<RaceTrack>().nrofLaps = laps;

			// The track manager starts after the track, whose Start names the path it reads.
			controller.AddComponent<RaceManager>();
			Scaffold.Child(controller, "TrackManager").AddComponent<TrackManager>();
		}

		/// <summary>
		/// The path's nodes as the scene holds them (iTweenPath's serialized node list, which the
		/// game only reads through iTweenPath.GetPath).
		/// </summary>
		private static void SetPathNodes(iTweenPath path, Vector3[] nodes)
		{
			FieldInfo field = typeof(iTweenPath).GetField("nodes", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			field.SetValue(path, new List<Vector3>(nodes));
		}

		#region Playing

		public static GameObject RaceMenuButton()
		{
			return GameObject.Find(SceneManager.SCENE_MANAGER_NAME + "/GUI/" + RACE_MENU_BUTTON_NAME);
		}

		public static GameObject PlayerButton(int player)
		{
			return GameObject.Find("RaceController/GUI/Speedometer" + player);
		}

		/// <summary>Taps the garage's race menu button and runs until the race menu shows.</summary>
		public static void OpenRaceMenu()
		{
			Host.Tap(Scaffold.ScreenOf(RaceMenuButton()));
			Host.Run(STATE_SWITCH_SECONDS);
		}

		/// <summary>
		/// Taps the sign of track number track (1..3) in the race menu and runs until the track
		/// shows and the player buttons have slid in.
		/// </summary>
		public static void ChooseTrack(int track)
		{
			Host.Tap(Scaffold.ScreenOf(GameObject.Find("RaceTrackMenu/Track" + track + "Button/Sign")));
			Host.Run(STATE_SWITCH_SECONDS + BUTTONS_IN_SECONDS);
		}

		/// <summary>Taps the buttons of those players (joining them) and waits for the start button.</summary>
		public static void Join(params int[] players)
		{
			foreach (int player in players)
			{
				Host.Tap(Scaffold.ScreenOf(PlayerButton(player)));
			}
			Host.Run(START_BUTTON_SECONDS);
		}

		/// <summary>Taps the start button and runs until the light turns green.</summary>
		public static void StartRace()
		{
			Host.Tap(Scaffold.ScreenOf(GameObject.Find("RaceController/GUI/StartRaceButton")));
			Host.Run(COUNTDOWN_SECONDS);
		}

		/// <summary>A touch of that finger, in that phase, on that player's button.</summary>
		public static Touch Pedal(int fingerId, int player, TouchPhase phase)
		{
			return Host.MakeTouch(fingerId, phase, Scaffold.ScreenOf(PlayerButton(player)));
		}

		/// <summary>The prize shown for that place (a child of RaceController), or null.</summary>
		public static GameObject Prize(int place)
		{
			return GameObject.Find("RaceController/Pokal" + place + "(Clone)");
		}

		/// <summary>The finish times shown (GoalTime texts), in the order they appeared.</summary>
		public static List<TextMesh> GoalTimes()
		{
			List<TextMesh> times = new List<TextMesh>();
			foreach (Transform child in GameObject.Find("RaceController").transform)
			{
				if (child.name == "GoalTime(Clone)")
				{
					times.Add(child.GetComponent<TextMesh>());
				}
			}
			return times;
		}

		#endregion
	}
}
