/*
 * Collects the box colliders below this object and reports whether a point lies inside any of
 * them.
 */
using UnityEngine;

namespace ZENVEFEN {
	public class DangerZone : MonoBehaviour {
	
		BoxCollider[]		dangerousAreas;
	
		private void Start() {
			dangerousAreas = GetComponentsInChildren<BoxCollider>();
		}
		public bool IsInDangerZone(Vector3 position) {
			
			foreach (BoxCollider area in dangerousAreas) {
				Bounds bounds = area.bounds;
				// Only x and y are tested, so a point's depth never matters.
				if (position.x >= bounds.min.x && position.x <= bounds.max.x && position.y >= bounds.min.y && position.y <= bounds.max.y) { return true; }
			}
			
			return false;
		}
		
	}
}
