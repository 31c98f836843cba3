using System.Collections.Generic;
using EngineHost;
using UnityEngine;
using Xunit;
using ZENVEFEN;

namespace Game.Tests
{
	/// <summary>
	/// The tire scene's jobs: pumping a tyre to the right pressure with the air pump, and swapping a
	/// wheel from the wheel menu. The garage of the Scaffold, with the tire scene's logic and the
	/// prefabs it loads (the wheel menu with its icon, the air pump, the pressure meter).
	///
	/// Layout once the tire scene shows (world units = screen pixels from the centre): the car
	/// below the middle, the wheel menu's icons in a row at y = 200 above it, the air pump's
	/// handle at (400, -60) on the right with its tip 30 to the left.
	/// </summary>
	public class TireServiceTests : GameTest
	{
		// Menu: the root, its items 50 above the group, the area where it scrolls.
		static readonly Vector3 MENU_POSITION = new Vector3(0, 150, -60);
		// Pump: where the handle rests and how far the tip sits from its centre.
		static readonly Vector3 PUMP_POSITION = new Vector3(400, -60, -40);
		static readonly Vector3 TIP_OFFSET = new Vector3(-30, 0, 0);
		// Longer than the menu's roll-in.
		const float ROLL_IN = 1.5f;
		// Longer than the meter's pop-in, after which the pump starts to pump.
		const float METER_UP = 0.6f;
		// Longer than a wheel's fall off the screen.
		const float FALL = 2f;

		#region The scene

		/// <summary>
		/// The garage with a car in it, shown in the tire scene: the wheel menu has rolled in and
		/// the air pump waits. The car is given a flat front and back tyre with the matching issues.
		/// </summary>
		static Car LoadTireScene()
		{
			RegisterTireServicePrefabs();
			Garage garage = Scaffold.LoadGarage();
			// The scene's logic object holds the tire scene's logic beside the others.
			garage.gameController.gameObject.AddComponent<TireServiceSceneLogic>();
			Host.Frames(3);
			Car car = Scaffold.LetCustomerIn(garage);
			GiveFlatTyre(car, CarPartType.Front, IssueType.UnevenAirPressureFront, MajorIssueType.OutOfAirFrontTire);
			GiveFlatTyre(car, CarPartType.Back, IssueType.UnevenAirPreasureBack, MajorIssueType.OutOfAirBackTire);
			Scaffold.GoToScene(garage, SceneManager.TIRE_SCENE);
			Host.Run(ROLL_IN);
			return car;
		}

		/// <summary>
		/// Issues are drawn at random: the customer is made to complain about that tyre (if the draw
		/// did not already) and the tyre is let down to the bottom of its range, as a car with that
		/// issue arrives.
		/// </summary>
		static void GiveFlatTyre(Car car, CarPartType side, IssueType type, MajorIssueType majorType)
		{
			if (!IssueManager.IsThisAnIssue(type))
			{
				List<Issue> issues;
				List<MajorIssue> majorIssues;
				IssueManager.GetCurrentIssues(out issues, out majorIssues);
				Issue issue = new Issue { type = type, status = IssueStatus.Known, scene = SceneManager.TIRE_SCENE, isFixed = false };
				issues.Add(issue);
				majorIssues.Add(new MajorIssue { type = majorType, issues = new List<Issue> { issue } });
			}
			WheelOn(car, side).transform.Find("Rubber1").localScale = new Vector3(Wheel.MIN_SCALE, Wheel.MIN_SCALE, 1);
			car.AdjustToWheelSize();
		}

		/// <summary>The car's wheel on that side (Front or Back), the one nearest its spot.</summary>
		static Wheel WheelOn(Car car, CarPartType side)
		{
			Wheel[] wheels;
			car.GetWheels(out wheels);
			Wheel result = null;
			foreach (Wheel wheel in wheels)
			{
				if (result == null || (side == CarPartType.Front) == (wheel.transform.position.x > result.transform.position.x))
				{
					result = wheel;
				}
			}
			return result;
		}

		/// <summary>Where a wheel sits on the car: the car's own spot for that side.</summary>
		static Vector3 WheelSpot(Car car, CarPartType side)
		{
			string name = side == CarPartType.Front ? "FrontWheelPosition" : "BackWheelPosition";
			return car.transform.Find("BaseLine/" + name).position;
		}

		static Vector2 ScreenAt(Vector3 world)
		{
			Vector3 p = Camera.main.WorldToScreenPoint(world);
			return new Vector2(p.x, p.y);
		}

		static GameObject PumpHandle()
		{
			return GameObject.Find("AirPump/Hose/HoseHandle");
		}

		/// <summary>The menu's icon of that wheel.</summary>
		static ScrollMenuItem Icon(string wheelName)
		{
			foreach (ScrollMenuItem item in GameObject.Find("ScrollMenu").GetComponentsInChildren<ScrollMenuItem>())
			{
				if (item.itemPrefabName == wheelName)
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Picks up the pump's handle with finger 0 and moves it so that its tip is at the target;
		/// the finger stays down.
		/// </summary>
		static void HoldPumpTipAt(Vector3 target)
		{
			Vector2 handle = Scaffold.ScreenOf(PumpHandle());
			Host.SetTouches(Host.MakeTouch(0, TouchPhase.Began, handle));
			Host.Step();
			Host.SetTouches(Host.MakeTouch(0, TouchPhase.Moved, ScreenAt(target - TIP_OFFSET)));
			Host.Step();
			Host.SetTouches(Host.MakeTouch(0, TouchPhase.Stationary, ScreenAt(target - TIP_OFFSET)));
		}

		/// <summary>
		/// Keeps the finger still until the wheel's inflation rate passes the test, at most ten
		/// seconds; true when it did.
		/// </summary>
		static bool PumpUntil(Wheel wheel, System.Func<float, bool> test)
		{
			for (int i = 0; i < 600; i++)
			{
				Host.Step();
				if (test(wheel.GetInflationRate()))
				{
					return true;
				}
			}
			return false;
		}

		static void Release(Vector3 at)
		{
			Host.SetTouches(Host.MakeTouch(0, TouchPhase.Ended, ScreenAt(at - TIP_OFFSET)));
			Host.Step();
			Host.SetTouches();
			Host.Frames(2);
		}

		static bool InBand(float rate)
		{
			return rate >= 0.42f && rate <= 0.58f;
		}

		#endregion

		#region Prefabs

		/// <summary>
		/// Inventory/MenuWheels, Inventory/MenuIconWheel, TireService/AirPump and
		/// TireService/AirPressureMeter.
		/// </summary>
		static void RegisterTireServicePrefabs()
		{
			RegisterWheelMenuPrefabs();
			RegisterAirPumpPrefab();
			RegisterAirPressureMeterPrefab();
		}

		/// <summary>
		/// The menu: InventoryScrollMenu with its scroll area (a band across the screen around the
		/// icons), "Items" where the icons go and the decoration with its bars. The icon: an exSprite
		/// on a blank atlas, a renderer and a collider.
		/// </summary>
		static void RegisterWheelMenuPrefabs()
		{
			GameObject menu = Host.NewPrefab("Inventory/MenuWheels", "MenuWheels");
			menu.transform.position = MENU_POSITION;
			Scaffold.Child(menu, "Items");
			GameObject graphics = Scaffold.Child(menu, "Graphics");
			ScrollMenuGraphicsManager graphicsManager = graphics.AddComponent<ScrollMenuGraphicsManager>();
			graphicsManager.barsGroup = Scaffold.Child(graphics, "Bars");
			graphicsManager.wheelsGroup = Scaffold.Child(graphics, "Wheels");
			graphicsManager.wheels = new Transform[0];
			InventoryScrollMenu scrollMenu = menu.AddComponent<InventoryScrollMenu>();
			Rect area = new Rect();
			area.xMin = -512;
			area.yMin = MENU_POSITION.y - 20;
			area.xMax = 512;
			area.yMax = MENU_POSITION.y + 120;
			scrollMenu.scrollArea = area;

			GameObject icon = Host.NewPrefab("Inventory/MenuIconWheel", "MenuIconWheel");
			icon.AddComponent<MeshRenderer>();
			Scaffold.AddBox(icon, new Vector3(100, 100, 10));
			icon.AddComponent<exSprite>().SetSprite((exAtlas)Resources.Load("Inventory/WheelsAtlas", typeof(exAtlas)), -1, false);
		}

		/// <summary>
		/// The air pump: Device/Handle with the hose's attach point, the tip and the two handle
		/// looks; Hose with three segments (collider, renderer, rigidbody; 300 wide, so the hose
		/// reaches both wheels) and HoseHandle, which carries the handle's collider and renderer,
		/// HoseHandle, the AirPump and its curly hose; the Bellows.
		/// </summary>
		static void RegisterAirPumpPrefab()
		{
			GameObject pump = Host.NewPrefab("TireService/AirPump", "AirPump");
			pump.transform.position = PUMP_POSITION;
			GameObject handle = Scaffold.Child(pump, "Device/Handle");
			Scaffold.Child(handle, "HoseAttachPoint");
			Scaffold.Child(handle, "HandleTip", TIP_OFFSET);
			Scaffold.Child(handle, "Handle1");
			Scaffold.Child(handle, "Handle2");
			Scaffold.Child(pump, "Bellows", new Vector3(0, -60, 0)).AddComponent<Bellows>();

			Transform[] segments = new Transform[3];
			for (int i = 0; i < segments.Length; i++)
			{
				GameObject segment = Scaffold.Child(pump, "Hose/Segment" + i, new Vector3(0, 20 * (i + 1), 0));
				segment.transform.localScale = new Vector3(300, 10, 1);
				segment.AddComponent<BoxCollider>();
				segment.AddComponent<MeshRenderer>();
				segment.AddComponent<Rigidbody>();
				segments[i] = segment.transform;
			}

			GameObject hoseHandle = Scaffold.Child(pump, "Hose/HoseHandle", new Vector3(0, 0, -10));
			Scaffold.AddBox(hoseHandle, new Vector3(40, 40, 10));
			hoseHandle.AddComponent<MeshRenderer>();
			hoseHandle.AddComponent<HoseHandle>().hoseSegments = segments;
			hoseHandle.AddComponent<AirPump>();
			hoseHandle.AddComponent<CurlyHoseRenderer>();
		}

		/// <summary>The meter: AirPressureMeter with its needle at Layer/Meter.</summary>
		static void RegisterAirPressureMeterPrefab()
		{
			GameObject meter = Host.NewPrefab("TireService/AirPressureMeter", "AirPressureMeter");
			Scaffold.Child(meter, "Layer/Meter");
			meter.AddComponent<AirPressureMeter>();
		}

		#endregion

		#region Jobs

		[Fact]
		public void PumpingTheFlatFrontTyreIntoTheRightPressureFixesIt()
		{
			Car car = LoadTireScene();
			Wheel front = WheelOn(car, CarPartType.Front);
			float tiltBefore = car.GetRotation().z;

			HoldPumpTipAt(WheelSpot(car, CarPartType.Front));
			Assert.NotNull(GameObject.Find("AirPressureMeter(Clone)"));
			Assert.True(PumpUntil(front, InBand));
			Assert.NotEqual(tiltBefore, car.GetRotation().z);
			Release(WheelSpot(car, CarPartType.Front));

			Assert.True(front.IsAirPressureInNormalRange());
			Assert.False(IssueManager.IsThisAnIssue(IssueType.UnevenAirPressureFront));
			Assert.True(IssueManager.IsThisAnIssue(IssueType.UnevenAirPreasureBack));
		}

		[Fact]
		public void WheelDraggedFromTheMenuOntoTheFrontSpotReplacesTheFrontWheel()
		{
			Car car = LoadTireScene();
			Wheel oldFront = WheelOn(car, CarPartType.Front);
			Vector3 spot = WheelSpot(car, CarPartType.Front);

			Host.Drag(0, Scaffold.ScreenOf(Icon("Wheel8").gameObject), ScreenAt(spot));
			Host.Frames(2);

			Wheel front = WheelOn(car, CarPartType.Front);
			Assert.True(oldFront == null);
			Assert.Equal("Wheel8", front.name);
			Assert.Equal(WheelSpot(car, CarPartType.Front), front.transform.position);

			Assert.False(IssueManager.IsThisAnIssue(IssueType.UnevenAirPressureFront));
			Assert.True(IssueManager.IsThisAnIssue(IssueType.UnevenAirPreasureBack));
		}

		#endregion

		#region Rules

		[Fact]
		public void PumpInflatesToTheTopThenDeflatesWithMeterAndBellowsFollowing()
		{
			Car car = LoadTireScene();
			Wheel front = WheelOn(car, CarPartType.Front);
			Transform bellows = GameObject.Find("AirPump/Bellows").transform;

			HoldPumpTipAt(WheelSpot(car, CarPartType.Front));
			Host.Run(METER_UP);
			AirPressureMeter meter = GameObject.Find("AirPressureMeter(Clone)").GetComponent<AirPressureMeter>();
			Assert.True(PumpUntil(front, rate => rate >= 1f));
			Assert.True(meter.IsAtMax());
			Assert.True(PumpUntil(front, rate => rate < 0.9f));

			Assert.Equal(front.GetInflationRate(), meter.GetAirPressure(), 3);
			Assert.Equal(0.3f + 0.7f * meter.GetAirPressure(), bellows.localScale.x, 3);
			Assert.True(PumpUntil(front, rate => rate <= 0f));
			Assert.True(PumpUntil(front, rate => rate > 0.1f));
		}

		[Fact]
		public void PumpReleasedOutsideTheRightBandLeavesTheIssueAndTheCustomerReacts()
		{
			Car car = LoadTireScene();
			Wheel front = WheelOn(car, CarPartType.Front);
			List<CustomerReactionEvent> reactions = new List<CustomerReactionEvent>();
			GameController.onCustomerReactionEvent += (reaction, delay) => reactions.Add(reaction);

			HoldPumpTipAt(WheelSpot(car, CarPartType.Front));
			Assert.True(PumpUntil(front, rate => rate > 0.7f));
			Release(WheelSpot(car, CarPartType.Front));

			Assert.False(front.IsAirPressureInNormalRange());
			Assert.True(IssueManager.IsThisAnIssue(IssueType.UnevenAirPressureFront));
			Assert.NotEmpty(reactions);
			Host.Run(METER_UP);
			Assert.Null(GameObject.Find("AirPressureMeter(Clone)"));
		}

		[Fact]
		public void PumpingTheBackTyreIntoTheRightBandFixesTheBackIssueOnlyThenPleases()
		{
			Car car = LoadTireScene();
			Wheel back = WheelOn(car, CarPartType.Back);
			Wheel front = WheelOn(car, CarPartType.Front);
			List<CustomerReactionEvent> reactions = new List<CustomerReactionEvent>();
			GameController.onCustomerReactionEvent += (reaction, delay) => reactions.Add(reaction);

			HoldPumpTipAt(WheelSpot(car, CarPartType.Back));
			Assert.True(PumpUntil(back, InBand));
			Release(WheelSpot(car, CarPartType.Back));

			Assert.False(IssueManager.IsThisAnIssue(IssueType.UnevenAirPreasureBack));
			Assert.True(IssueManager.IsThisAnIssue(IssueType.UnevenAirPressureFront));
			Assert.Equal(0f, front.GetInflationRate(), 3);

			// Docked and released again before the meter is up: still right, nothing left to fix.
			Host.Run(1f);
			reactions.Clear();
			HoldPumpTipAt(WheelSpot(car, CarPartType.Back));
			Release(WheelSpot(car, CarPartType.Back));

			Assert.True(back.IsAirPressureInNormalRange());
			Assert.Equal(new[] { CustomerReactionEvent.Happy }, reactions);
		}

		[Fact]
		public void HandleAwayFromTheWheelsDoesNotPump()
		{
			Car car = LoadTireScene();
			Wheel front = WheelOn(car, CarPartType.Front);

			HoldPumpTipAt(WheelSpot(car, CarPartType.Front) + new Vector3(0, 120, 0));
			Host.Run(2f);

			Assert.Null(GameObject.Find("AirPressureMeter(Clone)"));
			Assert.Equal(0f, front.GetInflationRate(), 3);
		}

		[Fact]
		public void WheelMenuShowsTheOwnedWheelsInTheListedOrder()
		{
			LoadTireScene();

			List<string> names = new List<string>();
			foreach (ScrollMenuItem item in GameObject.Find("ScrollMenu").GetComponentsInChildren<ScrollMenuItem>())
			{
				names.Add(item.itemPrefabName);
			}

			Assert.Equal(new[] { "Wheel1", "Wheel8", "Wheel9", "Wheel19", "Wheel17", "Wheel21", "Wheel12" }, names);
		}

		[Fact]
		public void WheelFromTheMenuGoesToTheNearerSpotOrFallsAwayWhenDroppedOffTheCar()
		{
			Car car = LoadTireScene();
			Wheel oldFront = WheelOn(car, CarPartType.Front);
			Wheel oldBack = WheelOn(car, CarPartType.Back);

			Host.Drag(0, Scaffold.ScreenOf(Icon("Wheel9").gameObject), new Vector2(100, 500));
			Host.Frames(2);
			GameObject dropped = GameObject.Find("Wheel9");
			Assert.NotNull(dropped);
			Host.Run(FALL);
			Assert.True(dropped == null);
			Assert.True(WheelOn(car, CarPartType.Front) == oldFront);
			Assert.True(IssueManager.IsThisAnIssue(IssueType.UnevenAirPressureFront));

			Host.Drag(0, Scaffold.ScreenOf(Icon("Wheel9").gameObject), ScreenAt(WheelSpot(car, CarPartType.Back) + new Vector3(30, 0, 0)));
			Host.Frames(2);

			Assert.True(oldBack == null);
			Assert.Equal("Wheel9", WheelOn(car, CarPartType.Back).name);
			Assert.True(WheelOn(car, CarPartType.Front) == oldFront);
			Assert.False(IssueManager.IsThisAnIssue(IssueType.UnevenAirPreasureBack));
			Assert.True(IssueManager.IsThisAnIssue(IssueType.UnevenAirPressureFront));
		}

		#endregion
	}
}
