using System.Collections.Generic;
using EngineHost;
using UnityEngine;
using ZENVEFEN;

namespace Game.Tests
{
	/// <summary>
	/// The engine room's prefabs, built with the host API only as far as Engine and its tools look
	/// them up: EngineScene/FinishedPrefabs/EngineScene (tanks and meters, dipstick, battery lamp,
	/// charger spot, key, toolbox with the wrench, charger and cans), the particle colliders (caps
	/// and fill areas), the pour colliders, the junk and fan spots, every engine, fan, junk and tool
	/// prefab, the engine smoke, the Broken...IssueBubble prefabs and the back button.
	///
	/// Layout (engine-local x/y is world x/y, as the engine always stands at (0, 0, -1700)): the
	/// engine in the middle with its wrench spot, the fan to its left, the tanks in a row at the top,
	/// the junk in a row below the engine, the toolbox at the bottom, the key bottom right.
	/// </summary>
	public static class EngineRoomScaffold
	{
		public static readonly Vector3 ENGINE_WRENCH_SPOT = new Vector3(50, 30, -20);
		public static readonly Vector3 FAN_POSITION = new Vector3(-200, 0, 0);
		public static readonly Vector3 FAN_WRENCH_SPOT = new Vector3(0, 30, -20);
		public static readonly Vector3 OIL_TANK = new Vector3(-300, 250, 0);
		public static readonly Vector3 WASHER_TANK = new Vector3(-50, 250, 0);
		public static readonly Vector3 COOLER_TANK = new Vector3(200, 250, 0);
		public static readonly Vector3 CHARGER_POSITION = new Vector3(350, 60, 50);
		public static readonly Vector3 KEY = new Vector3(400, -150, -50);
		public static readonly Vector3 OIL_STICK = new Vector3(-450, 120, -20);

		/// <summary>Every engine and fan name that a car may carry (Engine's and CarEngine's lists).</summary>
		static IEnumerable<string> FanNames()
		{
			List<string> names = new List<string>(Engine.ENGINE_FAN_NAMES);
			names.Add(CarEngine.MODEL_FAN3);
			return names;
		}

		public static void RegisterEngineRoomPrefabs()
		{
			RegisterEngineScene();

			GameObject particleColliders = Host.NewPrefab("EngineScene/EngineColliders/ParticleColliders", "ParticleColliders");
			Cap(particleColliders, "oilCAP", OIL_TANK);
			Cap(particleColliders, "washerCAP", WASHER_TANK);
			Cap(particleColliders, "coolerCAP", COOLER_TANK);
			FillArea(particleColliders, "oilFILLAREA", OIL_TANK);
			FillArea(particleColliders, "washFILLAREA", WASHER_TANK);
			FillArea(particleColliders, "coolFILLAREA", COOLER_TANK);

			// No pour colliders: a can held high anywhere pours.
			Host.NewPrefab("EngineScene/EngineColliders/PourColliders", "PourColliders");

			GameObject fanPositions = Host.NewPrefab("EngineScene/EngineLocations/fan_positions", "fan_positions");
			Scaffold.Child(fanPositions, "fanPosition", FAN_POSITION);

			GameObject junkPositions = Host.NewPrefab("EngineScene/EngineLocations/junk_positions", "junk_positions");
			for (int i = 1; i <= 4; i++)
			{
				Scaffold.Child(junkPositions, "junkPOS_" + i, new Vector3(-450 + 100 * i, -150, -30)).AddComponent<MeshRenderer>();
			}

			Host.NewPrefab("EngineScene/EngineParticles/Smoke", "Smoke").AddComponent<ParticleSystem>();

			foreach (string engineName in Engine.ENGINE_NAMES)
			{
				GameObject engine = Host.NewPrefab("EngineScene/FinishedPrefabs/" + engineName, engineName);
				Scaffold.AddBox(engine, new Vector3(200, 150, 10));
				RotateAnimationOnStartStop shake = engine.AddComponent<RotateAnimationOnStartStop>();
				shake.rotatingPart = false;
				Scaffold.AddBox(Scaffold.Child(engine, "EngineWrenchLocation", ENGINE_WRENCH_SPOT), new Vector3(40, 40, 10));
			}
			foreach (string fanName in FanNames())
			{
				GameObject fan = Host.NewPrefab("EngineScene/FinishedPrefabs/" + fanName, fanName);
				Scaffold.AddBox(fan, new Vector3(100, 100, 10));
				Scaffold.AddBox(Scaffold.Child(fan, "FanWrenchLocation", FAN_WRENCH_SPOT), new Vector3(40, 40, 10));
			}
			foreach (string junkName in new[] { "ballJUNK", "bananaskinJUNK", "bottleJUNK", "branchJUNK", "brickJUNK",
				"canJUNK", "flowerpotJUNK", "hatJUNK", "knighthelmetJUNK", "shoeJUNK", "stoneJUNK", "teacupJUNK",
				"teapotJUNK", "turtleshellJUNK", "weightJUNK" })
			{
				Scaffold.AddBox(Host.NewPrefab("EngineScene/FinishedPrefabs/" + junkName, junkName), new Vector3(60, 60, 10));
			}

			// The tools again as prefabs: a tool that falls off is replaced by a new one of its name.
			foreach (string toolName in new[] { "wrenchTOOL", "batteryChargerTOOL", "oilCanTOOL", "washerCanTOOL", "coolerCanTOOL" })
			{
				Tool(Host.NewPrefab("EngineScene/FinishedPrefabs/" + toolName, toolName));
			}

			foreach (string issue in new[] { "Fan", "Engine", "Battery", "Washer", "Cooler", "Oil" })
			{
				Bubble(Host.NewPrefab("IssueBubbles/Broken" + issue + "IssueBubble", "Broken" + issue + "IssueBubble"));
			}
			Bubble(Host.NewPrefab("IssueBubbles/JunkIssueBubble", "JunkIssueBubble"));

			GameObject backButton = Host.NewPrefab("backButton", "backButton");
			backButton.transform.position = new Vector3(-450, 320, 0);
			Scaffold.AddBox(backButton, new Vector3(60, 60, 10));
			backButton.AddComponent<BackButton>();
		}

		/// <summary>
		/// EngineScene/FinishedPrefabs/EngineScene: the Engine with EngineIndex, enginePosition,
		/// the tanks (washer and cooler meters with their gas layers, the dipstick with its oil mark,
		/// the overfill emitters, the lids), the battery lamp, the charger spot, the key beside its
		/// keyhole, and the toolbox.
		/// </summary>
		static void RegisterEngineScene()
		{
			GameObject scene = Host.NewPrefab("EngineScene/FinishedPrefabs/EngineScene", "EngineScene");
			Scaffold.Child(scene, "EngineIndex");
			Scaffold.Child(scene, "enginePosition");

			GameObject tanks = Scaffold.Child(scene, "tanks");
			Meter(Scaffold.Child(tanks, "washerTank/washerMeter", WASHER_TANK)).AddComponent<WasherTankMeter>();
			Meter(Scaffold.Child(tanks, "coolerTank/coolerMeter", COOLER_TANK)).AddComponent<CoolerTankMeter>();
			Scaffold.Child(tanks, "WasherParticleEmitter").AddComponent<ParticleSystem>();
			Scaffold.Child(tanks, "coolerParticleEmitter").AddComponent<ParticleSystem>();
			Scaffold.Child(tanks, "OilParticleEmitter").AddComponent<ParticleSystem>();
			GameObject oilStick = Scaffold.Child(tanks, "oilStick", OIL_STICK);
			Scaffold.AddBox(oilStick, new Vector3(30, 120, 10));
			Scaffold.Child(oilStick, "oil1", new Vector3(0, 20, 0));
			Scaffold.Child(scene, "oilLid", OIL_TANK + new Vector3(0, 40, -10));
			Scaffold.Child(scene, "washerFluidLid", WASHER_TANK + new Vector3(0, 40, -10));
			Scaffold.Child(scene, "coolerLid", COOLER_TANK + new Vector3(0, 40, -10));

			Scaffold.Child(scene, "batteryLAMP", CHARGER_POSITION + new Vector3(0, 60, -50)).AddComponent<RageSpline>();
			Scaffold.AddBox(Scaffold.Child(scene, "chargerPosition", CHARGER_POSITION), new Vector3(80, 60, 10));

			GameObject key = Scaffold.Child(scene, "key", KEY);
			Scaffold.Child(key, "on");
			Scaffold.Child(key, "off");
			Scaffold.Child(key, "StartKeyBubbleLocation", new Vector3(0, 80, 0));
			Scaffold.AddBox(Scaffold.Child(scene, "keyhole", KEY), new Vector3(80, 80, 10));

			GameObject toolbox = Scaffold.Child(scene, "toolboxFront", new Vector3(0, -300, -100));
			Tool(Scaffold.Child(toolbox, "wrenchTOOL", new Vector3(-300, 0, 0)));
			Tool(Scaffold.Child(toolbox, "batteryChargerTOOL", new Vector3(-150, 0, 0)));
			Tool(Scaffold.Child(toolbox, "oilCanTOOL", new Vector3(0, 0, 0)));
			Tool(Scaffold.Child(toolbox, "washerCanTOOL", new Vector3(120, 0, 0)));
			Tool(Scaffold.Child(toolbox, "coolerCanTOOL", new Vector3(240, 0, 0)));

			scene.AddComponent<Engine>();
		}

		/// <summary>
		/// A tool by its name: the wrench, the charger with its three lamps and their shadows, or a
		/// can with its throat and its pouring emitter at its pivot.
		/// </summary>
		static void Tool(GameObject tool)
		{
			Scaffold.AddBox(tool, new Vector3(60, 60, 10));
			if (tool.name.Contains("wrench"))
			{
				tool.AddComponent<WrenchTool>();
				return;
			}
			if (tool.name.Contains("Charger"))
			{
				for (int i = 1; i <= 3; i++)
				{
					Scaffold.Child(tool, "LAMP" + i).AddComponent<RageSpline>();
					Scaffold.Child(tool, "Shadow" + i).AddComponent<RageSpline>();
				}
			}
			else
			{
				Scaffold.Child(tool, "throat", new Vector3(0, 40, 0));
				Scaffold.Child(tool, "pour").AddComponent<ParticleSystem>();
			}
			tool.AddComponent<EnginePart>();
		}

		/// <summary>A tank meter's scrolling gas layers.</summary>
		static GameObject Meter(GameObject meter)
		{
			Scaffold.Child(meter, "Layer/Effects/Gas1").AddComponent<MeshRenderer>();
			Scaffold.Child(meter, "Layer/Effects/Gas2").AddComponent<MeshRenderer>();
			return meter;
		}

		static void Cap(GameObject parent, string name, Vector3 tank)
		{
			Scaffold.AddBox(Scaffold.Child(parent, name, tank + new Vector3(0, 40, 0)), new Vector3(40, 20, 10));
		}

		/// <summary>
		/// The area a can pours into: deep, so that the ray down from the can's emitter meets it at
		/// whatever depth the emitter is placed.
		/// </summary>
		static void FillArea(GameObject parent, string name, Vector3 tank)
		{
			Scaffold.AddBox(Scaffold.Child(parent, name, tank), new Vector3(80, 40, 600));
		}

		static void Bubble(GameObject bubble)
		{
			Scaffold.Child(bubble, "Bubbla/BubbleSplineBody").AddComponent<RageSpline>();
			Scaffold.Child(bubble, "Bubbla/BubbleSplineTail").AddComponent<RageSpline>();
			Scaffold.Child(bubble, "Bubbla/<Path1>");
		}

		/// <summary>
		/// Gives the first car of the queue exactly these engine issues (one EngineRoomTroubles
		/// issue holding them), before it drives in.
		/// </summary>
		public static void GiveFirstCarEngineIssues(Garage garage, params IssueType[] types)
		{
			Car car = garage.customerQueue.positions[0].GetComponentInChildren<Car>();
			List<Issue> issues = new List<Issue>();
			foreach (IssueType type in types)
			{
				Issue issue;
				issue.type = type;
				issue.status = IssueStatus.Known;
				issue.scene = "Engine";
				issue.isFixed = false;
				issues.Add(issue);
			}
			MajorIssue major = new MajorIssue();
			major.type = MajorIssueType.EngineRoomTroubles;
			major.issues = new List<Issue>(issues);
			IssueManager.SetCurrentIssues(issues, new List<MajorIssue> { major });
			car.UpdateIssues();
		}
	}
}
