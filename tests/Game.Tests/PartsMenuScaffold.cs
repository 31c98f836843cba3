using System.Collections.Generic;
using EngineHost;
using UnityEngine;
using ZENVEFEN;

namespace Game.Tests
{
	/// <summary>
	/// What the SpareParts and Accessory scenes hold for the parts and add-on menus: the menu
	/// prefabs (InventoryScrollMenu with Items and the scroll graphics), the menu icons (exSprite,
	/// renderer, collider) and the add-on prefabs; the scene logics sit on _GameController.
	///
	/// Layout: the strip's items at y = -180, z = -80, in front of the car and above the
	/// navigator menu; the scroll area is the band y = -280..-120 across the screen, and a part
	/// dropped above MENU_TOP_Y = -100 goes on the car.
	/// </summary>
	public static class PartsMenuScaffold
	{
		public static readonly Vector3 MENU_POSITION = new Vector3(0, -230, -80);
		public static readonly Rect SCROLL_AREA = Area(new Vector2(0, -200), 1000, 160);

		/// <summary>Rolling the strip in after entering takes a second.</summary>
		public const float ROLL_IN = 1.2f;

		/// <summary>
		/// The garage with the car, menu and add-on prefabs and both scene logics, a customer's
		/// car let in: ready to go to the SpareParts or Accessory scene.
		/// </summary>
		public static Car LoadGarageWithCar(out Garage garage)
		{
			RegisterMenuPrefabs();
			garage = Scaffold.LoadGarage();
			garage.gameController.gameObject.AddComponent<SparePartsSceneLogic>();
			garage.gameController.gameObject.AddComponent<AccessorySceneLogic>();
			Host.Frames(2);
			return Scaffold.LetCustomerIn(garage);
		}

		/// <summary>Goes to the scene and waits until its menu has rolled in.</summary>
		public static void EnterScene(Garage garage, string sceneName)
		{
			Scaffold.GoToScene(garage, sceneName);
			Host.Run(ROLL_IN);
		}

		private static Rect Area(Vector2 center, float width, float height)
		{
			Rect area = new Rect();
			area.width = width;
			area.height = height;
			area.center = center;
			return area;
		}

		public static void RegisterMenuPrefabs()
		{
			RegisterMenu("Inventory/MenuSpareParts");
			RegisterMenu("Inventory/MenuAddons");
			RegisterIcon("Inventory/MenuIconSparePart");
			RegisterIcon("Inventory/MenuIconAddOn");
			foreach (string path in InventoryManager.GetAllAddOnPaths())
			{
				GameObject addOn = Host.NewPrefab(path);
				Scaffold.AddBox(addOn, new Vector3(60, 60, 10));
				addOn.AddComponent<CarAddOn>();
			}
		}

		private static void RegisterMenu(string path)
		{
			GameObject menu = Host.NewPrefab(path);
			menu.transform.position = MENU_POSITION;
			Scaffold.Child(menu, "Items");
			GameObject graphics = Scaffold.Child(menu, "Graphics");
			ScrollMenuGraphicsManager graphicsManager = graphics.AddComponent<ScrollMenuGraphicsManager>();
			graphicsManager.barsGroup = Scaffold.Child(graphics, "Bars");
			graphicsManager.wheels = new Transform[] { Scaffold.Child(graphics, "Wheel").transform };
			menu.AddComponent<InventoryScrollMenu>().scrollArea = SCROLL_AREA;
		}

		private static void RegisterIcon(string path)
		{
			GameObject icon = Host.NewPrefab(path);
			icon.AddComponent<MeshRenderer>();
			Scaffold.AddBox(icon, new Vector3(100, 100, 10));
			// The icons' atlas is art: a blank one, whose sprite names are not found.
			exAtlas atlas = (exAtlas)Resources.Load("Inventory/MenuIcons", typeof(exAtlas));
			icon.AddComponent<exSprite>().SetSprite(atlas, -1, false);
		}

		/// <summary>
		/// The menu holding that type of item, wherever under the scenes it is (its scene's
		/// parent or, on a low-end system, the scenes parent itself), or null.
		/// </summary>
		public static InventoryScrollMenu Menu(InventoryItemType type)
		{
			return FindMenu(SceneManager.scenesParent, type);
		}

		private static InventoryScrollMenu FindMenu(Transform parent, InventoryItemType type)
		{
			foreach (Transform child in parent)
			{
				InventoryScrollMenu menu = child.GetComponent<InventoryScrollMenu>();
				if (menu == null)
				{
					menu = FindMenu(child, type);
				}
				if (menu != null && menu.containsObjectsOfType == type)
				{
					return menu;
				}
			}
			return null;
		}

		public static InventoryScrollMenu SparePartsMenu()
		{
			return Menu(InventoryItemType.SparePart);
		}

		public static InventoryScrollMenu AddOnsMenu()
		{
			return Menu(InventoryItemType.Addon);
		}

		/// <summary>The menu's icons in menu order.</summary>
		public static List<ScrollMenuItem> Icons(InventoryScrollMenu menu)
		{
			List<ScrollMenuItem> icons = new List<ScrollMenuItem>();
			foreach (Transform child in menu.transform.Find("Items"))
			{
				ScrollMenuItem icon = child.GetComponent<ScrollMenuItem>();
				if (icon != null)
				{
					icons.Add(icon);
				}
			}
			return icons;
		}

		public static List<string> IconNames(InventoryScrollMenu menu)
		{
			return Icons(menu).ConvertAll(icon => icon.itemPrefabName);
		}

		public static ScrollMenuItem Icon(InventoryScrollMenu menu, string itemName)
		{
			return Icons(menu).Find(icon => icon.itemPrefabName == itemName);
		}

		/// <summary>
		/// Puts a finger on the icon and drags what it creates to that world point, then lets go.
		/// </summary>
		public static void DragFromMenu(InventoryScrollMenu menu, string itemName, Vector3 to)
		{
			Host.Drag(0, Scaffold.ScreenOf(Icon(menu, itemName).gameObject), Screen(to));
		}

		public static Vector2 Screen(Vector3 world)
		{
			Vector3 p = Camera.main.WorldToScreenPoint(world);
			return new Vector2(p.x, p.y);
		}
	}
}
