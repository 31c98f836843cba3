/*
 * Spawns the CircleLoader prefab from Resources, starts its spin, and returns the object.
 */
using UnityEngine;

public class LoadingScreen : MonoBehaviour {
	
	public static GameObject ShowCircleLoader()
	{
		GameObject _loader = Instantiate(Resources.Load("CircleLoader")) as GameObject;
		
		_loader.GetComponent<CircleLoader>().Begin();
		
		return _loader;
	}
}
