using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns the engine's touches, or the mouse as finger 0 when there are none, into GenericTouch
/// each frame. It raises GeneralTouchEvent with all of them and hands each touch to every
/// listening TouchHandler, in the order they started listening. Created on first use and kept
/// across scene loads.
/// </summary>
public class TouchManager : MonoBehaviour
{
	public delegate void GeneralTouchEventHandler(GenericTouch[] touches);

	/// <summary>
	/// Raised once a frame with all touches of that frame, when there is at least one.
	/// </summary>
	public event GeneralTouchEventHandler GeneralTouchEvent;

	private static TouchManager instance;

	private List<TouchHandler> listeners = new List<TouchHandler>();

	private Vector3 lastMousePosition;

	public static TouchManager Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject managerObject = new GameObject("TouchManager");
				DontDestroyOnLoad(managerObject);
				instance = managerObject.AddComponent<TouchManager>();
			}
			return instance;
		}
	}

	internal void AddListener(TouchHandler handler)
	{
		if (!listeners.Contains(handler))
		{
			listeners.Add(handler);
		}
	}

	/// <summary>
	/// Does not create a manager, so a handler destroyed after the manager stops quietly.
	/// </summary>
	internal static void RemoveListenerIfAny(TouchHandler handler)
	{
		if (instance != null)
		{
			instance.listeners.Remove(handler);
		}
	}

	void Update()
	{
		GenericTouch[] touches = ReadTouches();
		if (touches.Length == 0)
		{
			return;
		}

		if (GeneralTouchEvent != null)
		{
			GeneralTouchEvent(touches);
		}

		foreach (GenericTouch touch in touches)
		{
			// A copy, as handlers may start or stop listening while they handle the touch. One
			// that stopped (or was destroyed) meanwhile does not get it; one that started gets
			// the next touch.
			TouchHandler[] current = listeners.ToArray();
			foreach (TouchHandler handler in current)
			{
				if (handler == null)
				{
					listeners.Remove(handler);
				}
				else if (listeners.Contains(handler))
				{
					handler.HandleTouch(touch);
				}
			}
		}
	}

	private GenericTouch[] ReadTouches()
	{
		if (Input.touchCount > 0)
		{
			Touch[] engineTouches = Input.touches;
			GenericTouch[] touches = new GenericTouch[engineTouches.Length];
			for (int i = 0; i < engineTouches.Length; i++)
			{
				Touch t = engineTouches[i];
				touches[i] = new GenericTouch(t.fingerId, t.phase, new Vector3(t.position.x, t.position.y, 0f), t.deltaPosition);
			}
			return touches;
		}

		Vector3 mousePosition = Input.mousePosition;
		Vector2 delta = new Vector2(mousePosition.x - lastMousePosition.x, mousePosition.y - lastMousePosition.y);
		lastMousePosition = mousePosition;

		bool down = Input.GetMouseButtonDown(0);
		bool up = Input.GetMouseButtonUp(0);
		if (down && up)
		{
			// Pressed and released within one frame: the click still begins and ends.
			return new GenericTouch[] {
				new GenericTouch(0, TouchPhase.Began, mousePosition, Vector2.zero),
				new GenericTouch(0, TouchPhase.Ended, mousePosition, Vector2.zero)
			};
		}
		if (down)
		{
			return new GenericTouch[] { new GenericTouch(0, TouchPhase.Began, mousePosition, Vector2.zero) };
		}
		if (up)
		{
			return new GenericTouch[] { new GenericTouch(0, TouchPhase.Ended, mousePosition, delta) };
		}
		if (Input.GetMouseButton(0))
		{
			bool still = delta.x == 0f && delta.y == 0f;
			TouchPhase phase = still ? TouchPhase.Stationary : TouchPhase.Moved;
			return new GenericTouch[] { new GenericTouch(0, phase, mousePosition, delta) };
		}
		return new GenericTouch[0];
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
