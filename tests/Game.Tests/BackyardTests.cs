using System.IO;
using EngineHost;
using UnityEngine;
using Xunit;
using ZENVEFEN;

namespace Game.Tests
{
	/// <summary>
	/// The backyard's job: a custom car is taken from the backyard into the garage, changed and
	/// let out again, and the next start of the game shows it the same; a reset in the settings
	/// forgets it. The garage is Scaffold's, with the backyard of BackyardScaffold.
	/// </summary>
	public class BackyardTests : GameTest
	{
		/// <summary>
		/// Hands a new part to the finger beside the car (as the parts menu does) and drops it
		/// above the menu: CarPart fits it on the current car.
		/// </summary>
		static void FitPart(string prefabName, CarPartType type)
		{
			CarPart part = VehicleFactory.GetSpecificCarPart(prefabName, type);
			Host.Frames(1);
			part.transform.position = new Vector3(300, 150, -50);
			Scaffold.DragUp(part.gameObject, 30);
			Host.Frames(1);
		}

		/// <summary>Hands an add-on to the finger above the car and drags it onto the car.</summary>
		static CarAddOn FitAddOn(string prefabName)
		{
			GameObject addOn = (GameObject)Object.Instantiate(Resources.Load("CarParts/AddOns/" + prefabName));
			addOn.transform.position = new Vector3(-60, 100, -50);
			Host.Frames(1);
			Vector2 from = Scaffold.ScreenOf(addOn);
			Host.Drag(0, from, new Vector2(from.x, from.y - 180));
			Host.Frames(1);
			return addOn.GetComponent<CarAddOn>();
		}

		static Texture2D PaintTexture(int carNr)
		{
			return Settings.gameController.customCarTexture[carNr - 1];
		}

		[Fact]
		public void ChangedCustomCarComesBackTheSameAfterARestart()
		{
			Garage garage = BackyardScaffold.LoadGarage();
			BackyardScaffold.OpenBackyard();
			Assert.Equal(GameState.Backyard, GameStateManager.Instance.GetCurrentState());

			Car car = BackyardScaffold.TakeCarToGarage(1);
			Assert.Same(car, Settings.currentCar);
			Assert.Equal(GameState.Garage, GameStateManager.Instance.GetCurrentState());
			Assert.False(Settings.character.gameObject.activeInHierarchy);

			FitPart("Front16Group", CarPartType.Front);
			CarAddOn addOn = FitAddOn("AddOn22");
			Color32[] unpainted = PaintTexture(1).GetPixels32();
			BackyardScaffold.SprayInPaintScene(garage, new Vector3(-350, 150, 0));
			Color32[] painted = PaintTexture(1).GetPixels32();
			Assert.NotEqual(unpainted, painted);
			Assert.Equal("Front16Group", car.GetCarPart(CarPartType.Front).name);
			Assert.Same(car.GetAddOnsGroup(), addOn.transform.parent);
			Vector3 addOnPosition = addOn.transform.localPosition;

			BackyardScaffold.DriveOutThroughExit(garage);
			Assert.Equal(GameState.Backyard, GameStateManager.Instance.GetCurrentState());
			Assert.Same(Backyard.instance.transform, car.transform.parent);

			Restart();
			BackyardScaffold.LoadGarage();
			BackyardScaffold.OpenBackyard();

			Car again = CustomCarPool.Instance.GetCar(1);
			Assert.Equal("Front16Group", again.GetCarPart(CarPartType.Front).name);
			Assert.Equal(1, again.GetAddOnsGroup().childCount);
			Transform addOnAgain = again.GetAddOnsGroup().GetChild(0);
			Assert.Equal("AddOn22", addOnAgain.name);
			Assert.Equal(addOnPosition, addOnAgain.localPosition);
			Assert.Equal(painted, PaintTexture(1).GetPixels32());
		}

		[Fact]
		public void AfterACarHasComeBackTheBackyardLetsAnotherOneOutWithTheDriver()
		{
			BackyardScaffold.LoadGarage();
			BackyardScaffold.OpenBackyard();
			Car first = BackyardScaffold.TakeCarToGarage(1);
			// Back through the garage's backyard button, with the car.
			BackyardScaffold.OpenBackyard();
			Assert.Null(first.GetComponentInChildren<Customer>());

			Car second = BackyardScaffold.TakeCarToGarage(2);

			Assert.Same(second, Settings.currentCar);
			Assert.Equal(GameState.Garage, GameStateManager.Instance.GetCurrentState());
			Assert.NotNull(second.GetComponentInChildren<Customer>());
			Assert.Same(Backyard.instance.transform, first.transform.parent);
		}

		[Fact]
		public void ACarDrivingOutTurnsItsWheelsOnFromWhereTheyStand()
		{
			BackyardScaffold.LoadGarage();
			BackyardScaffold.OpenBackyard();
			Car car = BackyardScaffold.TakeCarToGarage(1);
			BackyardScaffold.OpenBackyard();
			Transform wheel = car.GetWheelTransforms()[0];
			float before = wheel.localEulerAngles.z;

			Host.Tap(Scaffold.ScreenOf(car.gameObject));
			Host.Run(2.2f);

			Assert.NotEqual(0f, before);
			Assert.Equal(216f, (before - wheel.localEulerAngles.z + 720f) % 360f, 1);
		}

		[Fact]
		public void ResetInTheSettingsForgetsTheCustomCars()
		{
			Garage garage = BackyardScaffold.LoadGarage();
			Host.RegisterScene(FirstScene.NAME, FirstScene.BuildMainMenu);
			BackyardScaffold.OpenBackyard();
			Car car = BackyardScaffold.TakeCarToGarage(2);
			FitPart("Front1Group", CarPartType.Front);
			FitAddOn("AddOn15");
			BackyardScaffold.SprayInPaintScene(garage, new Vector3(-350, 150, 0));
			Color32[] painted = PaintTexture(2).GetPixels32();
			// Home to the main menu: the car goes back to the backyard and is saved.
			Tap(garage.homeButton.gameObject);
			Host.Run(BackyardScaffold.STATE_SWITCH_SECONDS);
			Assert.Equal(GameState.MainMenu, GameStateManager.Instance.GetCurrentState());

			Tap(GameObject.Find("MainMenu/SettingsButton"));
			Tap(GameObject.Find("SettingsScreen/" + SettingsScreen.RESET_BUTTON));
			Host.Frames(1);

			Assert.True(car == null);
			Assert.False(PlayerPrefs.HasKey("CARDATA_CustomCar2"));
			Assert.False(File.Exists(Path.Combine(dataPath, "CC1.png")));
			// All in car 2's default colour.
			Color32 carTwoDefault = new Color(0.898f, 0.754f, 0.297f, 1);
			Assert.True(System.Array.TrueForAll(PaintTexture(2).GetPixels32(), pixel => pixel.Equals(carTwoDefault)));

			Restart();
			BackyardScaffold.LoadGarage();
			BackyardScaffold.OpenBackyard();
			Car again = CustomCarPool.Instance.GetCar(2);
			Assert.Equal("Front16Group", again.GetCarPart(CarPartType.Front).name);
			Assert.Equal(0, again.GetAddOnsGroup().childCount);
			Assert.NotEqual(painted, PaintTexture(2).GetPixels32());
		}

		[Fact]
		public void OnALowEndSystemTheReturnedCarIsSavedAndTheBackyardBuildsItAnew()
		{
			Settings.IS_LOW_END_SYSTEM = true;
			Garage garage = BackyardScaffold.LoadGarage();
			BackyardScaffold.OpenBackyard();
			Car car = BackyardScaffold.TakeCarToGarage(3);
			// The garage was unloaded on the way to the backyard and its scene loaded anew.
			BackyardScaffold.AddToGarageScene(garage);
			FitPart("Front1Group", CarPartType.Front);

			BackyardScaffold.DriveOutThroughExit(garage);

			Assert.Equal(GameState.Backyard, GameStateManager.Instance.GetCurrentState());
			Assert.True(car == null);
			Car again = CustomCarPool.Instance.GetCar(3);
			Assert.Same(Backyard.instance.transform, again.transform.parent);
			Assert.Equal("Front1Group", again.GetCarPart(CarPartType.Front).name);
			Assert.True(File.Exists(Path.Combine(dataPath, "CC2.png")));
		}
	}
}
