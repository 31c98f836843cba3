using System.Collections.Generic;
using UnityEngine;
using ZENVEFEN;

[System.Serializable]
public class SceneManager : MonoBehaviour
{
	public static string SCENE_MANAGER_NAME = "_SceneManager";

    public static string ENTRY_SCENE = "Entry";
    public static string PUMP_SCENE = "Pumps";
	public static string TIRE_SCENE = "Tires";
	public static string SPARE_PARTS_SCENE = "SpareParts";
    public static string ACCESSORY_SCENE = "Accessory";
    public static string PAINT_SCENE = "Paint";
    public static string WASH_SCENE = "Wash";
	public static string EXIT_SCENE = "Exit";

	public static int NO_SCENE = 0;
	public static int ENGINE_SCENE = 1;
	public static int BACKYARD_SCENE = 2; 

	public static int CURRENT_SCENE_INDEX;
	/// <summary>
	/// The array order defines each scene's index and therefore its horizontal position. Reordering
	/// it moves scenes and changes every offset.
	/// </summary>
	public static string[] HORIZONTAL_SCENES = new string[]
    {ENTRY_SCENE, PUMP_SCENE, TIRE_SCENE, SPARE_PARTS_SCENE, ACCESSORY_SCENE, PAINT_SCENE, WASH_SCENE, EXIT_SCENE};
	public static Dictionary<string, int> horizontalSceneNameToIndex;

	public static float SCENES_OFFSET_HORIZONTAL = 1700;
	public static float SCENES_OFFSET_VERTICAL = 1700;

	public static Transform scenesParent;
	public static Transform pumpsParent;

	private GameObject _horizontalBackground;
	private static GameObject gui;
	private static GameObject navMenu;
	public static int CURRENT_VERTICAL_SCENE;
	private Dictionary<string, bool> enableStates;

	void Awake()
	{
		Settings.sceneManager = this;
		scenesParent = gameObject.GetChildByName("Scenes").transform;
		pumpsParent = gameObject.GetChildByName("PumpsGroup").transform;

		horizontalSceneNameToIndex = new Dictionary<string, int>();
		for (int i = 0; i < HORIZONTAL_SCENES.Length; i++) 
		{
			// Add throws on duplicate names, so every entry here must be unique.
			horizontalSceneNameToIndex.Add (HORIZONTAL_SCENES [i], i);
		}
	}

	void Start()
    {
		PrepareHorizontalBackground();

		//create current scene index at start
		CURRENT_SCENE_INDEX = 0;

		CURRENT_VERTICAL_SCENE = NO_SCENE;

		gui = gameObject.GetChildByName ("GUI");
		navMenu = gameObject.GetChildByName ("_NavigatorMenu");

		GameController.transitionManager = gameObject.AddComponent<TransitionManager> ();

		if (Settings.character != null)
		{
			Settings.character.PlaceCharacter();
		}
	}

	public void ResetToFirstScene()
	{
		if(SceneManager.CURRENT_SCENE_INDEX > 0)
		{
			//these two loads scene from veryRight direction
			TransitionEventManager.Instance.ThrowTransitionEvent(TransitionStatus.began, SceneManager.GetSceneName(SceneManager.CURRENT_SCENE_INDEX), SceneManager.GetSceneName(0));
			TransitionEventManager.Instance.ThrowTransitionEvent(TransitionStatus.ended, SceneManager.GetSceneName(SceneManager.CURRENT_SCENE_INDEX), SceneManager.GetSceneName(0));
			// Scenes are placed relative to the current scene, so the parents go back to the
			// origin for index 0.
			scenesParent.position = Vector3.zero;
			pumpsParent.position = Vector3.zero;
			//current index must be brought back
			SceneManager.CURRENT_SCENE_INDEX = 0;
		}
	}
    
    //CENTER is where vertical nav menu is located
    //each scene rotates after it going left or right
    //this assumption is for horizontal scenes only NOT THE ENGINE SCENE
    public static string GetSceneName(int index)
    {
        return HORIZONTAL_SCENES[index];
    }

    public static string GetCurrentSceneName()
    {
        return HORIZONTAL_SCENES[CURRENT_SCENE_INDEX];
    }

    void PrepareHorizontalBackground()
    {
        _horizontalBackground = GameObject.Find("_BackgroundHorizontal");
        _horizontalBackground.transform.parent = scenesParent;  //for now use the scenes parent 
    }

    /**
     * true when passScene lies strictly between fromScene and toScene,
     * in either direction
     */
	public static bool IsPassOverScene(string passScene, string fromScene, string toScene)
    {
		int passSceneIndex = GetHorizontalSceneIndex(passScene);
		int fromSceneIndex = GetHorizontalSceneIndex(fromScene);
		int toSceneIndex = GetHorizontalSceneIndex(toScene);

		// For example, from Entry(0) to Wash(6), Paint(5) lies between them and counts as passed
		// over. The endpoints themselves never count. An unknown name returns -666, which never
		// lies between two valid indices.
		return (fromSceneIndex >= 0 && toSceneIndex >= 0 && fromSceneIndex < toSceneIndex && passSceneIndex > fromSceneIndex && passSceneIndex < toSceneIndex)
		|| (toSceneIndex >= 0 && fromSceneIndex > toSceneIndex && passSceneIndex > toSceneIndex && passSceneIndex < fromSceneIndex);
    }

	public static int GetHorizontalSceneIndex(string sceneName)
	{
		// -666 marks "not a horizontal scene".
		int index = -666;

		if (horizontalSceneNameToIndex != null)
		{
			if (!horizontalSceneNameToIndex.TryGetValue(sceneName, out index)) //s cache dictionary. Instantaneous access to data
			{
				index = -666;
			}
		}
		else
		{
			// This fallback runs only before Awake has filled the dictionary.
			for (int i = 0; i < HORIZONTAL_SCENES.Length; i++)
			{ //list doesnt support "in" keyword, so going to iterate
				if (sceneName == HORIZONTAL_SCENES[i])
				{
					index = i;
					break;
				}
			}
		}

		return index;
	}

	public static string GetCurrentHorizontalScene()
	{
		return HORIZONTAL_SCENES [CURRENT_SCENE_INDEX];
	}

    /**
     * All offsets are based on current position
     * 
     * horizontal offset : currentScene -> sceneName direction, Vector3
     */
    public static Vector3 GetSceneOffset(string sceneName)
    {
        int currentSceneIndex = CURRENT_SCENE_INDEX; //current is always the one in middle
        int destIndex = GetHorizontalSceneIndex(sceneName);

        // For example, with Tires (2) current and Paint (5) as the target, the offset is
        // (5-2)×1700 = 5100 on x.
        return new Vector3((destIndex - currentSceneIndex) * SCENES_OFFSET_HORIZONTAL, 0, 0);
    }

	public void EnableContent(bool enable)
	{
		// Does nothing before Awake has set scenesParent.
		if(scenesParent != null)
		{
			scenesParent.gameObject.SetActive(enable);
			gui.SetActive(enable);
			navMenu.SetActive(enable);
			if(enable && Settings.character != null)
			{
				Settings.character.PlaceCharacter();
			}
		}
	}

	private void OnDestroy()
	{
		Settings.sceneManager = null;
	}
}
