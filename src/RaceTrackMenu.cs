/*
 * Keeps a single live RaceTrackMenu in the static instance; a later copy destroys its whole game
 * object.
 */
using UnityEngine;

public class RaceTrackMenu : MonoBehaviour {
	public static RaceTrackMenu		instance = null;
	
	private void Start() {
		if (instance == null) { instance = this; }
		else { DestroyImmediate(gameObject); }
	}
	
	private void OnDestroy() { if (instance == this) { instance = null; } }
}
