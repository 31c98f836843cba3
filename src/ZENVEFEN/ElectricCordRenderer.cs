/*
 * Draws the electric cord by sampling iTween's CRSpline through the hose path at 100 even points
 * into a LineRenderer 10 units wide. The line sits on the first child at depth -110.
 */
using UnityEngine;

namespace ZENVEFEN
{
	public class ElectricCordRenderer : HoseRenderer
	{
		private LineRenderer lineRenderer;
		private int segments = 100;
		private float lineWidth = 10f;
		
		private void Start () 
	    {
			zDepth = -110;
			// The line is created in Start, so DrawHose draws nothing before then.
			lineRenderer = transform.GetChild(0).gameObject.AddComponent<LineRenderer>();
			lineRenderer.material = renderer.material;
			lineRenderer.SetWidth(lineWidth, lineWidth);
			lineRenderer.SetVertexCount(segments);
		}
		
		public override void DrawHose()
		{
			if(lineRenderer != null)
	        {			
				float time;
				
				Vector3[] hosePath = GetHosePath();
				
				iTween.CRSpline spline = new iTween.CRSpline(hosePath);	
        		
					// Samples run from 0 to 1, so the last point is the path end.
					for(int i = 0; i < segments; i++) 
		        	{
						time = (float)i / (float)(segments - 1);
						lineRenderer.SetPosition(i, spline.Interp(time));
		        	}
	        }
		}
	}
}
