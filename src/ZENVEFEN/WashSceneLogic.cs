using UnityEngine;

namespace ZENVEFEN {
	/// <summary>
	/// Washes the current car: entering the wash scene turns on its dirt colliders, a finger that
	/// scrubs over the car cleans the smudge under it with the sponge, and leaving turns them off.
	/// </summary>
	public class WashSceneLogic : TouchHandler {
		
		// Listening starts only when the wash scene is entered.
		protected override void Start () {
			TransitionEventManager.Instance.TransitionEvent += OnTransitionEvent;
		}
		
		public void EnteredScene(){
			if(Settings.currentCar != null){
				Settings.currentCar.dirtMaster.EnableDirtColliders();
			}
			EnableListener();
		}
		
		public void ExitingScene(){
			DisableListener();
			if(Settings.currentCar != null){
				Settings.currentCar.dirtMaster.DisableDirtColliders();
			}
		}
		
		private void Scrub(GenericTouch touch){
			RaycastHit hit = Settings.navigatorMenu.RaycastWashScene(touch);
			if(hit.collider != null){
				Dirt dirt = hit.collider.GetComponent<Dirt>();
				if(dirt != null) dirt.SpongeClean();
			}
		}
		
		protected override void OnBeganTouch(GenericTouch touch, int fingerId){
			Scrub(touch);
		}
		
		protected override void OnMovedTouch(GenericTouch touch, int fingerId){
			Scrub(touch);
		}
		
		protected override void OnStationaryTouch(GenericTouch touch, int fingerId){
			Scrub(touch);
		}
		
		public void OnTransitionEvent(TransitionStatus type, string fromScene, string toScene){
			// Cleaning stops as the slide away begins and starts once the slide in has ended.
			if(type == TransitionStatus.began){
				if(fromScene == SceneManager.WASH_SCENE) ExitingScene();
			}
			else if(type == TransitionStatus.ended){
				if(toScene == SceneManager.WASH_SCENE) EnteredScene();
			}
		}
		
		protected override void OnDestroy() {
			TransitionEventManager.Instance.TransitionEvent -= OnTransitionEvent;
			base.OnDestroy();
		}
	}
}
