/*
 * Moves decoration together with the menu's scroll. Every wheel rotates about z by the scroll
 * delta in degrees, and the bars group slides by the same delta but is wrapped to stay within step
 * units of its recorded origin xOrg. This lets a repeating bar pattern seem to travel endlessly.
 */
using UnityEngine;

namespace ZENVEFEN
{
	public class ScrollMenuGraphicsManager : MonoBehaviour {
	
		public GameObject wheelsGroup;
		public GameObject barsGroup;
		public Transform[] wheels;
		
		private float xOrg;				// to watch position
		private float step = 40;			// when bars to hop and move back
	//------------------------------------------------------------------------
		
		private void Start()
		{
			xOrg = barsGroup.transform.position.x;
		}

		public void Refresh()
		{
			// Called before roll-in so that the origin matches the bars' current position and the
			// first wrap does not jump.
			xOrg = barsGroup.transform.position.x;
		}
	
		public void Scroll(float scrollSpeed)
		{
			foreach(Transform t in wheels)
			{
				t.Rotate(0, 0, -scrollSpeed);
			}

			if (Mathf.Abs(scrollSpeed) > step)
			{
				// Deltas larger than step are cut to their remainder, so one call moves the bars
				// less than a full period.
				scrollSpeed %= step;
			}
			
			barsGroup.transform.position = new Vector3(barsGroup.transform.position.x + scrollSpeed, 
					barsGroup.transform.position.y, barsGroup.transform.position.z);

			// Example with xOrg 0 and step 40: bars at 35 moved by 10 reach 45, which is 5 past
			// the bound, so they are placed at 5.
			if (barsGroup.transform.position.x > (xOrg + step))
			{
				float deltaX = barsGroup.transform.position.x - (xOrg + step);
				barsGroup.transform.position = new Vector3(xOrg + deltaX, 
					barsGroup.transform.position.y, barsGroup.transform.position.z);
			}
			else if (barsGroup.transform.position.x < (xOrg - step))
			{
				float deltaX = barsGroup.transform.position.x - (xOrg - step);
				barsGroup.transform.position = new Vector3(xOrg + deltaX, 
					barsGroup.transform.position.y, barsGroup.transform.position.z);
			}
			
		}
	
	}

}
