using UnityEngine;
using System.Collections;

public class GasMeter : MonoBehaviour {
	
	private float angle = 0f;
	private bool animating = false;
	
	private void Start ()
	{
	}
	
	public void Animate(bool animate)
	{
		// Each true call replaces a running coroutine with a new one and resets the angle to 0.
		if(animate)
		{
			StopCoroutine("AnimationRoutine");
			StartCoroutine("AnimationRoutine");
		}
		else
		{
			animating = false;
		}
	}
	 
	private IEnumerator AnimationRoutine()
	{
		animating = true;
		angle = 0f;
		
		while(animating)
		{	
			// Angle grows more negative every frame and is applied as an added rotation, so the
			// needle spins ever faster.
			angle -= Time.deltaTime;
			transform.Rotate(new Vector3(0, 0, angle));
			yield return null;
		}
	}
}
