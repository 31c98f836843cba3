using System;
using EngineHost;
using UnityEngine;
using Xunit;
using ZENVEFEN;

namespace Game.Tests
{
	/// <summary>
	/// The pump station's jobs: refuelling a petrol car at the gas pump and charging an electric
	/// car at the charger, from the finger on the pump handle to the issue fixed. The garage is the
	/// scaffold's; the pumps and their meters are built here as their prefabs would hold them.
	/// </summary>
	public class PumpStationTests : GameTest
	{
		const string GAS_PUMP = "GasPump";
		const string CHARGER = "ElectricCharger";

		// Appearing meter (0.5 s) and a tank from 0.2 past two thirds at 0.15 a second, or a
		// battery from empty to level 3 (the meter charges itself as well while docked).
		const float FILL_SECONDS = 6f;

		Garage garage;

		void LoadPumpGarage()
		{
			PumpStationScaffold.RegisterPumpStationPrefabs();
			garage = Scaffold.LoadGarage();
			// The pump scene's logic sits with the other scene logics of the Game scene; its
			// Start builds the pumps.
			garage.gameController.gameObject.AddComponent<PumpSceneLogic>();
			Host.Frames(3);
		}

		/// <summary>
		/// Lets in a customer whose car has the issue, then moves to the pump scene. Issues are
		/// random: the waiting line is made anew until the first car in it has the issue.
		/// </summary>
		Car LetCustomerInWith(IssueType issue)
		{
			for (int attempt = 0; attempt < 200; attempt++)
			{
				Car first = garage.customerQueue.positions[0].GetComponentInChildren<Car>();
				first.UpdateIssueManager();
				bool hasIssue = IssueManager.IsThisAnIssue(issue, IssueManager.GetFullIssuesList());
				IssueManager.Reset();
				if (hasIssue)
				{
					Car car = Scaffold.LetCustomerIn(garage);
					Scaffold.GoToScene(garage, SceneManager.PUMP_SCENE);
					return car;
				}
				foreach (Transform slot in garage.customerQueue.positions)
				{
					foreach (Car waiting in slot.GetComponentsInChildren<Car>())
					{
						waiting.transform.parent = null;
						UnityEngine.Object.Destroy(waiting.gameObject);
					}
				}
				garage.customerQueue.InitQueue();
				Host.Step();
			}
			throw new InvalidOperationException("No waiting car with " + issue);
		}

		static HoseHandle Handle(string pumpName)
		{
			return GameObject.Find(pumpName).GetComponentInChildren<HoseHandle>();
		}

		static Vector2 ScreenAt(Vector3 world)
		{
			Vector3 p = Camera.main.WorldToScreenPoint(world);
			return new Vector2(p.x, p.y);
		}

		/// <summary>Finger 0 at a world point for one frame (and after, until changed).</summary>
		static void FingerAt(TouchPhase phase, Vector3 world)
		{
			Host.SetTouches(Host.MakeTouch(0, phase, ScreenAt(world)));
			Host.Step();
		}

		static void PickUp(HoseHandle handle)
		{
			FingerAt(TouchPhase.Began, handle.transform.position);
		}

		/// <summary>Drags a picked-up handle until its tip is at the target and holds it there.</summary>
		static void MoveTipTo(HoseHandle handle, Vector3 target)
		{
			Vector3 tipOffset = handle.transform.Find("Handle/HandleTip").position - handle.transform.position;
			Vector3 from = handle.transform.position;
			Vector3 to = new Vector3(target.x - tipOffset.x, target.y - tipOffset.y, from.z);
			for (int i = 1; i <= 10; i++)
			{
				FingerAt(TouchPhase.Moved, Vector3.Lerp(from, to, i / 10f));
			}
			FingerAt(TouchPhase.Stationary, to);
		}

		static void Release(HoseHandle handle)
		{
			FingerAt(TouchPhase.Ended, handle.transform.position);
			Host.SetTouches();
		}

		/// <summary>The car's one cap: the fuel cap of a petrol car, the socket cap of an electric one.</summary>
		static Vector3 CapPosition(Car car)
		{
			return car.GetComponentInChildren<FuelCap>().transform.position;
		}

		static bool CapIsOpen(Car car)
		{
			return car.GetComponentInChildren<FuelCap>().transform.Find("Opened").gameObject.activeInHierarchy;
		}

		/// <summary>Several fingers for one frame (and after, until changed).</summary>
		static void Touches(params Touch[] touches)
		{
			Host.SetTouches(touches);
			Host.Step();
		}

		/// <summary>The tank's level, or the battery's, whichever the issue is about.</summary>
		static float Level(Car car, IssueType issue)
		{
			return issue == IssueType.LowOnGas ? car.GetAmountOfGasInTank() : car.GetBatteryCharge();
		}

		[Fact]
		public void RefuellingAPetrolCarAtTheGasPumpFixesLowOnGas()
		{
			LoadPumpGarage();
			Car car = LetCustomerInWith(IssueType.LowOnGas);
			HoseHandle handle = Handle(GAS_PUMP);

			PickUp(handle);
			Assert.True(CapIsOpen(car));
			MoveTipTo(handle, CapPosition(car));
			Host.Run(FILL_SECONDS);

			Assert.NotNull(GameObject.Find("FuelTankMeter"));
			Assert.True(car.GetAmountOfGasInTank() > 0.67f);
			Assert.False(IssueManager.IsThisAnIssue(IssueType.LowOnGas));
			// Shown again, as on the way out, the fixed issue keeps its petrol bubble.
			IssueManager.ShowCustomerIssues();
			Assert.Null(GameObject.Find("IssueBubbleOutOfPower(Clone)"));

			Release(handle);
			Host.Run(1f);
			Assert.False(CapIsOpen(car));
			Assert.Null(GameObject.Find("FuelTankMeter"));
		}

		[Fact]
		public void ChargingAnElectricCarAtTheChargerFixesLowCharge()
		{
			LoadPumpGarage();
			Car car = LetCustomerInWith(IssueType.LowCharge);
			HoseHandle handle = Handle(CHARGER);

			PickUp(handle);
			Assert.True(CapIsOpen(car));
			MoveTipTo(handle, CapPosition(car));
			Host.Run(FILL_SECONDS);

			Assert.NotNull(GameObject.Find("BatteryChargeMeter"));
			Assert.True(car.GetBatteryCharge() >= 0.75f);
			Assert.False(IssueManager.IsThisAnIssue(IssueType.LowCharge));

			Release(handle);
			Host.Run(1f);
			Assert.False(CapIsOpen(car));
			Assert.Null(GameObject.Find("BatteryChargeMeter"));
		}

		[Theory]
		[InlineData(IssueType.LowOnGas, CHARGER, "BatteryChargeMeter")]
		[InlineData(IssueType.LowCharge, GAS_PUMP, "FuelTankMeter")]
		public void APumpDoesNotServeTheOtherEngine(IssueType issue, string pumpName, string meterName)
		{
			LoadPumpGarage();
			Car car = LetCustomerInWith(issue);
			HoseHandle handle = Handle(pumpName);

			PickUp(handle);
			Assert.False(CapIsOpen(car));
			MoveTipTo(handle, CapPosition(car));
			Host.Run(FILL_SECONDS);

			Assert.Null(GameObject.Find(meterName));
			Assert.True(IssueManager.IsThisAnIssue(issue));
		}

		[Fact]
		public void TheTankFillsOnlyWhileTheNozzleIsAtTheCap()
		{
			LoadPumpGarage();
			Car car = LetCustomerInWith(IssueType.LowOnGas);
			HoseHandle handle = Handle(GAS_PUMP);
			Vector3 cap = CapPosition(car);
			float gas = car.GetAmountOfGasInTank();

			PickUp(handle);
			MoveTipTo(handle, cap + new Vector3(40, 0, 0));
			Host.Run(1f);
			Assert.Null(GameObject.Find("FuelTankMeter"));
			Assert.Equal(gas, car.GetAmountOfGasInTank());

			MoveTipTo(handle, cap);
			Host.Run(1f);
			Assert.NotNull(GameObject.Find("FuelTankMeter"));
			Assert.True(car.GetAmountOfGasInTank() > gas);

			// The pump's needle asked to turn again turns as from a fresh start, at one speed (1/60
			// degree more each frame: 7.75 degrees in 30 frames).
			Transform needle = GameObject.Find(GAS_PUMP + "/Device/Body/GasMeter/Meter").transform;
			needle.GetComponent<GasMeter>().Animate(true);
			float angle = needle.eulerAngles.z;
			Host.Frames(30);
			Assert.InRange((angle - needle.eulerAngles.z + 360f) % 360f, 7f, 15f);

			MoveTipTo(handle, cap + new Vector3(0, 100, 0));
			Host.Run(1f);
			gas = car.GetAmountOfGasInTank();
			Host.Run(1f);
			Assert.Null(GameObject.Find("FuelTankMeter"));
			Assert.Equal(gas, car.GetAmountOfGasInTank());
			Assert.True(CapIsOpen(car));
		}

		[Theory]
		[InlineData(IssueType.LowOnGas, GAS_PUMP, 1.5f)]
		[InlineData(IssueType.LowCharge, CHARGER, 3f)]
		public void LettingGoBeforeTheMeterSaysEnoughLeavesTheIssue(IssueType issue, string pumpName, float seconds)
		{
			LoadPumpGarage();
			Car car = LetCustomerInWith(issue);
			HoseHandle handle = Handle(pumpName);
			float level = Level(car, issue);

			PickUp(handle);
			MoveTipTo(handle, CapPosition(car));
			Host.Run(seconds);
			Release(handle);
			Host.Run(1f);

			Assert.True(Level(car, issue) > level);
			Assert.True(IssueManager.IsThisAnIssue(issue));
			Assert.False(CapIsOpen(car));
		}

		[Fact]
		public void OnlyTheFingerThatPickedUpTheHandleMovesAndReleasesIt()
		{
			LoadPumpGarage();
			Car car = LetCustomerInWith(IssueType.LowOnGas);
			HoseHandle handle = Handle(GAS_PUMP);
			Vector3 held = handle.transform.position;
			Vector3 elsewhere = held + new Vector3(-100, 50, 0);

			// Finger 0 holds the handle; finger 1 touches it too, drags away and lets go.
			PickUp(handle);
			Touch held0 = Host.MakeTouch(0, TouchPhase.Stationary, ScreenAt(held));
			Touches(held0, Host.MakeTouch(1, TouchPhase.Began, ScreenAt(held)));
			Touches(held0, Host.MakeTouch(1, TouchPhase.Moved, ScreenAt(elsewhere)));
			Touches(held0, Host.MakeTouch(1, TouchPhase.Ended, ScreenAt(elsewhere)));
			Host.SetTouches(held0);
			Host.Run(1f);
			Assert.Equal(held, handle.transform.position);
			Assert.True(CapIsOpen(car));

			Touches(Host.MakeTouch(0, TouchPhase.Moved, ScreenAt(elsewhere)));
			Assert.Equal(elsewhere.x, handle.transform.position.x, 3);
			Assert.Equal(elsewhere.y, handle.transform.position.y, 3);
		}

		[Fact]
		public void LeavingThePumpsWhileFillingDropsTheHandleAndClosesTheCap()
		{
			LoadPumpGarage();
			Car car = LetCustomerInWith(IssueType.LowOnGas);
			HoseHandle handle = Handle(GAS_PUMP);
			PickUp(handle);
			MoveTipTo(handle, CapPosition(car));
			Host.Run(1f);

			// A second finger taps the entry scene's icon while the first still holds the handle.
			Vector3 held = handle.transform.position;
			Vector2 icon = Scaffold.ScreenOf(garage.navigatorMenu.transform.Find("Icons/Button0").gameObject);
			Touch held0 = Host.MakeTouch(0, TouchPhase.Stationary, ScreenAt(held));
			Touches(held0, Host.MakeTouch(1, TouchPhase.Began, icon));
			Touches(held0, Host.MakeTouch(1, TouchPhase.Ended, icon));
			Host.SetTouches(held0);
			Host.Run(3f);

			Assert.Equal(SceneManager.ENTRY_SCENE, SceneManager.GetCurrentSceneName());
			Assert.False(CapIsOpen(car));
			Assert.Null(GameObject.Find("FuelTankMeter"));
			Assert.True(IssueManager.IsThisAnIssue(IssueType.LowOnGas));
		}

		[Fact]
		public void ATouchWhileAForcedDropSpringsBackDoesNotPickTheHandleUp()
		{
			LoadPumpGarage();
			Car car = LetCustomerInWith(IssueType.LowOnGas);
			HoseHandle handle = Handle(GAS_PUMP);
			PickUp(handle);
			MoveTipTo(handle, CapPosition(car) + new Vector3(0, 100, 0));

			handle.DropHandle();
			Release(handle);
			PickUp(handle);
			Host.Run(1f);

			Assert.False(CapIsOpen(car));
			Assert.False(Playing("Pumpstationen/Bensin_tomgang"));
		}

		[Fact]
		public void TheIdleHandleKeepsDriftingAtAHighFrameRate()
		{
			LoadPumpGarage();
			LetCustomerInWith(IssueType.LowOnGas);
			Transform handle = Handle(GAS_PUMP).transform;

			Host.Run(2f, 1f / 240f);
			float path = 0;
			Vector3 last = handle.position;
			for (int i = 0; i < 360; i++)
			{
				Host.Step(1f / 240f);
				path += Vector3.Distance(last, handle.position);
				last = handle.position;
			}

			Assert.True(path > 3f);
		}

		[Fact]
		public void TheMeterBubbleDrainedPastEmptyIsAtItsMinimum()
		{
			GameObject bubble = new GameObject("MeterBubble");
			Scaffold.Child(bubble, "Layer/Meter");
			MeterBubble meter = bubble.AddComponent<MeterBubble>();
			Host.Step();

			Host.SetKey(KeyCode.M, true);
			Host.Run(4f);

			Assert.True(meter.IsAtMin());
		}

		[Fact]
		public void TheHandleGoesNoFurtherThanTheHoseReaches()
		{
			LoadPumpGarage();
			LetCustomerInWith(IssueType.LowOnGas);
			HoseHandle handle = Handle(GAS_PUMP);
			Transform lastSegment = GameObject.Find(GAS_PUMP + "/Hose/Segment" + (PumpStationScaffold.HOSE_SEGMENTS - 1)).transform;
			Vector3 anchor = lastSegment.position - Vector3.up * PumpStationScaffold.SEGMENT_LENGTH / 2;
			Vector3 far = new Vector3(-500, 350, 0);

			PickUp(handle);
			FingerAt(TouchPhase.Moved, far);

			// Out of reach: the handle stops on the way to the finger, a hose length from the anchor.
			float distance = Vector3.Distance(new Vector3(far.x, far.y, 0), new Vector3(anchor.x, anchor.y, 0));
			Vector3 expected = anchor + (far - anchor) * (PumpStationScaffold.HOSE_SEGMENTS * PumpStationScaffold.SEGMENT_LENGTH / distance);
			// Within a unit: the anchor is read as the slide ends, a frame before the pumps' last step.
			Assert.InRange(handle.transform.position.x, expected.x - 1f, expected.x + 1f);
			Assert.InRange(handle.transform.position.y, expected.y - 1f, expected.y + 1f);
		}
	}
}
