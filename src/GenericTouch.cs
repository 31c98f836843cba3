using UnityEngine;

/// <summary>
/// One finger's state in a frame, from a real touch or from the mouse (finger 0). Position is in
/// screen pixels; deltaPosition is the change since the finger's previous frame.
/// </summary>
public struct GenericTouch
{
	public int fingerId;
	public TouchPhase phase;
	public Vector3 position;
	public Vector2 deltaPosition;

	public GenericTouch(int fingerId, TouchPhase phase, Vector3 position, Vector2 deltaPosition)
	{
		this.fingerId = fingerId;
		this.phase = phase;
		this.position = position;
		this.deltaPosition = deltaPosition;
	}
}
