/*
 * One frame of an object animation: which frame object to show, and for how many seconds.
 */
using UnityEngine;

namespace ZENVEFEN {
	[System.Serializable]
	public class AnimationFrame
	{
		[SerializeField]
		public int index;

		[SerializeField]
		public float duration;
	}
}
