/*
 * Draws the hose as a coiled line. Each hose segment adds four control points that rise, dip and
 * rise again around it. A CR_Spline through all the points is then sampled at 200 even steps into
 * a LineRenderer that sits at depth -210.
 */
using UnityEngine;

namespace ZENVEFEN
{
	public class CurlyHoseRenderer : HoseRenderer
	{	
		private float yDist;
		private float xDist;
		private float extentsX;
		
		private LineRenderer lineRenderer;
	    private int segments = 200;

		protected override void Awake () 
	    {
			base.Awake();
			zDepth = -210;
			// All loop sizes come from the first segment's collider half-width. For example, a
			// half-width of 10 gives a loop height of 7.5 and a reach of 14.
			extentsX = hoseSegments[0].collider.bounds.extents.x;
			yDist = extentsX *0.75f;
			xDist = extentsX *1.4f;
			lineRenderer = gameObject.AddComponent<LineRenderer>();
			// The line reuses this object's own renderer material.
			lineRenderer.material = renderer.material;
			lineRenderer.SetWidth(5, 5);
			lineRenderer.SetVertexCount(segments);
	    }
		
		public override void DrawHose()
		{
			if(lineRenderer != null)
	        {			
				float time;
		
				CR_Spline spline = new CR_Spline(GetNodes());	
		
					for(int i = 0; i < segments; i++) 
		        	{
						// Time runs from 0 to 1, so the final point is the spline end.
						time = (float)i / (float)(segments - 1);
						lineRenderer.SetPosition(i, spline.Interp(time));
		        	}
	        }
		}
		
		private Vector3[] GetNodes()
		{	
			// Each segment contributes four nodes, so n segments give 4n spline points.
			Vector3[] nodes = new Vector3[hoseSegments.Length * 4];
			Vector3 flattenedUp;
			float zDist = zDepth;
			
			for(int i = 0; i < hoseSegments.Length; i++)
			{
				flattenedUp = GetFlattenedUpVector(hoseSegments[i]);

				// Node 0 lies behind the segment and above it, nodes 1 and 2 lie below at half
				// spacing, and node 3 lies ahead and above, which makes a loop shape per segment.
				nodes[i * 4] = hoseSegments[i].position;
				nodes[i * 4] -= hoseSegments[i].right * xDist;
				nodes[i * 4] += flattenedUp * yDist;
				// Every node's z is replaced with zDepth so the whole line lies in one plane.
				nodes[i * 4] = new Vector3(nodes[i * 4].x, nodes[i * 4].y, zDist);
				
				nodes[i * 4 + 1] = hoseSegments[i].position;
				nodes[i * 4 + 1] -= flattenedUp * (yDist/2f);
				nodes[i * 4 + 1] -= hoseSegments[i].right * (xDist/2f);
				nodes[i * 4 + 1] = new Vector3(nodes[i * 4 + 1].x, nodes[i * 4 + 1].y, zDist);
				
				nodes[i * 4 + 2] = hoseSegments[i].position;
				nodes[i * 4 + 2] -= flattenedUp * (yDist/2f);
				nodes[i * 4 + 2] += hoseSegments[i].right * (xDist/2f);
				nodes[i * 4 + 2] = new Vector3(nodes[i * 4 + 2].x, nodes[i * 4 + 2].y, zDist);
				
				nodes[i * 4 + 3] = hoseSegments[i].position;
				nodes[i * 4 + 3] += hoseSegments[i].right * xDist;
				nodes[i * 4 + 3] += flattenedUp * yDist;
				nodes[i * 4 + 3] = new Vector3(nodes[i * 4 + 3].x, nodes[i * 4 + 3].y, zDist);
			}
			return nodes;
		}
		
		private Vector3 GetFlattenedUpVector(Transform hoseSegment)
	    {
	        Vector3 right = hoseSegment.position + hoseSegment.right * extentsX;
	        Vector3 left = hoseSegment.position - hoseSegment.right * extentsX;
	        // right minus left is just twice the segment's right axis, so dir is that axis
	        // normalized.
	        Vector3 dir = (right - left).normalized;
	        
	        // Rotates the direction 90 degrees in the xy plane. For example, a right axis of
	        // (1,0,0) gives an up vector of (0,1,0).
	        return new Vector3(-dir.y, dir.x, 0);
	    }
	}
}
