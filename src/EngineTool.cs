/*
 * A MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class EngineTool : MonoBehaviour {
	void Start() {
	}
	
	void Update() {
		
	}
}
