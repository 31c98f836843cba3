/*
 * Holds transition curves set in the inspector and registers itself in Settings on Awake.
 */
using UnityEngine;

namespace ZENVEFEN {
	public class AnimationCurves : MonoBehaviour {
		public AnimationCurve horizontalTransitions;
		public AnimationCurve horizontalTransitionsCar;
		public AnimationCurve wheelsTransition;
		public AnimationCurve carVibrateTransition;

		void Awake () { Settings.animationCurves = this; }
	}
}
