/*
 * Drives the garage character: it parks the object under a per-scene anchor from a
 * CharacterPositions instance, shows the outfit part objects for that scene, and plays animations
 * through the child AnimationController in answer to static reaction events, pokes and idle
 * timers. Start builds the anchors, subscribes to the events and sets started. Unity runs OnEnable
 * before Start, so only later re-enables re-place the character. On a scene transition the began
 * event records both scenes and starts a coroutine that waits a fixed time, or for the matching
 * ended event, before reparenting. OnDestroy removes every subscription Start added.
 */
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using ZENVEFEN;
using UnityEngine;

public class Character : TouchHandler
{
  // Events
  private static readonly string[] happyAnimations = new string[]
  {
    "CharHappy1",
    "CharHappy2"
  };

  private static readonly string[] goodbyeAnimations = new string[]
  {
    "CharBye1",
    "CharBye2"
  };

  private static readonly string[] pokedAnimations = new string[]
  {
    "CharPoked1",
    "CharPoked2"
  };

  private static readonly string[] helloAnimations = new string[]
  {
    "CharHi1"
  };

  private static readonly string[] frightenedAnimations = new string[]
  {
    "CharFright1",
    "CharFright2"
  };

  private static readonly string[] idleAnimations = new string[]
  {
    "CharIdle1",
    "CharIdle2",
    "CharIdle3",
    "CharIdle4"
  };

  // End Events

  private static readonly string[] surprisedAnimations = new string[]
  {
    "CharSurprised1",
    "CharSurprised2"
  };

  /// <summary>
  /// Picked by index, not at random: 0 serves LookLeft, 1 serves LookForward and the default look
  /// after start or re-enable, 2 serves LookRight.
  /// </summary>
  private static readonly string[] lookAnimations = new string[]
  {
    "EyesLeft",
    "EyesMiddle",
    "EyesRight"
  };

  private static readonly string listenAnimation = "CharListening1";

  public ObjectAnimator eyeLeftAnimator;
  public ObjectAnimator eyeRightAnimator;

  public ObjectAnimator mouthAnimator;

  // Character animation parts
  public GameObject[] bodyOutfit;
  /// <summary>
  /// SetCharacterOutfit always gives a left/right pair the same index. Its fixed loop counts need
  /// at least five entries in bodyOutfit and headAccessories, three in the byxa arrays and in
  /// sleeveLO/sleeveRO, and two in sleeveLU/sleeveRU and hatSymbols.
  /// </summary>
  public GameObject[] byxaLOOutfit;
  public GameObject[] byxaLUOutfit;
  public GameObject[] byxaROOutfit;
  public GameObject[] byxaRUOutfit;
  public GameObject[] sleeveLOOutfit;
  public GameObject[] sleeveLUOutfit;
  public GameObject[] sleeveROOutfit;
  public GameObject[] sleeveRUOutfit;

  public GameObject[] headAccessories;
  public GameObject[] hatSymbols;
  private AnimationController animationController;

  private Transform _transform;
  private GameObject _gameObject;

  /// <summary>
  /// Anchor set created in Start; PlaceCharacter and UnparentAndDisable change its parent as the
  /// game state changes.
  /// </summary>
  private CharacterPositions positions;

  // Keep track of scenes to time character animations
  private string previousScene;
  private string nextScene;

  /// <summary>
  /// Set by MoveCharacterRoutine and cleared by the ended event for nextScene, which ends that
  /// routine's wait early.
  /// </summary>
  private bool transitionInProgress;

  /// <summary>
  /// Set at the end of Start; OnEnable uses it to tell the first enable, which comes before Start,
  /// from later ones.
  /// </summary>
  private bool started;

  /// <summary>
  /// One-shot scene name, set when a transition wakes the hidden character; PlaceCharacter uses it
  /// once and then clears it to null.
  /// </summary>
  private string placeInSpecificScene;

  /// <summary>
  /// Kept so UnparentAndDisable can kill an unfinished main-menu pop-up tween.
  /// </summary>
  private Tweener popupTweener;

  protected override void Start()
  {
    base.Start();

    _transform = transform;
    _gameObject = gameObject;

    animationController = GetComponentInChildren<AnimationController>();

    GameController.onCharacterReactionEvent += OnCharacterReactionEvent;
    GameController.onGameEvent += OnGameEvent;

    // The anchors come from a prefab under Resources. Offsets are applied before the first
    // placement so the scene anchors already sit at their scene positions.
    var positionsObject = Instantiate(Resources.Load("Character/CharacterPositions")) as GameObject;
    positions = positionsObject.GetComponent<CharacterPositions>();
    positions.ApplySceneOffsets();
    PlaceCharacter();

    Settings.character = this;

    TransitionEventManager.Instance.TransitionEvent += OnTransitionEvent;

    StartCoroutine(DelayedStart());

    started = true;
  }

  /// <summary>
  /// Waits one frame, so the forward look starts after this frame's Start and Update calls rather
  /// than inside Start.
  /// </summary>
  private IEnumerator DelayedStart()
  {
    yield return null;

    animationController.PlayAnimation(lookAnimations[1]);
  }

  private void OnEnable()
  {
    if (started)
    {
      // A poke cut short by the disable left the collider off.
      collider.enabled = true;
      PlaceCharacter();

      eyeLeftAnimator.ShowDefaultFrame();
      eyeRightAnimator.ShowDefaultFrame();

      animationController.PlayAnimation(lookAnimations[1]);
    }

    // Started on every enable; Unity stops an object's coroutines when it is disabled, so at most
    // one idle loop runs at a time.
    StartCoroutine(IdleRoutine());
  }

  protected override void OnBeganTouch(GenericTouch touch, int fingerId)
  {
    // Touches that land elsewhere, or on another collider in front of the character, are ignored.
    if (!HitCharacter(touch))
      return;

    StartCoroutine(CharacterPokedRoutine());
  }

  private IEnumerator CharacterPokedRoutine()
  {
    // The collider stays off for the time PlayAnimation returns, so touches cannot start another
    // poke until this one has finished.
    collider.enabled = false;

    var waitTime =
      animationController.PlayAnimation(pokedAnimations[Random.Range(0, pokedAnimations.Length)]);
    yield return new WaitForSeconds(waitTime);

    collider.enabled = true;
  }

  private bool HitCharacter(GenericTouch touch)
  {
    // Casts from the main camera through the touch point, up to 1500 units. Only the nearest hit
    // counts, and it must be this object's own collider, not a child's.
    var ray = Camera.main.ScreenPointToRay(touch.position);

    RaycastHit hit;
    if (Physics.Raycast(ray, out hit, 1500))
    {
      if (hit.collider.gameObject == _gameObject)
        return true;
    }

    return false;
  }

  // Move character to default position for current scene
  public void PlaceCharacter()
  {
    // On the main menu the anchors follow the menu object when one exists. The character starts at
    // the MAIN_MENU anchor in the SpareParts outfit and, after 0.5 s, tweens its local position
    // 600 units up over one second.
    if (GameStateManager.Instance.CurrentStateIs(GameState.MainMenu))
    {
      if (MainMenuLogic.instance != null)
        positions.transform.parent = MainMenuLogic.instance.transform;

      PlaceCharacter(positions.GetPositionForScene("MAIN_MENU"));

      SetCharacterOutfit(CharacterOutfit.SpareParts);

      popupTweener = HOTween.To(_transform, 1f,
        new TweenParms()
          .Prop("localPosition", Vector3.up * 600f)
          .Ease(EaseType.EaseInOutBack)
          .Delay(0.5f));

      return;
    }

    // In any state other than main menu or garage the character stays where it is.
    if (!GameStateManager.Instance.CurrentStateIs(GameState.Garage))
      return;

    // Reparenting the anchors here undoes any main-menu parenting before an anchor is chosen.
    positions.transform.parent = SceneManager.scenesParent;
    positions.transform.localPosition = Vector3.zero;

    // A scene stored by OnTransitionEvent wins over the current horizontal scene for one placement
    // and is then cleared, so later placements use the current scene again.
    if (placeInSpecificScene != null)
    {
      PlaceCharacter(positions.GetPositionForScene(placeInSpecificScene));
      SetCharacterOutfit(placeInSpecificScene);
      placeInSpecificScene = null;
    }
    else
    {
      PlaceCharacter(positions.GetPositionForScene(SceneManager.GetCurrentHorizontalScene()));
      SetCharacterOutfit(SceneManager.GetCurrentHorizontalScene());
    }
  }

  /// <summary>
  /// Subscribed in Start and removed in OnDestroy, but it does nothing with the events it receives.
  /// </summary>
  public void OnGameEvent(GameEvent gameEvent)
  {
  }


  // Keep track of current scene
  public void OnTransitionEvent(TransitionStatus type, string fromScene, string toScene)
  {
    // Transitions into EngineScene are ignored in both branches.
    if (gameObject.activeInHierarchy && toScene != "EngineScene")
    {
      if (type == TransitionStatus.began)
      {
        previousScene = fromScene;
        nextScene = toScene;

        StartCoroutine(MoveCharacterRoutine());
      }
      else if (type == TransitionStatus.ended)
      {
        // Only the ended event for the scene recorded at began counts, so an ended event from
        // another transition does not cut the wait short.
        if (toScene == nextScene)
          transitionInProgress = false;
      }
    }
    else if (!gameObject.activeInHierarchy && Settings.currentCar == null && toScene != "EngineScene")
    {
      // While the character is hidden, there is no current car and no state switch is under way, a
      // transition wakes it. The target scene is stored first so that the OnEnable run by
      // SetActive places it there.
      if (type == TransitionStatus.began &&
          !GameStateManager.Instance.IsSwitchingState())
      {
        print("How often does this happen? (Character place in specific scene)");
        placeInSpecificScene = toScene;
        gameObject.SetActive(true);
      }
    }
  }

  /// <summary>
  /// Waits until the ended event for nextScene arrives or the delay from
  /// GetTimeBeforeMoveToNextScene runs out, whichever comes first, then moves and dresses the
  /// character. For example, with a 1.1 s delay and an ended event at 0.8 s, it moves at about 0.8
  /// s.
  /// </summary>
  private IEnumerator MoveCharacterRoutine()
  {
    transitionInProgress = true;

    var elapsedTime = 0f;
    var targetTime = GetTimeBeforeMoveToNextScene();

    while (transitionInProgress && elapsedTime < targetTime)
    {
      yield return null;
      elapsedTime += Time.deltaTime;
    }

    PlaceCharacter(positions.GetPositionForScene(nextScene));
    SetCharacterOutfit(nextScene);
  }

  /// <summary>
  /// Scenes with a higher horizontal index wait 1.75 s; scenes with an equal or lower index wait
  /// 1.1 s.
  /// </summary>
  private float GetTimeBeforeMoveToNextScene()
  {
    if (SceneManager.GetHorizontalSceneIndex(nextScene) >
        SceneManager.GetHorizontalSceneIndex(previousScene))
    {
      return 1.75f;
    }

    return 1.1f;
  }

  /// <summary>
  /// Kills an unfinished pop-up tween so it cannot keep moving the character, detaches the anchor
  /// set to the scene root at the origin, then hides the character; OnEnable places it again later.
  /// </summary>
  public void UnparentAndDisable()
  {
    print("CHARACTER: UNPARENTANDDISAble!");

    if (popupTweener != null && !popupTweener.isComplete)
    {
      popupTweener.Kill();
      popupTweener = null;
    }

    positions.transform.parent = null;
    positions.transform.position = Vector3.zero;

    gameObject.SetActive(false);
  }

  /// <summary>
  /// Resets local position, scale and rotation so the anchor alone decides where and how the
  /// character appears. A null anchor from an unknown scene leaves the character at the scene root
  /// at the origin.
  /// </summary>
  public void PlaceCharacter(Transform newParent)
  {
    _transform.parent = newParent;
    _transform.localPosition = Vector3.zero;
    _transform.localScale = Vector3.one;
    _transform.localRotation = Quaternion.identity;
  }

  /// <summary>
  /// Maps a scene name to an outfit; any other name, including the entry scene, falls back to
  /// Neutral.
  /// </summary>
  private void SetCharacterOutfit(string scene)
  {
    if (scene == SceneManager.PUMP_SCENE)
    {
      SetCharacterOutfit(CharacterOutfit.PumpScene);
    }
    else if (scene == SceneManager.PAINT_SCENE)
    {
      SetCharacterOutfit(CharacterOutfit.PaintScene);
    }
    else if (scene == SceneManager.WASH_SCENE)
    {
      SetCharacterOutfit(CharacterOutfit.WashScene);
    }
    else if (scene == SceneManager.SPARE_PARTS_SCENE)
    {
      SetCharacterOutfit(CharacterOutfit.SpareParts);
    }
    else if (scene == SceneManager.ACCESSORY_SCENE)
    {
      SetCharacterOutfit(CharacterOutfit.AddonsScene);
    }
    else if (scene == SceneManager.EXIT_SCENE)
    {
      SetCharacterOutfit(CharacterOutfit.ExitScene);
    }
    else if (scene == SceneManager.TIRE_SCENE)
    {
      SetCharacterOutfit(CharacterOutfit.TireScene);
    }
    else
    {
      SetCharacterOutfit(CharacterOutfit.Neutral);
    }
  }

  /// <summary>
  /// Each case passes part indices in parameter order (body, byxaO, byxaU, sleeveO, sleeveU, head,
  /// symbol). A -1 hides every object in that group, so ExitScene, for example, shows no head
  /// accessory and no hat symbol.
  /// </summary>
  public void SetCharacterOutfit(CharacterOutfit outfit)
  {
    switch (outfit)
    {
      case CharacterOutfit.AddonsScene:
        SetCharacterOutfit(3, 1, -1, 1, -1, 3, -1);
        break;
      case CharacterOutfit.ExitScene:
        SetCharacterOutfit(2, 1, 1, 0, 0, -1, -1);
        break;
      case CharacterOutfit.PaintScene:
        SetCharacterOutfit(0, 0, 0, 0, 0, 0, -1);
        break;
      case CharacterOutfit.PumpScene:
        SetCharacterOutfit(4, 2, 2, 2, 1, 4, -1);
        break;
      case CharacterOutfit.SpareParts:
        SetCharacterOutfit(2, 1, 1, 0, 0, 2, 0);
        break;
      case CharacterOutfit.TireScene:
        SetCharacterOutfit(2, 1, 1, 0, 0, 2, 1);
        break;
      case CharacterOutfit.WashScene:
        SetCharacterOutfit(1, 1, 1, 0, 0, 1, -1);
        break;
      case CharacterOutfit.Neutral:
        SetCharacterOutfit(2, 1, 1, 0, 0, 2, -1);
        break;
    }
  }

  /// <summary>
  /// Shows only the object at the given index within each group and hides the rest. An index of -1,
  /// or one at or past that group's loop count, hides the whole group.
  /// </summary>
  private void SetCharacterOutfit(int bodyIndex, int byxaOIndex, int byxaUIndex, int sleeveOIndex, int sleeveUIndex,
    int headIndex, int symbolIndex)
  {
    for (int i = 0; i < 5; i++)
    {
      headAccessories[i].SetActive(i == headIndex);
      bodyOutfit[i].SetActive(i == bodyIndex);
    }

    for (int i = 0; i < 3; i++)
    {
      byxaLOOutfit[i].SetActive(i == byxaOIndex);
      byxaROOutfit[i].SetActive(i == byxaOIndex);

      byxaLUOutfit[i].SetActive(i == byxaUIndex);
      byxaRUOutfit[i].SetActive(i == byxaUIndex);

      sleeveLOOutfit[i].SetActive(i == sleeveOIndex);
      sleeveROOutfit[i].SetActive(i == sleeveOIndex);
    }

    for (int i = 0; i < 2; i++)
    {
      sleeveLUOutfit[i].SetActive(i == sleeveUIndex);
      sleeveRUOutfit[i].SetActive(i == sleeveUIndex);

      hatSymbols[i].SetActive(i == symbolIndex);
    }
  }

  // Trigger various events that will play a random irregardless of the
  // animation currently playing: This will override any animation
  // currently playing
  public void OnCharacterReactionEvent(CharacterReactionEvent reactionEvent, float delay = 0)
  {
    // A hidden character ignores reactions.
    if (!gameObject.activeInHierarchy)
      return;

    print("CHARACTER REACTION EVENT: " + reactionEvent);

    string animation = null;
    var rand = 0;

    // Random.Range with integer bounds excludes the upper bound, so every clip in the array can be
    // drawn. An event with no case here leaves animation null and plays nothing.
    switch (reactionEvent)
    {
      case CharacterReactionEvent.Frightened:
        rand = Random.Range(0, frightenedAnimations.Length);
        animation = frightenedAnimations[rand];
        break;
      case CharacterReactionEvent.Goodbye:
        rand = Random.Range(0, goodbyeAnimations.Length);
        animation = goodbyeAnimations[rand];
        break;
      case CharacterReactionEvent.Happy:
        rand = Random.Range(0, happyAnimations.Length);
        animation = happyAnimations[rand];
        break;
      case CharacterReactionEvent.Hello:
        rand = Random.Range(0, helloAnimations.Length);
        animation = helloAnimations[rand];
        break;
      case CharacterReactionEvent.Poked:
        rand = Random.Range(0, pokedAnimations.Length);
        animation = pokedAnimations[rand];
        break;
      case CharacterReactionEvent.Surprised:
        rand = Random.Range(0, surprisedAnimations.Length);
        animation = surprisedAnimations[rand];
        break;
      case CharacterReactionEvent.LookLeft:
        animation = lookAnimations[0];
        break;
      case CharacterReactionEvent.LookForward:
        animation = lookAnimations[1];
        break;
      case CharacterReactionEvent.LookRight:
        animation = lookAnimations[2];
        break;
      case CharacterReactionEvent.Listen:
        animation = listenAnimation;
        break;
    }

    if (animation != null)
    {
      // A positive delay goes to PlayAnimationDelayed; a delay of zero or less plays the clip at
      // once.
      if (delay > 0)
      {
        animationController.PlayAnimationDelayed(animation, delay);
      }
      else
      {
        animationController.PlayAnimation(animation);
      }
    }
  }

  /// <summary>
  /// Runs two independent timers. After a random 5–7 s an idle clip plays, but only if nothing else
  /// is playing; after 3–5 s both eyes blink, but only if neither eye animator is busy. Each timer
  /// restarts with a new random interval whether or not it fired. On the first enable, the opening
  /// frames run after Start has assigned animationController.
  /// </summary>
  private IEnumerator IdleRoutine()
  {
    yield return null;
    yield return null;

    var idleElapsedTime = 0f;
    var blinkElapsedTime = 0f;

    var idleWaitTime = Random.Range(5f, 7f);
    var blinkWaitTime = Random.Range(3f, 5f);

    while (true)
    {
      if (idleElapsedTime >= idleWaitTime)
      {
        if (!animationController.IsPlaying())
        {
          var rand = Random.Range(0, idleAnimations.Length);
          animationController.PlayAnimation(idleAnimations[rand]);
        }

        idleElapsedTime = 0;
        idleWaitTime = Random.Range(5f, 7f);
      }

      if (blinkElapsedTime >= blinkWaitTime)
      {
        if (eyeLeftAnimator.currentAnimation == null && eyeRightAnimator.currentAnimation == null)
        {
          eyeLeftAnimator.PlayAnimation("Blink");
          eyeRightAnimator.PlayAnimation("Blink");
        }

        blinkElapsedTime = 0;
        blinkWaitTime = Random.Range(3f, 5f);
      }

      yield return null;
      idleElapsedTime += Time.deltaTime;
      blinkElapsedTime += Time.deltaTime;
    }
  }

  /// <summary>
  /// Removes exactly the handlers Start added, so the static events do not keep calling a destroyed
  /// character.
  /// </summary>
  protected override void OnDestroy()
  {
    base.OnDestroy();

    GameController.onCharacterReactionEvent -= OnCharacterReactionEvent;
    GameController.onGameEvent -= OnGameEvent;
    TransitionEventManager.Instance.TransitionEvent -= OnTransitionEvent;
  }
}
