/*
 * Drives the main menu built by LoadMainMenu with taps and simulated time, then checks the game
 * state, the music, the settings stored in PlayerPrefs and the shown logo. Two tests build a bare
 * animation rig and a frame animator instead of the scene. The tests share static game state
 * (Settings, PlayerPrefs, the managers' Instance). A Restart followed by a second LoadMainMenu
 * stands for the game's next start.
 */
using EngineHost;
using UnityEngine;
using Xunit;
using ZENVEFEN;

namespace Game.Tests
{
	/// <summary>
	/// The main menu's jobs: starting the game and the settings screen. The scene is the first
	/// scene of the example without the customer queue, which none of these jobs reads.
	/// </summary>
	public class MainMenuTests : GameTest
	{
		// Longer than the menu's fade-in, whose plane catches taps while it shows.
		const float FADE_IN = 1.5f;
		// Fade out, switch and fade back in.
		const float SWITCH = 3f;

		/// <summary>
		/// Registers the scene's builder under FirstScene.NAME, loads it and runs the given
		/// simulated seconds. The default FADE_IN lets the fade plane go before any tap, and a
		/// shorter value leaves it catching taps.
		/// </summary>
		static void LoadMainMenu(float seconds = FADE_IN)
		{
			FirstScene.RegisterPrefabs();
			Host.RegisterScene(FirstScene.NAME, delegate
			{
				FirstScene.BuildCamera();
				FirstScene.BuildGameController();
				FirstScene.BuildMainMenu();
				FirstScene.BuildCharacter();
			});
			Host.LoadScene(FirstScene.NAME);
			Host.Run(seconds);
		}

		static void OpenSettings()
		{
			Tap(GameObject.Find("MainMenu/SettingsButton"));
		}

		static void TapSettingsButton(string name)
		{
			Tap(GameObject.Find("SettingsScreen/" + name));
		}

		static AudioSource Music()
		{
			return SoundManager.Instance.GetComponent<AudioSource>();
		}

		[Fact]
		public void TapOnStartButtonSwitchesToGarage()
		{
			LoadMainMenu();
			Assert.Equal(GameState.MainMenu, GameStateManager.Instance.GetCurrentState());

			Tap(GameObject.Find("MainMenu/StartGameButton"));
			// SWITCH covers the fade out, the scene switch and the fade back in before the state
			// is read.
			Host.Run(SWITCH);

			Assert.Equal(GameState.Garage, GameStateManager.Instance.GetCurrentState());
			// The "Game" level name shows that the scene really switched, not only the state.
			Assert.Equal("Game", Application.loadedLevelName);
			Assert.False(MainMenuLogic.instance.gameObject.activeInHierarchy);
		}

		[Fact]
		public void AFinishedOneShotStopsItselfAndNotAnEarlierLoopOfTheSameSound()
		{
			LoadMainMenu();

			// The same clip is played looping, then as a one-shot. Three frames later exactly one
			// source with that clip may still play, and it must be the looping one.
			SoundManager.Instance.PlaySound("GUI/Knapptryck_1", true);
			SoundManager.Instance.PlaySound("GUI/Knapptryck_1", false);
			Host.Frames(3);

			AudioSource[] playing = System.Array.FindAll(SoundManager.Instance.GetComponentsInChildren<AudioSource>(), s => s.clip != null && s.clip.name == "Knapptryck_1" && s.isPlaying);
			Assert.Single(playing);
			Assert.True(playing[0].loop);
		}

		[Fact]
		public void TheDebugKeyOfTheOnlyClipPlaysIt()
		{
			GameObject rig = new GameObject("Rig");
			Animation animation = Scaffold.Child(rig, "ControllerMain").AddComponent<Animation>();
			Host.AddAnimationClip(animation, "Wave", 1f);
			rig.AddComponent<AnimationController>();
			// One step lets the components start before key A is pressed.
			Host.Step();

			Host.SetKey(KeyCode.A, true);
			Host.Step();

			Assert.True(animation.isPlaying);
		}

		/// <summary>
		/// Each frame lasts 0.1 s, so frames 0 and 1 make a 0.2 s pass.
		/// </summary>
		static ObjectAnimation FrameAnimation(string name, bool loop, bool defaultFrameOnEnd, params int[] frames)
		{
			ObjectAnimation animation = new ObjectAnimation();
			animation.name = name;
			animation.loop = loop;
			animation.defaultFrameOnEnd = defaultFrameOnEnd;
			animation.animationFrames = new System.Collections.Generic.List<AnimationFrame>();
			foreach (int index in frames)
			{
				AnimationFrame frame = new AnimationFrame();
				frame.index = index;
				frame.duration = 0.1f;
				animation.animationFrames.Add(frame);
			}
			return animation;
		}

		/// <summary>
		/// A frame animator (the faces' eyes and mouths) with no default frame: all frames start
		/// hidden; a new animation stops the running one and hides its frame; a later request
		/// stops one that took over meanwhile; a deactivation lets the running one go.
		/// </summary>
		[Fact]
		public void AFrameAnimatorShowsOneAnimationAtATime()
		{
			GameObject eye = new GameObject("Eye");
			Renderer[] frames = new Renderer[3];
			for (int i = 0; i < frames.Length; i++)
			{
				// Frame index i shows frames[i], the child named "x" + (i + 1): Blink's index 2 is
				// x3.
				frames[i] = Scaffold.Child(eye, "x" + (i + 1)).AddComponent<MeshRenderer>();
			}
			ObjectAnimator animator = eye.AddComponent<ObjectAnimator>();
			animator.animatorIdentifier = "eye";
			animator.defaultFrameName = "";
			animator.objectAnimations.Add(FrameAnimation("Roll", true, false, 0, 1));
			animator.objectAnimations.Add(FrameAnimation("Blink", false, true, 2));
			Host.Step();
			Assert.All(frames, f => Assert.False(f.enabled));

			animator.PlayAnimation("Roll");
			// At 0.15 s Roll shows its second frame (index 1), which Blink must then hide.
			Host.Run(0.15f);
			animator.PlayAnimation("Blink");
			Host.Frames(3);
			Assert.False(frames[1].enabled);
			Assert.True(frames[2].enabled);
			// 0.3 s outlasts Blink's single 0.1 s frame. With no default frame, ending leaves
			// every frame hidden.
			Host.Run(0.3f);
			Assert.All(frames, f => Assert.False(f.enabled));

			animator.PlayAnimation("Roll");
			Host.Run(0.05f);
			// A repeated Roll request, made while Roll already runs, must not keep Blink from
			// taking over.
			animator.PlayAnimation("Roll");
			animator.PlayAnimation("Blink");
			Host.Frames(5);
			Assert.True(frames[2].enabled);
			Host.Run(0.3f);

			animator.PlayAnimation("Roll");
			Host.Run(0.05f);
			// Deactivating and reactivating mid-Roll must not leave Roll blocking the next Blink.
			eye.SetActive(false);
			eye.SetActive(true);
			animator.PlayAnimation("Blink");
			Host.Frames(3);
			Assert.True(frames[2].enabled);
		}

		[Fact]
		public void TapOnStartButtonDuringTheFadeInIsCaughtByTheFadePlane()
		{
			// 2/60 s is two 60 fps frames, well inside the fade-in, so the plane takes the tap and
			// the state stays MainMenu.
			LoadMainMenu(2f / 60f);

			Tap(GameObject.Find("MainMenu/StartGameButton"));
			Host.Run(SWITCH);

			Assert.Equal(GameState.MainMenu, GameStateManager.Instance.GetCurrentState());
		}

		[Fact]
		public void MusicToggleStopsMusicAndIsAppliedOnNextStart()
		{
			LoadMainMenu();
			Assert.True(Music().isPlaying);

			OpenSettings();
			TapSettingsButton(SettingsScreen.MUSIC_TOGGLE_BUTTON);

			Assert.False(Settings.allowMusic);
			Assert.False(Music().isPlaying);
			Assert.Equal("False", PlayerPrefs.GetString(GameController.MUSIC_PLAYER_PREFS_KEY));

			// The second load reads the stored "False", so music stays off.
			Restart();
			LoadMainMenu();

			Assert.False(Settings.allowMusic);
			Assert.False(Music().isPlaying);
		}

		[Fact]
		public void MusicToggleStartsFromTheStoredValue()
		{
			// Stored before loading, so the toggle starts off and one tap turns music on.
			PlayerPrefs.SetString(GameController.MUSIC_PLAYER_PREFS_KEY, "False");
			LoadMainMenu();

			OpenSettings();
			TapSettingsButton(SettingsScreen.MUSIC_TOGGLE_BUTTON);

			Assert.True(Settings.allowMusic);
			Assert.True(Music().isPlaying);
		}

		[Fact]
		public void ResetClearsSavedHeartsAndKeepsTheToggles()
		{
			LoadMainMenu();
			Database.bonusKatalogData.SetHearts(7);
			OpenSettings();
			// Offroad is toggled before the reset, so its stored "False" shows that the reset
			// keeps toggles. Music, left untouched, must still read "True".
			TapSettingsButton(SettingsScreen.OFFROAD_TOGGLE_BUTTON);

			TapSettingsButton(SettingsScreen.RESET_BUTTON);

			Assert.NotEqual(7, PlayerPrefs.GetInt(Database.bonusKatalogData.BONUSKATALOG_MONEY_KEY));
			Assert.Equal("False", PlayerPrefs.GetString(GameController.OFFROAD_PLAYER_PREFS_KEY));
			Assert.Equal("True", PlayerPrefs.GetString(GameController.MUSIC_PLAYER_PREFS_KEY));
			Assert.False(Settings.allowOffroad);
		}

		[Fact]
		public void InfoButtonOpensCreditsAndClosingReturnsToMainMenu()
		{
			LoadMainMenu();
			OpenSettings();

			TapSettingsButton(SettingsScreen.INFO_BUTTON);
			Host.Run(SWITCH);
			Assert.Equal(GameState.Credits, GameStateManager.Instance.GetCurrentState());
			Assert.Null(GameObject.Find("SettingsScreen"));

			// Any tap on the credits screen, here at screen point (10, 10), closes it.
			Host.Tap(new Vector2(10, 10));
			Host.Run(SWITCH);

			Assert.Equal(GameState.MainMenu, GameStateManager.Instance.GetCurrentState());
			Assert.True(MainMenuLogic.instance.gameObject.activeInHierarchy);
			Assert.True(Settings.character.gameObject.activeInHierarchy);
		}

		[Fact]
		public void MenuShowsTheLogoOfTheStoredLanguage()
		{
			// The stored "SV" picks which logo prefab is instantiated as LogoPos's first child.
			PlayerPrefs.SetString(BaseComponentsSettings.LANGUAGE_PLAYER_PREFS_KEY, "SV");
			LoadMainMenu();

			Transform logoPos = GameObject.Find("MainMenu/LogoPos").transform;
			Assert.Equal("LogoSV(Clone)", logoPos.GetChild(0).name);
		}
	}
}
