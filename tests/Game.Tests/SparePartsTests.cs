using System.Collections.Generic;
using EngineHost;
using UnityEngine;
using Xunit;
using ZENVEFEN;

namespace Game.Tests
{
	/// <summary>
	/// The job "fit spare parts from the parts menu": in the SpareParts scene a part taken from
	/// the menu and dropped above it replaces the car's part of that type; dropped on the menu it
	/// falls away. A fitted part can be picked off the car.
	/// </summary>
	public class SparePartsTests : GameTest
	{
		// The falling part's tween (1.337 s) and its removal.
		const float FALL = 2f;

		// Above the menu's top edge (MENU_TOP_Y = -100), where a dropped part goes on the car.
		static readonly Vector3 ABOVE_MENU = new Vector3(0, 0, 0);
		// On the menu strip, below its top edge.
		static readonly Vector3 ON_MENU = new Vector3(0, -150, 0);

		static Car EnterSparePartsScene(out Garage garage)
		{
			Car car = PartsMenuScaffold.LoadGarageWithCar(out garage);
			PartsMenuScaffold.EnterScene(garage, SceneManager.SPARE_PARTS_SCENE);
			return car;
		}

		/// <summary>A part of that type shown in the menu that the car does not have.</summary>
		static string OtherShownPart(Car car, CarPartType type)
		{
			foreach (ScrollMenuItem icon in PartsMenuScaffold.Icons(PartsMenuScaffold.SparePartsMenu()))
			{
				string name = icon.itemPrefabName;
				if (name.StartsWith(type.ToString()) && icon.collider.enabled && name != car.GetCarPart(type).name)
				{
					return name;
				}
			}
			return null;
		}

		static bool IsFixed(IssueType type)
		{
			return IssueManager.GetFullIssuesList().Find(issue => issue.type == type).isFixed;
		}

		[Fact]
		public void PartDroppedAboveTheMenuReplacesTheCarsPart()
		{
			Garage garage;
			Car car = EnterSparePartsScene(out garage);
			IssueManager.ReportIssueAdded(IssueType.ReplaceCarFront);
			CarPart oldFront = car.GetCarPart(CarPartType.Front);
			string newFront = OtherShownPart(car, CarPartType.Front);

			PartsMenuScaffold.DragFromMenu(PartsMenuScaffold.SparePartsMenu(), newFront, ABOVE_MENU);

			CarPart front = car.GetCarPart(CarPartType.Front);
			Assert.Equal(newFront, front.name);
			Assert.Equal(car.transform.Find("BaseLine/CarParts"), front.transform.parent);
			Assert.True(oldFront == null);
			Assert.True(IsFixed(IssueType.ReplaceCarFront));
		}

		[Fact]
		public void MenuListsTheOwnedPartsInTheOrderOfTheList()
		{
			Garage garage;
			EnterSparePartsScene(out garage);

			List<string> names = PartsMenuScaffold.IconNames(PartsMenuScaffold.SparePartsMenu());

			Assert.Equal(InventoryManager.GetSortedOwnedSparePartsList(), names);
			Assert.Equal(18, names.Count);
			Assert.DoesNotContain("Front4Group", names);
		}

		[Fact]
		public void NewBackGetsTheCapOfTheCarsEngine()
		{
			Garage garage;
			Car car = EnterSparePartsScene(out garage);

			PartsMenuScaffold.DragFromMenu(PartsMenuScaffold.SparePartsMenu(), OtherShownPart(car, CarPartType.Back), ABOVE_MENU);

			FuelCap cap = car.GetCarPart(CarPartType.Back).GetComponentInChildren<FuelCap>();
			string expected = car.carEngine.GetEngineType() == EngineType.Gas ? "FuelCap(Clone)" : "SocketCap(Clone)";
			Assert.Equal(expected, cap.name);
		}

		[Fact]
		public void PartDroppedOnTheMenuFallsAwayAndTheCarKeepsItsPart()
		{
			Garage garage;
			Car car = EnterSparePartsScene(out garage);
			CarPart oldMiddle = car.GetCarPart(CarPartType.Middle);
			string newMiddle = OtherShownPart(car, CarPartType.Middle);

			PartsMenuScaffold.DragFromMenu(PartsMenuScaffold.SparePartsMenu(), newMiddle, ON_MENU);
			Host.Run(FALL);

			Assert.Equal(oldMiddle, car.GetCarPart(CarPartType.Middle));
			Assert.Null(GameObject.Find(newMiddle));
		}

		[Fact]
		public void FittedPartPickedOffAndDroppedOnTheMenuLeavesTheCar()
		{
			Garage garage;
			Car car = EnterSparePartsScene(out garage);
			CarPart front = car.GetCarPart(CarPartType.Front);

			Host.Drag(0, Scaffold.ScreenOf(front.gameObject), PartsMenuScaffold.Screen(ON_MENU));
			Assert.Null(car.GetCarPart(CarPartType.Front));
			Host.Run(FALL);

			Assert.True(front == null);
			Assert.Null(car.GetCarPart(CarPartType.Front));
		}

		[Fact]
		public void DraggingTheStripScrollsItsIconsAroundTheEnds()
		{
			Garage garage;
			EnterSparePartsScene(out garage);
			InventoryScrollMenu menu = PartsMenuScaffold.SparePartsMenu();
			ScrollMenuItem first = PartsMenuScaffold.Icon(menu, "Front1Group");
			ScrollMenuItem hidden = PartsMenuScaffold.Icon(menu, "Middle7Group");
			float firstX = first.transform.position.x;

			Host.Drag(0, PartsMenuScaffold.Screen(new Vector3(400, -200, 0)), PartsMenuScaffold.Screen(new Vector3(100, -200, 0)));
			Host.Run(2f);

			// Moved left past the strip's start, the first icon comes in again after the last.
			Assert.True(first.transform.position.x > firstX);
			Assert.False(first.collider.enabled);
			Assert.True(hidden.collider.enabled);
		}

		[Fact]
		public void PurchasedPartIsAddedToTheMenuOnTheNextEntry()
		{
			Garage garage;
			EnterSparePartsScene(out garage);
			Scaffold.GoToScene(garage, SceneManager.ACCESSORY_SCENE);

			// What the bonus catalogue does when a part is bought.
			Product[] products = Database.bonusKatalogData.GetCurrentProductData();
			Database.bonusKatalogData.SetItemToOwned(System.Array.FindIndex(products, p => p.prefabPartName == "Front4Group"));
			Settings.gameController.ThrowGameEvent(GameEvent.UpdateInventoryItems);
			PartsMenuScaffold.EnterScene(garage, SceneManager.SPARE_PARTS_SCENE);

			List<string> names = PartsMenuScaffold.IconNames(PartsMenuScaffold.SparePartsMenu());
			Assert.Equal(InventoryManager.GetSortedOwnedSparePartsList(), names);
			Assert.Equal(19, names.Count);
			Assert.Equal("Front4Group", names[18]);
		}
	}
}
