using UnityEngine;

/// <summary>
/// Base of the components that react to touches. While listening, TouchManager hands it every
/// touch of every frame, sorted by phase; a handler that starts listening during a gesture gets
/// that finger's later phases. Listening starts in Start and stops in OnDestroy. It declares no
/// Awake, Update or OnEnable: those belong to the subclasses.
/// </summary>
public abstract class TouchHandler : MonoBehaviour
{
	protected virtual void Start()
	{
		EnableListener();
	}

	protected virtual void OnDestroy()
	{
		DisableListener();
	}

	/// <summary>
	/// Starts listening (at the end of the listener order); does nothing when already listening.
	/// </summary>
	public void EnableListener()
	{
		TouchManager.Instance.AddListener(this);
	}

	/// <summary>
	/// Stops listening; does nothing when not listening.
	/// </summary>
	public void DisableListener()
	{
		TouchManager.RemoveListenerIfAny(this);
	}

	protected virtual void OnBeganTouch(GenericTouch touch, int fingerId)
	{
	}

	protected virtual void OnMovedTouch(GenericTouch touch, int fingerId)
	{
	}

	protected virtual void OnStationaryTouch(GenericTouch touch, int fingerId)
	{
	}

	protected virtual void OnEndedTouch(GenericTouch touch, int fingerId)
	{
	}

	protected virtual void OnCanceledTouch(GenericTouch touch, int fingerId)
	{
	}

	/// <summary>
	/// Called by TouchManager: passes the touch to the method for its phase.
	/// </summary>
	internal void HandleTouch(GenericTouch touch)
	{
		switch (touch.phase)
		{
		case TouchPhase.Began:
			OnBeganTouch(touch, touch.fingerId);
			break;
		case TouchPhase.Moved:
			OnMovedTouch(touch, touch.fingerId);
			break;
		case TouchPhase.Stationary:
			OnStationaryTouch(touch, touch.fingerId);
			break;
		case TouchPhase.Ended:
			OnEndedTouch(touch, touch.fingerId);
			break;
		case TouchPhase.Canceled:
			OnCanceledTouch(touch, touch.fingerId);
			break;
		}
	}
}
