using System.Collections.Generic;
using EngineHost;
using UnityEngine;
using Xunit;
using ZENVEFEN;

namespace Game.Tests
{
	/// <summary>
	/// The wash job: a customer car that wants a wash comes in covered in dirt, and in the wash
	/// scene a finger rubs the smudges off until the WashCar issue is fixed.
	/// </summary>
	public class WashTests : GameTest
	{
		// Long enough for the sponge to bring a smudge below the cleaned alpha.
		const int RUB_FRAMES = 24;
		// A smudge that is clean enough fades out on its own within this time.
		const float FADE_OUT = 2f;

		/// <summary>
		/// The garage with the wash scene's logic and a first customer whose car is dirty: the car
		/// parts get the "Body" shape that DirtMaster places the smudges on.
		/// </summary>
		static Garage LoadGarageWithDirtyCar()
		{
			RegisterDirtPrefabs();
			Garage garage = Scaffold.LoadGarage();
			garage.gameController.gameObject.AddComponent<WashSceneLogic>();
			// LoadGarage registers the part prefabs anew, so their bodies are added after it.
			AddBodiesToCarParts();
			WashAndPaintScaffold.RebuildLineUntil(garage, car => DirtOf(car).Count > 0);
			return garage;
		}

		static List<Dirt> DirtOf(Car car)
		{
			return car.dirtMaster.dirts;
		}

		/// <summary>
		/// Wash/Dirt1, Dirt2 (big smudges) and Dirt4, Dirt5 (small ones): a quad mesh with its
		/// corners in the order DirtMaster's edge test reads them, a collider and a sprite.
		/// </summary>
		static void RegisterDirtPrefabs()
		{
			foreach (int number in new[] { 1, 2, 4, 5 })
			{
				float size = number < 3 ? 24 : 12;
				GameObject dirt = Host.NewPrefab("Wash/Dirt" + number);
				dirt.AddComponent<MeshFilter>().mesh = Quad(size, size);
				Scaffold.AddBox(dirt, new Vector3(size, size, 1));
				dirt.AddComponent<exSprite>();
			}
		}

		/// <summary>
		/// A "Body" spline (with its quad mesh, for the mesh collider that DirtMaster has it make)
		/// in each car part prefab, in front of the car's own colliders and clear of the wheels.
		/// </summary>
		static void AddBodiesToCarParts()
		{
			CarDatabase database = Database.carDatabase;
			foreach (string carName in database.ListCarNames())
			{
				CarData data = database.GetCarData(carName);
				AddBody("CarParts/Fronts/" + data.frontPrefab);
				AddBody("CarParts/Middles/" + data.middlePrefab);
				AddBody("CarParts/Backs/" + data.backPrefab);
			}
		}

		static void AddBody(string partPath)
		{
			GameObject part = (GameObject)Resources.Load(partPath);
			if (part.transform.Find(DirtMaster.CAR_BODY_MESH_NAME) == null)
			{
				GameObject body = Scaffold.Child(part, DirtMaster.CAR_BODY_MESH_NAME, new Vector3(0, 10, -10));
				body.AddComponent<MeshFilter>().mesh = Quad(120, 60);
				body.AddComponent<RageSpline>();
			}
		}

		/// <summary>Corners 0-1, 0-2, 3-1 and 3-2 are the outline, as DirtMaster.IsOnCar reads it.</summary>
		static Mesh Quad(float width, float height)
		{
			float x = width / 2, y = height / 2;
			Mesh mesh = new Mesh();
			mesh.vertices = new[] { new Vector3(-x, -y, 0), new Vector3(x, -y, 0), new Vector3(-x, y, 0), new Vector3(x, y, 0) };
			mesh.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
			mesh.triangles = new[] { 0, 2, 1, 2, 3, 1 };
			return mesh;
		}

		/// <summary>A finger rubs back and forth on the smudge, then lets go.</summary>
		static void Rub(GameObject smudge, int frames = RUB_FRAMES)
		{
			Vector2 at = Scaffold.ScreenOf(smudge);
			Host.SetTouches(Host.MakeTouch(0, TouchPhase.Began, at));
			Host.Step();
			for (int i = 0; i < frames; i++)
			{
				Vector2 delta = new Vector2(i % 2 == 0 ? 3 : -3, 0);
				at = new Vector2(at.x + delta.x, at.y);
				Host.SetTouches(Host.MakeTouch(0, TouchPhase.Moved, at, delta));
				Host.Step();
			}
			Host.SetTouches(Host.MakeTouch(0, TouchPhase.Ended, at));
			Host.Step();
			Host.SetTouches();
		}

		/// <summary>Rubs every smudge left, a few rounds, as a child would until the car shines.</summary>
		static void RubAllDirt(Car car)
		{
			for (int round = 0; round < 5 && DirtOf(car).Count > 0; round++)
			{
				foreach (Dirt dirt in DirtOf(car).ToArray())
				{
					if (dirt != null)
					{
						Rub(dirt.gameObject);
					}
				}
				Host.Run(FADE_OUT);
			}
		}

		static float AlphaOf(Dirt dirt)
		{
			return dirt.GetComponent<exSprite>().color.a;
		}

		[Fact]
		public void RubbingAllDirtOffInTheWashSceneFixesWashCar()
		{
			Garage garage = LoadGarageWithDirtyCar();
			Car car = Scaffold.LetCustomerIn(garage);
			Assert.True(IssueManager.IsThisAnIssue(IssueType.WashCar));

			Scaffold.GoToScene(garage, SceneManager.WASH_SCENE);
			RubAllDirt(car);

			Assert.Empty(DirtOf(car));
			Assert.True(WashAndPaintScaffold.IsFixed(IssueType.WashCar));
		}

		[Fact]
		public void ABriefRubFadesASmudgePartWayAndLeavesTheWashToDo()
		{
			Garage garage = LoadGarageWithDirtyCar();
			Car car = Scaffold.LetCustomerIn(garage);
			Scaffold.GoToScene(garage, SceneManager.WASH_SCENE);
			int smudges = DirtOf(car).Count;

			Rub(DirtOf(car)[0].gameObject, 2);
			Host.Run(FADE_OUT);

			Assert.Equal(smudges, DirtOf(car).Count);
			Assert.Contains(DirtOf(car), dirt => AlphaOf(dirt) > 0 && AlphaOf(dirt) < 1);
			Assert.False(WashAndPaintScaffold.IsFixed(IssueType.WashCar));
		}

		[Fact]
		public void AfterLeavingTheWashSceneRubbingCleansNothing()
		{
			Garage garage = LoadGarageWithDirtyCar();
			Car car = Scaffold.LetCustomerIn(garage);
			Scaffold.GoToScene(garage, SceneManager.WASH_SCENE);
			Scaffold.GoToScene(garage, SceneManager.PUMP_SCENE);

			foreach (Dirt dirt in DirtOf(car))
			{
				Rub(dirt.gameObject, 6);
			}
			Host.Run(FADE_OUT);

			Assert.All(DirtOf(car), dirt => Assert.Equal(1f, AlphaOf(dirt)));
			Assert.All(DirtOf(car), dirt => Assert.False(dirt.collider.enabled));
		}
	}
}
