/*
 * Records the engine and fan model a car uses, by name, and maps each engine name to a start
 * sound, an idle sound and a combustion or electric type. SetEngine, SetRandomEngine and
 * SetCustomEngine are the ways to set these. The getters hand the stored values to other code.
 * After each SetEngine call, a Car on the same object is told the resulting engine type.
 */
using UnityEngine;
 
namespace ZENVEFEN
{
	public class CarEngine : MonoBehaviour {
	
        public const string MODEL_PETROL_SMALL = "petrolSmallENGINE";
        public const string MODEL_PETROL_MEDIUM = "petrolMediumENGINE";
        public const string MODEL_PETROL_BIG = "petrolBigENGINE";
        public const string MODEL_PETROL_SUPER = "petrolSuperENGINE";
        public const string MODEL_ELECTRIC_SMALL = "electricSmallENGINE";
        public const string MODEL_ELECTRIC_MEDIUM = "electricMediumENGINE";
        public const string MODEL_ELECTRIC_BIG = "electricBigENGINE";
        public const string MODEL_ELECTRIC_SUPER = "electricSuperENGINE";
        public const string MODEL_FAN8 = "eightFAN";
        public const string MODEL_FAN5 = "fiveFAN";
        public const string MODEL_FAN4 = "fourFAN";
        public const string MODEL_FAN3 = "threeFAN";
        public const string MODEL_WOOD = "woodFAN";
        public const string MODEL_KNIFE = "knifeFAN";
        public const string MODEL_HYPNO = "hypnoFAN";
        public const string MODEL_CELING = "celingFAN";
		
		private EngineType engineType;
		private string engineName;
		private string fanName;
		private string startSound;
		private string runningSound;
		
		public void SetRandomEngine()
        {
			// Random.Range with int bounds excludes the upper bound, so this picks 1 to 8 with
			// equal chance and every value matches one engine. The fan pick below works the same
			// way.
			int engine = Random.Range(1, 9);
			if(engine == 1) SetEngine(MODEL_PETROL_SMALL);
			if(engine == 2) SetEngine(MODEL_PETROL_MEDIUM);
			if(engine == 3) SetEngine(MODEL_PETROL_BIG);
			if(engine == 4) SetEngine(MODEL_PETROL_SUPER);
			if(engine == 5) SetEngine(MODEL_ELECTRIC_SMALL);
			if(engine == 6) SetEngine(MODEL_ELECTRIC_MEDIUM);
			if(engine == 7) SetEngine(MODEL_ELECTRIC_BIG);
			if(engine == 8) SetEngine(MODEL_ELECTRIC_SUPER);
			
			int fan = Random.Range(1, 9);
			if(fan == 1) SetFan(MODEL_FAN8);
			if(fan == 2) SetFan(MODEL_FAN5);
			if(fan == 3) SetFan(MODEL_FAN4);
			if(fan == 4) SetFan(MODEL_FAN3);
			if(fan == 5) SetFan(MODEL_WOOD);
			if(fan == 6) SetFan(MODEL_KNIFE);
			if(fan == 7) SetFan(MODEL_HYPNO);
			if(fan == 8) SetFan(MODEL_CELING);
		}
		
		public void SetEngine(string _name)
        {
			// Drops "(Clone)" so names of spawned prefabs match the constants below.
			engineName = _name.Replace("(Clone)", string.Empty);
			
			if(engineName == MODEL_PETROL_SMALL)
            {
				startSound = "Motorer/Bensinmotor_liten_start";
				runningSound = "Motorer/Bensinmotor_liten_tomgang";
				engineType = EngineType.Combustion;
				print("SetEngine " + _name);
			}
			if(engineName == MODEL_PETROL_MEDIUM)
            {
				startSound = "Motorer/Bensinmotor_mellan_start";
				runningSound = "Motorer/Bensinmotor_mellan_tomgang";
				engineType = EngineType.Combustion;
                print("SetEngine " + _name);
			}
			// The big petrol engine uses the same clips as the medium one.
			if(engineName == MODEL_PETROL_BIG)
            {
				startSound = "Motorer/Bensinmotor_mellan_start";
				runningSound = "Motorer/Bensinmotor_mellan_tomgang";
				engineType = EngineType.Combustion;
                print("SetEngine " + _name);
			}
			if(engineName == MODEL_PETROL_SUPER)
            {
				startSound = "Motorer/Bensinmotor_stor_start";
				runningSound = "Motorer/Bensinmotor_stor_tomgang";
				engineType = EngineType.Combustion;
                print("SetEngine " + _name);
			}
			if(engineName == MODEL_ELECTRIC_SMALL)
            {
				startSound = "Motorer/Elmotor_liten_start";
				runningSound = "Motorer/Elmotor_liten_tomgang";
				engineType = EngineType.Electric;
				print("SetEngine " + _name);
			}
			if(engineName == MODEL_ELECTRIC_MEDIUM)
            {	
				startSound = "Motorer/Elmotor_mellan_start";
				runningSound = "Motorer/Elmotor_mellan_tomgang";
				engineType = EngineType.Electric;
				print("SetEngine " + _name);
			}
			if(engineName == MODEL_ELECTRIC_BIG)
            {
				startSound = "Motorer/Elmotor_mellan_start";
				runningSound = "Motorer/Elmotor_mellan_tomgang";
				engineType = EngineType.Electric;
				print("SetEngine " + _name);
			}
			if(engineName == MODEL_ELECTRIC_SUPER)
            {
				startSound = "Motorer/Elmotor_Stor_start";
				runningSound = "Motorer/Elmotor_Stor_tomgang";
				engineType = EngineType.Electric;
				print("SetEngine " + _name);
			}

            // Lets this engine's car react to a switch between combustion and electric, for
            // example by choosing which cap to add.
            Car car = GetComponent<Car>();
            // This runs even when the name matches no constant. In that case engineName holds the
            // unknown name, while the sounds and type keep their earlier values, or their defaults
            // if nothing was set before.
            if (car != null)
            {
                car.OnEngineTypeChanged(engineType);
            }
		}
		
		public void SetFan(string _name)
        {
			// Only the name is stored, and unlike SetEngine nothing is checked or passed on.
			fanName = _name.Replace("(Clone)", string.Empty);
		}
		
		public string GetStartSound() { return startSound; }
		public string GetEngineName() { return engineName; }
		public string GetFanName() { return fanName; }
		public string GetRunningSound() { return runningSound; }
		public EngineType GetEngineType() { return engineType; }
		
		public void SetCustomEngine(string engine, string fan)
        {
			SetEngine(engine);
			SetFan(fan);
		}
	}

	
}
