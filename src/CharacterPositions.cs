/*
 * Holds the character's anchor transforms, one per scene at the fixed indices below, so
 * characterPositions needs at least nine entries. ApplySceneOffsets shifts every scene anchor
 * except the main-menu one by that scene's offset; a flag guards it so a repeat call does not add
 * the offsets twice. GetPositionForScene turns a scene name into its anchor. Start renames the
 * object and keeps it across scene loads.
 */
using UnityEngine;

public class CharacterPositions : MonoBehaviour
{
  /// <summary>
  /// Fixed slots in characterPositions; slot 0 is the main-menu anchor, which gets no scene offset.
  /// </summary>
  private static readonly int mainMenu = 0;
  private static readonly int entryScene = 1;
  private static readonly int pumpScene = 2;
  private static readonly int tireScene = 3;
  private static readonly int partsScene = 4;
  private static readonly int addonsScene = 5;
  private static readonly int paintScene = 6;
  private static readonly int washScene = 7;
  private static readonly int exitScene = 8;

  public Transform[] characterPositions;

  private bool sceneOffsetsApplied;

  private void Start()
  {
    gameObject.name = "_CharacterPositions";
    DontDestroyOnLoad(gameObject);
  }

  public void ApplySceneOffsets()
  {
    if (!sceneOffsetsApplied)
    {
      characterPositions[entryScene].position += SceneManager.GetSceneOffset(SceneManager.ENTRY_SCENE);
      characterPositions[pumpScene].position += SceneManager.GetSceneOffset(SceneManager.PUMP_SCENE);
      characterPositions[tireScene].position += SceneManager.GetSceneOffset(SceneManager.TIRE_SCENE);
      characterPositions[partsScene].position += SceneManager.GetSceneOffset(SceneManager.SPARE_PARTS_SCENE);
      characterPositions[addonsScene].position += SceneManager.GetSceneOffset(SceneManager.ACCESSORY_SCENE);
      characterPositions[paintScene].position += SceneManager.GetSceneOffset(SceneManager.PAINT_SCENE);
      characterPositions[washScene].position += SceneManager.GetSceneOffset(SceneManager.WASH_SCENE);
      characterPositions[exitScene].position += SceneManager.GetSceneOffset(SceneManager.EXIT_SCENE);

      sceneOffsetsApplied = true;
    }
  }

  /// <summary>
  /// An unknown name returns null instead of throwing. "MAIN_MENU" is a literal here, not a
  /// SceneManager constant, and must match the string Character passes.
  /// </summary>
  public Transform GetPositionForScene(string scene)
  {
    if (scene == SceneManager.ENTRY_SCENE)
    {
      return characterPositions[entryScene];
    }
    if (scene == SceneManager.PUMP_SCENE)
    {
      return characterPositions[pumpScene];
    }
    if (scene == SceneManager.TIRE_SCENE)
    {
      return characterPositions[tireScene];
    }
    if (scene == SceneManager.SPARE_PARTS_SCENE)
    {
      return characterPositions[partsScene];
    }
    if (scene == SceneManager.ACCESSORY_SCENE)
    {
      return characterPositions[addonsScene];
    }
    if (scene == SceneManager.PAINT_SCENE)
    {
      return characterPositions[paintScene];
    }
    if (scene == SceneManager.WASH_SCENE)
    {
      return characterPositions[washScene];
    }
    if (scene == SceneManager.EXIT_SCENE)
    {
      return characterPositions[exitScene];
    }
    if (scene == "MAIN_MENU")
    {
      return characterPositions[mainMenu];
    }

    return null;
  }
}
