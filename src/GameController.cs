using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using ZENVEFEN;

/// <summary>
/// Lives on the first scene's "_GameController". Loads the databases and the custom car textures,
/// applies the saved music and offroad settings, raises the game and reaction events and runs the
/// customer cycle: a car from the queue drives into the garage, and drives out again once the
/// player lets it out.
/// </summary>
public class GameController : MonoBehaviour
{
	public delegate void OnGameEvent(GameEvent gameEvent);
	public delegate void OnCustomerReactionEvent(CustomerReactionEvent reactionEvent, float delay);
	public delegate void OnCharacterReactionEvent(CharacterReactionEvent reactionEvent, float delay);
	public delegate void OnDirtRemovedEvent(Dirt dirt, Car car);

	public static event OnGameEvent onGameEvent;
	public static event OnCustomerReactionEvent onCustomerReactionEvent;
	public static event OnCharacterReactionEvent onCharacterReactionEvent;
	public static event OnDirtRemovedEvent onDirtRemovedEvent;

	/// <summary>
	/// Set by the handler that is processing a navigation tap, so that other navigation handlers
	/// ignore the same tap.
	/// </summary>
	public static bool isProcessingNavigationInteraction = false;

	/// <summary>
	/// Added by the scene manager when the garage starts.
	/// </summary>
	public static TransitionManager transitionManager;

	/// <summary>
	/// Resource paths of the databases; each registers itself in Database when it loads.
	/// </summary>
	public const string CAR_DATABASE_PATH = "Databases/CarDatabase";
	public const string CUSTOMER_DATABASE_PATH = "Databases/CustomerDatabase";
	public const string PALETTE_DATABASE_PATH = "Databases/PaletteDatabase";
	public const string BONUS_KATALOG_DATA_PATH = "Databases/BonusKatalogData";

	public const string MUSIC_PLAYER_PREFS_KEY = "MusicToggleButton_PlayerPrefsKey";
	public const string OFFROAD_PLAYER_PREFS_KEY = "OffroadToggleButton_PlayerPrefsKey";

	/// <summary>
	/// One paint texture per custom car, 512 by 512 as CustomCarTexturesManager loads them; custom
	/// car n paints on slot n-1.
	/// </summary>
	private const int CUSTOM_CAR_COUNT = 4;
	private const int CUSTOM_CAR_TEXTURE_SIZE = 512;

	/// <summary>
	/// Where a car stands in the garage, the same spot a custom car is put on when it leaves the
	/// backyard.
	/// </summary>
	private static readonly Vector3 CAR_IN_GARAGE_POSITION = new Vector3(0, -125, 0);

	/// <summary>
	/// A leaving car drives one screen width to the right, out of sight.
	/// </summary>
	private static readonly Vector3 CAR_OUT_OF_GARAGE_POSITION = CAR_IN_GARAGE_POSITION + Vector3.right * 1366;

	/// <summary>
	/// Same length and start delay as the transition manager's car animations, so the car moves
	/// while its wheels roll and its body shakes.
	/// </summary>
	private const float CAR_DRIVE_DURATION = 2f;
	private const float CAR_DRIVE_DELAY = 0.5f;

	/// <summary>
	/// The character answers a customer's reaction a quarter second later, as it does when an
	/// issue is fixed.
	/// </summary>
	private const float CHARACTER_REACTION_DELAY = 0.25f;

	/// <summary>
	/// The reactions a customer has an animation for; one is picked at random.
	/// </summary>
	private static readonly CustomerReactionEvent[] RANDOM_CUSTOMER_REACTIONS = new CustomerReactionEvent[]
	{
		CustomerReactionEvent.Frightened,
		CustomerReactionEvent.Angry,
		CustomerReactionEvent.Happy,
		CustomerReactionEvent.Surprised,
		CustomerReactionEvent.Complain
	};

	public Texture2D[] customCarTexture;

	// Held here so the loaded assets stay referenced while the game runs.
	private CarDatabase carDatabase;
	private CustomerDatabase customerDatabase;
	private PaletteDatabase paletteDatabase;
	private BonusKatalogData bonusKatalogData;

	void Awake()
	{
		Settings.gameController = this;

		LoadDatabases();

		customCarTexture = new Texture2D[CUSTOM_CAR_COUNT];
		for (int i = 0; i < customCarTexture.Length; i++)
		{
			customCarTexture[i] = new Texture2D(CUSTOM_CAR_TEXTURE_SIZE, CUSTOM_CAR_TEXTURE_SIZE);
		}
		CustomCarTexturesManager.LoadTextures();

		Settings.allowMusic = LoadToggleSetting(MUSIC_PLAYER_PREFS_KEY, Settings.allowMusic);
		ToggleOffroad(LoadToggleSetting(OFFROAD_PLAYER_PREFS_KEY, Settings.allowOffroad));
	}

	void Start()
	{
		StartCoroutine(ApplyMusicSettingRoutine());
	}

	/// <summary>
	/// The sound manager creates its music source in its own Start, so the music is started one
	/// frame later, when every Start has run.
	/// </summary>
	private IEnumerator ApplyMusicSettingRoutine()
	{
		yield return null;
		ToggleMusic(Settings.allowMusic);
	}

	private void LoadDatabases()
	{
		carDatabase = Resources.Load(CAR_DATABASE_PATH, typeof(CarDatabase)) as CarDatabase;
		customerDatabase = Resources.Load(CUSTOMER_DATABASE_PATH, typeof(CustomerDatabase)) as CustomerDatabase;
		paletteDatabase = Resources.Load(PALETTE_DATABASE_PATH, typeof(PaletteDatabase)) as PaletteDatabase;
		bonusKatalogData = Resources.Load(BONUS_KATALOG_DATA_PATH, typeof(BonusKatalogData)) as BonusKatalogData;
	}

	/// <summary>
	/// Toggles are stored as bool.ToString(), "True" or "False"; a missing key keeps the default.
	/// </summary>
	private static bool LoadToggleSetting(string key, bool defaultValue)
	{
		if (PlayerPrefs.HasKey(key))
		{
			return PlayerPrefs.GetString(key) == true.ToString();
		}
		return defaultValue;
	}

	#region Settings

	/// <summary>
	/// The setting is stored first, since PlayMusic does nothing while music is not allowed. The
	/// race states play the rally theme, every other state the main theme.
	/// </summary>
	public void ToggleMusic(bool on)
	{
		Settings.allowMusic = on;

		if (SoundManager.Instance != null)
		{
			if (on)
			{
				SoundManager.Instance.PlayMusic(GetMusicForCurrentState());
			}
			else
			{
				SoundManager.Instance.StopMusic();
			}
		}
	}

	public void ToggleOffroad(bool on)
	{
		Settings.allowOffroad = on;
	}

	private string GetMusicForCurrentState()
	{
		GameState state = GameStateManager.Instance.GetCurrentState();

		if (state == GameState.RaceTrackMenu ||
		    state == GameState.RaceTrack1 ||
		    state == GameState.RaceTrack2 ||
		    state == GameState.RaceTrack3)
		{
			return Music.RALLY_THEME;
		}
		return Music.MAIN_THEME;
	}

	#endregion

	#region Events

	public void ThrowGameEvent(GameEvent gameEvent)
	{
		if (onGameEvent != null)
		{
			onGameEvent(gameEvent);
		}
	}

	public void ThrowCustomerReactionEvent(CustomerReactionEvent reactionEvent, float delay)
	{
		if (onCustomerReactionEvent != null)
		{
			onCustomerReactionEvent(reactionEvent, delay);
		}
	}

	public void ThrowCharacterReactionEvent(CharacterReactionEvent reactionEvent, float delay)
	{
		if (onCharacterReactionEvent != null)
		{
			onCharacterReactionEvent(reactionEvent, delay);
		}
	}

	public void ThrowDirtRemovedEvent(Dirt dirt, Car car)
	{
		if (onDirtRemovedEvent != null)
		{
			onDirtRemovedEvent(dirt, car);
		}
	}

	/// <summary>
	/// The customer reacts at once and the character answers with its matching reaction: happy
	/// with happy, fright with fright, surprise with surprise, and it listens to a complaint. An
	/// angry customer gets no answer, since the character has no such reaction.
	/// </summary>
	public void ThrowReactionEvents(CustomerReactionEvent reactionEvent)
	{
		ThrowCustomerReactionEvent(reactionEvent, 0f);

		switch (reactionEvent)
		{
			case CustomerReactionEvent.Happy:
				ThrowCharacterReactionEvent(CharacterReactionEvent.Happy, CHARACTER_REACTION_DELAY);
				break;
			case CustomerReactionEvent.Frightened:
				ThrowCharacterReactionEvent(CharacterReactionEvent.Frightened, CHARACTER_REACTION_DELAY);
				break;
			case CustomerReactionEvent.Surprised:
				ThrowCharacterReactionEvent(CharacterReactionEvent.Surprised, CHARACTER_REACTION_DELAY);
				break;
			case CustomerReactionEvent.Complain:
				ThrowCharacterReactionEvent(CharacterReactionEvent.Listen, CHARACTER_REACTION_DELAY);
				break;
		}
	}

	public void ThrowRandomReactionEvents()
	{
		// Range with int bounds excludes the maximum, so every reaction can be drawn.
		ThrowReactionEvents(RANDOM_CUSTOMER_REACTIONS[Random.Range(0, RANDOM_CUSTOMER_REACTIONS.Length)]);
	}

	#endregion

	#region Customer cycle

	/// <summary>
	/// Called while the garage is empty and its entrance shows: the waiting customer honks or
	/// rings, and the navigator points at the entrance button.
	/// </summary>
	public void NewCustomerHonkingOutside()
	{
		SoundCollective.PlayRandomCustomerWaitingAtPoint(1.0f);

		if (Settings.navigatorMenu != null)
		{
			Settings.navigatorMenu.DrawAttentionToInButton();
		}
	}

	/// <summary>
	/// An issue bubble was accepted; the bubble itself moves to the scene that fixes it and clears
	/// the flag when done.
	/// </summary>
	public void OnClickedIssueBubble()
	{
		isProcessingNavigationInteraction = true;
	}

	public void EnterNewCustomer()
	{
		StartCoroutine(EnterNewCustomerRoutine());
	}

	public void ExitCustomer()
	{
		StartCoroutine(ExitCustomerRoutine());
	}

	public void ExitCustomCar()
	{
		StartCoroutine(ExitCustomCarRoutine());
	}

	/// <summary>
	/// The first car in line drives from its queue slot into the garage and becomes the current
	/// car; once inside, the customer tells its issues and the player may act again.
	/// </summary>
	private IEnumerator EnterNewCustomerRoutine()
	{
		ThrowGameEvent(GameEvent.StartedUninterruptableRoutine);

		// Taken before the car leaves the line, since leaving resets its transform.
		Vector3 queuePosition = Settings.customerQueue.positions[0].position;

		Car car = Settings.customerQueue.GetFirstInLine();
		Settings.currentCar = car;
		Settings.currentCustomer = car.GetComponentInChildren<Customer>();
		car.UpdateIssueManager();

		car.transform.position = queuePosition;
		yield return StartCoroutine(DriveCarRoutine(car, CAR_IN_GARAGE_POSITION, EaseType.EaseOutCubic));

		ThrowGameEvent(GameEvent.CarEnteredGarage);
		ThrowCharacterReactionEvent(CharacterReactionEvent.Hello, 0f);

		float showIssuesTime = IssueManager.ShowCustomerIssues();
		ThrowReactionEvents(CustomerReactionEvent.Complain);

		yield return new WaitForSeconds(showIssuesTime);

		ThrowGameEvent(GameEvent.EndedUninterruptableRoutine);
	}

	/// <summary>
	/// The issue bubbles show once more and the fixed ones pay; when they are gone the car drives
	/// out and is destroyed, and a new car joins the end of the line.
	/// </summary>
	private IEnumerator ExitCustomerRoutine()
	{
		ThrowGameEvent(GameEvent.StartedUninterruptableRoutine);

		Car car = Settings.currentCar;
		car.ShowAndRewardIssues(false);

		if (IssueManager.NoIssuesFixed())
		{
			ThrowCustomerReactionEvent(CustomerReactionEvent.Angry, 0f);
		}
		else
		{
			ThrowCustomerReactionEvent(CustomerReactionEvent.Happy, 0f);
		}
		ThrowCharacterReactionEvent(CharacterReactionEvent.Goodbye, CHARACTER_REACTION_DELAY);

		// Every bubble destroys itself after it has shown (and paid), so the car waits for them.
		while (car.GetComponentsInChildren<IssueBubble>().Length > 0)
		{
			yield return null;
		}

		yield return StartCoroutine(DriveCarRoutine(car, CAR_OUT_OF_GARAGE_POSITION, EaseType.EaseInCubic));

		Settings.currentCar = null;
		Settings.currentCustomer = null;
		IssueManager.Reset();
		Destroy(car.gameObject);

		Settings.customerQueue.EnqueueNewCar();

		ThrowGameEvent(GameEvent.CustomerExited);
		ThrowGameEvent(GameEvent.EndedUninterruptableRoutine);
	}

	/// <summary>
	/// The custom car drives out and the game switches to the backyard; leaving the garage hands
	/// the car back to the backyard (or saves it on low-end systems).
	/// </summary>
	private IEnumerator ExitCustomCarRoutine()
	{
		ThrowGameEvent(GameEvent.StartedUninterruptableRoutine);

		yield return StartCoroutine(DriveCarRoutine(Settings.currentCar, CAR_OUT_OF_GARAGE_POSITION, EaseType.EaseInCubic));

		ThrowGameEvent(GameEvent.CustomerExited);

		GameStateManager.Instance.SwitchToState(GameState.Backyard);

		// The garage stays locked until the switch has happened, so no other button can start a
		// second switch meanwhile.
		while (!GameStateManager.Instance.CurrentStateIs(GameState.Backyard))
		{
			yield return null;
		}

		ThrowGameEvent(GameEvent.EndedUninterruptableRoutine);
	}

	/// <summary>
	/// Moves the current car to the target with the transition manager's engine sound, body shake
	/// and wheel roll, and ends them as a scene transition does.
	/// </summary>
	private IEnumerator DriveCarRoutine(Car car, Vector3 targetPosition, EaseType easeType)
	{
		int sceneIndex = SceneManager.CURRENT_SCENE_INDEX;

		transitionManager.AnimateCarForTransition(CAR_DRIVE_DURATION, 1, targetPosition, sceneIndex, sceneIndex, false, car);
		transitionManager.AnimateWheelsForTransition(1, CAR_DRIVE_DURATION, 1, car);

		HOTween.To(car.transform, CAR_DRIVE_DURATION, new TweenParms()
		           .Prop("position", targetPosition)
		           .Ease(easeType)
		           .Delay(CAR_DRIVE_DELAY));

		yield return new WaitForSeconds(CAR_DRIVE_DELAY + CAR_DRIVE_DURATION);

		transitionManager.InterruptEngineSound();
		car.StopAddOnAnimations();
	}

	#endregion
}
