using System.Collections.Generic;
using System.Linq;
using EngineHost;
using UnityEngine;
using Xunit;
using ZENVEFEN;

namespace Game.Tests
{
	/// <summary>
	/// Job "move around the garage": the navigator menu's icons move the garage between its
	/// scenes; the home button leaves for the main menu.
	/// </summary>
	public class GarageNavigationTests : GameTest
	{
		private readonly List<string> transitions = new List<string>();

		private Garage StartGarageWithCar()
		{
			Garage garage = Scaffold.LoadGarage();
			TransitionEventManager.Instance.TransitionEvent += (type, from, to) => transitions.Add(type + " " + from + ">" + to);
			Scaffold.LetCustomerIn(garage);
			return garage;
		}

		[Fact]
		public void TappingAnIconSlidesTheGarageToThatSceneAndTheCharacterFollows()
		{
			Garage garage = StartGarageWithCar();
			Transform wheel = Settings.currentCar.GetWheelTransforms()[0];
			float wheelAngle = wheel.localEulerAngles.z;

			Scaffold.TapIcon(garage, "Button1");
			Assert.Equal(new[] { "began Entry>Pumps" }, transitions);
			Host.Run(3f);
			// The car's wheels roll on from where they stood, 600 + 150 degrees for one scene.
			Assert.Equal(30f, (wheelAngle - wheel.localEulerAngles.z + 720f) % 360f, 1);

			Assert.Equal(new[] { "began Entry>Pumps", "ended Entry>Pumps" }, transitions);
			Assert.Equal(1, SceneManager.CURRENT_SCENE_INDEX);
			Assert.Equal(-1700f, SceneManager.scenesParent.position.x, 1);
			Assert.Equal(-1700f, SceneManager.pumpsParent.position.x, 1);
			// The character stands on the pump scene's anchor, in the pump outfit (body 4).
			Assert.Equal(SceneManager.PUMP_SCENE, garage.character.transform.parent.name);
			Assert.Equal(-300f, garage.character.transform.position.x, 1);
			Assert.True(garage.character.bodyOutfit[4].activeInHierarchy);
			Assert.False(garage.character.bodyOutfit[2].activeInHierarchy);

			// Six scenes further on, the exit scene is built from its prefab and shown there.
			Scaffold.TapIcon(garage, "Button7");
			Host.Run(3f);
			Assert.Equal(7, SceneManager.CURRENT_SCENE_INDEX);
			Assert.Equal(-7 * 1700f, SceneManager.scenesParent.position.x, 1);
			GameObject exitScene = SceneManager.scenesParent.Find("ExitScenePrefab").gameObject;
			Assert.True(exitScene.activeInHierarchy);
			Assert.Equal(0f, exitScene.transform.position.x, 1);
			Assert.Equal(SceneManager.EXIT_SCENE, garage.character.transform.parent.name);
			Assert.True(garage.character.bodyOutfit[2].activeInHierarchy);
		}
	
		/// <summary>
		/// While a car drives in, the navigator menu is up and ignores taps, the entrance handle
		/// lets no second car in and the home button is out of reach; afterwards the home button
		/// leaves the garage for the main menu, hiding the garage.
		/// </summary>
		[Fact]
		public void TheGarageIsLockedWhileACarDrivesInThenTheHomeButtonLeavesForTheMainMenu()
		{
			Garage garage = Scaffold.LoadGarage();
			TransitionEventManager.Instance.TransitionEvent += (type, from, to) => transitions.Add(type + " " + from + ">" + to);
			Scaffold.DragUp(garage.entranceHandle.gameObject, 200);
			Car car = Settings.currentCar;
			Host.Run(1f);

			Scaffold.TapIcon(garage, "Button1");
			Scaffold.DragUp(garage.entranceHandle.gameObject, 200);
			Host.Tap(Scaffold.ScreenOf(garage.homeButton.gameObject));
			Host.Run(Scaffold.CarDriveInSeconds);
			Assert.Empty(transitions);
			Assert.Same(car, Settings.currentCar);
			Assert.Equal(2, garage.customerQueue.positions.Sum(slot => slot.GetComponentsInChildren<Car>().Length));
			Assert.True(GameStateManager.Instance.CurrentStateIs(GameState.Garage));

			Host.Tap(Scaffold.ScreenOf(garage.homeButton.gameObject));
			Host.Run(3f);
			Assert.True(GameStateManager.Instance.CurrentStateIs(GameState.MainMenu));
			Assert.Equal("MainMenu", Application.loadedLevelName);
			Assert.False(SceneManager.scenesParent.gameObject.activeInHierarchy);
			Assert.False(garage.navigatorMenu.gameObject.activeInHierarchy);
		}

		[Fact]
		public void ASwitchAskedForWhileTheGameSwitchesStatesIsDropped()
		{
			BackyardScaffold.LoadGarage();

			// The fade catches a second tap; a second switch asked for in code is dropped.
			Tap(BackyardScaffold.BackyardButton());
			Host.Step();
			GameStateManager.Instance.SwitchToState(GameState.MainMenu);
			Host.Run(2 * BackyardScaffold.STATE_SWITCH_SECONDS);

			Assert.Equal(GameState.Backyard, GameStateManager.Instance.GetCurrentState());
			Assert.Equal(GameState.Garage, GameStateManager.Instance.GetPreviousState());
		}

		[Fact]
		public void APokeCutShortByADisableLeavesTheCharacterPokeable()
		{
			Garage garage = Scaffold.LoadGarage();
			Character character = garage.character;

			Tap(character.gameObject);
			Assert.False(character.collider.enabled);
			character.gameObject.SetActive(false);
			character.gameObject.SetActive(true);
			Host.Run(1.5f);

			Assert.True(character.collider.enabled);
		}

		[Fact]
		public void OnTheWayToTheEngineRoomNoHorizontalSceneIsPassedOver()
		{
			Assert.False(SceneManager.IsPassOverScene(SceneManager.PAINT_SCENE, SceneManager.WASH_SCENE, Engine.ENGINE_SCENE_NAME));
		}

		[Fact]
		public void TheBackButtonLeadsFromTheBackyardToTheRaceMenuAndFromThereToTheGarage()
		{
			BackyardScaffold.RegisterBackyardPrefabs();
			BackyardScaffold.AddToGarageScene(RacingScaffold.LoadGarage(1, false));
			BackyardScaffold.OpenBackyard();
			Assert.Equal(GameState.Backyard, GameStateManager.Instance.GetCurrentState());

			Tap(Backyard.instance.GetComponentInChildren<BackButton>().gameObject);
			Host.Run(BackyardScaffold.STATE_SWITCH_SECONDS);
			Assert.Equal(GameState.RaceTrackMenu, GameStateManager.Instance.GetCurrentState());

			Tap(GameObject.Find("RaceTrackMenu/BackButton"));
			Host.Run(BackyardScaffold.STATE_SWITCH_SECONDS);
			Assert.Equal(GameState.Garage, GameStateManager.Instance.GetCurrentState());
			Assert.Null(GameObject.Find("RaceTrackMenu"));
		}
}
}
