using ZENVEFEN;
using UnityEngine;

/// <summary>
/// Handles the transitions on the entry scene.
/// </summary>
public class EntrySceneLogic : MonoBehaviour
{
	/// <summary>
	/// The object that represents the entry scene.
	/// </summary>
	public GameObject enterSceneObj;
	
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
		// Set position of entry scene
		CreateScene();
		
		// Entering the scene builds the entry scene on first use, or after a low-end system
		// destroyed it, and shows it again otherwise.
		enterSceneObj.SetActive(true);
	}
	
	private void CreateScene()
	{	
		if (enterSceneObj == null)
		{
			enterSceneObj = Instantiate(Resources.Load("DynamicScenes/EntryScenePrefab")) as GameObject;
			enterSceneObj.name = enterSceneObj.name.Replace("(Clone)", string.Empty);
			Vector3 entrySceneObjPos = enterSceneObj.transform.position;
			// Only x is taken from the scene offset; y and z stay as stored in the prefab.
			entrySceneObjPos.x = SceneManager.GetSceneOffset(SceneManager.ENTRY_SCENE).x;
			enterSceneObj.transform.position = entrySceneObjPos;
			enterSceneObj.transform.parent = SceneManager.scenesParent;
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
			if (enterSceneObj != null){
			Destroy(enterSceneObj);
			enterSceneObj = null;
			}
		}else{
		enterSceneObj.SetActive(false);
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
			if (toScene == SceneManager.ENTRY_SCENE)
			{
				EnteringScene();

			}
			else if (fromScene == SceneManager.ENTRY_SCENE)
			{
				ExitingScene();
			}
		}
		else if (type == TransitionStatus.ended)
		{	
			if (toScene == SceneManager.ENTRY_SCENE)
			{
				EnteredScene();
			}
			else if (fromScene == SceneManager.ENTRY_SCENE)
			{
				ExitedScene();
			}
		}
	}
	#endregion
}
