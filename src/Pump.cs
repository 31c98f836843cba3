/*
 * Default hose-handle hooks that HoseHandle calls: hose length and anchor at start, the docking
 * check while dragging, and the pick-up, release and docking callbacks. The defaults report no
 * docking point and do nothing, so a pump subclass overrides what it needs.
 */
using UnityEngine;

public class Pump : MonoBehaviour
{		
	public virtual void Start()
	{
	}
	
	#region Hose Handle Overrideable Methods	
	/// <summary>
	/// Each segment's local Y scale counts as its length. For example, segments scaled 2, 2 and 1
	/// give 5, and an empty array gives 0.
	/// </summary>
	public virtual float CalculateHoseLength(Transform[] hoseSegments)
	{
		float len = 0;
		for(int i = 0; i < hoseSegments.Length; i++)
		{
		    len += hoseSegments[i].localScale.y;
		}
		return len;
	}
	
	public virtual Vector3 CalculateAnchorPoint(Transform[] hoseSegments)
	{
		// The anchor is the far end of the last segment: its centre moved against its up axis by
		// its collider's half height in Y. The array must not be empty.
		Vector3 hsPos = hoseSegments[hoseSegments.Length-1].position;
		Vector3 distFromPos;
		float extY = hoseSegments[hoseSegments.Length-1].collider.bounds.extents.y;

		distFromPos = hoseSegments[hoseSegments.Length-1].up * -extY;
   
		return hsPos + distFromPos; 
	}
	
	public virtual bool IsAtDockingPoint(Vector3 position)
	{
		return false;
	}
	
	public virtual void OnDockingRoutineStarted()
	{
		
	}
	
	public virtual void OnDockingRoutineUpdate()
	{
		
	}
	
	public virtual void OnDockingRoutineEnded()
	{
		
	}
	
	public virtual void OnPickedUpHandle()
    {
		
    }
	
    public virtual void OnReleasedHandle()
    {
    }
    #endregion
}
