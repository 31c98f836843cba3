using System.Collections.Generic;
using EngineHost;
using UnityEngine;
using Xunit;
using ZENVEFEN;

namespace Game.Tests
{
	/// <summary>
	/// The bonus catalogue, opened from the book in the exit scene: products bought with the
	/// game's hearts page by page. Products 0..23 are owned from the start, so the first spread
	/// sells 24..29 and the second (pages 2 and 3) 30..59.
	/// </summary>
	public class BonusKatalogTests : GameTest
	{
		// The book moves in and grows (1.337 s), then its background (0.337 s) and back button.
		const float BOOK_OPENED = 2.5f;
		// A button's press and release tweens (0.337 s each), then the popup hides.
		const float BUTTON_PRESSED = 1.2f;
		// The popup's pop-in.
		const float POPUP_SHOWN = 0.5f;
		// Background shrinks (0.337 s), then the book (1.337 s).
		const float BOOK_CLOSED = 2.5f;

		// Back26Group, the first product of the second spread, for 10 hearts.
		const int PRODUCT = 30;

		static void OpenBookAtSecondSpread()
		{
			Tap(GameObject.Find("ExitScenePrefab/BonusKatalogBook/Cover"));
			Host.Run(BOOK_OPENED);
			Tap(ShopScaffold.Book().transform.Find("ArrowRight").gameObject);
			Host.Run(BUTTON_PRESSED);
		}

		static void TapProduct(int productIndex)
		{
			Tap(ShopScaffold.ShownProduct(productIndex));
			Host.Run(POPUP_SHOWN);
		}

		static void TapPopupButton(string name)
		{
			Tap(PopUp().Find(name).gameObject);
			Host.Run(BUTTON_PRESSED);
		}

		static Transform PopUp()
		{
			return ShopScaffold.Book().transform.Find("PopUp");
		}

		static void Buy(int productIndex)
		{
			TapProduct(productIndex);
			TapPopupButton("Yes");
		}

		[Fact]
		public void YesBuysACatalogueProductWithHearts()
		{
			ShopScaffold.LoadExitScene();
			Database.bonusKatalogData.SetHearts(25);
			List<GameEvent> events = ShopScaffold.RecordGameEvents();
			// The next product stands on a round collider: it is sized by the 150 by 150 box that
			// replaces it, to the page's 100.
			Host.NewPrefab("CarParts/Middles/Middle26Group").AddComponent<SphereCollider>().radius = 20;

			OpenBookAtSecondSpread();
			Assert.Equal(2, ShopScaffold.Book().GetCurrentPage());
			Assert.Equal(100f / 150f, ShopScaffold.ShownProduct(PRODUCT + 1).transform.localScale.x, 3);
			TapProduct(PRODUCT);
			TapPopupButton("Yes");

			Assert.Equal(15, Database.bonusKatalogData.GetHearts());
			Assert.Equal(15, PlayerPrefs.GetInt(Database.bonusKatalogData.BONUSKATALOG_MONEY_KEY));
			Assert.True(Database.bonusKatalogData.DoesPlayerOwnThisItem(PRODUCT));
			Assert.Contains("[Back26Group,10,True]", PlayerPrefs.GetString("BonusKatalogData"));
			Assert.Contains(GameEvent.UpdateInventoryItems, events);
			Assert.Null(ShopScaffold.ShownProduct(PRODUCT));

			Tap(GameObject.Find("backButton(Clone)"));
			Host.Run(BOOK_CLOSED);

			Assert.Null(ShopScaffold.Book());
		}

		[Fact]
		public void AnOwnedWheelOnASpreadLeavesTheWheelsAfterItToBuy()
		{
			ShopScaffold.LoadExitScene();
			Database.bonusKatalogData.SetHearts(40);
			// Pages 4 and 5 hold products 60..89: Wheel19 (72) is owned from the start and stands
			// on its sphere collider; Wheel5 (76, 5 hearts) comes after it.
			ShopScaffold.RegisterWheel("Wheel19");
			const int WHEEL5 = 76;

			OpenBookAtSecondSpread();
			Tap(ShopScaffold.Book().transform.Find("ArrowRight").gameObject);
			Host.Run(BUTTON_PRESSED);
			Assert.Equal(4, ShopScaffold.Book().GetCurrentPage());
			Buy(WHEEL5);

			Assert.True(Database.bonusKatalogData.DoesPlayerOwnThisItem(WHEEL5));
			Assert.Equal(35, Database.bonusKatalogData.GetHearts());
		}

		[Fact]
		public void YesWithTooFewHeartsOrNoBuysNothing()
		{
			ShopScaffold.LoadExitScene();
			Database.bonusKatalogData.SetHearts(9);
			OpenBookAtSecondSpread();

			TapProduct(PRODUCT);
			TapPopupButton("Yes");
			Assert.Equal(Vector3.zero, PopUp().localScale);

			TapProduct(PRODUCT);
			TapPopupButton("No");
			Assert.Equal(Vector3.zero, PopUp().localScale);

			Assert.Equal(9, Database.bonusKatalogData.GetHearts());
			Assert.False(Database.bonusKatalogData.DoesPlayerOwnThisItem(PRODUCT));
			Assert.NotNull(ShopScaffold.ShownProduct(PRODUCT));
		}

		[Fact]
		public void OwnedProductOpensNoPopup()
		{
			ShopScaffold.LoadExitScene();
			Database.bonusKatalogData.SetHearts(25);
			OpenBookAtSecondSpread();
			Buy(PRODUCT);

			Tap(ShopScaffold.Book().transform.Find("Back26Group(Clone)").gameObject);
			Host.Run(POPUP_SHOWN);

			Assert.Equal(Vector3.zero, PopUp().localScale);
			Assert.Equal(15, Database.bonusKatalogData.GetHearts());
		}

		[Fact]
		public void EveryThirdBuyUnlocksTheNextLockedProduct()
		{
			ShopScaffold.LoadExitScene();
			Database.bonusKatalogData.SetHearts(100);
			// Middle3Group, 25 hearts. Availability is not saved (every product loads available),
			// so the lock is set in memory, as the game's own unlocking keeps it.
			const int LOCKED = 40;
			Database.bonusKatalogData.GetCurrentProductData()[LOCKED].available = false;
			OpenBookAtSecondSpread();

			// A locked product shows no price and no Yes.
			TapProduct(LOCKED);
			Assert.Equal("????", PopUp().GetComponentInChildren<TextMesh>().text);
			TapPopupButton("Yes");
			Assert.False(Database.bonusKatalogData.DoesPlayerOwnThisItem(LOCKED));
			TapPopupButton("No");

			Buy(PRODUCT);
			Buy(PRODUCT + 1);
			Assert.False(Database.bonusKatalogData.GetCurrentProductData()[LOCKED].available);
			Buy(PRODUCT + 2);

			Assert.True(Database.bonusKatalogData.GetCurrentProductData()[LOCKED].available);
			Assert.Equal("25", ShopScaffold.ShownProduct(LOCKED).GetComponentInChildren<TextMesh>().text);
			Assert.Equal(70, Database.bonusKatalogData.GetHearts());
		}

		[Fact]
		public void BoughtProductAndHeartsAreKeptAcrossARestart()
		{
			ShopScaffold.LoadExitScene();
			Database.bonusKatalogData.SetHearts(25);
			OpenBookAtSecondSpread();
			Buy(PRODUCT);

			Restart();
			ShopScaffold.LoadExitScene();
			OpenBookAtSecondSpread();

			Assert.Equal(15, Database.bonusKatalogData.GetHearts());
			Assert.Null(ShopScaffold.ShownProduct(PRODUCT));
			Assert.NotNull(ShopScaffold.ShownProduct(PRODUCT + 1));
		}
	}
}
