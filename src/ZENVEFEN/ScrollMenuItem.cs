/*
 * One icon in the scroll menu. SetSizeAndPosition picks its sprite from the atlas by
 * itemPrefabName, makes sure it has a collider and places it; Show switches its renderer and
 * collider together. A tap confirmed by a raycast loads the real item from Resources, hands it to
 * a DragDropper at the tap position and stops the menu's scroll. Touch listening is paused during
 * scene transitions.
 */
using UnityEngine;

namespace ZENVEFEN
{
	public class ScrollMenuItem : TouchHandler {

		public InventoryScrollMenu menu;
		public string itemPrefabName;
		// no idea why needed but does not work without!
		private float yOffset = 50;
		
		/// <summary>
		/// Applied as localScale before the collider bounds are read, so the spacing in
		/// SetSizeAndPosition uses the scaled size.
		/// </summary>
		private float scale = 0.85f;
		/// <summary>
		/// Start and OnEnable re-apply a hidden state, so an icon hidden through Show before it
		/// started stays hidden.
		/// </summary>
		private bool isVisible = true;
		/// <summary>
		/// Read by InventoryScrollMenu as the margin for showing icons near the left edge.
		/// </summary>
		private static float maxItemSize = 120.0f;
	//------------------------------------------------------------------------

		protected override void Start()
		{
			if (!isVisible)
			{
				renderer.enabled = false;
			}
				
			EnableListener();
			TransitionEventManager.Instance.TransitionEvent += OnTransitionEvent;
		}
		
		public void OnEnable()
		{
			if (!isVisible)
			{
				renderer.enabled = false;
			}
		}

		protected override void OnBeganTouch(GenericTouch touch, int fingerId)
		{	
			if(touch.phase == TouchPhase.Began)
			{
				Ray ray = Camera.main.ScreenPointToRay(touch.position);
				RaycastHit hit;
				// Every icon gets the same touch, so the raycast makes sure only the icon actually
				// hit reacts.
				if (Physics.Raycast(ray, out hit)) 
				{
					if(hit.collider.gameObject == gameObject ) 
					{
						CreateSelectedObject(touch);
						if (menu != null)
						{
							// A delta of 0 ends any drag without starting a glide.
							menu.EndScroll(0);
						}
					}
				}
			}
		}

		public float SetSizeAndPosition(float itemPosX, float itemPosY, float itemPosZ, float itemSpacing)
		{
			exSprite sprite = GetComponent<exSprite>();
			if (sprite.atlas.GetIndexByName(itemPrefabName) == -1)
			{
				Debug.LogError("itemPrefabNam: " + itemPrefabName);
			}
			// The index looked up from the atlas by itemPrefabName picks which sprite this icon
			// shows.
			sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName(itemPrefabName), false);
			sprite.UpdateMesh(sprite.meshFilter.mesh);

			if(collider == null)
			{
				gameObject.AddComponent <BoxCollider>();
			}

			collider.enabled = true;
			transform.localScale = new Vector3(scale, scale, 1.0f);
			
			// Example with itemPosX 0, spacing 60 and extents.x 40: the center goes to 100, raised
			// by yOffset, and 140 is returned as the next icon's left edge.
			itemPosX += (itemSpacing + collider.bounds.extents.x);
			transform.position = new Vector3(itemPosX, itemPosY + yOffset, itemPosZ);
			return (itemPosX + collider.bounds.extents.x);
		}

		public void CreateSelectedObject(GenericTouch touch)
		{
			GameObject item = Instantiate(Resources.Load(GetResourcePath())) as GameObject;

			DragDropper dragDropper = item.GetComponent<DragDropper>();
			if (dragDropper == null)
			{
				dragDropper = item.AddComponent<DragDropper>();
			}

			Vector3 itemPosition = new Vector3(transform.position.x, transform.position.y,
				Camera.main.transform.position.z + collider.bounds.extents.z + (10.0f * 5.0f));
			Vector3 clickedPosition = Camera.main.ScreenToWorldPoint(touch.position);
			dragDropper.SetState(true, touch.fingerId, itemPosition, clickedPosition);

			// Spare parts keep the position from their prefab; every other type starts at the
			// icon.
			if (menu.containsObjectsOfType != InventoryItemType.SparePart)
			{
				item.transform.position = itemPosition;
			}
		}

		public void OnPickUp ()
		{

		}

		public void Show(bool show)
		{
			// Acts only on a real change, so repeated calls from UpdateItemVisibility are cheap.
			if(isVisible != show)
			{
				renderer.enabled = show;
				isVisible = show;
				
				collider.enabled = show;
			}
		}

		public static float GetMaxItemSize()
		{
			return maxItemSize;
		}

		private string GetResourcePath()
		{
			// The folder depends on the menu's type. Spare parts are sorted by the name containing
			// Front, Middle or Back, checked in that order; any name matching none of these gets
			// string.Empty.
			switch(menu.containsObjectsOfType)
			{
			case InventoryItemType.Addon:
				return "CarParts/AddOns/" + itemPrefabName;
			case InventoryItemType.SparePart:
				
				if(itemPrefabName.Contains("Front"))
				{
					return "CarParts/Fronts/" + itemPrefabName;
				}
				else if(itemPrefabName.Contains("Middle"))
				{
					return "CarParts/Middles/" + itemPrefabName;
				}
				else if(itemPrefabName.Contains("Back"))
				{
					return "CarParts/Backs/" + itemPrefabName;
				}
				break;
			case InventoryItemType.Wheel:
				return "CarParts/Wheels/" + itemPrefabName;
			}
			
			return string.Empty;
		}
		
		public void OnTransitionEvent(TransitionStatus type, string fromScene, string toScene)
		{
			// Touches are ignored from the start to the end of a scene transition.
			if (type == TransitionStatus.began)
			{
				DisableListener();
			}
			else if (type == TransitionStatus.ended)
			{
				EnableListener(); 
			}
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Unsubscribes from the shared TransitionEventManager so a destroyed icon is not
			// called.
			TransitionEventManager.Instance.TransitionEvent -= OnTransitionEvent;
		}
	}
}
