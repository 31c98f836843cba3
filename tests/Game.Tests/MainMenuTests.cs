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
			Host.Run(SWITCH);

			Assert.Equal(GameState.Garage, GameStateManager.Instance.GetCurrentState());
			Assert.Equal("Game", Application.loadedLevelName);
			Assert.False(MainMenuLogic.instance.gameObject.activeInHierarchy);
		}

		[Fact]
		public void TapOnStartButtonDuringTheFadeInIsCaughtByTheFadePlane()
		{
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

			Restart();
			LoadMainMenu();

			Assert.False(Settings.allowMusic);
			Assert.False(Music().isPlaying);
		}

		[Fact]
		public void MusicToggleStartsFromTheStoredValue()
		{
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

			Host.Tap(new Vector2(10, 10));
			Host.Run(SWITCH);

			Assert.Equal(GameState.MainMenu, GameStateManager.Instance.GetCurrentState());
			Assert.True(MainMenuLogic.instance.gameObject.activeInHierarchy);
			Assert.True(Settings.character.gameObject.activeInHierarchy);
		}

		[Fact]
		public void MenuShowsTheLogoOfTheStoredLanguage()
		{
			PlayerPrefs.SetString(BaseComponentsSettings.LANGUAGE_PLAYER_PREFS_KEY, "SV");
			LoadMainMenu();

			Transform logoPos = GameObject.Find("MainMenu/LogoPos").transform;
			Assert.Equal("LogoSV(Clone)", logoPos.GetChild(0).name);
		}
	}
}
