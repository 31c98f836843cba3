/*
 * Shows owned inventory items of one type as a horizontal strip of icons that a single finger can
 * scroll, with the strip wrapping around. InitMenu runs once: it creates StartPoint and EndPoint
 * marker objects, builds one icon per owned item through PreloadMenuItems, lays the icons out left
 * to right under the Items group and starts RollInRoutine, which slides the group in from the
 * right. InitMenu reads itemsGroup, so Start must run before it. Touch callbacks feed per-event x
 * deltas to Scroll, which moves each icon and wraps it between the two markers. On release,
 * AfterScrollRoutine keeps scrolling with decaying speed. An UpdateInventoryItems event only sets
 * checkForNewContent; OnEnteredScene merges the new icons in later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ZENVEFEN
{

	public class InventoryScrollMenu : TouchHandler {
	
		/// <summary>
		/// Compared with points from ScreenToWorldPoint, so these are world units; its width
		/// becomes scrollAreaLength and its x range decides which icons are shown.
		/// </summary>
		public Rect scrollArea;				// define area on screen where scrolling is possible
		public InventoryItemType containsObjectsOfType;

		/// <summary>
		/// Static, so every menu instance shares it, and it holds the value from the most recent
		/// InitMenu.
		/// </summary>
		public static float MENU_TOP_Y;
		/// <summary>
		/// Passed to SetSizeAndPosition, which adds it before each icon's half-width, so it is the
		/// gap between neighbouring icon bounds.
		/// </summary>
		private float itemSpacing = 60;		// So is the space between this menu item and last

		/// <summary>
		/// Finger that started the current drag; moves and ends from any other finger are ignored
		/// until this drag ends.
		/// </summary>
		private int fingerID;
		
		// scroll
		private bool scrolling;
		/// <summary>
		/// True while RollInRoutine runs, so ForceStopScroll knows it must snap the group to
		/// targetPos and reparent the markers itself.
		/// </summary>
		private bool rollIn;
		private float targetPos;			// to animate roll in
		
		// graphics
		private Transform itemsGroup;
		/// <summary>
		/// Moved in step with the icons on every scroll and roll-in frame.
		/// </summary>
		private ScrollMenuGraphicsManager graphicsManager;
		
		// scrolling
		private float menuLength;
		private float scrollAreaLength;
		/// <summary>
		/// During layout and roll-in the markers are children of itemsGroup and move with it.
		/// Afterwards they are children of the menu's own transform, so they stay still while
		/// Scroll moves the icons and serve as the wrap bounds.
		/// </summary>
		private GameObject menuStartPoint;
		private GameObject menuEndPoint;
		/// <summary>
		/// Kept in the same order as the sorted owned list, which AddNewOwnedItems relies on when
		/// it merges.
		/// </summary>
		private ScrollMenuItem[] menuItems;

		// misc
		private bool inited = false;				// only do this code once
		private bool checkForNewContent = false;	// flag to check for new content after sales
		
		// cached vars
		private float currentScrollSpeed;
		/// <summary>
		/// World x of the previous touch sample; each speed is the difference from it, per touch
		/// event rather than per second.
		/// </summary>
		private float lastTouchPosition;
	//------------------------------------------------------------------------

		protected override void Start()
		{
			// Computed once here, so later changes to scrollArea's width are not reflected.
			scrollAreaLength = scrollArea.xMax - scrollArea.xMin;
			gameObject.name = "ScrollMenu";
			graphicsManager = GetComponentInChildren<ScrollMenuGraphicsManager>();
			// The child named "Items" holds every icon, and InitMenu and UpdateItemPositioning
			// read it.
			itemsGroup = UnityExtension.GetChildByName(gameObject, "Items").transform;
			// Removed again in OnDestroy so the static event never calls a destroyed menu.
			GameController.onGameEvent += OnGameEvent;

			EnableListener();                                      
			print ("scrolling area xmax: " + scrollArea.xMax);
		}

		public void DisableLogic()
		{
			DisableListener();
		}
		
		public void EnableLogic()
		{
			EnableListener();
		}

		public void OnEnteredScene()
		{
			// The flag is set only by OnGameEvent when the owned list grew; merging waits until
			// the menu is entered again.
			if(checkForNewContent)
			{
				switch(containsObjectsOfType)
				{
				case InventoryItemType.SparePart:
					AddNewOwnedItems(InventoryManager.GetSortedOwnedSparePartsList(), "Inventory/MenuIconSparePart");
					break;
				case InventoryItemType.Addon:
					AddNewOwnedItems(InventoryManager.GetSortedOwnedAddonsList(), "Inventory/MenuIconAddOn");
					break;
				case InventoryItemType.Wheel:
					AddNewOwnedItems(InventoryManager.GetSortedOwnedWheelsList(), "Inventory/MenuIconWheel");
					break;
				}
				
				checkForNewContent = false;
			}

			// Re-enables input even when nothing was merged, undoing DisableLogic or
			// ForceStopScroll.
			EnableListener();
		}

		// only preload the items - for animation, call InitMenu
		public void PreloadMenuItems(InventoryItemType itemType)
		{
			// Stored so that OnGameEvent, OnEnteredScene and each icon's GetResourcePath all use
			// the same list. A type matching no branch leaves menuItems untouched.
			containsObjectsOfType = itemType;
			GameObject prefab;
			if(itemType == InventoryItemType.SparePart)
			{
				prefab = Resources.Load("Inventory/MenuIconSparePart") as GameObject;
				CreateIconsForOwnedItems(InventoryManager.GetSortedOwnedSparePartsList(), prefab);
			}
			else if(itemType == InventoryItemType.Addon)
			{
				prefab = Resources.Load("Inventory/MenuIconAddOn") as GameObject;
				CreateIconsForOwnedItems(InventoryManager.GetSortedOwnedAddonsList(), prefab);
			}
			else if(itemType == InventoryItemType.Wheel)
			{
				prefab = Resources.Load("Inventory/MenuIconWheel") as GameObject;
				CreateIconsForOwnedItems(InventoryManager.GetSortedOwnedWheelsList(), prefab);
			}
		}

		/// <summary>
		/// Destroys any earlier icons, then clones the prefab once per item name. The new icons are
		/// neither positioned nor parented here; the caller lays them out.
		/// </summary>
		private void CreateIconsForOwnedItems(List <string> itemList, GameObject itemPrefab)
		{
			if (menuItems != null)
			{
				if (menuItems.Length > 0)
				{
					for (int i = 0; i < menuItems.Length; i++)
					{
						Destroy(menuItems[i].gameObject);
					}
				}
			}
			
			menuItems = new ScrollMenuItem[itemList.Count];
			for(int i = 0; i < itemList.Count; i++)
			{
				GameObject o = (GameObject)Instantiate(itemPrefab);
				menuItems[i] = o.AddComponent <ScrollMenuItem>();
				menuItems[i].menu = this;
				menuItems[i].itemPrefabName = itemList[i];
			}
		}

		private void AddNewOwnedItems(List <string> itemList, string itemPrefabPath)
		{
			// Merges the old icons into the longer sorted list by walking both lists in step. For
			// example, old [A, C] and new [A, B, C]: A matches and is kept, B does not match C so
			// it gets a new icon, and C then matches and is kept.
			if (itemList.Count != menuItems.Length)
			{
				ScrollMenuItem[] updatedList = new ScrollMenuItem[itemList.Count];
				int k = 0, j=0;
				foreach (string itemName in itemList)
				{
					if (k < menuItems.Length && 
					    menuItems[k].itemPrefabName == itemName)
					{
						updatedList[j] = menuItems[k];
						k++;
						j++;
					}
					else
					{
						// The prefab is loaded again for each new icon, and the icon is named from
						// the list entry so SetSizeAndPosition can pick its sprite.
						GameObject o = Instantiate(Resources.Load(itemPrefabPath)) as GameObject;
						updatedList[j] = o.AddComponent <ScrollMenuItem>();
						updatedList[j].menu = this;
						updatedList[j].itemPrefabName = itemName;
						j++;
					}
				}
				
				menuItems = updatedList;
				// Lays the merged icons out again and plays the roll-in so the strip comes in from
				// the right.
				UpdateItemPositioning();
				StartCoroutine("RollInRoutine");
			}
		}

		/// <summary>
		/// Clones children of a scene object found by name instead of loading prefabs; if no such
		/// object exists, menuItems is left unchanged.
		/// </summary>
		private void CollectItemsFromGroup(string groupName, List <string> itemList)
		{
			GameObject parent = GameObject.Find(groupName);
			if (parent != null)
			{
				menuItems = new ScrollMenuItem[itemList.Count];
				for(int i = 0; i < itemList.Count; i++)
				{
					GameObject o = (GameObject)Instantiate(parent.GetChildByName(itemList[i]));
					menuItems[i] = o.AddComponent <ScrollMenuItem>();
					menuItems[i].menu = this;
				}
			}
		}
		
		private void CollectNewItemsFromGroup(string groupName, List <string> itemList)
		{
			if (itemList.Count != menuItems.Length)
			{
				GameObject parent = GameObject.Find(groupName);
				if (parent != null)
				{
					ScrollMenuItem[] updatedList = new ScrollMenuItem[itemList.Count];
					int k = 0, j=0;
					foreach (string itemName in itemList)
					{
						if (k < menuItems.Length && 
					    	menuItems[k].name == itemName)
						{
							updatedList[j] = menuItems[k];
							k++;
							j++;
						}
						else
						{
							GameObject o = (GameObject)Instantiate(parent.GetChildByName(itemName));
							updatedList[j] = o.AddComponent <ScrollMenuItem>();
							updatedList[j].menu = this;
							j++;
						}
					}
					
					menuItems = updatedList;
					UpdateItemPositioning();
				}
			}
		}
		
		// Get items in line
		private void UpdateItemPositioning()
		{
			// start positioning behind the starting point, so (after collider pushing start point transform
			// earlier) when the scolling begins it goes in from the right side (seamless)
			float itemPosX = 0;
			float itemPosY = itemsGroup.position.y;
			float itemPosZ = itemsGroup.position.z;
			// The markers are detached first so that moving itemsGroup to x 0 does not carry them
			// along. The start marker is then placed at the group's new origin.
			menuStartPoint.transform.parent = null;
			menuEndPoint.transform.parent = null;
			itemsGroup.position = new Vector3(itemPosX, itemPosY, itemPosZ);
			menuStartPoint.transform.position = new Vector3(itemPosX, itemPosY, itemPosZ);
		
			for(int i = 0; i < menuItems.Length; i ++)
			{
				// Each icon is detached while SetSizeAndPosition sets its world position, then
				// reattached so the group carries it during roll-in.
				menuItems[i].transform.parent = null;
				itemPosX = menuItems[i].SetSizeAndPosition(itemPosX, itemPosY, itemPosZ, itemSpacing);
				menuItems[i].transform.parent = itemsGroup;
				// Every icon starts hidden; UpdateItemVisibility during roll-in shows the ones
				// that reach scrollArea.
				menuItems[i].Show(false);
			}
			
			menuEndPoint.transform.position = new Vector3(itemPosX, itemPosY, itemPosZ);
			menuLength = GetMenuLength();
			// The markers are reattached so the roll-in moves them together with the icons.
			menuStartPoint.transform.parent = itemsGroup;
			menuEndPoint.transform.parent = itemsGroup;
		}
		
		public void OnGameEvent(GameEvent gameEvent)
		{
			// This handler only decides whether a rebuild is needed; the rebuild itself happens in
			// OnEnteredScene.
			if (gameEvent == GameEvent.UpdateInventoryItems)
			{
				List <string> items = null;
				switch (containsObjectsOfType)
				{
				case InventoryItemType.Addon:
					items = InventoryManager.GetSortedOwnedAddonsList();
					break;
				case InventoryItemType.SparePart:
					items = InventoryManager.GetSortedOwnedSparePartsList();
					break;
				case InventoryItemType.Wheel:
					items = InventoryManager.GetSortedOwnedWheelsList();
					break;
				}
				
				if (items != null && menuItems != null)
				{
					// Only growth sets the flag; an equal or shorter list leaves the icons as they
					// are.
					if (items.Count > menuItems.Length)
					{
						checkForNewContent = true;
					}
				}
				
				// reset icons after showing in the inventory
				if (checkForNewContent)
				{
					for(int i = 0; i < menuItems.Length; i ++)
					{
						menuItems[i].Show(false);
					}
				}
			}
		}
		
		// Initial setting of the menu
		public void InitMenu()
		{

			// Runs once; later refreshes go through OnEnteredScene and AddNewOwnedItems.
			if (!inited)
			{
				// start positioning behind the starting point, so (after collider pushing start point transform
				// earlier) when the scolling begins it goes in from the right side (seamless)
				float itemPosX = 0;
				float itemPosY = itemsGroup.position.y;
				float itemPosZ = itemsGroup.position.z;
				menuStartPoint = new GameObject("StartPoint");
				menuStartPoint.transform.position = new Vector3(itemPosX, itemPosY, itemPosZ);
				menuStartPoint.transform.parent = itemsGroup;

				PreloadMenuItems(containsObjectsOfType);
			
				for(int i = 0; i < menuItems.Length; i ++)
				{
					// Each call returns the right edge of the icon it placed, so after the loop
					// itemPosX is the right edge of the last icon, where EndPoint is put.
					itemPosX = menuItems[i].SetSizeAndPosition(itemPosX, itemPosY, itemPosZ, itemSpacing);
					menuItems[i].transform.parent = itemsGroup;
					menuItems[i].Show(false);
				}
				
				menuEndPoint = new GameObject("EndPoint");
				menuEndPoint.transform.position = new Vector3(itemPosX, itemPosY, itemPosZ);
				menuEndPoint.transform.parent = itemsGroup;
				// The start marker sits at x 0 and the end marker at the last right edge, so this
				// is the total strip width including the gap before each icon.
				menuLength = GetMenuLength();
			
				inited = true;

				// set this as a constant as a default, resetting it in every frame could to weird stuff
				MENU_TOP_Y = transform.position.y + 130;
				
				// Input is switched back on by the coroutine once the animation ends.
				StartCoroutine("RollInRoutine");
			}
		}
		
		private IEnumerator RollInRoutine()
		{
			// Set first so that ForceStopScroll can interrupt the animation at any frame.
			rollIn = true;
			float elapsedTime = 0.0f;
			// Target is the current position minus half the scroll area, computed before the shift
			// below. Example: area 800 wide, group at 0, so it starts at 400 and ends at -400.
			targetPos = itemsGroup.position.x - scrollAreaLength/2;
			
				// start it totally out of the screen so it goes "in" and over the car
			itemsGroup.Translate(Vector3.right * scrollAreaLength/2);
			float startPos = itemsGroup.position.x;
			// refresh before the animation to avoid jerking
			graphicsManager.Refresh();
			
			// Lasts one second of Time.smoothDeltaTime. The first frame uses time 0, because the
			// increment comes after the yield.
			while(elapsedTime < 1.0f)
			{
				float newX = EaseOutCubic(elapsedTime, startPos, targetPos, 1.0f);
				Vector3 lastPos = itemsGroup.position;
				itemsGroup.position = new Vector3(newX, itemsGroup.position.y, itemsGroup.position.z);
				// Passes only this frame's delta, so the wheels and bars move by exactly as much
				// as the icons.
				graphicsManager.Scroll(newX - lastPos.x);
				UpdateItemVisibility();
				
				yield return null;
				elapsedTime += Time.smoothDeltaTime;
			}

			// The loop stops before time reaches exactly 1, so the final position is set directly.
			itemsGroup.position = new Vector3(targetPos, itemsGroup.position.y, itemsGroup.position.z);
			// From here on the markers stay still while icons move, making them the fixed wrap
			// bounds for Scroll.
			menuStartPoint.transform.parent = transform;
			menuEndPoint.transform.parent = transform;
			rollIn = false;
			EnableListener();
		}
		
		/// <summary>
		/// Cubic ease-out: the value starts fast and slows toward end. Example with start 400, end
		/// -400 and half the duration gone: t becomes -0.5, its cube is -0.125, plus 1 gives 0.875,
		/// and -800 × 0.875 + 400 = -300, so 87.5% of the way is covered.
		/// </summary>
		private float EaseOutCubic(float currentTime, float start, float end, float duration)
		{
			currentTime /= duration;
			currentTime--;
			end -= start;
			return end * (currentTime * currentTime * currentTime + 1) + start;
		}

		private float GetMenuLength()
		{
			return Mathf.Abs(menuEndPoint.transform.position.x - 
				menuStartPoint.transform.position.x);
		}
		
		/// <summary>
		/// Stops the drag, the inertia and input. If a roll-in is running, it jumps to the state
		/// RollInRoutine would end in, but input stays off until EnableLogic or OnEnteredScene.
		/// </summary>
		public void ForceStopScroll()
		{
			scrolling = false;
			StopCoroutine("AfterScrollRoutine");
			DisableListener();
			
			if (rollIn)
			{
				StopCoroutine("RollInRoutine");
				itemsGroup.position = new Vector3(targetPos, itemsGroup.position.y, itemsGroup.position.z);
				UpdateItemVisibility();
				menuStartPoint.transform.parent = transform;
				menuEndPoint.transform.parent = transform;
				rollIn = false;
			}
		}

		protected override void OnBeganTouch (GenericTouch touch, int fingerId)
		{
			// A second finger cannot take over while a drag is active, and a touch outside
			// scrollArea starts nothing.
			if (!scrolling && HitScrollBar(touch))
			{
				scrolling = true;
				fingerID = touch.fingerId;
				StopCoroutine("AfterScrollRoutine");
				// Seeds the previous sample so that the first move's delta is measured from where
				// the finger went down.
				lastTouchPosition = Camera.main.ScreenToWorldPoint(touch.position).x;
				currentScrollSpeed = 0.0f;
			}
		}

		protected override void OnMovedTouch (GenericTouch touch, int fingerId)
		{
			if (scrolling)
			{
				if (touch.fingerId == fingerID)
				{
					if (HitScrollBar(touch))
					{
						Scroll(GetScrollSpeed(touch.position));
					}
					else 
					{
						// Leaving the area ends the drag with the last delta, so the strip keeps
						// gliding as if the finger had been lifted there.
						EndScroll(currentScrollSpeed);
					}
				}
			}
		}

		protected override void OnEndedTouch (GenericTouch touch, int fingerId)
		{
			if (scrolling)
			{
				if (touch.fingerId == fingerID)
				{
					EndScroll(currentScrollSpeed);
				}
			}
		}
		
		/// <summary>
		/// The speed is the world x distance since the previous touch event, not since the last
		/// frame. Example: last sample 100, now 112 gives 12, so every icon moves 12 units.
		/// </summary>
		private float GetScrollSpeed(Vector3 touchPosition)
		{
			touchPosition = Camera.main.ScreenToWorldPoint(touchPosition);
			
			currentScrollSpeed = touchPosition.x - lastTouchPosition;
			lastTouchPosition = touchPosition.x;
			
			return currentScrollSpeed;
		}

		private void Scroll(float scrollSpeed)
		{
			// A strip no wider than the area never scrolls, so short menus stay put.
			if (menuLength > scrollAreaLength)
			{
				float menuRight = menuEndPoint.transform.position.x;
				float menuLeft = menuStartPoint.transform.position.x;
				float floatDiff;
				foreach(ScrollMenuItem item in menuItems)
				{
					item.transform.position = new Vector3(item.transform.position.x + scrollSpeed, 
						item.transform.position.y, item.transform.position.z);

					// An icon pushed past one marker reappears the same distance inside the other.
					// Example: left 0, right 500, icon at 490 moved by 20 reaches 510, which is 10
					// over, so it is placed at 10.
					if (item.transform.position.x > menuRight)
					{
						floatDiff = item.transform.position.x - menuRight;
						item.transform.position = 
							new Vector3((menuLeft + floatDiff), item.transform.position.y, 
								item.transform.position.z);
					}
					else if (item.transform.position.x < menuLeft)
					{
						floatDiff = menuLeft - item.transform.position.x;
						item.transform.position = 
							new Vector3((menuRight - floatDiff), item.transform.position.y, 
								item.transform.position.z);
					}
				}
				
				// The decoration gets the unclamped delta, and ScrollMenuGraphicsManager limits it
				// itself.
				graphicsManager.Scroll(scrollSpeed);
				UpdateItemVisibility();
			}
		}

		private void UpdateItemVisibility()
		{
			// turn icons off and on based on the icon size
			float maxIconSize = ScrollMenuItem.GetMaxItemSize() / 2.0f;
			
			foreach (ScrollMenuItem item in menuItems)
			{
				if (item.transform.position.x < scrollArea.xMin - maxIconSize || 
					item.transform.position.x > scrollArea.xMax)
				{
					item.Show(false);
				}
				else
				{
					item.Show(true);
				}
			}
		}

		/// <summary>
		/// Public because ScrollMenuItem calls it with 0 on a tap. With 0 the coroutine ends on its
		/// first check, so the strip stops dead.
		/// </summary>
		public void EndScroll(float scrollSpeed)
		{
			scrolling = false;
			if(menuLength > scrollAreaLength)
			{
				StartCoroutine("AfterScrollRoutine", scrollSpeed);
			}
		}

		private IEnumerator AfterScrollRoutine(float scrollSpeed)
		{
			// Speed drops 5% per frame until it is at most 0.1. Example: 12 takes 94 frames, since
			// 12 × 0.95^94 is just under 0.1. The glide is therefore counted in frames and not in
			// time.
			while(Mathf.Abs(scrollSpeed) > 0.1f)
			{
				Scroll(scrollSpeed);
				scrollSpeed *= 0.95f;
	
				yield return null;
			}
		}
		
		private bool HitScrollBar(GenericTouch touch)
		{
			Vector3 p = Camera.main.ScreenToWorldPoint(touch.position);

			// Rect.Contains with a Vector3 tests only x and y, so the camera-space depth does not
			// matter.
			if(scrollArea.Contains(p))
			{
				return true;
			}
			
			return false;
		}
		
		public bool IsInited()
		{
			return inited;
		}

		/// <summary>
		/// Editor-only outline of scrollArea at z -10, plus a small cube marking MENU_TOP_Y.
		/// </summary>
		void OnDrawGizmos()
		{
			Gizmos.color = Color.cyan;
			Gizmos.DrawLine(new Vector3(scrollArea.xMin, scrollArea.yMax, -10), 
						new Vector3(scrollArea.xMax, scrollArea.yMax, -10));
			Gizmos.DrawLine(new Vector3(scrollArea.xMin, scrollArea.yMax, -10), 
						new Vector3(scrollArea.xMin, scrollArea.yMin, -10));
			Gizmos.DrawLine(new Vector3(scrollArea.xMin, scrollArea.yMin, -10), 
						new Vector3(scrollArea.xMax, scrollArea.yMin, -10));
			Gizmos.DrawLine(new Vector3(scrollArea.xMax, scrollArea.yMin, -10), 
						new Vector3(scrollArea.xMax, scrollArea.yMax, -10));
			Gizmos.DrawCube(new Vector3(transform.position.x, MENU_TOP_Y, transform.position.z), Vector3.one * 5);
		}
		
		protected override void OnDestroy()
		{
			GameController.onGameEvent -= OnGameEvent;
			base.OnDestroy();
		}
	}

}
