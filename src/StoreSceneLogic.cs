/*
 * Spawns the Store prefab when a transition into the exit scene begins and destroys it when a
 * transition out of the exit scene ends. Creation runs in a coroutine that instantiates the prefab
 * and waits one frame. It then places the store 429 units left of the exit scene's x offset and
 * parents it under this object's "Scenes/ExitScenePrefab" child. tryingToCreate stops a second
 * coroutine from starting while one is still placing the store.
 */
using UnityEngine;
using System.Collections;
using ZENVEFEN;

public class StoreSceneLogic : MonoBehaviour {
	GameObject storeObject;
	Transform exitScenePrefab;
	bool tryingToCreate;
	
	void Start () {
		ZENVEFEN.TransitionEventManager.Instance.TransitionEvent += OnTransitionEvent;
	}
	void OnDestroy() {
		ZENVEFEN.TransitionEventManager.Instance.TransitionEvent -= OnTransitionEvent;
	}

	void EnteringScene() {
		storeObject = CreateStoreObject();
	}
	GameObject CreateStoreObject() {
		if(!tryingToCreate) {
			StartCoroutine(CreateScene());
		}
		// StartCoroutine runs CreateScene up to its first yield at once, so the new store is
		// usually already assigned when this returns.
		return storeObject;
	}
	
	IEnumerator CreateScene() {
		// The loop runs again only if the instantiated object cast to GameObject is null.
		while(storeObject == null) {
			tryingToCreate = true;
			storeObject = Instantiate(Resources.Load("Store/Store")) as GameObject;
			yield return null; // One Frame are used to allow Start inside Store.cs, Store() construcor must not be used.
			exitScenePrefab = transform.FindChild("Scenes/ExitScenePrefab");
			Vector3 pos = storeObject.transform.position;
			pos.x = SceneManager.GetSceneOffset(SceneManager.EXIT_SCENE).x - 429f;
			storeObject.transform.position = pos;
			storeObject.transform.parent = exitScenePrefab;
			tryingToCreate = false;
		}
	}
	void EnteredScene() {
	}
	
	void ExitingScene() {
	}
	
	void ExitedScene() {
		// Unity treats a destroyed object as equal to null, so the next entry's loop creates a
		// fresh store.
		Destroy(storeObject);
	}
	
	void OnTransitionEvent(ZENVEFEN.TransitionStatus type, string fromScene, string toScene) {
		// Began transitions map to entering or exiting, and ended transitions map to entered or
		// exited.
		if(type == ZENVEFEN.TransitionStatus.began) {
			if(toScene == SceneManager.EXIT_SCENE) {
				EnteringScene();
			} else if(fromScene == SceneManager.EXIT_SCENE) {
				ExitingScene();
			} else if(SceneManager.IsPassOverScene(SceneManager.EXIT_SCENE, fromScene, toScene)) {
				
			}
		} else if(type == ZENVEFEN.TransitionStatus.ended) {
			if(toScene == SceneManager.EXIT_SCENE) {
				EnteredScene();
			} else if(fromScene == SceneManager.EXIT_SCENE) {
				ExitedScene();
			} else if(SceneManager.IsPassOverScene(SceneManager.WASH_SCENE, fromScene, toScene)) {
				
			}
		}		
	}
}
