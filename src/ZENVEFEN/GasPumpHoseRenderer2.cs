using UnityEngine;

namespace ZENVEFEN
{
	/// <summary>
	/// Variant of the hose renderer that moves a clot sprite along the joint instead of tapering
	/// the width and spraying particles.
	/// </summary>
	public class GasPumpHoseRenderer2 : HoseRenderer
	{			
		private LineRenderer lineRenderer1, lineRenderer2;
		private bool animating;
			
		// amount of bends in the rope, so also the quality of the curve
		private int segments = 100;
		// the joint where we split the image in half
		private int lineRenderJoint;
		
		private float normalLineWidth = 12;
		
		private Transform oilClot;
		private Renderer clotRenderer;
		private Vector3 lastClotPos;
		
		private GasMeter gasMeter;
		
		private void Start()
		{
			// Overrides the base depth of -110 so this hose draws at -205.
			zDepth = -205;
			lineRenderJoint = segments - 1;

			lineRenderer1 = transform.GetChild(0).gameObject.AddComponent<LineRenderer>();
			lineRenderer1.material = renderer.material;	
			lineRenderer1.SetWidth(normalLineWidth, normalLineWidth);	
			lineRenderer1.SetVertexCount(segments - lineRenderJoint + 2);
			
			lineRenderer2 = transform.GetChild(1).gameObject.AddComponent<LineRenderer>();
			lineRenderer2.material = renderer.material;	
			lineRenderer2.SetWidth(normalLineWidth, normalLineWidth);	
			lineRenderer2.SetVertexCount(lineRenderJoint + 2);
			
			oilClot = GameObject.Find("OilClot").GetComponent<Transform>();
			clotRenderer = oilClot.GetComponentInChildren<Renderer>();
			
			gasMeter = GameObject.Find("GasPump/Device/Body/GasMeter/Meter").GetComponent<GasMeter>();
			clotRenderer.enabled = false;
		}
		
		public override void AnimateHose()
		{
			// Start animation
			if(animating == false)
			{
				// Start gas meter animation
				gasMeter.Animate(true);
				
				animating = true;
				
				// Seeds the last position so the first orientation uses movement from the clot's
				// current place.
				lastClotPos = oilClot.position;
				clotRenderer.enabled = true;
			}
			
			lineRenderJoint -= 2;
			if(lineRenderJoint <= 0)
			{
				lineRenderJoint = segments - 1;
			}
		}
	
		public override void StopAnimating()
		{
			clotRenderer.enabled = false;
			
			// Stop gas meter animation
			gasMeter.Animate(false);
			
			lineRenderer1.SetWidth(normalLineWidth, normalLineWidth);	
			lineRenderer2.SetWidth(normalLineWidth, normalLineWidth);
			
			animating = false;
		}

		public override void DrawHose()
		{
			// Start may not have run or made the renderers, so drawing is skipped until both
			// exist.
			if(lineRenderer1 != null && lineRenderer2 != null) // prevent this from running on the other scene
			{
				// get the vertices of the spline path of the rope
				Vector3[] pathVertices = GetHosePath();		
				iTween.CRSpline path = new iTween.CRSpline(pathVertices);
						
				// set the amount of vertices for each part of the hose path
				lineRenderer1.SetVertexCount(lineRenderJoint + 2);
				lineRenderer2.SetVertexCount(segments - lineRenderJoint + 2);
				
				float interpolateParameter;
				for (int i = 0; i <= segments; i++)
				{
					interpolateParameter = (float)i / segments;			// gets a value ranging from 0 to 1. 
					
					// assign all the vertices until the joint to line renderer 1
					if(i <= (lineRenderJoint + 1))
					{
						lineRenderer1.SetPosition(i, path.Interp(interpolateParameter));
					}
								
					// assign all the vertices from the joint to line renderer 2
					if(i >= (lineRenderJoint - 1))
					{
						// inverse the position
						lineRenderer2.SetPosition(segments - i, path.Interp(interpolateParameter));
					}
					
					// While animating the clot follows the moving joint; when idle it is parked at
					// sample 99, next to the far end of the path.
					if(animating && i == lineRenderJoint)
					{
						oilClot.position = path.Interp(interpolateParameter);
						OrientClotToPath();
					}
					else if(!animating && i == 99)
					{
						oilClot.position = path.Interp(interpolateParameter);
						oilClot.up = Vector3.up;
					}
				}	
			}
		}	
		
		private void OrientClotToPath()
		{
			// Without movement the direction would be zero, so the orientation is kept until the
			// clot moves.
			if(lastClotPos != oilClot.position)
			{
				Vector3 clotDirection = lastClotPos - oilClot.position;
				// Flattens the direction to the XY plane so the clot turns only within the 2D
				// view.
				oilClot.up = new Vector3(clotDirection.x, clotDirection.y, 0);
				lastClotPos = oilClot.position;
			}
		}
	}
}
