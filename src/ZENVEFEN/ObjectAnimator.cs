/*
 * Plays flipbook animations by turning the renderers of an object's child frames on and off. On
 * Start it indexes the children by the number in their names, hides every one except the default
 * frame, and listens to the shared animator event, acting only on ids that match
 * animatorIdentifier with case ignored. PlayAnimation finds a clip by asset name and starts a
 * coroutine that shows each frame for its duration, looping or stopping at the end. Only one clip
 * plays at a time: currentAnimation and the clip's interrupted and animating flags let a new
 * routine stop the old one and wait for it to finish.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace ZENVEFEN {
	public class ObjectAnimator : MonoBehaviour {

		private GameObject _gameObject;
		private Transform _transform;

		public string animatorIdentifier;

		[HideInInspector]
		public ObjectFrame[] frameObjects;

		public string defaultFrameName;
		/// <summary>
		/// -1 means there is no default frame.
		/// </summary>
		private int defaultFrameIndex = -1;

		private bool isInitialized = false;

		[HideInInspector]
		public ObjectAnimation currentAnimation;

		public List<ObjectAnimation> objectAnimations = new List<ObjectAnimation>();

		void Start () {
			_gameObject = gameObject;
			_transform = transform;

			Initialize();

			
			ObjAnimatorEventHandler.objectAnimatorEvent += OnObjectAnimatorEvent;
		}

		public void Initialize() {
			if (isInitialized == false) {
				PopulateObjectFrames();
				HideFrames();
				isInitialized = true;
			}
		}

		public void OnObjectAnimatorEvent(ObjectAnimatorAction action, string animatorId, string animName) {
			// Inactive objects ignore events and so never start a coroutine.
			if (gameObject.activeInHierarchy) {
				if (animatorIdentifier.Equals(animatorId, StringComparison.OrdinalIgnoreCase)) {
					if (action == ObjectAnimatorAction.play) {
						if (animName != null && animName.Length > 0) {
							PlayAnimation(animName);
						}
					}
					else if (action == ObjectAnimatorAction.stop) {
						StopAnimation();
					}
				}
			}
		}
		
		private void PopulateObjectFrames() {

			// Children are named with one leading character and a 1-based number. The number minus
			// one is the slot, so the numbers must run from 1 to childCount or a slot stays null.
			frameObjects = new ObjectFrame[_transform.GetChildCount()];
			
			if (defaultFrameName.Length > 0) {
				// A name such as "f3" maps to index 2. With an empty name the index stays -1.
				defaultFrameIndex = int.Parse(defaultFrameName.Substring(1)) - 1;
			}
			
			for (int i=0; i<_transform.GetChildCount(); i++) {
				Transform t = _transform.GetChild(i);

				// "f10" gives slot 9. A name with no number after the first character makes
				// int.Parse throw.
				int index = int.Parse(t.gameObject.name.Substring(1)) - 1;
				ObjectFrame obj = new ObjectFrame();
				obj.frameObjectName = t.gameObject.name;
				obj.renderers = t.gameObject.GetComponentsInChildren<Renderer>();
				
				frameObjects[index] = obj;
			}
		}

		public void ShowDefaultFrame() {
			for (int j=0; j < frameObjects.Length; j++) {
				// Only the default frame is shown. With index -1, every frame is hidden.
				SetEnabled(frameObjects[j], j == defaultFrameIndex);
			}
		}

		private void HideFrames() {
			for (int j=0; j < frameObjects.Length; j++) {
				// Leaves the default frame visible.
				if (defaultFrameIndex == -1 || j != defaultFrameIndex) {
					SetEnabled(frameObjects[j], false);
				}
			}
		}
		
		private void SetEnabled(ObjectFrame frameObj, bool enabled) {
			for (int j=0; j < frameObj.renderers.Length; j++) {
				frameObj.renderers[j].enabled = enabled;
			}
		}
		
		public ObjectFrame GetObjectFrame(ObjectAnimation anim, int animationFrameIndex) {
			// The frame's index field is a 0-based slot in frameObjects, unlike the 1-based child
			// names.
			return frameObjects[anim.animationFrames[animationFrameIndex].index];
		}

		public void PlayAnimation(string animationName) {

			ObjectAnimation objAnimation = null;

			for (int i=0; i<objectAnimations.Count; i++) {
				// Matched case-sensitively against the asset name, and the first match wins.
				if (objectAnimations[i].name == animationName) {
					objAnimation = objectAnimations[i];
					break;
				}
			}

			if (objAnimation != null) {
				StartCoroutine(PlayAnimationRoutine(objAnimation));
			}
			else {
				Debug.LogWarning("Zenvotia - No animation by the name: " + animationName + " on gameObject: " + _gameObject.name);
			}
		}

		public void StopAnimation() {

			if (currentAnimation != null) {
				// Only raises the flag. The running routine sees it at its next wait check and
				// ends.
				currentAnimation.interrupted = true;
			}
		}
		
		public IEnumerator PlayAnimationRoutine(ObjectAnimation anim) {
			
			// Asks the running animation to stop and waits until its routine has finished before
			// this one takes over; one that took over meanwhile is asked too. The frame left
			// showing is hidden.
			if (currentAnimation != null) {
				while (currentAnimation != null && currentAnimation.animating) {
					currentAnimation.interrupted = true;
					yield return null;
				}
				HideFrames();
			}
			
			currentAnimation = anim;
			
			// The flags live on the clip object, so they are reset each time it starts.
			anim.interrupted = false;
			anim.animating = true;
			
			int finalFrameIndex = anim.animationFrames.Count;
			int currentFrameIndex = 0;
			
			float targetTime = 0;
			float currentTime = 0;
			
			if (defaultFrameIndex != -1) {
				SetEnabled(frameObjects[defaultFrameIndex], false);
			}
			
			// A single-frame clip is shown once for its duration, and loop is ignored.
			if (anim.animationFrames.Count == 1) {
				
				SetEnabled(GetObjectFrame(anim, 0), true);
				currentTime = 0;
				targetTime = anim.animationFrames[currentFrameIndex].duration;

				while (anim.interrupted == false && currentTime < targetTime) {
					currentTime += Time.deltaTime;
					yield return null;
				}

				if (anim.defaultFrameOnEnd) {
					ShowDefaultFrame();
				}
			}
			else {
				
				// Each pass shows the current frame and hides the one before it. With three frames
				// and loop set, the index runs 0,1,2,0,..., and at 0 frame 2 is the one hidden.
				while (anim.loop || currentFrameIndex < finalFrameIndex) {
					
					SetEnabled(GetObjectFrame(anim, currentFrameIndex), true);
					
					if (currentFrameIndex == 0) {
						SetEnabled(GetObjectFrame(anim, finalFrameIndex -1), false);
					} else {
						SetEnabled(GetObjectFrame(anim, currentFrameIndex -1), false);
					}
					
					currentTime = 0;
					targetTime = anim.animationFrames[currentFrameIndex].duration;
					
					while (anim.interrupted == false && currentTime < targetTime) {
						currentTime += Time.deltaTime;
						yield return null;
					}
					
					if (anim.loop && currentFrameIndex == finalFrameIndex - 1) {
						currentFrameIndex = 0;
					} else {
						currentFrameIndex++;
					}
					
					// After a break the frame on show stays enabled. A waiting routine clears it
					// with HideFrames.
					if (anim.interrupted) {
						break;
					}
				}

				if (anim.defaultFrameOnEnd) {
					ShowDefaultFrame();
				}
			}

			// Clearing these ends the wait loop of any routine queued behind this one.
			anim.animating = false;
			currentAnimation = null;
		}

		// Deactivation stops the routine, so the animation it played is let go.
		void OnDisable() {
			if (currentAnimation != null) {
				currentAnimation.animating = false;
				currentAnimation = null;
			}
		}

		void OnDestroy() {
			// Unsubscribes so the static event no longer calls this destroyed animator.
			ObjAnimatorEventHandler.objectAnimatorEvent -= OnObjectAnimatorEvent;
		}
	}

	[System.Serializable]
	public class ObjectFrame {
		[SerializeField]
		public string frameObjectName;
		
		/// <summary>
		/// Filled in PopulateObjectFrames at run time instead of saved with the object.
		/// </summary>
		[System.NonSerialized]
		public Renderer[] renderers;
	}
}
