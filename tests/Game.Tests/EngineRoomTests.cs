/*
 * Tests the engine room end to end by driving simulated input through the host. Each test
 * registers the engine-room prefabs, loads the garage, gives the first queued car chosen engine
 * issues, lets it in and opens the room, by default from the navigator's engine icon. Taps, touch
 * drags and mouse drags are then aimed at objects found by name under the engine, converted to
 * screen points. Results are read from the issues' fixed flags in IssueManager, from lamp colours,
 * playing sounds, texture offsets and transforms. The waits are timed to the room's fades and to
 * each tool's work, so the asserts depend on Host.Run covering enough frames.
 */
using System;
using System.Linq;
using System.Reflection;
using EngineHost;
using UnityEngine;
using Xunit;
using ZENVEFEN;

namespace Game.Tests
{
	/// <summary>
	/// The engine room: opened from the navigator's engine button or an engine issue bubble, the
	/// engine started with the key, each issue fixed with its tool, and left with the back button.
	/// The first car of the queue is given the engine issues of the test before it drives in.
	/// </summary>
	public class EngineRoomTests : GameTest
	{
		// The fade to black (1.34 s), the engine shown and the fade back (0.67 s), and the frame in
		// which the key, the tools and the dipstick start listening.
		const float OPEN = 2.5f;
		// The fade to black (1.34 s), the fade back (1.34 s) and the engine destroyed.
		const float LEAVE = 3f;

		/// <summary>
		/// The issues must be set while the car still stands first in the queue;
		/// GiveFirstCarEngineIssues reads positions[0], so it runs before LetCustomerIn drives that
		/// car in.
		/// </summary>
		static Garage LoadGarageWithEngineIssues(params IssueType[] issues)
		{
			EngineRoomScaffold.RegisterEngineRoomPrefabs();
			Garage garage = Scaffold.LoadGarage();
			EngineRoomScaffold.GiveFirstCarEngineIssues(garage, issues);
			Scaffold.LetCustomerIn(garage);
			return garage;
		}

		static Engine OpenEngineRoom(Garage garage)
		{
			// The OPEN wait lets both fades finish and lets the key, tools and dipstick start
			// listening. The Engine is then found by its scene name, so a room that did not open
			// makes GetComponent throw on null.
			Scaffold.TapIcon(garage, "ButtonEngine");
			Host.Run(OPEN);
			return GameObject.Find(Engine.ENGINE_SCENE_NAME).GetComponent<Engine>();
		}

		static GameObject Find(string name)
		{
			// GetComponentsInChildren skips inactive objects here, and First throws when no active
			// child has the name. With duplicate names, the first in hierarchy order wins.
			return Engine.GetEngineGameObject().GetComponentsInChildren<Transform>().First(t => t.name == name).gameObject;
		}

		static bool IsFixed(IssueType type)
		{
			// Single throws when the type is missing or listed twice, so a test asks only about
			// types it gave the car.
			return IssueManager.GetFullIssuesList().Single(i => i.type == type).isFixed;
		}

		/// <summary>
		/// Finger 0 presses at from, moves to to in a few frames, stays there for holdSeconds and
		/// lifts.
		/// </summary>
		static void TouchDrag(Vector2 from, Vector2 to, float holdSeconds)
		{
			Host.SetTouches(Host.MakeTouch(0, TouchPhase.Began, from));
			Host.Step();
			Vector2 previous = from;
			for (int i = 1; i <= 5; i++)
			{
				// Five Moved frames each carry the delta from the previous point: from (0, 0) to
				// (100, 50), the first is at (20, 10) with delta (20, 10), and the last lands on
				// to.
				Vector2 p = Between(from, to, i / 5f);
				Host.SetTouches(Host.MakeTouch(0, TouchPhase.Moved, p, new Vector2(p.x - previous.x, p.y - previous.y)));
				Host.Step();
				previous = p;
			}
			// Finger 0 stays down on the target as Stationary for holdSeconds of frames, the time
			// a tool gets to work there.
			Host.SetTouches(Host.MakeTouch(0, TouchPhase.Stationary, to));
			Host.Run(holdSeconds);
			Host.SetTouches(Host.MakeTouch(0, TouchPhase.Ended, to));
			Host.Step();
			// Clearing the touches after the Ended frame keeps the lifted finger out of later
			// frames.
			Host.SetTouches();
		}

		/// <summary>
		/// The same with the mouse (finger 0 for TouchManager): the wrench reads Input.mousePosition
		/// while it is dragged.
		/// </summary>
		static void MouseDrag(Vector2 from, Vector2 to, float holdSeconds)
		{
			// The button stays down from the press through the five steps and the hold, and is
			// released at to in a final frame.
			Host.SetMouse(from, true);
			Host.Step();
			for (int i = 1; i <= 5; i++)
			{
				Host.SetMouse(Between(from, to, i / 5f), true);
				Host.Step();
			}
			Host.Run(holdSeconds);
			Host.SetMouse(to, false);
			Host.Step();
		}

		/// <summary>The z angle in -180..180.</summary>
		static float AngleZ(GameObject target)
		{
			float z = target.transform.rotation.eulerAngles.z % 360f;
			// Euler angles come back in 0..360, so 270 becomes -90, the value the oil-lid check
			// expects.
			return z > 180f ? z - 360f : (z < -180f ? z + 360f : z);
		}

		static Vector2 Between(Vector2 from, Vector2 to, float k)
		{
			// Linear interpolation: k = 0.4 from (0, 0) to (100, 50) gives (40, 20).
			return new Vector2(from.x + (to.x - from.x) * k, from.y + (to.y - from.y) * k);
		}

		static Vector2 ScreenOfTool(string toolName)
		{
			return ScreenOf(Find(toolName));
		}

		static Vector2 ScreenOfWorld(Vector3 world)
		{
			// The z of the screen point is depth and is dropped.
			Vector3 p = Camera.main.WorldToScreenPoint(world);
			return new Vector2(p.x, p.y);
		}

		[Fact]
		public void EngineRoomOpensStartsFixesTheEngineWithTheWrenchAndCloses()
		{
			Garage garage = LoadGarageWithEngineIssues(IssueType.BrokenEngine);
			float garageCameraZ = Camera.main.transform.position.z;

			Engine engine = OpenEngineRoom(garage);
			Assert.Equal(SceneManager.ENGINE_SCENE, SceneManager.CURRENT_VERTICAL_SCENE);
			// The engine shown is a clone of the prefab named by the current car's engine, placed
			// as the first child of enginePosition.
			Assert.Equal(Settings.currentCar.carEngine.GetEngineName() + "(Clone)", Find("enginePosition").transform.GetChild(0).name);

			Tap(Find("keyhole"));
			// Turning the key on a broken engine plays this sound, and the tap at (10, 10) away
			// from everything stops it.
			Assert.True(Playing("BilFel/Trasig_motor"));
			Host.Tap(new Vector2(10, 10));
			Assert.False(Playing("BilFel/Trasig_motor"));

			// The wrench, dropped on the engine's wrench spot and held there 4 s, fixes
			// BrokenEngine.
			MouseDrag(ScreenOfTool("wrenchTOOL"), ScreenOf(Find("EngineWrenchLocation")), 4f);
			Assert.True(IsFixed(IssueType.BrokenEngine));
			// The fixed engine takes the new wrench no more.
			Host.Run(2f);
			MouseDrag(ScreenOfTool("wrenchTOOL"), ScreenOf(Find("EngineWrenchLocation")), 1f);
			Assert.False(Playing("Motorrummet/Skiftnyckel"));

			// The back button is the clone of the registered prefab; after LEAVE the engine object
			// is gone and the camera's z is back at its garage value to 3 decimals.
			Tap(GameObject.Find("backButton(Clone)"));
			Host.Run(LEAVE);

			Assert.True(engine == null);
			Assert.Equal(SceneManager.NO_SCENE, SceneManager.CURRENT_VERTICAL_SCENE);
			Assert.Equal(garageCameraZ, Camera.main.transform.position.z, 3);
		}

		[Fact]
		public void EngineIssueBubbleOpensTheRoomWithABubblePerIssueAndTheBatteryFlat()
		{
			Garage garage = LoadGarageWithEngineIssues(IssueType.LowOnMotorOil, IssueType.LowBatteryCharge);
			// Single also proves the engine issues share one EngineRoomTroubles bubble.
			IssueBubble bubble = Settings.currentCar.GetComponentsInChildren<IssueBubble>().Single(b => b.issue == MajorIssueType.EngineRoomTroubles);

			Tap(bubble.gameObject);
			Host.Run(OPEN);

			Assert.Equal(SceneManager.ENGINE_SCENE, SceneManager.CURRENT_VERTICAL_SCENE);
			Assert.NotNull(GameObject.Find("BrokenOilIssueBubble(Clone)"));
			Assert.NotNull(GameObject.Find("BrokenBatteryIssueBubble(Clone)"));
			Assert.Null(GameObject.Find("BrokenWasherIssueBubble(Clone)"));
			// With LowBatteryCharge the lamp opens in palette entry 1; the charger test below
			// expects entry 0 once charged.
			Assert.True(Find("batteryLAMP").GetComponent<RageSpline>().fillColor1 == Database.paletteDatabase.GetPaletteData("EngineBatteryColors").colors[1]);
		}

		[Fact]
		public void KeyWithAFlatBatteryFailsToStartAndFlashesTheLamp()
		{
			Garage garage = LoadGarageWithEngineIssues(IssueType.LowBatteryCharge);
			OpenEngineRoom(garage);
			RageSpline lamp = Find("batteryLAMP").GetComponent<RageSpline>();
			Color flat = lamp.fillColor1;

			Tap(Find("keyhole"));
			Host.Run(0.2f);

			// 0.2 s after the key the lamp is black and the running sound is silent; 1.5 s later
			// the lamp shows its flat colour again.
			Assert.True(lamp.fillColor1 == Color.black);
			Assert.False(Playing(Settings.currentCar.carEngine.GetRunningSound()));
			Host.Run(1.5f);
			Assert.True(lamp.fillColor1 == flat);
		}

		[Fact]
		public void KeyWithLowOilRunsThenStopsItselfAndTheOpenedLidClosesAgain()
		{
			Garage garage = LoadGarageWithEngineIssues(IssueType.LowOnMotorOil);
			OpenEngineRoom(garage);
			string running = Settings.currentCar.carEngine.GetRunningSound();

			Tap(Find("keyhole"));
			Host.Run(0.5f);
			// With low oil the engine is running 0.5 s after the key and has stopped 2.5 s later.
			// By then the oil lid stands at -90 degrees, and after 2.5 s more it is back at 0.
			Assert.True(Playing(running));

			Host.Run(2.5f);
			Assert.False(Playing(running));
			Assert.Equal(-90f, AngleZ(Find("oilLid")), 1);

			Host.Run(2.5f);
			Assert.Equal(0f, AngleZ(Find("oilLid")), 1);
		}

		[Fact]
		public void WrenchHeldAtTheFanFixesTheFanBelt()
		{
			Garage garage = LoadGarageWithEngineIssues(IssueType.BrokenFanBelt);
			OpenEngineRoom(garage);

			MouseDrag(ScreenOfTool("wrenchTOOL"), ScreenOf(Find("FanWrenchLocation")), 4f);

			Assert.True(IsFixed(IssueType.BrokenFanBelt));
			// The fixed fan takes the new wrench no more.
			Host.Run(2f);
			MouseDrag(ScreenOfTool("wrenchTOOL"), ScreenOf(Find("FanWrenchLocation")), 1f);
			Assert.False(Playing("Motorrummet/Skiftnyckel"));
		}

		[Fact]
		public void StartingTheEngineKnocksTheWrenchOffAndStopsItsRepair()
		{
			Garage garage = LoadGarageWithEngineIssues(IssueType.BrokenEngine);
			OpenEngineRoom(garage);

			// Let go on the engine, the wrench works on by itself until the key is turned.
			MouseDrag(ScreenOfTool("wrenchTOOL"), ScreenOf(Find("EngineWrenchLocation")), 2f);
			Tap(Find("keyhole"));
			Host.Run(2f);

			// Turning the key 2 s later leaves the issue unfixed.
			Assert.False(IsFixed(IssueType.BrokenEngine));
		}

		[Fact]
		public void TankMetersShowAStartValueGivenBeforeOrAfterTheirStart()
		{
			Garage garage = LoadGarageWithEngineIssues(IssueType.LowOnMotorOil);
			OpenEngineRoom(garage);

			// After Start: the washer meter shows the new level at once (0.9 - 0.25 * 0.5).
			GameObject washer = Engine.GetEngineGameObject().GetComponentInChildren<WasherTankMeter>().gameObject;
			washer.GetComponent<WasherTankMeter>().SetStartValue(0.5f);
			Assert.Equal(0.775f, washer.transform.Find("Layer/Effects/Gas1").GetComponent<Renderer>().material.mainTextureOffset.y, 3);

			// Before Start: a cooler meter just added beside the tank keeps it and shows it when
			// it starts (0.45 - 0.45 * 0.5).
			GameObject cooler = Scaffold.Child(Find("coolerTank"), "newMeter");
			Scaffold.Child(cooler, "Layer/Effects/Gas1").AddComponent<MeshRenderer>();
			Scaffold.Child(cooler, "Layer/Effects/Gas2").AddComponent<MeshRenderer>();
			cooler.AddComponent<CoolerTankMeter>().SetStartValue(0.5f);
			// One frame gives the just-added meter its Start, in which it shows the stored value.
			Host.Step();
			Assert.Equal(0.225f, cooler.transform.Find("Layer/Effects/Gas1").GetComponent<Renderer>().material.mainTextureOffset.y, 3);
		}

		[Fact]
		public void TheEngineRoomsIssueSetHoldsNoPumpIssueButTheCharge()
		{
			// The set is generated without a car, and neither it nor the full issue list may hold
			// LowOnGas.
			IssueType[] issues = IssueManager.GenerateSpecificIssuesForEngine();

			Assert.DoesNotContain(IssueType.LowOnGas, issues);
			Assert.DoesNotContain(IssueManager.GetFullIssuesList(), i => i.type == IssueType.LowOnGas);
		}

		[Fact]
		public void ChargerPluggedInChargesTheBattery()
		{
			Garage garage = LoadGarageWithEngineIssues(IssueType.LowBatteryCharge);
			OpenEngineRoom(garage);

			// The charger rests on its spot after a 0.1 s hold. The battery is not yet fixed 2 s
			// later and is fixed 2 s after that, when the lamp turns to palette entry 0.
			TouchDrag(ScreenOfTool("batteryChargerTOOL"), ScreenOfWorld(Find("chargerPosition").transform.position), 0.1f);
			Host.Run(2f);
			Assert.False(IsFixed(IssueType.LowBatteryCharge));
			Host.Run(2f);

			Assert.True(IsFixed(IssueType.LowBatteryCharge));
			Assert.True(Find("batteryLAMP").GetComponent<RageSpline>().fillColor1 == Database.paletteDatabase.GetPaletteData("EngineBatteryColors").colors[0]);
		}

		[Fact]
		public void CansPouredOverTheirTanksFillThem()
		{
			Garage garage = LoadGarageWithEngineIssues(IssueType.LowOnMotorOil, IssueType.LowOnWindshieldWasherFluid, IssueType.LowOnCoolingFluid);
			OpenEngineRoom(garage);
			// 70 above each tank sits 30 above its cap, which the scaffold puts 40 above the tank.
			// Each can fixes only its own tank, as the check on the next issue shows.
			Vector3 above = new Vector3(0, 70, 0);

			TouchDrag(ScreenOfTool("oilCanTOOL"), ScreenOfWorld(EngineRoomScaffold.OIL_TANK + above), 4f);
			Assert.True(IsFixed(IssueType.LowOnMotorOil));
			Assert.False(IsFixed(IssueType.LowOnWindshieldWasherFluid));

			TouchDrag(ScreenOfTool("washerCanTOOL"), ScreenOfWorld(EngineRoomScaffold.WASHER_TANK + above), 4f);
			Assert.True(IsFixed(IssueType.LowOnWindshieldWasherFluid));
			Assert.False(IsFixed(IssueType.LowOnCoolingFluid));

			TouchDrag(ScreenOfTool("coolerCanTOOL"), ScreenOfWorld(EngineRoomScaffold.COOLER_TANK + above), 4f);
			Assert.True(IsFixed(IssueType.LowOnCoolingFluid));
		}

		[Fact]
		public void JunkDraggedAwayIsRemovedAndTheLastPieceFixesTheIssue()
		{
			Garage garage = LoadGarageWithEngineIssues(IssueType.JunkStuckInEngine);
			OpenEngineRoom(garage);
			EngineJunk[] junk = Engine.GetEngineGameObject().GetComponentsInChildren<EngineJunk>();
			// The scaffold has four junk spots, and the room fills two to four of them.
			Assert.InRange(junk.Length, 2, 4);

			for (int i = 0; i < junk.Length; i++)
			{
				Assert.False(IsFixed(IssueType.JunkStuckInEngine));
				// Each piece is dragged to (900, 650), away from the engine, and the issue stays
				// open until the last one.
				TouchDrag(ScreenOf(junk[i].gameObject), new Vector2(900, 650), 0.2f);
			}
			Assert.True(IsFixed(IssueType.JunkStuckInEngine));

			Host.Run(3f);
			Assert.All(junk, j => Assert.True(j == null));
			// The removed junk hears no more engine events.
			Delegate engineEvent = (Delegate)typeof(EngineEventManager).GetField("EngineEvent", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(EngineEventManager.Instance);
			Assert.DoesNotContain(engineEvent.GetInvocationList(), d => d.Target is EngineJunk);
		}

		[Fact]
		public void JunkIsLetGoByItsOwnFingerWhileAnotherTapsElsewhere()
		{
			Garage garage = LoadGarageWithEngineIssues(IssueType.JunkStuckInEngine);
			OpenEngineRoom(garage);
			EngineJunk junk = Engine.GetEngineGameObject().GetComponentsInChildren<EngineJunk>()[0];
			Vector2 away = new Vector2(900, 650);

			Host.SetTouches(Host.MakeTouch(0, TouchPhase.Began, ScreenOf(junk.gameObject)));
			Host.Step();
			// Finger 0 grabs the junk and then holds it far away. Finger 1 taps and lifts at (10,
			// 10) in between, and only finger 0's Ended removes the junk.
			Touch held = Host.MakeTouch(0, TouchPhase.Stationary, away);
			Host.SetTouches(held, Host.MakeTouch(1, TouchPhase.Began, new Vector2(10, 10)));
			Host.Step();
			Host.SetTouches(held, Host.MakeTouch(1, TouchPhase.Ended, new Vector2(10, 10)));
			Host.Step();
			Host.SetTouches(Host.MakeTouch(0, TouchPhase.Ended, away));
			Host.Step();
			Host.SetTouches();
			Host.Run(3f);

			Assert.True(junk == null);
		}

		[Fact]
		public void DipstickSlidesOutWhileHeldAndShowsTheOilLevel()
		{
			Garage garage = LoadGarageWithEngineIssues(IssueType.LowBatteryCharge);
			OpenEngineRoom(garage);
			GameObject stick = Find("oilStick");
			Vector3 rest = stick.transform.position;
			// The mark starts 53 below its spot (y 20) and travels half the 53-by-53 diagonal, in y
			// 53 / sqrt(2), from empty to full.
			float level = (Find("oil1").transform.localPosition.y - (20f - 53f)) / (53f * 0.70710677f);
			Assert.Equal(0.67f, level, 2);

			Host.SetTouches(Host.MakeTouch(0, TouchPhase.Began, ScreenOf(stick)));
			Host.Step();
			Host.SetTouches(Host.MakeTouch(0, TouchPhase.Stationary, ScreenOf(stick)));
			Host.Run(1.5f);
			// Held 1.5 s, the stick rises by 53; after release it is back at rest within 1.5 s
			// (checked to whole units).
			Assert.Equal(rest.y + 53f, stick.transform.position.y, 0);

			Host.SetTouches(Host.MakeTouch(0, TouchPhase.Ended, ScreenOf(stick)));
			Host.Step();
			Host.SetTouches();
			Host.Run(1.5f);
			Assert.Equal(rest.y, stick.transform.position.y, 0);

			// A second finger on the held stick does not take it: the first one's release drops it.
			Host.SetTouches(Host.MakeTouch(0, TouchPhase.Began, ScreenOf(stick)));
			Host.Step();
			Host.SetTouches(Host.MakeTouch(0, TouchPhase.Stationary, ScreenOf(stick)), Host.MakeTouch(1, TouchPhase.Began, ScreenOf(stick)));
			Host.Run(1.5f);
			Host.SetTouches(Host.MakeTouch(0, TouchPhase.Ended, ScreenOf(stick)), Host.MakeTouch(1, TouchPhase.Stationary, ScreenOf(stick)));
			Host.Step();
			// Finger 1 stays on the stick alone for 1.5 s after finger 0 lifts, and the stick
			// still sits at rest.
			Host.SetTouches(Host.MakeTouch(1, TouchPhase.Stationary, ScreenOf(stick)));
			Host.Run(1.5f);
			Assert.Equal(rest.y, stick.transform.position.y, 0);
		}
	}
}
