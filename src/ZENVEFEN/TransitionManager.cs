/*
 * Slides the row of horizontal scenes sideways to move the view from one scene to another,
 * animating the current car, its wheels and its engine sound on the way.
 * TransitionToHorizontalScene, or TransitionByDirection for a neighbour, raises a began event and
 * sets isTransitioning. Tweens then move the scenes and pumps parents, shake the car parts and
 * spin the wheels, all after a half-second delay. When the scenes tween completes,
 * OnTransitionTweenCompleted raises the ended event, stores the new scene index and tells the
 * EngineSound coroutine to stop.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Core;

namespace ZENVEFEN{
	
	public class TransitionManager : MonoBehaviour {
		public Vector3 currentTargetPosition = new Vector3();

		public static bool isTransitioning = false;

		/// <summary>
		/// The width of one scene along x. Moving the parents to minus n times this offset brings
		/// scene n into view.
		/// </summary>
		public static Vector3 sceneOffset = new Vector3(SceneManager.SCENES_OFFSET_HORIZONTAL, 0, 0);
	
		private Texture2D[] buttonIcons;

		void Start () {
			currentTargetPosition = Vector3.zero;
			PrepareButtonIcons();
		}

		private void PrepareButtonIcons(){
			// LoadAll returns untyped Objects of the requested type. Each one is cast into a typed
			// array of the same length and order.
			UnityEngine.Object[] _buttonIcons = Resources.LoadAll("Paint/ButtonIcons", typeof(Texture2D));
			buttonIcons = new Texture2D[_buttonIcons.Length];

			for(int i = 0; i < _buttonIcons.Length; i++){
				buttonIcons[i] = _buttonIcons[i] as Texture2D;
			}
		}

		/// <summary>
		/// Adds direction to the current index, so +1 from index 2 targets 3. A target outside
		/// HORIZONTAL_SCENES only logs a message, so both ends of the row are hard stops.
		/// </summary>
		private void TransitionByDirection(int direction){
			int currentSceneIndex = SceneManager.CURRENT_SCENE_INDEX;
			int targetSceneIndex = currentSceneIndex + direction;

			if(targetSceneIndex >= 0 && targetSceneIndex < SceneManager.HORIZONTAL_SCENES.Length){
				TransitionToHorizontalScene(SceneManager.HORIZONTAL_SCENES[targetSceneIndex]);
			}else{
				Debug.Log("No more scenes");
			}
		}

		public void TransitionToHorizontalScene(string toSceneName){
			int _curSceneIndex = SceneManager.CURRENT_SCENE_INDEX;
			int targetSceneIndex = SceneManager.GetHorizontalSceneIndex(toSceneName); 

			// Asking for the scene already shown does nothing: no event and no tween.
			if(SceneManager.CURRENT_SCENE_INDEX != targetSceneIndex){
				
				TransitionEventManager.Instance.ThrowTransitionEvent(TransitionStatus.began,  SceneManager.GetCurrentSceneName(), toSceneName);
				
				TransitionToScene(_curSceneIndex, targetSceneIndex);
			}
		}

		private void TransitionToScene(int fromSceneIndex, int toSceneIndex){
			isTransitioning = true;
			// steps is signed, and sign keeps only its direction, used by the car and wheel
			// tweens.
			int steps = toSceneIndex - fromSceneIndex;
			int sign = fromSceneIndex < toSceneIndex ? 1 : -1;

			const float DURATION  = 2;

			// fromSceneIndex + steps equals toSceneIndex. For example, going from 1 to 3 gives
			// steps 2 and a target of -3 times sceneOffset.
			Vector3 transitionToPosition = sceneOffset * (fromSceneIndex + steps) * -1;

			if(Settings.currentCar != null){
				Settings.currentCar.SetCollidersEnabled(false);
			}

			AnimateTransition(DURATION, transitionToPosition, fromSceneIndex, toSceneIndex);
			AnimateCarForTransition(DURATION, sign, transitionToPosition, fromSceneIndex, toSceneIndex, true);
			AnimateWheelsForTransition(sign, DURATION, steps);
		}

		private void AnimateTransition(float duration, Vector3 transitionToPosition, int fromSceneIndex, int toSceneIndex){
			// Only this tween carries the completion callback. Its fromSceneIndex and toSceneIndex
			// arguments come back as parms[0] and parms[1] in OnTransitionTweenCompleted.
			Tweener scenesTweener = HOTween.To(SceneManager.scenesParent, duration, 
			                              new TweenParms()
								       			.Prop("position", transitionToPosition, false)							       
							           			.Ease(Settings.animationCurves.horizontalTransitions)
												.OnComplete(OnTransitionTweenCompleted, fromSceneIndex, toSceneIndex)
												.Delay(0.5f)
							              );

			// The pumps parent gets the same target, easing and delay, so it moves in step with
			// the scenes.
			Tweener pumpsTweener = HOTween.To(SceneManager.pumpsParent, duration, new TweenParms()
										  .Prop("position", transitionToPosition, false)							       
							           	  .Ease(Settings.animationCurves.horizontalTransitions)
							              .Delay(0.5f));
						
			scenesTweener.Play();
			pumpsTweener.Play();
		}

		private bool engineInterrupted = false;

		/// <summary>
		/// Plays the start clip and waits for the length returned by PlaySound unless interrupted.
		/// It then loops the running clip until interrupted and fades out whichever clip was
		/// playing. Finally it clears the flag so the next run starts fresh.
		/// </summary>
		public IEnumerator EngineSound(){
			CarEngine carEngine = Settings.currentCar.carEngine;

			float startTime = Time.time;
			float duration = SoundManager.Instance.PlaySound(carEngine.GetStartSound(), false);
			float targetTime = startTime + duration;

			while(!engineInterrupted && Time.time < targetTime){
				yield return null;
			}

			if(!engineInterrupted){
				SoundManager.Instance.PlaySound(carEngine.GetRunningSound(), true);
			
				while(!engineInterrupted){
					yield return null;
				}

				SoundManager.Instance.FadeOutSound(carEngine.GetRunningSound());
			}else{
				SoundManager.Instance.FadeOutSound(carEngine.GetStartSound());
			}

			engineInterrupted = false;
		}

		public void AnimateCarForTransition(float duration,
		                                    int sign,
		                                    Vector3 transitionToPosition,
		                                    int fromSceneIndex,
		                                    int toSceneIndex,
		                                    bool isCarToLagBehindCamera,
		                                    Car targetCar = null){
			
			if(Settings.currentCar != null){
				// The coroutine is started by name and is stopped only through the
				// engineInterrupted flag. It runs for the current car even when targetCar is a
				// different car.
				StartCoroutine("EngineSound");
				Settings.currentCar.PlayAddOnAnimations();
			}

			if(targetCar == null){
				targetCar = Settings.currentCar;
			}

			if(targetCar != null){
				// FindChild returns null for a missing child. Every car must therefore have
				// BaseLine and Shadow, with CarParts and frame under BaseLine, or the lines below
				// throw.
				Transform baseLine = targetCar.transform.FindChild("BaseLine");
				Transform shadow = targetCar.transform.FindChild("Shadow");

				Transform carParts = baseLine.FindChild("CarParts");
				Transform frame = baseLine.FindChild("frame");

				// Move the car to the outer limit
				if(isCarToLagBehindCamera){
					// With sign 1 the body and shadow shift 200 local units left while the scenes
					// move, so the car trails behind the camera.
					HOTween.To(baseLine, duration, new TweenParms()
					       			.Prop("localPosition",	baseLine.localPosition + Vector3.left * sign * 200, false)
									.Ease(Settings.animationCurves.horizontalTransitionsCar)
									.Delay(0.5f));

					HOTween.To(shadow, duration, new TweenParms()
					       			.Prop("localPosition",	shadow.localPosition + Vector3.left * sign * 200, false)
					       			.Ease(Settings.animationCurves.horizontalTransitionsCar)
					       			.Delay(0.5f));
				}

				// Each loop lasts a quarter of duration and moves up 2 units then back, five times
				// over. With duration 2 that is 5 × 0.5 = 2.5 seconds after the delay.
				HOTween.To(carParts, duration * 0.25f, new TweenParms()
					  .Prop("localPosition", carParts.localPosition + Vector3.up * 2, false)
					  .Ease(Settings.animationCurves.carVibrateTransition)
					  .Loops(5, LoopType.YoyoInverse)
					  .Delay(0.5f));

				HOTween.To(frame, duration * 0.25f, new TweenParms()
					  .Prop("localPosition",frame.localPosition + Vector3.up * 2, false)
					  .Ease(Settings.animationCurves.carVibrateTransition)
					  .Loops(5, LoopType.YoyoInverse)
					  .Delay(0.5f));
			}
		}

		public void AnimateWheelsForTransition(int sign, float duration, int steps, Car targetCar = null){
			
			if(targetCar == null){
				targetCar = Settings.currentCar;
			}

			if(targetCar != null){
				Transform[] wheelTransforms = targetCar.GetWheelTransforms();

				// The spin grows with distance. Two steps give 600 + 2 × 150 = 900 degrees about
				// z, and sign sets the direction.
				Vector3 wheelRotationVal = Vector3.forward * sign * (600f + Mathf.Abs(steps) * 150f);

				for(int i = 0; i < wheelTransforms.Length; i++){
					// The true flag makes the rotation relative, so it adds to each wheel's
					// current rotation.
					HOTween.To(wheelTransforms[i], duration, new TweenParms()
					       .Prop("localRotation", -wheelRotationVal, true)
						   .Ease(Settings.animationCurves.horizontalTransitions)
						   .Delay(0.5f));
				}
			}

		}

		public void OnTransitionTweenCompleted(TweenEvent data){
			// The indices are read in the same order they were passed to OnComplete: from first,
			// then to.
			int toPointIndex = (int)((object[])data.parms)[1];
			int fromPointIndex = (int)((object[])data.parms)[0];

			string toSceneName = SceneManager.GetSceneName(toPointIndex);
			string fromSceneName = SceneManager.GetSceneName(fromPointIndex);
		
			// The ended event fires before CURRENT_SCENE_INDEX is updated, so handlers running
			// during it still see the old index.
			TransitionEventManager.Instance.ThrowTransitionEvent(TransitionStatus.ended, fromSceneName, toSceneName);
			
			SceneManager.CURRENT_SCENE_INDEX = toPointIndex;


			InterruptEngineSound();
			
			if(Settings.currentCar != null){
				Settings.currentCar.StopAddOnAnimations();
			}
		}

		/// <summary>
		/// The flag is only set when a car exists, which matches EngineSound only starting when
		/// there is a car. Otherwise a stale true would end the next engine sound at once.
		/// </summary>
		public void InterruptEngineSound(){
			if(!engineInterrupted){
				if(Settings.currentCar != null){
					engineInterrupted = true;
				}
			}
		}
	}
}
