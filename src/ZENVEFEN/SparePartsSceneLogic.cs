/*
 * Keeps the spare-parts inventory menu in step with scene transitions reported by
 * TransitionEventManager, in one of two modes chosen from Settings.IS_LOW_END_SYSTEM at Start. In
 * the high-end mode the menu is built once, a frame after Start, under an inactive parent that is
 * switched on when a transition heads into or passes over this scene and switched off when a
 * transition out of it or the pass ends. In the low-end mode the menu is instantiated when a
 * transition into the scene begins and destroyed when a transition out of it ends. When a
 * transition into the scene ends, EnteredScene sets up the menu and enables the current car's part
 * colliders while disabling its add-on and wheel colliders.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ZENVEFEN{

	public class SparePartsSceneLogic : MonoBehaviour{

		GameObject sparePartsSceneParent;

		GameObject scrollMenu;
		InventoryScrollMenu scrollMenuScript;

		/// <summary>
		/// Overwritten in Start; every later branch reads this copy, so the mode is fixed for the
		/// component's lifetime.
		/// </summary>
		bool lowEndSystem = true;

		void Start () {
			lowEndSystem = Settings.IS_LOW_END_SYSTEM;

			// Subscribed here and removed in OnDestroy, so a destroyed component no longer
			// receives transition events.
			TransitionEventManager.Instance.TransitionEvent += OnTransitionEvent;

			if(!lowEndSystem){
				StartCoroutine(InitRoutine());
			}
		}

		IEnumerator InitRoutine()
		{
			// Resumes on the next frame, so the menu is built after Start has returned rather than
			// inside it.
			yield return null;

			// Create parent object
			sparePartsSceneParent = new GameObject("SparePartsSceneParent");
			sparePartsSceneParent.transform.parent = SceneManager.scenesParent;

			scrollMenu =  (GameObject)Instantiate(Resources.Load("Inventory/MenuSpareParts"));
			// Shifts the menu from its prefab position by the scene's offset to place it at the
			// spare-parts scene.
			scrollMenu.transform.position += SceneManager.GetSceneOffset(SceneManager.SPARE_PARTS_SCENE);
			scrollMenu.transform.parent = sparePartsSceneParent.transform;
			scrollMenuScript = scrollMenu.GetComponent<InventoryScrollMenu>();
			scrollMenuScript.containsObjectsOfType = InventoryItemType.SparePart;

			// Starts hidden; only transition events make it active.
			sparePartsSceneParent.SetActive(false);
		}

		public void EnteringSceneLowEndSystem () {
			if(scrollMenu == null){
				// Seen as we cant see it we should pre instantiate it.
				Vector3 offset = SceneManager.GetSceneOffset(SceneManager.SPARE_PARTS_SCENE) - SceneManager.GetSceneOffset(SceneManager.GetCurrentHorizontalScene());
				scrollMenu =  (GameObject)Instantiate(Resources.Load("Inventory/MenuSpareParts"));
				scrollMenu.transform.position += offset;
				// Parented straight to the scenes parent, since the per-scene parent exists only
				// in the high-end mode.
				scrollMenu.transform.parent = SceneManager.scenesParent;
				scrollMenuScript = scrollMenu.GetComponent<InventoryScrollMenu>();
				scrollMenuScript.containsObjectsOfType = InventoryItemType.SparePart;
			}
		}
		
		public void EnteringSceneHighEndSystem()
		{
			sparePartsSceneParent.SetActive(true);
		}
		
		
		public void EnteredScene () {
			// Requires scrollMenuScript to be set, by InitRoutine in the high-end mode or by
			// EnteringSceneLowEndSystem when the transition began.
			if(!scrollMenuScript.IsInited()){
				scrollMenuScript.InitMenu();
			}
			scrollMenuScript.OnEnteredScene();
			
			
			if(Settings.currentCar != null){
				Settings.currentCar.SetCarPartsCollidersEnabled(true);
				Settings.currentCar.SetAddOnCollidersEnabled(false);
				Settings.currentCar.SetWheelCollidersEnabled(false);
			}
		}

		public void ExitingScene () {
			if(Settings.currentCar != null){
				// Turns off all of the car's colliders on leaving, undoing the selective switch
				// made in EnteredScene.
				Settings.currentCar.SetCollidersEnabled(false);
			}
			
			scrollMenuScript.ForceStopScroll();
		}
		
		public void ExitedSceneHighEndSystem () {
			sparePartsSceneParent.SetActive(false);
		}
		
		public void ExitedSceneLowEndSystem () {
			// Clears both references so the next transition into the scene creates a fresh menu
			// through the null check in EnteringSceneLowEndSystem.
			scrollMenuScript = null;
			Destroy (scrollMenu);
			scrollMenu = null;
		}


		public void OnTransitionEvent(TransitionStatus type, string fromScene, string toScene){
			// Began handles entering, leaving and passing over; ended finishes the same three
			// cases, so each scene change calls a matching pair of methods in order.
			if (type == TransitionStatus.began) {
				if (toScene == SceneManager.SPARE_PARTS_SCENE) {
					
					if(lowEndSystem){
						EnteringSceneLowEndSystem();
					}else{
						EnteringSceneHighEndSystem();
					}
					
				}else if(fromScene == SceneManager.SPARE_PARTS_SCENE){
					ExitingScene();
					
				}else if(SceneManager.IsPassOverScene(SceneManager.SPARE_PARTS_SCENE, fromScene, toScene)){
					if(!lowEndSystem){
						scrollMenuScript.DisableLogic();
						sparePartsSceneParent.SetActive(true);
					}
				}
				
			}else if (type == TransitionStatus.ended) {
				if (toScene == SceneManager.SPARE_PARTS_SCENE) {
					EnteredScene();
					
				}else if(fromScene == SceneManager.SPARE_PARTS_SCENE){
					if(lowEndSystem){
						ExitedSceneLowEndSystem();
					}else{
						ExitedSceneHighEndSystem();
					}
					
				}else if(SceneManager.IsPassOverScene(SceneManager.SPARE_PARTS_SCENE, fromScene, toScene)){
					if(!lowEndSystem){
						sparePartsSceneParent.SetActive(false);
					}
				}
			}
		}
		
		void OnDestroy(){
			TransitionEventManager.Instance.TransitionEvent -= OnTransitionEvent;
		}

	}
}
