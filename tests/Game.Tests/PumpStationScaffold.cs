using EngineHost;
using UnityEngine;
using ZENVEFEN;

namespace Game.Tests
{
	/// <summary>
	/// The pump station's prefabs as far as the game's code looks them up: the gas pump and the
	/// electric charger (PumpingStation/GasPump, PumpingStation/ElectricCharger) and the meters
	/// that show while a handle is docked (PumpingStation/FuelTankMeter, BatteryChargeMeter).
	///
	/// Layout, in the pump scene (its own x = 0 once it is shown): the car's back, with its cap,
	/// is left of the middle; the gas pump stands right of the car, the charger further right.
	/// Each pump holds a hose of segments hanging down beside it, whose end is the anchor that the
	/// handle can leave by at most the hose's length.
	/// </summary>
	public static class PumpStationScaffold
	{
		public static readonly Vector3 GAS_PUMP_POSITION = new Vector3(250, 0, 0);
		public static readonly Vector3 CHARGER_POSITION = new Vector3(400, 0, 0);

		/// <summary>The handle's grip (where the hose attaches), in front of the pump.</summary>
		public static readonly Vector3 HANDLE_POSITION = new Vector3(0, 0, -100);

		/// <summary>The nozzle or plug, relative to the grip.</summary>
		public static readonly Vector3 TIP_OFFSET = new Vector3(-60, 0, 0);

		public const int HOSE_SEGMENTS = 8;
		public const float SEGMENT_LENGTH = 120;

		public static void RegisterPumpStationPrefabs()
		{
			RegisterPump<GasPump, GasPumpHoseRenderer>("PumpingStation/GasPump", "GasPump", GAS_PUMP_POSITION);
			RegisterPump<ElectricityPump, ElectricCordRenderer>("PumpingStation/ElectricCharger", "ElectricCharger", CHARGER_POSITION);

			GameObject fuelTankMeter = Host.NewPrefab("PumpingStation/FuelTankMeter");
			Scaffold.Child(fuelTankMeter, "Layer/Effects/Gas1").AddComponent<MeshRenderer>();
			Scaffold.Child(fuelTankMeter, "Layer/Effects/Gas2").AddComponent<MeshRenderer>();
			fuelTankMeter.AddComponent<FuelTankMeter>();

			GameObject batteryMeter = Host.NewPrefab("PumpingStation/BatteryChargeMeter");
			Scaffold.Child(batteryMeter, "Layer/Effects/LoadingBar");
			batteryMeter.AddComponent<BatteryChargeMeter>();
		}

		/// <summary>
		/// A pump: Device/Body, Device/Handle (HoseAttachPoint, HandleTip), and Hose with the
		/// segments and the HoseHandle object (the pump's logic, the hose renderer with its line
		/// children, a collider to pick it up by, a renderer that the handle hides). The gas pump
		/// has the meter needle (Device/Body/GasMeter/Meter) and the splash emitter that its hose
		/// renderer finds.
		/// </summary>
		private static void RegisterPump<TPump, TRenderer>(string path, string name, Vector3 position)
			where TPump : Pump
			where TRenderer : HoseRenderer
		{
			GameObject pump = Host.NewPrefab(path, name);
			pump.transform.localPosition = position;

			GameObject body = Scaffold.Child(pump, "Device/Body");
			GameObject handleParts = Scaffold.Child(pump, "Device/Handle", HANDLE_POSITION);
			Scaffold.Child(handleParts, "HoseAttachPoint");
			Scaffold.Child(handleParts, "HandleTip", TIP_OFFSET);
			if (typeof(TRenderer) == typeof(GasPumpHoseRenderer))
			{
				Scaffold.Child(body, "GasMeter/Meter").AddComponent<GasMeter>();
				Scaffold.Child(pump, "SplashEmitter").AddComponent<ParticleSystem>();
			}

			GameObject hose = Scaffold.Child(pump, "Hose");
			Transform[] segments = new Transform[HOSE_SEGMENTS];
			for (int i = 0; i < segments.Length; i++)
			{
				GameObject segment = Scaffold.Child(hose, "Segment" + i, new Vector3(50, -20 - 20 * i, 0));
				segment.transform.localScale = new Vector3(10, SEGMENT_LENGTH, 10);
				segment.AddComponent<MeshRenderer>();
				segment.AddComponent<Rigidbody>();
				segment.AddComponent<BoxCollider>();
				segments[i] = segment.transform;
			}

			GameObject handle = Scaffold.Child(hose, "HoseHandle", HANDLE_POSITION);
			Scaffold.Child(handle, "Line1");
			Scaffold.Child(handle, "Line2");
			handle.AddComponent<MeshRenderer>();
			Scaffold.AddBox(handle, new Vector3(60, 60, 10));
			handle.AddComponent<HoseHandle>().hoseSegments = segments;
			handle.AddComponent<TPump>();
			handle.AddComponent<TRenderer>();
		}
	}
}
