using System.Collections.Generic;
using EngineHost;
using UnityEngine;
using Xunit;
using ZENVEFEN;

namespace Game.Tests
{
	/// <summary>
	/// The store in the exit scene: parts bought with the game's hearts. The scene is the garage
	/// with a car let in (the navigator menu works only then), moved to the exit scene.
	/// </summary>
	public class StoreTests : GameTest
	{
		// The popup's pop-in and its one-second guard against taps that came through the box.
		const float POPUP_SHOWN = 1.5f;
		// The press, its release and the popup's hiding.
		const float BUTTON_PRESSED = 1f;
		// The box refills six seconds after a buy.
		const float BOX_REFILLED = 6.5f;

		static void OpenPopupFor(string category)
		{
			Tap(ShopScaffold.OnSale(category).gameObject);
			Host.Run(POPUP_SHOWN);
		}

		static void TapPopupButton(string name)
		{
			Tap(ShopScaffold.ShownPopup().transform.Find(name).gameObject);
			Host.Run(BUTTON_PRESSED);
		}

		[Fact]
		public void YesBuysThePartInABoxWithHearts()
		{
			ShopScaffold.LoadExitScene();
			Database.bonusKatalogData.SetHearts(12);
			List<GameEvent> events = ShopScaffold.RecordGameEvents();
			Assert.Equal("Back4Group", ShopScaffold.OnSale("Back").product.prefabPartName);

			OpenPopupFor("Back");
			TapPopupButton("Yes");

			Assert.Equal(7, Database.bonusKatalogData.GetHearts());
			Assert.Equal(7, PlayerPrefs.GetInt(Database.bonusKatalogData.BONUSKATALOG_MONEY_KEY));
			Assert.True(Database.bonusKatalogData.DoesPlayerOwnThisItem("Back4Group"));
			Assert.Contains("[Back4Group,5,True]", PlayerPrefs.GetString("BonusKatalogData"));
			Assert.Contains(GameEvent.UpdateInventoryItems, events);
			Assert.NotNull(GameObject.Find("StarBurst(Clone)"));

			// The next part stands on a round collider: it is sized by the 150 by 150 box that
			// replaces it, to the box's 59.
			Host.NewPrefab("CarParts/Backs/Back10Group").AddComponent<SphereCollider>().radius = 20;
			Host.Run(BOX_REFILLED);
			Assert.Equal("Back10Group", ShopScaffold.OnSale("Back").product.prefabPartName);
			Assert.Equal(59f / 150f, ShopScaffold.OnSale("Back").transform.localScale.x, 3);
		}

		[Fact]
		public void BoxIsDarkWhileItsPriceIsAboveTheHearts()
		{
			ShopScaffold.LoadExitScene();
			Renderer dark = ShopScaffold.Box("Back").transform.Find("Dark").renderer;
			Assert.False(dark.enabled);

			// The box looks at the hearts again about once a second.
			Database.bonusKatalogData.SetHearts(4);
			Host.Run(1.1f);
			Assert.True(dark.enabled);

			Database.bonusKatalogData.SetHearts(5);
			Host.Run(1.1f);
			Assert.False(dark.enabled);
		}

		[Fact]
		public void YesNeedsAtLeastThePriceInHearts()
		{
			ShopScaffold.LoadExitScene();
			Database.bonusKatalogData.SetHearts(4);
			List<GameEvent> events = ShopScaffold.RecordGameEvents();

			OpenPopupFor("Back");
			TapPopupButton("Yes");

			Assert.Null(ShopScaffold.ShownPopup());
			Assert.Equal(4, Database.bonusKatalogData.GetHearts());
			Assert.False(Database.bonusKatalogData.DoesPlayerOwnThisItem("Back4Group"));
			Assert.DoesNotContain(GameEvent.UpdateInventoryItems, events);
			Assert.Equal("Back4Group", ShopScaffold.OnSale("Back").product.prefabPartName);

			Database.bonusKatalogData.SetHearts(5);
			OpenPopupFor("Back");
			TapPopupButton("Yes");

			Assert.Equal(0, Database.bonusKatalogData.GetHearts());
			Assert.True(Database.bonusKatalogData.DoesPlayerOwnThisItem("Back4Group"));
		}

		[Fact]
		public void NoClosesThePopupAndBuysNothing()
		{
			ShopScaffold.LoadExitScene();
			int hearts = Database.bonusKatalogData.GetHearts();

			OpenPopupFor("Wheel");
			Assert.NotNull(ShopScaffold.ShownPopup());
			List<GameEvent> events = ShopScaffold.RecordGameEvents();
			TapPopupButton("No");

			Assert.Null(ShopScaffold.ShownPopup());
			Assert.Single(events, GameEvent.ShowStoreRewardEnded);
			Assert.Equal(hearts, Database.bonusKatalogData.GetHearts());
			Assert.False(Database.bonusKatalogData.DoesPlayerOwnThisItem("Wheel5"));
			Assert.Equal("Wheel5", ShopScaffold.OnSale("Wheel").product.prefabPartName);
		}

		[Fact]
		public void BoughtPartAndHeartsAreKeptAcrossARestart()
		{
			ShopScaffold.LoadExitScene();
			Database.bonusKatalogData.SetHearts(30);
			OpenPopupFor("AddOn");
			TapPopupButton("Yes");

			Restart();
			ShopScaffold.LoadExitScene();

			Assert.Equal(25, Database.bonusKatalogData.GetHearts());
			Assert.True(Database.bonusKatalogData.DoesPlayerOwnThisItem("AddOn1"));
			Assert.Equal("AddOn23", ShopScaffold.OnSale("AddOn").product.prefabPartName);
		}

		[Fact]
		public void BoxOfACategoryAllOwnedStaysEmpty()
		{
			ShopScaffold.LoadExitScene();
			Product[] products = Database.bonusKatalogData.GetCurrentProductData();
			for (int i = 0; i < products.Length; i++)
			{
				if (products[i].prefabPartName.Contains("Wheel"))
					Database.bonusKatalogData.SetItemToOwned(i);
			}

			Restart();
			ShopScaffold.LoadExitScene();

			Assert.Null(ShopScaffold.OnSale("Wheel"));
			Assert.NotNull(ShopScaffold.OnSale("AddOn"));
		}
	}
}
