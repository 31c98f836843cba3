/*
 * Spinning loader: after Begin it turns about z by −rotSpeed degrees per second, and End destroys
 * it.
 */
using UnityEngine;

public class CircleLoader : MonoBehaviour 
{
	
	void Start () 
	{
		_transform = transform;
	}
	
	void LateUpdate () {
		if(rotate)
		{
			// Keeps it one unit beyond the main camera's z, at world x and y zero.
			_transform.position = new Vector3(0f, 0f, ZENVEFEN.Settings.mainCamera.transform.position.z+1f);
		}
	}
	
	void Update () 
	{
		if(rotate)
		{
			_transform.Rotate(0f, 0f, -(rotSpeed * Time.smoothDeltaTime));
		}
	}
	
	public void Begin(float rotationSPeed = 14f)
	{
		gameObject.renderer.material.renderQueue = 30000;
		rotSpeed = rotationSPeed;
		rotate = true;
	}
	
	public void End()
	{
		Destroy(gameObject);
	}
	
	Transform _transform;
	bool rotate = false;
	float rotSpeed = 28f;
}
