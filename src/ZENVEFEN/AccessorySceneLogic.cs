/*
 * Builds, shows and removes the accessory scene and its add-on inventory menu in answer to scene
 * transition events. On a regular system the scene prefab and its menu are created once, at the
 * end of the first frame, and are then switched on and off. On a low-end system only the menu is
 * made, when the scene is entered, and it is destroyed after the scene is left. When a transition
 * begins, the scene is prepared, or scrolling stops if the scene is being left. When it ends, the
 * menu is set up and the current car's colliders are set for add-ons, or things are hidden and let
 * go. A scene that is only passed over is shown for the move with its menu logic off.
 */
using UnityEngine;
using System.Collections;

namespace ZENVEFEN {
	public class AccessorySceneLogic : MonoBehaviour {

		private GameObject accessorySceneParent;
		private GameObject scrollMenu;
		private InventoryScrollMenu scrollMenuScript;
		/// <summary>
		/// Read from Settings in Start. On a low-end system InitRoutine never runs, so
		/// accessorySceneParent stays null there.
		/// </summary>
		private bool lowEndSystem = true;
		
		// Use this for initialization
		void Start () {
			lowEndSystem = Settings.IS_LOW_END_SYSTEM;
			TransitionEventManager.Instance.TransitionEvent += OnTransitionEvent;
			if (lowEndSystem == false) {
				StartCoroutine(InitRoutine());
			}
		}

		private IEnumerator InitRoutine() {
			yield return new WaitForEndOfFrame();
			accessorySceneParent = Instantiate(Resources.Load("DynamicScenes/AccessoryScenePrefab")) as GameObject;
			accessorySceneParent.name = SceneManager.ACCESSORY_SCENE;
			accessorySceneParent.transform.parent = SceneManager.scenesParent;
			scrollMenu = (GameObject)Instantiate(Resources.Load("Inventory/MenuAddons"));
			// The menu is moved by the accessory scene's offset so that it sits in that scene's
			// area.
			scrollMenu.transform.position += SceneManager.GetSceneOffset(SceneManager.ACCESSORY_SCENE);
			scrollMenu.transform.parent = accessorySceneParent.transform;
			scrollMenuScript = scrollMenu.GetComponent<InventoryScrollMenu>();
			scrollMenuScript.containsObjectsOfType = InventoryItemType.Addon;
			// Stays hidden until a transition enters or passes over the scene.
			accessorySceneParent.SetActive(false);
		}

		public void EnteringSceneLowEndSystem() {
			if (scrollMenu == null) 
			{
				// The offset here is measured from the current horizontal scene, not from the
				// origin as in InitRoutine, because this menu is parented straight to
				// scenesParent.
				Vector3 offset = SceneManager.GetSceneOffset(SceneManager.ACCESSORY_SCENE) - SceneManager.GetSceneOffset(SceneManager.GetCurrentHorizontalScene());
				scrollMenu = (GameObject)Instantiate(Resources.Load("Inventory/MenuAddons"));
				scrollMenu.transform.position += offset;
				scrollMenu.transform.parent = SceneManager.scenesParent;
				scrollMenuScript = scrollMenu.GetComponent<InventoryScrollMenu>();
				scrollMenuScript.containsObjectsOfType = InventoryItemType.Addon;
			}
		}

		public void EnteringSceneHighEndSystem() {
			accessorySceneParent.SetActive(true);
		}

		public void EnteredScene() {

			// On a low-end system the menu is new on each visit, so it goes through InitMenu every
			// time the scene is entered.
			if (scrollMenuScript.IsInited() == false) {
				scrollMenuScript.InitMenu();
			}
			scrollMenuScript.OnEnteredScene();
			if (Settings.currentCar != null) {
				// In this scene only the add-on colliders stay on. Car part and wheel colliders
				// are off.
				Settings.currentCar.SetCarPartsCollidersEnabled(false);
				Settings.currentCar.SetAddOnCollidersEnabled(true);
				Settings.currentCar.SetWheelCollidersEnabled(false);
			}
		}

		public void ExitingScene() {

			if (Settings.currentCar != null) {
				// Leaving the scene turns all of the current car's colliders off.
				Settings.currentCar.SetCollidersEnabled(false);
			}

			scrollMenuScript.ForceStopScroll();
		}

		public void ExitedSceneHighEndSystem() {
			accessorySceneParent.SetActive(false);
		}

		public void ExitedSceneLowEndSystem() {
            // Clearing both references lets EnteringSceneLowEndSystem build a fresh menu next
            // time, since it checks scrollMenu for null.
            scrollMenuScript = null;
            Destroy(scrollMenu);
			scrollMenu = null;
		}

		public void OnTransitionEvent(TransitionStatus type, string fromScene, string toScene) {

			if (type == TransitionStatus.began) {

				if (toScene == SceneManager.ACCESSORY_SCENE) {
					if (lowEndSystem) {
						EnteringSceneLowEndSystem();
					}
					else {
						EnteringSceneHighEndSystem();
					}
				}
				else if (fromScene == SceneManager.ACCESSORY_SCENE) {
					ExitingScene();
				}
				else if (SceneManager.IsPassOverScene(SceneManager.ACCESSORY_SCENE, fromScene, toScene)) {
					if (lowEndSystem == false) {
						scrollMenuScript.DisableLogic();
						accessorySceneParent.SetActive(true);
					}
				}
			}
			else if (type == TransitionStatus.ended) {

				if (toScene == SceneManager.ACCESSORY_SCENE) {
					EnteredScene();
				}
				else if (fromScene == SceneManager.ACCESSORY_SCENE) {
					if (lowEndSystem) {
						ExitedSceneLowEndSystem();
					} 
					else {
						ExitedSceneHighEndSystem();
					}
				}
				else if (SceneManager.IsPassOverScene(SceneManager.ACCESSORY_SCENE, fromScene, toScene)) {
					if (lowEndSystem == false) {
						accessorySceneParent.SetActive(false);
					}
				}
			}
		}

		void OnDestroy() {

			// Unsubscribes from the shared manager so it no longer calls this destroyed component.
			TransitionEventManager.Instance.TransitionEvent -= OnTransitionEvent;
		}
	}

}
