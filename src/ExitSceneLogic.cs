using ZENVEFEN;
using UnityEngine;

/// <summary>
/// Handles the transitions on the exit scene.
/// </summary>
public class ExitSceneLogic : MonoBehaviour
{
	/// <summary>
	/// The object that represents the exit scene.
	/// </summary>
	GameObject exitSceneObj;
	
	bool isLoaded = false;
	
	#region MonoBehaviour
	
	private void Start()
	{
		TransitionEventManager.Instance.TransitionEvent += OnTransitionEvent;
	}
	
	private void OnDestroy()
	{
		TransitionEventManager.Instance.TransitionEvent -= OnTransitionEvent;
	}
	
	#endregion
	
	#region Event handling
	
	/// <summary>
	/// Things to set up when entering the scene.
	/// </summary>
	private void EnteringScene()
	{
		// Set position of exit scene
		CreateScene();
		
		// Entering the scene builds the exit scene on first use, or after a low-end system
		// destroyed it, and shows it again otherwise.
		exitSceneObj.SetActive(true);
	}
	
	private void CreateScene()
	{	
		if (exitSceneObj == null)
		{
			exitSceneObj = Instantiate(Resources.Load("DynamicScenes/ExitScenePrefab")) as GameObject;
			exitSceneObj.name = exitSceneObj.name.Replace("(Clone)", string.Empty);
			Vector3 exitSceneObjPos = exitSceneObj.transform.position;
			// Only x is taken from the scene offset; y and z stay as stored in the prefab.
			exitSceneObjPos.x = SceneManager.GetSceneOffset(SceneManager.EXIT_SCENE).x;
			exitSceneObj.transform.position = exitSceneObjPos;			
			exitSceneObj.transform.parent = SceneManager.scenesParent;
		}
	}
	
	/// <summary>
	/// Things to set up after everything else on entering the scene has been set up.
	/// </summary>
	private void EnteredScene()
	{	
	}
	
	/// <summary>
	/// Things to set up when the scene is about to be exited.
	/// </summary>
	private void ExitingScene()
	{
	}
	
	/// <summary>
	/// Things to set up when the scene has been exited.
	/// </summary>
	private void ExitedScene()
	{
		// On low-end systems the scene is destroyed to free memory and rebuilt on the next entry;
		// elsewhere it is only hidden.
		if (Settings.IS_LOW_END_SYSTEM){
			if (exitSceneObj != null){
			Destroy(exitSceneObj);
			exitSceneObj = null;
			}
		}else{
		exitSceneObj.SetActive(false);
		}
	}
	
	/// <summary>
	/// Event method, fired when a transition has began.
	/// </summary>	
	private void OnTransitionEvent(TransitionStatus type, string fromScene, string toScene)
	{
		// Began handles the start of a transition and ended its finish; each fires once for the
		// destination scene and once for the origin.
		if (type == TransitionStatus.began)
		{
			if (toScene == SceneManager.EXIT_SCENE)
			{
				EnteringScene();
			}
			else if (fromScene == SceneManager.EXIT_SCENE)
			{
				ExitingScene();
			}
		}
		else if (type == TransitionStatus.ended)
		{
			if (toScene == SceneManager.EXIT_SCENE)
			{
				EnteredScene();
			}
			else if (fromScene == SceneManager.EXIT_SCENE)
			{
				ExitedScene();
			}
		}
	}
	#endregion
}
