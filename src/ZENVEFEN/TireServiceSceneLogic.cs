/*
 * Manages the tire scene's wheel scroll menu and air pump across scene transitions, using one of
 * two strategies chosen in Start from Settings.IS_LOW_END_SYSTEM. On high-end systems both are
 * created once, a frame after Start, under a parent kept inactive except while the scene is
 * entered or passed over. On low-end systems they are created when a transition into the tire
 * scene begins and destroyed when a transition out ends. In both modes the air pump handle's Init
 * runs only after a frame has passed since instantiation. Entering also disables the current car's
 * wheel and part colliders.
 */
using UnityEngine;
using System.Collections;

namespace ZENVEFEN {
	public class TireServiceSceneLogic : MonoBehaviour {
		GameObject tireSceneParent;

		GameObject scrollMenu;
		InventoryScrollMenu scrollMenuScript;

		GameObject airPump;
		HoseHandle airPumpHandle;

		bool lowEndSystem = true;
		
		void Start () {
			lowEndSystem = Settings.IS_LOW_END_SYSTEM;
			TransitionEventManager.Instance.TransitionEvent += OnTransitionEvent;

			if(!lowEndSystem) {
				StartCoroutine(InitRoutine ());
			}
		}
		IEnumerator InitRoutine() {
			yield return null;
			tireSceneParent = new GameObject("TireServiceSceneParent");
			// The pump is parented under SceneManager.pumpsParent rather than this parent, so
			// deactivating the tire parent does not affect it.
			tireSceneParent.transform.parent = SceneManager.scenesParent;
			scrollMenu = Instantiate(Resources.Load("Inventory/MenuWheels")) as GameObject;
			scrollMenu.transform.position += SceneManager.GetSceneOffset(SceneManager.TIRE_SCENE);
			scrollMenu.transform.parent = tireSceneParent.transform;
			scrollMenuScript = scrollMenu.GetComponent<InventoryScrollMenu>();
			scrollMenuScript.containsObjectsOfType = ZENVEFEN.InventoryItemType.Wheel;
			
			airPump = Instantiate(Resources.Load("TireService/AirPump")) as GameObject;
			airPump.name = "AirPump";
			airPump.transform.position += SceneManager.GetSceneOffset(SceneManager.TIRE_SCENE);
			airPump.transform.parent = SceneManager.pumpsParent;
			airPumpHandle = airPump.GetComponentInChildren<HoseHandle>();
			yield return null;// Needs to be a frame before this is allowed
			airPumpHandle.Init();
			// Stays inactive until a transition into or across the tire scene activates it.
			tireSceneParent.SetActive(false);
		}
		public IEnumerator EnteringSceneLowEndSystem() {
			// Only creates when both objects are absent, so a repeated begin event does not
			// duplicate them.
			if(scrollMenu == null && airPump == null) {
				// This works 8-)
				Vector3 posOffset = SceneManager.GetSceneOffset(SceneManager.TIRE_SCENE) -
					SceneManager.GetSceneOffset(SceneManager.GetCurrentHorizontalScene());
				scrollMenu = Instantiate(Resources.Load("Inventory/MenuWheels")) as GameObject;
				// Shifts by the tire scene's offset minus the current scene's. For example,
				// offsets with x 2000 and 1000 move the prefabs 1000 along x.
				scrollMenu.transform.position += posOffset;
				scrollMenu.transform.parent = SceneManager.scenesParent;
				scrollMenuScript = scrollMenu.GetComponent<InventoryScrollMenu>();
				scrollMenuScript.containsObjectsOfType = ZENVEFEN.InventoryItemType.Wheel;
				
				airPump = Instantiate(Resources.Load("TireService/AirPump")) as GameObject;
				airPump.name = "AirPump";
				airPump.transform.position += posOffset;
				airPump.transform.parent = SceneManager.scenesParent;
				airPumpHandle = airPump.GetComponentInChildren<HoseHandle>();
				yield return null;// Needs to be a frame before this is allowed
				airPumpHandle.Init();
			}
		}
		public void EnteringSceneHighEndSystem() {
			tireSceneParent.SetActive(true);
		}
		/// <summary>
		/// Needs scrollMenuScript and airPumpHandle set, which on low-end systems happens once the
		/// entering coroutine has passed its frame wait.
		/// </summary>
		public void EnteredScene() {
			// Test if not inited, some array stuff where lout of index... Can be removed at any time, if for some unlikely reason the MenuWheels doesnt Init itself. Just an extra check.
			if(!scrollMenuScript.IsInited()) {
				scrollMenuScript.InitMenu();
			}
			scrollMenuScript.OnEnteredScene();

			// Disable wheel colliders when entering, this way it wont react to the scrolling contactions there..
			if(Settings.currentCar != null) {
				Settings.currentCar.SetWheelCollidersEnabled(false);
				Settings.currentCar.SetCarPartsCollidersEnabled(false);
			}
			// Init runs again on every entry, not only after creation.
			airPumpHandle.Init();
			airPumpHandle.OnSceneEnter();
		}
		public void ExitingScene() {
			scrollMenuScript.ForceStopScroll();
			airPumpHandle.OnSceneExit();
		}
		public void ExitedSceneHighEndSystem() {
			tireSceneParent.SetActive(false);
		}
		public void ExitedSceneLowEndSystem() {
			// Clearing the fields lets EnteringSceneLowEndSystem recreate both objects next time.
			scrollMenuScript = null;
			airPumpHandle = null;
			Destroy(airPump);
			Destroy(scrollMenu);
			airPump = null;
			scrollMenu = null;
		}
		
		public void OnTransitionEvent(TransitionStatus type, string fromScene, string toScene) {
			if(type == TransitionStatus.began) {
				if(toScene == SceneManager.TIRE_SCENE) {
					if(lowEndSystem) {
						StartCoroutine(EnteringSceneLowEndSystem());
					} else {
						EnteringSceneHighEndSystem();
					}
				} else if(fromScene == SceneManager.TIRE_SCENE) {
					ExitingScene();
				} else if(SceneManager.IsPassOverScene(SceneManager.TIRE_SCENE, fromScene, toScene)) {
					// Disable logic so that they dont use 50 joules of power in the object that is "streaming" in the
					// passover.
					if(!lowEndSystem) {
						// While a transition only passes across the tire scene, the menu's logic
						// is disabled but the parent is shown; it is hidden again when that
						// transition ends.
						scrollMenuScript.DisableLogic();
						tireSceneParent.SetActive(true);
					}					
				}
			} else if(type == TransitionStatus.ended) {
				if(toScene == SceneManager.TIRE_SCENE) {
					EnteredScene();
				} else if(fromScene == SceneManager.TIRE_SCENE) {
					if(lowEndSystem) {
						ExitedSceneLowEndSystem();
					} else {
						ExitedSceneHighEndSystem();
					}
				} else if(SceneManager.IsPassOverScene(SceneManager.TIRE_SCENE, fromScene, toScene)) {
					if(!lowEndSystem) {
						tireSceneParent.SetActive(false);
					}
				}		
			}			
		}
		
		void OnDestroy() {
			TransitionEventManager.Instance.TransitionEvent -= OnTransitionEvent;
		}
	}
}
