using UnityEngine;

namespace ZENVEFEN
{
	/// <summary>
	/// Draws the hose as two line renderers split at a joint that moves along the spline while fuel
	/// flows, so a width taper travels down the hose.
	/// </summary>
	public class GasPumpHoseRenderer : HoseRenderer
	{			
		private LineRenderer lineRenderer1, lineRenderer2;

		// amount of bends in the rope, so also the quality of the curve
		private int segments = 100;
		// the joint where we split the image in half
		private int lineRenderJoint;
		
		private bool animating;
		
		private float maxLineWidth = 35;
		private float minLineWidth = 10;
		private float normalLineWidth = 12;
		
		private GasMeter gasMeter;
		private ParticleSystem splashEmitter;
		
		private void Start()
		{
			// Starts at 99 of 100 segments, so the joint sits at the far end of the path until
			// animation moves it.
			lineRenderJoint = segments - 1;

			lineRenderer1 = transform.GetChild(0).gameObject.AddComponent<LineRenderer>();
			lineRenderer1.material = renderer.material;	
			lineRenderer1.SetWidth(normalLineWidth, normalLineWidth);	
			lineRenderer1.SetVertexCount(segments - lineRenderJoint + 2);
			
			lineRenderer2 = transform.GetChild(1).gameObject.AddComponent<LineRenderer>();
			lineRenderer2.material = renderer.material;	
			lineRenderer2.SetWidth(normalLineWidth, normalLineWidth);	
			lineRenderer2.SetVertexCount(lineRenderJoint + 2);
			
			gasMeter = GameObject.Find("GasPump/Device/Body/GasMeter/Meter").GetComponent<GasMeter>();
			splashEmitter = GameObject.Find("SplashEmitter").GetComponent<ParticleSystem>();
		}
		
		public override void AnimateHose()
		{
			// Start animation
			if(animating == false)
			{
				// Start gas meter animation
				gasMeter.Animate(true);
				
				// Enable particle emitter
				splashEmitter.Play();
				
				// The taper from min to max width is what shows fuel moving; StopAnimating
				// restores the even normal width.
				lineRenderer1.SetWidth(minLineWidth, maxLineWidth);	
				lineRenderer2.SetWidth(minLineWidth, maxLineWidth);
				
				animating = true;
			}
			
			// Moves the joint two segments per call; at zero or below it wraps back to 99, so the
			// flow repeats from 99 down to 1 in odd steps.
			lineRenderJoint -= 2;
			if(lineRenderJoint <= 0)
			{
				lineRenderJoint = segments - 1;
			}
		}
	
		public override void StopAnimating()
		{
			// Stop gas meter animation
			gasMeter.Animate(false);
			
			lineRenderer1.SetWidth(normalLineWidth, normalLineWidth);	
			lineRenderer2.SetWidth(normalLineWidth, normalLineWidth);
			
			animating = false;
			
			//Disable particle emitter
			splashEmitter.Stop();
		}

		public override void DrawHose()
		{
			// get the vertices of the spline path of the rope
			Vector3[] pathVertices = GetHosePath();		
			iTween.CRSpline path = new iTween.CRSpline(pathVertices);
					
			// set the amount of vertices for each part of the hose path
			lineRenderer1.SetVertexCount(lineRenderJoint + 2);
			lineRenderer2.SetVertexCount(segments - lineRenderJoint + 2);
			
			// set the line width based on the animation progress
			// do this only if the animation is required
			if(animating)
			{
				SetLineWidth();
			}
			
			float interpolateParameter;
			// Runs from 0 to segments inclusive, giving 101 spline samples from t = 0 to t = 1.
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
			}
		}
		
		private void SetLineWidth()
		{
			float diff = maxLineWidth - minLineWidth;
			float percentage = 0;
			
			// With 100 segments the taper divides by a fixed 25, a quarter of the path; other
			// segment counts would scale it wrongly.
			if(lineRenderJoint >= (segments / 4) * 3) // if we're in the last 25 % of hose path
			{
				// get the ratio of the joint to the last 25%
				float num = segments - lineRenderJoint;
				// Near the end the width grows as the joint moves in, e.g. joint 97 gives 3/25 of
				// 25, so 3 wider than min.
				percentage = ((num / 25) * diff);
			}
			else if(lineRenderJoint <= (segments / 4))
			{
				// Get the remaining piece of the progress of animation that has been completed
				float num = lineRenderJoint;
				// Get last percent of (max - min) value to get the range to which we want to
				// animate it
				percentage = ((num / 25) * diff);
			}
			else
			{	// Full width
				percentage = diff;			
			}
			lineRenderer1.SetWidth(minLineWidth, minLineWidth + percentage);	
			lineRenderer2.SetWidth(minLineWidth, minLineWidth + percentage);	
		}
	}
}
