/*
 * Drives a touch navigation bar that slides between a hidden up position and a usable down
 * position. It highlights the current horizontal scene's button and starts a scene transition when
 * a button is tapped. Start builds the positions and the highlight table, then subscribes to
 * transition and game events, which slide the bar or switch touch input off and on. Touches count
 * only while the bar is down: a hit button plays feedback, updates highlights and requests its
 * scene or the shared engine scene. A coroutine can pulse the in or out button until it is
 * pressed.
 */
using UnityEngine;
using System.Collections;

namespace ZENVEFEN{
	
	public class NavigatorMenu : TouchHandler {

		private GameObject _navigatorMenu;
		private Transform  _navigatorMenuTransform;
		
		private Vector3 upMenuPosition;
		private Vector3 downMenuPosition;

		private GameObject[] highlights;
		private GameObject engineHighlight;
		
		/// <summary>
		/// Set as soon as a slide starts, not when it ends; touches are handled only while it is
		/// true.
		/// </summary>
		private bool isDown = false;
		
		/// <summary>
		/// Guards OnEnable, which Unity also calls before Start, when the fields it reads are not
		/// yet set.
		/// </summary>
		private bool started = false;
		
		private GameObject _engine;
		
		// Draw attention to in/out button
		private GameObject targetButton = null;
		/// <summary>
		/// Keeps DrawAttentionRoutine looping; cleared by pressing the target button or by
		/// re-enabling the menu.
		/// </summary>
		private bool drawAttention = false;
		
		protected override void Start () {
			CreateNavigatorMenu();

			TransitionEventManager.Instance.TransitionEvent += OnTransitionEvent;
			GameController.onGameEvent += OnGameEvent;

			PrepareHilights();
			
			base.Start();
			
			started = true;

			// With a car present the menu was never moved up, so this tween changes no position
			// but sets isDown so touches are accepted.
			if(Settings.currentCar != null) MoveDown();
		}
		
		void OnEnable(){
			if(started){
				targetButton = null;
				drawAttention = false;

				if(Settings.currentCar == null){
					_navigatorMenuTransform.position = upMenuPosition;
					isDown = false;	
				}
				
				// Resynchronises highlights with the current scene index, which may have changed
				// while the menu was disabled.
				for(int i = 0; i < highlights.Length; i++){
					highlights[i].SetActive(SceneManager.CURRENT_SCENE_INDEX == i);
				}
			}
		}

		private void PrepareHilights(){
			int horizontalScenes = SceneManager.HORIZONTAL_SCENES.Length;
			highlights = new GameObject[SceneManager.HORIZONTAL_SCENES.Length];
			for(int i = 0; i < horizontalScenes; i++){
				// Expects one child Highlight/ButtonN per horizontal scene, counting from 0; a
				// missing one throws here.
				highlights[i] = _navigatorMenuTransform.FindChild("Highlight/Button" + i).gameObject;
				if(SceneManager.CURRENT_SCENE_INDEX != i) highlights[i].SetActive(false);

			}
			engineHighlight = _navigatorMenuTransform.FindChild("Highlight/ButtonEngine").gameObject;
			engineHighlight.SetActive(false);
		}

		private void CreateNavigatorMenu () {
			_navigatorMenu = gameObject;
			_navigatorMenu.name = "_NavigatorMenu";

			_navigatorMenuTransform = transform;
	        downMenuPosition = _navigatorMenuTransform.position;
	        // The up position is 130 units above where the menu was placed.
	        upMenuPosition = downMenuPosition + (Vector3.up*130);

			if(Settings.currentCar == null) _navigatorMenuTransform.position = upMenuPosition;

			Settings.navigatorMenu = this;
		}

		protected override void OnBeganTouch(GenericTouch touch, int fingerId){
			// The shared flag is set for the length of this handler and cleared at its end.
			if(isDown && !GameController.isProcessingNavigationInteraction){
				GameController.isProcessingNavigationInteraction = true;
				
				RaycastHit h = RaycastScene(touch);
				if(h.collider != null){
					GameObject hitObject = h.collider.gameObject;
					// Only colliders exactly two levels below the menu count as menu buttons.
					if(hitObject.transform.parent != null && hitObject.transform.parent.parent == _navigatorMenuTransform){
						PressedSceneMenuIcon(hitObject);
						if(hitObject == targetButton){
							drawAttention = false;
							targetButton = null;				
						}
					}	
				}
				GameController.isProcessingNavigationInteraction = false;
			}
		}
		
		private void PressedSceneMenuIcon(GameObject hitObject){
			SoundManager.Instance.PlaySoundAtPoint("GUI/Knapptryck_1", 1f);
			iTween.PunchScale(hitObject, iTween.Hash("amount", new Vector3(-.4f,-.4f, 1f), "time", 1.4f));
			
			// Engine button highlighting is left to TransitionToEngineScene, which does it only
			// when a car exists.
			if(!hitObject.name.StartsWith("ButtonEngine")) SwitchHighlight(hitObject);
			TransitionToSceneByButtonName(hitObject);
		}

		public void DrawAttentionToInButton(){
			// No pulse when already in the entry scene; the out button mirrors this with the exit
			// scene.
			if(SceneManager.GetCurrentSceneName() != SceneManager.ENTRY_SCENE){
				targetButton = _navigatorMenuTransform.FindChild("Icons/Button0").gameObject;
				StartCoroutine(DrawAttentionRoutine());	
			}
		}

		public void DrawAttentionToOutButton(){
			if(SceneManager.GetCurrentSceneName() != SceneManager.EXIT_SCENE){
				targetButton = _navigatorMenuTransform.FindChild("Icons/Button7").gameObject;
				StartCoroutine(DrawAttentionRoutine());	
			}
		}
		
		private IEnumerator DrawAttentionRoutine(){
			drawAttention = true;

			iTween.PunchScale(targetButton, iTween.Hash("amount", new Vector3(-.4f,-.4f, 1f), "time", 1.4f));

			float elapsedTime = 0;
			while(drawAttention){
				yield return null;
				elapsedTime += Time.deltaTime;

				// Pulses once at once, then every 5 seconds while the flag stays set.
				if(elapsedTime >= 5f){
					iTween.PunchScale(targetButton, iTween.Hash("amount", new Vector3(-.4f,-.4f, 1f), "time", 1.4f));
					elapsedTime = 0;
				}
			}
		}

		public void ReturnFromEngineScene(){
			engineHighlight.SetActive(false);
			highlights[SceneManager.CURRENT_SCENE_INDEX].SetActive(true);
		}
		
		private void SwitchHighlight(GameObject hitObject){
			if(hitObject.name.Equals("ButtonEngine")){
				engineHighlight.SetActive(true);
				highlights[SceneManager.CURRENT_SCENE_INDEX].SetActive(false);

			}
			else if(hitObject.name.StartsWith("Button")){
				// The name suffix is the scene index: Button3 gives 3.
				int i = int.Parse(hitObject.name.Substring("Button".Length));

				// Tapping the current scene's button leaves highlights unchanged.
				if(i != SceneManager.CURRENT_SCENE_INDEX){
					engineHighlight.SetActive(false);
					highlights[i].SetActive(true);
					highlights[SceneManager.CURRENT_SCENE_INDEX].SetActive(false);
				}
			}
		}

		public void HighLightButton(int index){
			if(index != SceneManager.CURRENT_SCENE_INDEX){
				highlights[index].SetActive(true);
				highlights[SceneManager.CURRENT_SCENE_INDEX].SetActive(false);
			}
		}
		
		public void HighLightEngineButton(){
			highlights[SceneManager.CURRENT_SCENE_INDEX].SetActive(false);
			engineHighlight.SetActive(true);
		}

		public void MoveUp(){
			if(isDown){
				// The isDown guard avoids restarting the slide when already up; MoveDown mirrors
				// it.
				iTween.MoveTo(_navigatorMenu, iTween.Hash("position",upMenuPosition,"time",1.0f
	                             ,"easetype",iTween.EaseType.easeOutSine));
				isDown = false;	
			}
		}
		
		public void MoveDown(){
			print("nav menu: move down");
			if(!isDown){
				iTween.MoveTo(_navigatorMenu, iTween.Hash("position",downMenuPosition,"time",1.0f
	                             , "easetype",iTween.EaseType.easeOutElastic));
				isDown = true;
			}
		}
		
		public void TransitionToEngineScene(GameObject hitObject){
			if(Settings.currentCar != null){
				SwitchHighlight(hitObject);

				// The engine scene is loaded once and reused on later visits.
				if(_engine == null){
					_engine = Instantiate(Resources.Load("EngineScene/FinishedPrefabs/EngineScene")) as GameObject;
					_engine.name = "EngineScene";
				}	

				_engine.GetComponent<Engine>().StartEngineScene();
			}
		}
				
		private void TransitionToSceneByButtonName(GameObject hitObject){
			int hitObjectButtonIndex = -1;
			string hitObjectName = hitObject.name;
			if(hitObjectName.StartsWith("ButtonEngine")){
				TransitionToEngineScene(hitObject);
			}else{
				if(hitObjectName.StartsWith("Button")){
					hitObjectButtonIndex = int.Parse(hitObjectName.Substring("Button".Length));
				}
				else{
					// After logging, the index stays -1 and is still passed to GetSceneName.
					Debug.LogError("Invalid brushIcon name: " + hitObjectName);
				}
				GameController.transitionManager.TransitionToHorizontalScene(SceneManager.GetSceneName(hitObjectButtonIndex));
			}
		}

		private RaycastHit RaycastScene(GenericTouch touch){
			RaycastHit hit;
			// Casts along +Z from the touch's world point, up to 1500 units.
			Physics.Raycast( Camera.main.ScreenToWorldPoint(touch.position), Vector3.forward, out hit, 1500.0f);
			return hit;
		}
		
		public RaycastHit RaycastWashScene(GenericTouch touch){
			RaycastHit hit;
			Vector3 v3 = Camera.main.ScreenToWorldPoint(touch.position);
			// Starts the ray 20 units below the menu's z and casts only 100 units, so it reaches
			// just objects near the menu's depth.
			v3.z = _navigatorMenuTransform.position.z - 20f;
			
			Physics.Raycast( v3, Vector3.forward, out hit, 100.0f);
			
			return hit;
		}
		
		// EVENT HANDLERS;

		public void OnTransitionEvent(TransitionStatus type, string fromScene, string toScene){
			// Touch input is off for the length of a transition.
			if(type == TransitionStatus.began) DisableListener();
			else if(type == TransitionStatus.ended) EnableListener();
		}
		
		public void OnGameEvent(GameEvent gameEvent){
			print ("GAME EVENT! " + gameEvent);
			switch(gameEvent){
			// The menu hides during uninterruptible routines and returns when they end or a car
			// enters.
			case GameEvent.StartedUninterruptableRoutine:
				MoveUp();
				break;
			
			case GameEvent.CustomCarEnteredGarage:
				MoveDown();
				break;
			
			case GameEvent.EndedUninterruptableRoutine:
				MoveDown();
				break;
			
			case GameEvent.ShowStoreReward: DisableListener(); break;
			case GameEvent.ShowStoreRewardEnded: EnableListener(); break;
			}
		}

		protected override void OnDestroy() {
			// Unsubscribes from the singleton and static events so they don't call into a
			// destroyed menu.
			TransitionEventManager.Instance.TransitionEvent -= OnTransitionEvent;
			GameController.onGameEvent -= OnGameEvent;
			base.OnDestroy();
		}
	}
}
