using System;
using System.IO;
using EngineHost;
using UnityEngine;
using Xunit;
using ZENVEFEN;

namespace Game.Tests
{
	/// <summary>
	/// The paint job: in the paint scene the player picks a colour and a spray can, and sprays the
	/// car; the paint lands in the draw plane's texture, fixes a Repaint issue, and a custom car
	/// keeps its paint from one run of the game to the next.
	/// </summary>
	public class PaintTests : GameTest
	{
		// The colour picker's texture: four colours from left to right.
		static readonly Color32[] PICKER_COLORS =
		{
			new Color(0.8f, 0.2f, 0.2f), new Color(0.2f, 0.8f, 0.2f), new Color(0.2f, 0.4f, 0.8f), new Color(0.8f, 0.8f, 0.2f)
		};
		static readonly Color32 BLUE = PICKER_COLORS[2];

		// Where the paint scene's parts stand, in the scene (the car is at (0, -125)).
		static readonly Vector3 PICKER_POSITION = new Vector3(350, 110, -50);
		const float PICKER_WIDTH = 200;
		static readonly Vector3 FIRST_CAN_POSITION = new Vector3(-440, 200, -50);
		const float CAN_SPACING = 40;
		// The cans' labels before one is chosen.
		static readonly Color LABEL_COLOR = new Color(0.5f, 0.5f, 0.5f);

		// A little more than the five seconds of spraying that a repaint needs.
		const float SPRAY_TIME = 5.5f;

		/// <summary>
		/// The garage with the paint scene's logic on "_GameController" and its prefabs, and (unless
		/// null) a first customer in line chosen by wanted.
		/// </summary>
		static Garage LoadGarageWithPaintScene(Predicate<Car> wanted)
		{
			RegisterPaintScenePrefab();
			RegisterColorPickerPrefab();
			Garage garage = Scaffold.LoadGarage();
			garage.gameController.gameObject.AddComponent<PaintSceneLogic>();
			if (wanted != null)
			{
				WashAndPaintScaffold.RebuildLineUntil(garage, wanted);
			}
			return garage;
		}

		/// <summary>
		/// Custom car 1 in the garage, as the backyard hands it over: the current car, on the
		/// garage's spot, and the navigator menu lowered for it.
		/// </summary>
		static Car BringInCustomCar()
		{
			Car car = VehicleFactory.CreateCustomCar(1);
			car.transform.position = new Vector3(0, -125, 0);
			Settings.currentCar = car;
			Settings.gameController.ThrowGameEvent(GameEvent.CustomCarEnteredGarage);
			Host.Run(1.5f);
			return car;
		}

		/// <summary>
		/// DynamicScenes/PaintScenePrefab: the PaintHelper with the spray cans (SprayCans/BrushN,
		/// a row of tappable icons, Brush0 the default) and a label spline per can.
		/// </summary>
		static void RegisterPaintScenePrefab()
		{
			GameObject scene = Host.NewPrefab("DynamicScenes/PaintScenePrefab", "PaintScenePrefab");
			int count = PaintSceneLogic.NR_OF_NORMAL_BRUSHES + PaintSceneLogic.NR_OF_REPEATING_BRUSHES;
			GameObject cans = Scaffold.Child(scene, "SprayCans");
			RageSpline[] labels = new RageSpline[count];
			for (int i = 0; i < count; i++)
			{
				Vector3 position = FIRST_CAN_POSITION + Vector3.right * (CAN_SPACING * i);
				Scaffold.AddBox(Scaffold.Child(cans, "Brush" + i, position), new Vector3(30, 60, 10));
				labels[i] = Scaffold.Child(scene, "Labels/Label" + i, position).AddComponent<RageSpline>();
				labels[i].fillColor1 = LABEL_COLOR;
			}
			PaintHelper helper = scene.AddComponent<PaintHelper>();
			helper.sprayCansGroup = cans.transform;
			helper.defaultBrush = cans.transform.Find("Brush0").gameObject;
			helper.sprayLabels = labels;
			helper.iconRageSplineMapping = new PaintIconMapping[0];
		}

		/// <summary>Paint/Prefab/ColorPicker: a strip showing the picker colours, with a collider.</summary>
		static void RegisterColorPickerPrefab()
		{
			GameObject picker = Host.NewPrefab("Paint/Prefab/ColorPicker", "ColorPicker");
			picker.transform.position = PICKER_POSITION;
			Scaffold.AddBox(picker, new Vector3(PICKER_WIDTH, 40, 10));
			Texture2D colors = new Texture2D(PICKER_COLORS.Length, 1);
			colors.SetPixels32(PICKER_COLORS);
			colors.Apply();
			picker.AddComponent<MeshRenderer>().material.mainTexture = colors;
		}

		/// <summary>Taps the picker on its n-th colour.</summary>
		static void PickColor(int index)
		{
			GameObject picker = GameObject.Find("ColorPickerColors");
			float x = (index + 0.5f) / PICKER_COLORS.Length - 0.5f;
			Vector2 center = ScreenOf(picker);
			Host.Tap(new Vector2(center.x + x * PICKER_WIDTH, center.y));
		}

		static void TapCan(int brushNumber)
		{
			Tap(GameObject.Find("PaintScenePrefab/SprayCans/Brush" + brushNumber));
		}

		/// <summary>Holds a finger on the car's middle for that long, then lets go.</summary>
		static void SprayOnCar(Car car, float seconds)
		{
			SprayAt(car.transform.position + new Vector3(0, 60, 0), seconds);
		}

		static void SprayAt(Vector3 worldPoint, float seconds)
		{
			Vector3 screen = Camera.main.WorldToScreenPoint(worldPoint);
			Vector2 at = new Vector2(screen.x, screen.y);
			Host.SetTouches(Host.MakeTouch(0, TouchPhase.Began, at));
			Host.Step();
			Host.SetTouches(Host.MakeTouch(0, TouchPhase.Stationary, at));
			Host.Run(seconds);
			Host.SetTouches(Host.MakeTouch(0, TouchPhase.Ended, at));
			Host.Step();
			Host.SetTouches();
		}

		static Texture2D DrawPlaneTexture()
		{
			return (Texture2D)GameObject.Find("DrawPlane").renderer.material.mainTexture;
		}

		static int CountOf(Color32 color, Texture2D texture)
		{
			return Array.FindAll(texture.GetPixels32(), pixel => pixel.Equals(color)).Length;
		}

		[Fact]
		public void SprayingTheCarWithAPickedColourPaintsItAndFixesRepaint()
		{
			Garage garage = LoadGarageWithPaintScene(car => car.repaintAmountNeeded > 0);
			Car customerCar = Scaffold.LetCustomerIn(garage);
			Scaffold.GoToScene(garage, SceneManager.PAINT_SCENE);

			PickColor(2);
			TapCan(3);
			SprayOnCar(customerCar, SPRAY_TIME);

			Assert.True(WashAndPaintScaffold.IsFixed(IssueType.Repaint));
			Assert.NotEqual(0, CountOf(BLUE, DrawPlaneTexture()));
			// The tapped can is the chosen one in place of the default: its label shows it.
			PaintHelper helper = GameObject.Find("PaintScenePrefab").GetComponent<PaintHelper>();
			Color selected = Database.paletteDatabase.GetPaletteData("SprayCansSelectedColor").colors[0];
			Assert.Equal(selected, helper.sprayLabels[3].fillColor1);
			Assert.Equal(LABEL_COLOR, helper.sprayLabels[0].fillColor1);
		}

		[Fact]
		public void SprayingBesideTheCarPaintsButDoesNotCountForTheRepaint()
		{
			Garage garage = LoadGarageWithPaintScene(car => car.repaintAmountNeeded > 0);
			Car customerCar = Scaffold.LetCustomerIn(garage);
			Scaffold.GoToScene(garage, SceneManager.PAINT_SCENE);
			float needed = customerCar.repaintAmountNeeded;

			PickColor(2);
			SprayAt(customerCar.transform.position + new Vector3(400, 100, 0), SPRAY_TIME);

			Assert.NotEqual(0, CountOf(BLUE, DrawPlaneTexture()));
			Assert.Equal(needed, customerCar.repaintAmountNeeded);
			Assert.False(WashAndPaintScaffold.IsFixed(IssueType.Repaint));
		}

		[Fact]
		public void AFingerThatStartsOnThePickerAndSlidesOntoTheCarPaintsNothing()
		{
			Garage garage = LoadGarageWithPaintScene(null);
			Car customerCar = Scaffold.LetCustomerIn(garage);
			Scaffold.GoToScene(garage, SceneManager.PAINT_SCENE);
			Color32[] before = DrawPlaneTexture().GetPixels32();

			Vector2 from = ScreenOf(GameObject.Find("ColorPickerColors"));
			Vector3 car = Camera.main.WorldToScreenPoint(customerCar.transform.position + new Vector3(0, 60, 0));
			Host.Drag(0, from, new Vector2(car.x, car.y));

			Assert.Equal(before, DrawPlaneTexture().GetPixels32());
		}

		[Fact]
		public void ACustomCarsPaintIsSavedAsPngAndLoadedOnTheNextStart()
		{
			Garage garage = LoadGarageWithPaintScene(null);
			Car customCar = BringInCustomCar();
			Scaffold.GoToScene(garage, SceneManager.PAINT_SCENE);

			PickColor(2);
			SprayOnCar(customCar, 0.5f);
			Texture2D texture = Settings.gameController.customCarTexture[0];
			Assert.Same(texture, DrawPlaneTexture());
			Assert.NotEqual(0, CountOf(BLUE, texture));

			// What the backyard does when the car comes back to it.
			customCar.SaveCustomCarTexture();
			Color32[] painted = texture.GetPixels32();
			Assert.True(File.Exists(Path.Combine(dataPath, "CC0.png")));

			Restart();
			new GameObject("_GameController").AddComponent<GameController>();

			Assert.Equal(painted, Settings.gameController.customCarTexture[0].GetPixels32());
		}
	}
}
