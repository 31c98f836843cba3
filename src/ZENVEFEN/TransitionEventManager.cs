/*
 * Broadcasts the start and end of scene transitions to subscribers through a lazily created
 * singleton. ThrowTransitionEvent logs the call and invokes the event. On an ended status it also
 * clears TransitionManager.isTransitioning, which TransitionManager sets when it starts moving
 * scenes.
 */
using UnityEngine;

namespace ZENVEFEN{ 
	public enum TransitionStatus { began, ended }

	public class TransitionEventManager{
		
		public delegate void TransitionEventHandler (TransitionStatus type, string fromScene, string toScene);
		/// <summary>
		/// Starts with an empty handler, so invoking the event with no subscribers does not throw.
		/// </summary>
		public event TransitionEventHandler TransitionEvent = delegate (TransitionStatus a, string b, string c) {
		};


		private static TransitionEventManager referance = null;
		private static readonly object padlock = new object();

		TransitionEventManager (){}

		public void ThrowTransitionEvent(TransitionStatus type, string fromScene, string toScene){
			Debug.Log("trans - type: " + type + " from: " + fromScene + " toScene: " + toScene);
			TransitionEvent(type, fromScene, toScene);

			if(type == TransitionStatus.ended){
				TransitionManager.isTransitioning = false;
			}
		}

		public static TransitionEventManager Instance {
			get{
				// The lock makes sure that concurrent first calls create only one instance.
				lock (padlock) {
					if(referance == null){
						referance = new TransitionEventManager();
					}
					return referance;
				}
			}
		}
			
	}
}
