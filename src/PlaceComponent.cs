using UnityEngine;

public enum AlignmentX
{
	LEFT,
	RIGHT
}

public enum AlignmentY
{
	UPPER,
	LOWER
}

/// <summary>
/// Puts a GUI object at a corner of the screen, a margin in screen pixels in from the corner,
/// keeping its own z. The position it had before is kept as the original position.
/// </summary>
public class PlaceComponent : MonoBehaviour
{
	public AlignmentX alignmentX;
	public AlignmentY alignmentY;
	/// <summary>
	/// Distance from the corner in screen pixels, x from the side and y from the top or bottom.
	/// </summary>
	public Vector2 margin;
	/// <summary>
	/// The camera that shows the object; the main camera when not set.
	/// </summary>
	public Camera guiCamera;

	private Vector3 originalPosition;
	private bool placed = false;

	void Awake()
	{
		originalPosition = transform.position;
		Place();
	}

	void Start()
	{
		// No camera existed at Awake; try once more now that the scene is built.
		if (!placed)
		{
			Place();
		}
	}

	public Vector3 GetOriginalPosition()
	{
		return originalPosition;
	}

	private void Place()
	{
		Camera cam = guiCamera != null ? guiCamera : Camera.main;
		if (cam == null)
		{
			return;
		}

		float screenX = alignmentX == AlignmentX.LEFT ? margin.x : Screen.width - margin.x;
		float screenY = alignmentY == AlignmentY.LOWER ? margin.y : Screen.height - margin.y;
		Vector3 corner = cam.ScreenToWorldPoint(new Vector3(screenX, screenY, 0f));
		transform.position = new Vector3(corner.x, corner.y, originalPosition.z);
		placed = true;
	}
}
