/*
 * Lets a touch drag this object in world space and reports pickup, drag and drop through events,
 * with an optional delayed pickup and an optional second finger. A touch claims the object only
 * when a ray from the main camera hits its own collider. The finger's ID goes into touchID, and
 * each later move of that finger translates the transform by the world-space change since
 * lastPosition. With SetPickupDelay, a begun touch starts a coroutine that counts time while
 * waitingForPickup stays true. A stationary or moved touch turns the wait into a pickup once the
 * delay has passed, or cancels it on enough horizontal movement. A scene transition drops a held
 * object and sends Drop.
 */
using UnityEngine;
using System.Collections;
using ZENVEFEN;

public class DragDropper : TouchHandler
{		
	private bool dragdropEnabled 		= true;
	/// <summary>
	/// The maximum ray length used by TouchedThisGameObject.
	/// </summary>
	private float raycastDepth 			= 1500f;
	
	private bool twoFingerEventsEnabled = false;
	private bool pickedUp 				= false;
	private int touchID;
	
	private bool twoFingers 			= false;
	private int touchID2;
	
	private float pickupFuzz;
	private bool detectFuzz 			= false;
	
	private bool useDelayedPickup 		= false;
	private bool waitingForPickup 		= false;
	private float pickupDelay;
	private float cancelPickupDist;
	private float timeSinceTouchBegan 	= 0f;
	
	private Vector3 startPosition;
	private Vector3 lastPosition;
	private Vector3 lastPosition2;
	
	public delegate void DragDropperEvent(DragDropEvent _event, Vector3 position);
	public delegate void TwoFingerDragDropperEvent(TwoFingerEvent _event, Vector3 deltaPosition);

	private GameObject _gameObject;
	private Transform _transform;
	
	public event DragDropperEvent onDragDropperEvent;
	public event TwoFingerDragDropperEvent onTwoFingerEvent;

	
	/// <summary>
	/// Caches the object and transform before base.Start runs. The transition subscription is
	/// removed again in OnDestroy.
	/// </summary>
	protected override void Start ()
	{
		_gameObject 					= gameObject;
		_transform 						= transform;
		
		base.Start ();
		
		ZENVEFEN.TransitionEventManager.Instance.TransitionEvent += OnTransitionEvent;
	}

	protected override void OnBeganTouch ( GenericTouch touch, int fingerId )
	{
		if (dragdropEnabled)
		{
			// A new pickup cannot begin while one is held or pending.
			if (pickedUp == false && TouchedThisGameObject(touch) && waitingForPickup == false)
			{
				touchID 			= fingerId;
				startPosition 		= _transform.position;
				lastPosition 		= Camera.main.ScreenToWorldPoint(touch.position);
				
				if (useDelayedPickup == false)
				{
					pickedUp 		= true;
					if (onDragDropperEvent != null)
						onDragDropperEvent(DragDropEvent.PickUp, _transform.localPosition);
				}
				else
				{
					// The coroutine only counts time. OnStationaryTouch or OnMovedTouch completes
					// the pickup.
					StartCoroutine(WaitForPickupRoutine());
				}
	
			}
			else if (twoFingerEventsEnabled == true && pickedUp == true && twoFingers == false && TouchedThisGameObject(touch))
			{
				// A second finger counts only while the first holds the object, two-finger events
				// are enabled and that finger also hits the object.
				twoFingers = true;
				touchID2 = touch.fingerId;
				lastPosition2 = Camera.main.ScreenToWorldPoint(touch.position);
				if (onTwoFingerEvent != null)
				{
					// The vector runs from the second finger to the first, in world space.
					Vector3 distBetWeen = lastPosition-lastPosition2;
					onTwoFingerEvent(TwoFingerEvent.TwoFingerPickUp, distBetWeen);
				}
			}
		}
	}
	
	private bool TouchedThisGameObject(GenericTouch touch)
	{
		RaycastHit hit;
		Ray ray		= Camera.main.ScreenPointToRay( touch.position );
		
		// Only the nearest hit within raycastDepth counts, so another collider in front of this
		// object blocks the touch.
		if (Physics.Raycast(ray, out hit, raycastDepth) && hit.collider.gameObject == _gameObject)
		{
			return true;
		}
		
		return false;
	}
	protected override void OnStationaryTouch(GenericTouch touch, int fingerId)
	{
		if (waitingForPickup == true && timeSinceTouchBegan >= pickupDelay)
		{
			waitingForPickup = false;
			// After the delay the finger must still be over the object. If it is not, the wait
			// ends without a pickup.
			if (TouchedThisGameObject(touch))
			{
				pickedUp = true;
				if (onDragDropperEvent != null)
					onDragDropperEvent(DragDropEvent.PickUp, _transform.localPosition);
			}	
		}
	}
	
	protected override void OnMovedTouch ( GenericTouch touch, int fingerId )
	{
			Vector3 newScreenPos = Camera.main.ScreenToWorldPoint(touch.position);
		if (waitingForPickup == true)
		{
			// Measured from lastPosition, which was recorded when the touch began.
			Vector3 movemeant = newScreenPos - lastPosition;
			
			if (timeSinceTouchBegan >= pickupDelay)
			{
				waitingForPickup = false;
				if (TouchedThisGameObject(touch))
				{
					pickedUp = true;
					lastPosition = newScreenPos;	
					if (onDragDropperEvent != null)
						onDragDropperEvent(DragDropEvent.PickUp, _transform.localPosition);
				}
			}
			else if (Mathf.Abs(movemeant.x) >= cancelPickupDist)
			{
				waitingForPickup = false;
			}
		}
		else if (twoFingers == true)
		{
			// In two-finger mode only the first finger moves the object. Both fingers report their
			// current separation.
			if (fingerId == touchID)
			{
				_transform.Translate(newScreenPos-lastPosition, Space.World);
				lastPosition = newScreenPos;
				Vector3 distBetWeen = lastPosition-lastPosition2;
				if (onTwoFingerEvent != null)
				{
					onTwoFingerEvent(TwoFingerEvent.TwoFingerDrag, distBetWeen);
				}
			}
			else if (fingerId == touchID2)
			{
				lastPosition2 = newScreenPos;
				Vector3 distBetWeen = lastPosition-lastPosition2;
				if (onTwoFingerEvent != null)
				{
					onTwoFingerEvent(TwoFingerEvent.TwoFingerDrag, distBetWeen);
				}
			}
		}
		else if (pickedUp == true && fingerId == touchID)
		{
			// The Drag event carries the world position, while PickUp and Drop carry
			// localPosition.
			Vector3 movemeant = newScreenPos - lastPosition;
			lastPosition = newScreenPos;	
			_transform.Translate(movemeant, Space.World);
			if (onDragDropperEvent != null)
				onDragDropperEvent(DragDropEvent.Drag, _transform.position);
		}
	}
	
	protected override void OnEndedTouch ( GenericTouch touch, int fingerId )
	{
		if (detectFuzz == true)
		{
			//Defuzz - if we dont detect something within this frame we will not think that we have dragdropped
			detectFuzz = false;	
		}
		else if (twoFingers == true)
		{
			if (fingerId == touchID)
			{
				// When the first finger lifts, the second one takes over the drag. Copying its
				// position into lastPosition keeps the object from jumping on the next move.
				touchID = touchID2;
				lastPosition = lastPosition2;
				twoFingers = false;
			}
			else if (fingerId == touchID2)
			{
				twoFingers = false;
			}
			// Sent once either finger of the pair lifts. A lift from any other finger sends
			// nothing.
			if (twoFingers == false && onTwoFingerEvent != null)
			{
				onTwoFingerEvent(TwoFingerEvent.TwoFingerDrop, Vector3.zero);
			}
		}
		else if (pickedUp == true && touch.fingerId == touchID)
		{
			pickedUp = false;
			if (onDragDropperEvent != null)
				onDragDropperEvent(DragDropEvent.Drop, _transform.localPosition);
		}
		else if (waitingForPickup == true && fingerId == touchID)
		{
			// Lifted before the pickup delay: the wait ends without a pickup.
			waitingForPickup = false;
		}
	}
	
	IEnumerator WaitForPickupRoutine()
	{
		waitingForPickup = true;
		timeSinceTouchBegan = 0f;
		// Exits when the delay has elapsed or a cancel or lift clears waitingForPickup. The touch
		// handlers compare timeSinceTouchBegan with pickupDelay.
		while(timeSinceTouchBegan < pickupDelay && waitingForPickup == true)
		{
			yield return null;
			timeSinceTouchBegan += Time.deltaTime;
		}
	}
	
	public void SetPickupDelay(float delay,float cancelPickupDistance)
	{
		pickupDelay = delay;
		cancelPickupDist = cancelPickupDistance;
		// Nothing in this class turns delayed pickup off again once it is set.
		useDelayedPickup = true;
	}
	
	/// <summary>
	/// Only clears the flags; no Drop event is sent.
	/// </summary>
	public void ForceDrop()
	{
		pickedUp = false;
		twoFingers = false;
	}
	/// <summary>
	/// Sets no positions and sends no event, so the next move of that finger is measured from
	/// whatever lastPosition already holds.
	/// </summary>
	public void ForcePickUp(int _touchID)
	{
		touchID = _touchID;
		pickedUp = true;
	}
	
	/// <summary>
	/// Copies only the single-finger drag state. The two-finger and pending-pickup fields keep
	/// their own values.
	/// </summary>
	public void CopyState(DragDropper dragDropper)
	{
		pickedUp 	= dragDropper.pickedUp;
		touchID		= dragDropper.touchID;
		startPosition = dragDropper.startPosition;
		lastPosition = dragDropper.lastPosition;
	}
	
	public void SetState(bool isPickedUp, int fingerId, Vector3 startPos, Vector3 lastPos)
	{
		pickedUp = isPickedUp;
		touchID = fingerId;
		startPosition = startPos;
		lastPosition = lastPos;
	}
	
	public int GetTouchID()
	{
		return touchID;
	}
	
	/// <summary>
	/// Returns the world position at the last touch on the object, and whether the object is held
	/// now.
	/// </summary>
	public bool HasPickUpPosition(out Vector3 pickupPosition)
	{
		pickupPosition = startPosition;	
		return pickedUp;
	}
	
	public Vector3 GetPickUpPosition()
	{
		return startPosition;
	}
	
	public void EnableDragDrop(bool enable)
	{
		dragdropEnabled = enable;
	}
	
	public void EnableTwoFingerEvents(bool enable)
	{
		twoFingerEventsEnabled = enable;
	}
	
	protected override void OnDestroy()
	{
		ZENVEFEN.TransitionEventManager.Instance.TransitionEvent -= OnTransitionEvent;
		base.OnDestroy();
	}
	
	public void OnTransitionEvent(TransitionStatus type, string fromScene, string toScene )
	{
		// Reacts to every transition status, not only to the start or end of one.
		if (pickedUp == true)
		{
			ForceDrop();
			if (onDragDropperEvent != null)
				onDragDropperEvent(DragDropEvent.Drop, _transform.localPosition);
		}
	}
}
