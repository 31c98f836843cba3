/*
 * Scales this object's x axis between 0.3 and 1 while y and z stay at 1. It can oscillate every
 * frame through a coroutine, snap to a percentage of that range, or ease there over half a second
 * with HOTween.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class Bellows : MonoBehaviour {
	
	private bool isAnimating;
	
	private float minScale = 0.3f;
	private float maxScale = 1f;
	private float direction = -1f;
	
	private void Start ()
	{
	}
	
	public void Animate(bool animate)
	{
		// The coroutine is started only on a false-to-true change. Passing false just clears the
		// flag, and the loop then exits on its next frame.
		if(isAnimating == false && animate)
		{
			StartCoroutine(AnimationRoutine());
		}
		
		isAnimating = animate;
	}
	 
	private IEnumerator AnimationRoutine()
	{
		isAnimating = true;
		while(isAnimating)
		{
			// The scale moves about one unit per second, so a full 0.3 to 1 sweep takes roughly
			// 0.7 s.
			float scaleX = transform.localScale.x + direction * Time.smoothDeltaTime;
			if(scaleX > maxScale)
			{
				scaleX = maxScale;
				direction = -direction;
			}
			else if(scaleX < minScale)
			{
				scaleX = minScale;
				direction = -direction;
			}
			transform.localScale = new Vector3(scaleX, 1, 1);
			yield return null;
		}
	}
	
	public void SetToPercentage(float percentage)
	{	
		float scaleDiff = maxScale - minScale;
		// The percentage is not clamped. For example, 0.5 gives 0.3 + 0.7 × 0.5 = 0.65, while 1.5
		// gives 1.35.
		float scaleX = minScale + (scaleDiff * percentage);
		
		transform.localScale =  new Vector3(scaleX, 1, 1);
	}
	
	public void LerpToPercentage(float percentage)
	{	
		float scaleDiff = maxScale - minScale;
		float scaleX = minScale + (scaleDiff * percentage);
		
		HOTween.To (transform, 0.5f, 
						new TweenParms()
							.Ease(EaseType.EaseOutSine)
						    .Prop("localScale", new Vector3(scaleX, 1, 1)));
	}
}
