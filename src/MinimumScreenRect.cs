/*
 * Draws two editor-only outline rectangles centred on this object's position, one unit further
 * along z: a magenta one 1024 by 768 units and a green one 1366 by 768, both the same height.
 * Start is empty, so nothing happens at runtime.
 */
using UnityEngine;

public class MinimumScreenRect : MonoBehaviour {

	void Start () {
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.magenta;

		var p = this.transform.position;
		int z = 1;
		// Half-extents of 512 and 384 give the 1024 by 768 box. The four lines join the corners
		// clockwise from the top left.
		var lefttop = new Vector3(p.x - 512, p.y + 384, p.z + z);
		var leftbot = new Vector3(p.x - 512, p.y - 384, p.z + z);
		var righttop = new Vector3(p.x + 512, p.y + 384, p.z + z);
		var rightbot = new Vector3(p.x + 512, p.y - 384, p.z + z);
		
		Gizmos.DrawLine(lefttop, righttop);
		Gizmos.DrawLine(righttop, rightbot);
		Gizmos.DrawLine(rightbot, leftbot);
		Gizmos.DrawLine(leftbot, lefttop);

		Gizmos.color = Color.green;
		lefttop = new Vector3(p.x - 683, p.y + 384, p.z + z);
		leftbot = new Vector3(p.x - 683, p.y - 384, p.z + z);
		righttop = new Vector3(p.x + 683, p.y + 384, p.z + z);
		rightbot = new Vector3(p.x + 683, p.y - 384, p.z + z);

		Gizmos.DrawLine(lefttop, righttop);
		Gizmos.DrawLine(righttop, rightbot);
		Gizmos.DrawLine(rightbot, leftbot);
		Gizmos.DrawLine(leftbot, lefttop);
	}
}
