using System.Collections.Generic;
using EngineHost;
using UnityEngine;
using Xunit;
using ZENVEFEN;

namespace Game.Tests
{
	/// <summary>
	/// The job "fit add-ons from the accessory menu": in the Accessory scene an add-on taken from
	/// the menu and dropped on the car goes on it (at most eight), the one the customer wants
	/// fixes the wish, and two fingers turn and size a held add-on.
	/// </summary>
	public class AccessoryTests : GameTest
	{
		// The falling add-on's tween (1.337 s) and its removal.
		const float FALL = 2f;

		static Car EnterAccessoryScene(out Garage garage)
		{
			Car car = PartsMenuScaffold.LoadGarageWithCar(out garage);
			PartsMenuScaffold.EnterScene(garage, SceneManager.ACCESSORY_SCENE);
			return car;
		}

		/// <summary>A spot on the car's middle part, above the menu.</summary>
		static Vector3 OnCar(Car car)
		{
			return car.GetCarPart(CarPartType.Middle).transform.position + new Vector3(0, 40, 0);
		}

		/// <summary>The customer's issues become one wish for that add-on.</summary>
		static void CustomerWants(string addOnName)
		{
			Issue wish = new Issue();
			wish.type = IssueType.WantsNewAddon;
			wish.status = IssueStatus.Known;
			wish.scene = SceneManager.ACCESSORY_SCENE;
			MajorIssue major = new MajorIssue();
			major.type = MajorIssueType.WantsSpeceficAddOn;
			major.issues = new List<Issue> { wish };
			major.isCustomerIssue = true;
			major.addonName = addOnName;
			IssueManager.SetCurrentIssues(new List<Issue> { wish }, new List<MajorIssue> { major });
		}

		static CarAddOn[] AddOnsOn(Car car)
		{
			return car.GetAddOnsGroup().GetComponentsInChildren<CarAddOn>();
		}

		[Fact]
		public void WantedAddOnDroppedOnTheCarIsFittedAndFixesTheWish()
		{
			Garage garage;
			Car car = EnterAccessoryScene(out garage);
			CustomerWants("AddOn15");

			PartsMenuScaffold.DragFromMenu(PartsMenuScaffold.AddOnsMenu(), "AddOn15", OnCar(car));

			CarAddOn addOn = Assert.Single(AddOnsOn(car));
			Assert.Equal("AddOn15", addOn.name);
			Assert.Equal(1, car.addOnCount);
			Assert.True(IssueManager.GetFullIssuesList()[0].isFixed);
			Assert.Equal("none", IssueManager.GetCurrentWantedAddonName());
		}

		[Fact]
		public void AnotherAddOnLeavesTheWishOpen()
		{
			Garage garage;
			Car car = EnterAccessoryScene(out garage);
			CustomerWants("AddOn15");

			PartsMenuScaffold.DragFromMenu(PartsMenuScaffold.AddOnsMenu(), "AddOn22", OnCar(car));

			Assert.Single(AddOnsOn(car));
			Assert.Equal("AddOn15", IssueManager.GetCurrentWantedAddonName());
		}

		[Fact]
		public void AddOnDroppedBesideTheCarFallsAway()
		{
			Garage garage;
			Car car = EnterAccessoryScene(out garage);

			PartsMenuScaffold.DragFromMenu(PartsMenuScaffold.AddOnsMenu(), "AddOn22", new Vector3(0, 300, 0));
			Host.Run(FALL);

			Assert.Empty(AddOnsOn(car));
			Assert.Equal(0, car.addOnCount);
			Assert.Null(GameObject.Find("AddOn22"));
		}

		[Fact]
		public void MovedAddOnIsNotCountedAgainAndANinthTakesThePlaceOfTheOldest()
		{
			Garage garage;
			Car car = EnterAccessoryScene(out garage);
			InventoryScrollMenu menu = PartsMenuScaffold.AddOnsMenu();
			string[] shown = { "AddOn22", "AddOn15", "AddOn14", "AddOn10", "AddOn17", "AddOn19", "AddOn7" };
			PartsMenuScaffold.DragFromMenu(menu, shown[0], OnCar(car));
			CarAddOn oldest = AddOnsOn(car)[0];

			Host.Drag(0, Scaffold.ScreenOf(oldest.gameObject), PartsMenuScaffold.Screen(OnCar(car) + new Vector3(-100, 0, 0)));
			Assert.Equal(1, car.addOnCount);

			for (int i = 1; i < 8; i++)
			{
				PartsMenuScaffold.DragFromMenu(menu, shown[i % shown.Length], OnCar(car) + new Vector3(10 * i, 0, 0));
			}
			Assert.Equal(8, car.addOnCount);

			PartsMenuScaffold.DragFromMenu(menu, "AddOn14", OnCar(car));
			Host.Run(FALL);

			Assert.Equal(8, car.addOnCount);
			Assert.Equal(8, AddOnsOn(car).Length);
			Assert.True(oldest == null);
		}

		[Fact]
		public void TwoFingersTurnAndSizeAHeldAddOnWithinItsLimits()
		{
			Garage garage;
			Car car = EnterAccessoryScene(out garage);
			Vector2 first, second;
			CarAddOn addOn = FitAddOnAndHoldItWithTwoFingers(car, out first, out second);

			// The second finger turns around the first: from 40 px right of it to 40 px right
			// and 40 px up.
			MoveSecondFinger(first, ref second, Offset(first, 40, 40));

			Assert.Equal(45f, addOn.transform.eulerAngles.z, 1);
			Assert.Equal(Mathf.Sqrt(2f), addOn.transform.localScale.x, 2);

			// Down below the first finger's level and back up, then over it to the left: the
			// add-on follows the fingers round to 135 degrees.
			MoveSecondFinger(first, ref second, Offset(first, 40, -40));
			MoveSecondFinger(first, ref second, Offset(first, 40, 40));
			MoveSecondFinger(first, ref second, Offset(first, -40, 40));
			Assert.Equal(135f, addOn.transform.eulerAngles.z, 1);

			// Spread far apart, the add-on grows to three times its size and no more.
			MoveSecondFinger(first, ref second, Offset(first, 400, 400));
			Assert.Equal(3f, addOn.transform.localScale.x, 2);

			Host.SetTouches(Host.MakeTouch(0, TouchPhase.Stationary, first), Host.MakeTouch(1, TouchPhase.Ended, second));
			Host.Step();
			Host.SetTouches(Host.MakeTouch(0, TouchPhase.Ended, first));
			Host.Step();
			Host.SetTouches();

			Assert.Equal(car.GetAddOnsGroup(), addOn.transform.parent);
			Assert.Equal(1, car.addOnCount);
		}

		[Fact]
		public void ATransitionDropsAnAddOnHeldWithTwoFingersAndNoFingerMovesItAfter()
		{
			Garage garage;
			Car car = EnterAccessoryScene(out garage);
			Vector2 first, second;
			CarAddOn addOn = FitAddOnAndHoldItWithTwoFingers(car, out first, out second);
			Touch held = Host.MakeTouch(0, TouchPhase.Stationary, first);
			Touch held2 = Host.MakeTouch(1, TouchPhase.Stationary, second);

			// A third finger taps the entry scene's icon: the garage slides away.
			Vector2 icon = Scaffold.ScreenOf(garage.navigatorMenu.transform.Find("Icons/Button0").gameObject);
			Host.SetTouches(held, held2, Host.MakeTouch(2, TouchPhase.Began, icon));
			Host.Step();
			Host.SetTouches(held, held2, Host.MakeTouch(2, TouchPhase.Ended, icon));
			Host.Step();
			Vector3 dropped = addOn.transform.position;
			Host.SetTouches(Host.MakeTouch(0, TouchPhase.Moved, Offset(first, 0, 100), new Vector2(0, 100)), held2);
			Host.Step();

			Assert.Equal(dropped, addOn.transform.position);
		}

		[Fact]
		public void WithAPickupDelayALiftedFingerEndsTheWaitAndTheNextTouchWaitsAgain()
		{
			FirstScene.BuildCamera();
			GameObject box = new GameObject("Box");
			box.transform.position = Camera.main.transform.position + new Vector3(0, 0, 100);
			Scaffold.AddBox(box, new Vector3(60, 60, 10));
			DragDropper dragDropper = box.AddComponent<DragDropper>();
			dragDropper.SetPickupDelay(0.5f, 50f);
			List<DragDropEvent> events = new List<DragDropEvent>();
			dragDropper.onDragDropperEvent += (e, p) => events.Add(e);
			Host.Step();
			Vector2 at = Scaffold.ScreenOf(box);

			Host.Tap(at);
			Host.Run(1f);
			Host.SetTouches(Host.MakeTouch(0, TouchPhase.Began, at));
			Host.Step();
			Host.SetTouches(Host.MakeTouch(0, TouchPhase.Stationary, at));
			Host.Step();
			Assert.Empty(events);

			Host.Run(0.6f);
			Assert.Equal(new[] { DragDropEvent.PickUp }, events);
		}

		[Fact]
		public void OnALowEndSystemTheMenuLivesWhileInTheSceneAndANewAddOnReplacesTheLast()
		{
			Settings.IS_LOW_END_SYSTEM = true;
			Garage garage;
			Car car = EnterAccessoryScene(out garage);
			InventoryScrollMenu menu = PartsMenuScaffold.AddOnsMenu();
			PartsMenuScaffold.DragFromMenu(menu, "AddOn22", OnCar(car));
			CarAddOn first = AddOnsOn(car)[0];

			PartsMenuScaffold.DragFromMenu(menu, "AddOn15", OnCar(car));
			Host.Run(FALL);

			Assert.True(first == null);
			Assert.Equal("AddOn15", Assert.Single(AddOnsOn(car)).name);
			Assert.Equal(1, car.addOnCount);

			Scaffold.GoToScene(garage, SceneManager.PAINT_SCENE);
			Assert.True(menu == null);
		}

		/// <summary>
		/// Fits AddOn22 from the menu on the car, then a first finger holds it 20 px left of its
		/// centre and a second goes down 20 px right of it.
		/// </summary>
		static CarAddOn FitAddOnAndHoldItWithTwoFingers(Car car, out Vector2 first, out Vector2 second)
		{
			PartsMenuScaffold.DragFromMenu(PartsMenuScaffold.AddOnsMenu(), "AddOn22", OnCar(car));
			CarAddOn addOn = AddOnsOn(car)[0];
			Vector2 centre = Scaffold.ScreenOf(addOn.gameObject);
			first = Offset(centre, -20, 0);
			second = Offset(centre, 20, 0);
			Host.SetTouches(Host.MakeTouch(0, TouchPhase.Began, first));
			Host.Step();
			Host.SetTouches(Host.MakeTouch(0, TouchPhase.Stationary, first), Host.MakeTouch(1, TouchPhase.Began, second));
			Host.Step();
			return addOn;
		}

		static Vector2 Offset(Vector2 p, float dx, float dy)
		{
			return new Vector2(p.x + dx, p.y + dy);
		}

		static void MoveSecondFinger(Vector2 first, ref Vector2 second, Vector2 to)
		{
			Vector2 from = second;
			for (int i = 1; i <= 10; i++)
			{
				Vector2 p = Offset(from, (to.x - from.x) * i / 10f, (to.y - from.y) * i / 10f);
				Host.SetTouches(Host.MakeTouch(0, TouchPhase.Stationary, first), Host.MakeTouch(1, TouchPhase.Moved, p, Offset(p, -second.x, -second.y)));
				Host.Step();
				second = p;
			}
		}
	}
}
