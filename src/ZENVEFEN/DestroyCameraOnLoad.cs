/*
 * Keeps a single main camera across scene loads. The first camera registers in Settings.mainCamera
 * and persists, and any later camera destroys its own object.
 */
using UnityEngine;

namespace ZENVEFEN
{
	public class DestroyCameraOnLoad : MonoBehaviour
	{
		void Awake()
		{
			Camera currentCamera = GetComponent<Camera>();
			
			if (Settings.mainCamera != null && Settings.mainCamera != currentCamera)
			{
				DestroyImmediate(this.gameObject);
			}
			else
			{
				Settings.mainCamera = currentCamera;
				DontDestroyOnLoad(this.gameObject);
			}
		}
	}
}
