/*
 * Stores a frame-by-frame animation as an asset: the frame list, looping and end-frame flags, and
 * two runtime flags that are not saved.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ZENVEFEN {
	[System.Serializable]
	public class ObjectAnimation : ScriptableObject {
		[SerializeField]
		public List<AnimationFrame> animationFrames;
		
		[SerializeField]
		public bool loop;
		
		[SerializeField]
		public bool defaultFrameOnEnd;
		
		[System.NonSerialized]
		public bool interrupted = false;
		
		[System.NonSerialized]
		public bool animating = false;
		
		public void OnEnable () {
			// Gives new assets an empty frame list instead of null.
			if (animationFrames == null) {
				animationFrames = new List<AnimationFrame>();
			}
		}
	}
}
