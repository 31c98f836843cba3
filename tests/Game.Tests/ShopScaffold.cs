using System.Collections.Generic;
using EngineHost;
using UnityEngine;
using ZENVEFEN;

namespace Game.Tests
{
	/// <summary>
	/// The objects and prefabs of the two shops that the prefab files would have held: the store
	/// with its five boxes and popup, the bonus catalogue book with its popup, arrows and back
	/// button, and the parts that they sell. Art is left out; a renderer gets a flat mesh only
	/// where the code adds a MeshCollider to it and a tap must reach it.
	///
	/// Layout (world units = screen pixels, exit scene at x = 0 once shown): the store's boxes in
	/// a row at y = 150, its popup in the middle in front of the fade plane with Yes and No below;
	/// the catalogue book opens in the middle, its arrows at the bottom corners, its back button
	/// at the top right; the book that opens it lies on the exit scene at the right.
	/// </summary>
	public static class ShopScaffold
	{
		/// <summary>The store's category boxes, in the order of Store.PlaceStoreItems.</summary>
		public static readonly string[] STORE_BOXES = { "Back", "Middle", "Front", "Wheel", "AddOn" };

		/// <summary>
		/// The store in the exit scene: its prefabs, the catalogue's prefabs, the garage, and the
		/// StoreSceneLogic on _SceneManager (where the scene held it); lets a car in (the
		/// navigator menu is lowered only then) and moves to the exit scene, which builds the
		/// store.
		/// </summary>
		public static Garage LoadExitScene()
		{
			RegisterStorePrefabs();
			RegisterBonusKatalogPrefabs();
			Garage garage = Scaffold.LoadGarage();
			RegisterExitSceneWithCatalogue();
			GameObject.Find(SceneManager.SCENE_MANAGER_NAME).AddComponent<StoreSceneLogic>();
			Scaffold.LetCustomerIn(garage);
			Scaffold.GoToScene(garage, SceneManager.EXIT_SCENE);
			return garage;
		}

		#region Store

		/// <summary>
		/// Store/Store (the Store with Box1..Box5), Store/Box1..5 (the cover: "inside" with a
		/// mesh and "Dark"), Store/PopUp (Yes, No, the price text), Store/Prislapp (price text),
		/// Store/StarBurst (particles), and the first two parts on sale of each box.
		/// </summary>
		public static void RegisterStorePrefabs()
		{
			GameObject store = Host.NewPrefab("Store/Store", "Store");
			store.transform.localPosition = new Vector3(0, 0, -300);
			for (int i = 0; i < STORE_BOXES.Length; i++)
			{
				Scaffold.Child(store, "Box" + (i + 1), new Vector3(100 + 130 * i, 150, 0));
			}
			store.AddComponent<Store>();

			for (int i = 1; i <= 5; i++)
			{
				GameObject box = Host.NewPrefab("Store/Box" + i);
				Quad(Scaffold.Child(box, "inside"), 110, 110);
				Scaffold.Child(box, "Dark", new Vector3(0, 0, -30)).AddComponent<MeshRenderer>();
			}

			GameObject popUp = Host.NewPrefab("Store/PopUp");
			Quad(Scaffold.Child(popUp, "Yes", new Vector3(-100, -150, 0)), 80, 80);
			Quad(Scaffold.Child(popUp, "No", new Vector3(100, -150, 0)), 80, 80);
			Scaffold.Child(popUp, "Price", new Vector3(0, -60, 0)).AddComponent<TextMesh>();

			Scaffold.Child(Host.NewPrefab("Store/Prislapp"), "Text").AddComponent<TextMesh>();
			Host.NewPrefab("Store/StarBurst").AddComponent<ParticleSystem>();

			foreach (string part in new[] { "Back4Group", "Middle4Group", "Front4Group", "Back10Group", "Middle10Group", "Front10Group" })
			{
				RegisterPart(part);
			}
			foreach (string wheel in new[] { "Wheel5", "Wheel2" })
			{
				RegisterWheel(wheel);
			}
			foreach (string addOn in new[] { "AddOn1", "AddOn23" })
			{
				RegisterPart(addOn);
			}
		}

		public static Store Store()
		{
			GameObject store = GameObject.Find("ExitScenePrefab/Store(Clone)");
			return store == null ? null : store.GetComponent<Store>();
		}

		/// <summary>The store's box of a category ("Back", ..., "AddOn").</summary>
		public static GameObject Box(string category)
		{
			return Store().transform.Find(category).gameObject;
		}

		/// <summary>The product on sale in a box, null when the box is empty.</summary>
		public static StoreProduct OnSale(string category)
		{
			return Box(category).GetComponentInChildren<StoreProduct>();
		}

		/// <summary>The popup that shows (a bought one is left fading beside the new one).</summary>
		public static StorePopup ShownPopup()
		{
			foreach (StorePopup popUp in Store().GetComponentsInChildren<StorePopup>())
			{
				if (popUp.transform.localScale != Vector3.zero)
				{
					return popUp;
				}
			}
			return null;
		}

		#endregion

		#region Bonus catalogue

		/// <summary>
		/// BonusKatalog/BonusKatalog (Background, PopUp with Yes/No/price, ArrowLeft/ArrowRight),
		/// BonusKatalog/PrisLapp, the back button, and the parts of the catalogue's second spread
		/// (products 30..59) that the tests buy.
		/// </summary>
		public static void RegisterBonusKatalogPrefabs()
		{
			GameObject book = Host.NewPrefab("BonusKatalog/BonusKatalog", "BonusKatalog");
			Scaffold.Child(book, "Background").AddComponent<MeshRenderer>();
			GameObject popUp = Scaffold.Child(book, "PopUp");
			Quad(Scaffold.Child(popUp, "Yes", new Vector3(-100, -150, 0)), 80, 80);
			Quad(Scaffold.Child(popUp, "No", new Vector3(100, -150, 0)), 80, 80);
			Scaffold.Child(popUp, "Price", new Vector3(0, -60, 0)).AddComponent<TextMesh>();
			Quad(Scaffold.Child(book, "ArrowLeft", new Vector3(-450, -300, -10)), 60, 60);
			Quad(Scaffold.Child(book, "ArrowRight", new Vector3(450, -300, -10)), 60, 60);

			// The tag's asset is named as the store's (Unity's Resources paths ignore case), the
			// name that BonusProduct.SetToOwned looks for.
			Scaffold.Child(Host.NewPrefab("BonusKatalog/PrisLapp", "Prislapp"), "Text").AddComponent<TextMesh>();

			GameObject backButton = Host.NewPrefab("backButton");
			backButton.transform.localPosition = new Vector3(450, 320, 0);
			Scaffold.AddBox(backButton, new Vector3(60, 60, 10));
			backButton.AddComponent<BackButton>();

			foreach (string part in new[] { "Back26Group", "Middle26Group", "Front26Group", "Back12Group", "Middle12Group", "Front12Group" })
			{
				RegisterPart(part);
			}
		}

		/// <summary>
		/// The book that opens the catalogue, on the right of the exit scene.
		/// </summary>
		public static void RegisterExitSceneWithCatalogue()
		{
			GameObject exitScene = (GameObject)Resources.Load("DynamicScenes/ExitScenePrefab");

			GameObject opener = Scaffold.Child(exitScene, "BonusKatalogBook", new Vector3(400, 250, -50));
			GameObject cover = Scaffold.Child(opener, "Cover");
			cover.AddComponent<MeshRenderer>();
			Scaffold.AddBox(cover, new Vector3(80, 60, 10));
			opener.AddComponent<BonusKatalogOpener>();
		}

		public static BonusKatalog Book()
		{
			GameObject book = GameObject.Find("BonusKatalog");
			return book == null ? null : book.GetComponent<BonusKatalog>();
		}

		/// <summary>The catalogue's shown copy of the product at that index.</summary>
		public static GameObject ShownProduct(int productIndex)
		{
			foreach (Transform child in Book().transform)
			{
				BonusProduct product = child.GetComponent<BonusProduct>();
				if (product != null && product.GetProductIndex() == productIndex)
				{
					return child.gameObject;
				}
			}
			return null;
		}

		#endregion

		#region Building blocks

		/// <summary>A part for sale: a prefab with its collider (CarParts/&lt;folder&gt;/name).</summary>
		private static void RegisterPart(string name)
		{
			string folder = name.Contains("Back") ? "Backs" : name.Contains("Middle") ? "Middles" : name.Contains("Front") ? "Fronts" : "AddOns";
			GameObject part = Host.NewPrefab("CarParts/" + folder + "/" + name);
			Scaffold.AddBox(part, new Vector3(180, 120, 10));
		}

		/// <summary>A wheel as the garage's: Wheel, sphere collider and Rubber1.</summary>
		public static void RegisterWheel(string name)
		{
			GameObject wheel = Host.NewPrefab("CarParts/Wheels/" + name);
			Scaffold.Child(wheel, "Rubber1");
			wheel.AddComponent<SphereCollider>().radius = 40;
			wheel.AddComponent<Wheel>();
		}

		/// <summary>A renderer with a flat w x h mesh, for the MeshCollider that the code adds.</summary>
		public static void Quad(GameObject target, float w, float h)
		{
			Mesh mesh = new Mesh();
			mesh.vertices = new Vector3[] {
				new Vector3(-w / 2, -h / 2, 0), new Vector3(-w / 2, h / 2, 0),
				new Vector3(w / 2, h / 2, 0), new Vector3(w / 2, -h / 2, 0) };
			mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
			target.AddComponent<MeshFilter>().mesh = mesh;
			target.AddComponent<MeshRenderer>();
		}

		/// <summary>Records the game events raised from now on.</summary>
		public static List<GameEvent> RecordGameEvents()
		{
			List<GameEvent> events = new List<GameEvent>();
			GameController.onGameEvent += delegate(GameEvent e) { events.Add(e); };
			return events;
		}

		#endregion
	}
}
