/*
 * Manages the pump scene's gas pump and electric charger, and their hose handles, across scene
 * transitions. On normal systems InitRoutine builds the scene prefab and both pumps once, a frame
 * after Start. On low-end systems the pumps are built only when a transition into the pump scene
 * begins, and destroyed when a transition out of it ends. Entering finishes with EnteredScene,
 * which needs the handles to exist. Leaving starts with ExitingScene, which stops pump sounds and
 * closes the car's caps.
 */
using UnityEngine;
using System.Collections;

namespace ZENVEFEN{
	
	public class PumpSceneLogic : MonoBehaviour {
		
		private HoseHandle gasPumpHandle;
		private HoseHandle electricChargerHandle;
		
		private GameObject gasPump;
		private GameObject charger;

		/// <summary>
		/// Overwritten from Settings in Start before any use.
		/// </summary>
		bool lowEndSystem = true;
		
		// Use this for initialization
		private void Start () {
			lowEndSystem = Settings.IS_LOW_END_SYSTEM;
			
			TransitionEventManager.Instance.TransitionEvent += OnTransitionEvent;

			if(!lowEndSystem) StartCoroutine(InitRoutine());
		}
		
		public IEnumerator InitRoutine(){
			// Defers loading by one frame after Start.
			yield return null;
			
			GameObject pumpScenePrefab = null;
			pumpScenePrefab = Instantiate(Resources.Load("DynamicScenes/PumpScenePrefab")) as GameObject;
			pumpScenePrefab.name = "PumpScenePrefab";
			pumpScenePrefab.transform.parent = SceneManager.scenesParent;
			pumpScenePrefab.transform.position = SceneManager.GetSceneOffset(SceneManager.PUMP_SCENE);
			
			gasPump = (GameObject) Instantiate(Resources.Load("PumpingStation/GasPump"));
			gasPump.name = "GasPump";
			// Shifted by the pump scene's offset so the pump sits in that scene.
			gasPump.transform.position += SceneManager.GetSceneOffset(SceneManager.PUMP_SCENE);
			gasPump.transform.parent = SceneManager.pumpsParent;
			gasPumpHandle = gasPump.GetComponentInChildren<HoseHandle>();
			
			charger = (GameObject) Instantiate(Resources.Load("PumpingStation/ElectricCharger"));
			charger.name = "ElectricCharger";
			charger.transform.position += SceneManager.GetSceneOffset(SceneManager.PUMP_SCENE);	
			charger.transform.parent = SceneManager.pumpsParent;
			electricChargerHandle = charger.GetComponentInChildren<HoseHandle>();
			
			// Init runs one frame after the pumps are instantiated.
			yield return null;
			gasPumpHandle.Init();
			electricChargerHandle.Init();
		}
		
		public IEnumerator EnteringSceneLowEndSystem(){
			// Builds only when no pumps exist, so repeated entries don't duplicate them.
			if(gasPump == null && charger == null){
				Vector3 posOffset = SceneManager.GetSceneOffset(SceneManager.PUMP_SCENE) - SceneManager.GetSceneOffset(SceneManager.GetCurrentHorizontalScene());
				
				gasPump = (GameObject) Instantiate(Resources.Load("PumpingStation/GasPump"));
				gasPump.name = "GasPump";
				gasPump.transform.position += posOffset;
				gasPump.transform.parent = SceneManager.scenesParent;
				gasPumpHandle = gasPump.GetComponentInChildren<HoseHandle>();
				
				charger = (GameObject) Instantiate(Resources.Load("PumpingStation/ElectricCharger"));
				charger.name = "ElectricCharger";
				charger.transform.position += SceneManager.GetSceneOffset(SceneManager.PUMP_SCENE);
				charger.transform.parent = SceneManager.scenesParent;
				electricChargerHandle = charger.GetComponentInChildren<HoseHandle>();

				yield return null;
				gasPumpHandle.Init();
				electricChargerHandle.Init();
			}
		}
		
		public void EnteredScene(){
			// Init runs again on every entry, before OnSceneEnter.
			gasPumpHandle.Init();
			gasPumpHandle.OnSceneEnter();
			electricChargerHandle.Init();
			electricChargerHandle.OnSceneEnter();
		}
		
		public void ExitingScene(){
			gasPumpHandle.OnSceneExit();
			electricChargerHandle.OnSceneExit();

			// Stops idle and filling sounds for both pumps, whichever may be playing.
			SoundManager.Instance.StopSound("Pumpstationen/Bensin_tanka");
			SoundManager.Instance.StopSound("Pumpstationen/Bensin_tomgang");
			SoundManager.Instance.StopSound("Pumpstationen/El_tomgang");
			SoundManager.Instance.StopSound("Pumpstationen/El_tanka");

			// Without a car there are no caps to close.
			if(Settings.currentCar != null){
				Settings.currentCar.OpenFuelCap(false);
				Settings.currentCar.OpenSocketCap(false);	
			}
		}
		
		public void ExitedSceneLowEndSystem(){
			// Clearing the references lets EnteringSceneLowEndSystem rebuild on the next entry.
			gasPumpHandle = null;
			electricChargerHandle = null;
			Destroy(gasPump);
			Destroy(charger);
			
			gasPump = null;
			charger = null;
		}
		
		public void OnTransitionEvent(TransitionStatus type, string fromScene, string toScene){
			if(type == TransitionStatus.began){
				if(toScene == SceneManager.PUMP_SCENE){
					// On normal systems the pumps already exist from InitRoutine, so only low-end
					// systems build here.
					if(lowEndSystem) StartCoroutine(EnteringSceneLowEndSystem());
				}
				else if(fromScene == SceneManager.PUMP_SCENE) ExitingScene();
			}
			else if(type == TransitionStatus.ended){
				if(toScene == SceneManager.PUMP_SCENE){
	   				EnteredScene();
				}
				else if(fromScene == SceneManager.PUMP_SCENE){
					// Normal systems keep their pumps for later visits.
					if(lowEndSystem) ExitedSceneLowEndSystem();
				}
			}
		}

		private void OnDestroy() {
			// Unsubscribes so the transition manager doesn't call a destroyed object.
			TransitionEventManager.Instance.TransitionEvent -= OnTransitionEvent;
		}
	}
}
