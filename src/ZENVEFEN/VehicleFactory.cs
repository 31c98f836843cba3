/*
 * Builds cars and loose parts by instantiating prefabs from Resources under CarParts. Whole cars
 * come from the Car prefab and get Init before AssembleVehicle fills them from CarData. That data
 * is drawn at random from the database or, for custom models, read from a saved PlayerPrefs string
 * when one exists. Part and wheel helpers build the resource path from a prefab name or a model
 * number and return the instance's component.
 */
using UnityEngine;
using System;

namespace ZENVEFEN
{
	public class VehicleFactory : MonoBehaviour
	{
		static private Vector3 spawnPoint = Vector3.zero;

		/// <summary>
		/// Registers this instance as Settings.vehicleFactory; the static methods do not use it.
		/// </summary>
		void Awake () { Settings.vehicleFactory = this; }

		public Car CreateRandomCarFromDatabase ()
		{			
			GameObject carObj = Instantiate (Resources.Load ("CarParts/Car")) as GameObject;

			Car car = carObj.GetComponent<Car> ();
			// Init precedes AssembleVehicle on every car assembled here.
			car.Init ();

			CarData data = Database.carDatabase.GetRandomCarData ();
			Debug.Log ("Loading car: "+data.name);
			car.AssembleVehicle (data);

			return car;		
		}
		
		public Car[] CreateCustomCars ()
		{		
			
			CarData[] customDatas = new CarData[4];
	
			string  key = "CARDATA_CustomCar";
			int modelNumber = 1;
			
			
			// Slot i holds model i+1, so models run 1 to 4; a saved string under
			// CARDATA_CustomCar1 and so on wins over the database entry CustomCar1.
			for (int i = 0; i < 4; i++)
				{
					if(PlayerPrefs.HasKey(key + modelNumber))
					{
						customDatas[i] = PlayerPrefs.GetString(key + modelNumber).Deserialize<CarData>();
					}
					else
					{
						customDatas[i]= Database.carDatabase.GetCarData("CustomCar"+modelNumber);
					}
					modelNumber++;
				}	
	
			
			Car[] customCars = new Car[customDatas.Length];
			for (int i = 0; i < customDatas.Length; i++)
			{
				GameObject carObj = Instantiate (Resources.Load ("CarParts/Car")) as GameObject;		
				
				customCars [i] = carObj.GetComponent<Car> ();
				customCars[i].Init();
				
				Debug.Log ("Loading car: " + customDatas[i].name);
				customCars [i].AssembleVehicle (customDatas[i]);
				// Only this batch path applies the custom car material; CreateCustomCar does not.
				customCars [i].AppyCustomCarMaterial ();
			}
			
			return customCars;	
			
		}
		
		static public Car CreateCustomCar(int modelNumber)
		{
			CarData customData = null;
			
			string  key = "CARDATA_CustomCar";
			// For model 3 the key is CARDATA_CustomCar3, and the database fallback is CustomCar3.
			key += modelNumber;
			
			if(PlayerPrefs.HasKey(key))
			{
				customData = PlayerPrefs.GetString(key).Deserialize<CarData>();
			}
			else
			{
				customData= Database.carDatabase.GetCarData("CustomCar"+modelNumber);
			}
			
			GameObject carObj = Instantiate (Resources.Load ("CarParts/Car")) as GameObject;
			Car customCar = carObj.GetComponent<Car> ();	
			customCar.Init();					
			
			customCar.AssembleVehicle (customData);
			
			return customCar;			
		}
		static public Car CreateNewCar ()
		{
			// Places the car at the origin with no rotation and, unlike the other car builders,
			// neither calls Init nor assembles it.
			GameObject carObj = Instantiate (Resources.Load ("CarParts/Car"), spawnPoint, Quaternion.identity) as GameObject;
			
			return carObj.GetComponent<Car>();
		}

		static public Vehicle CreateNewVehicle (VehicleType type)
		{			
			switch (type) {
			
			case VehicleType.Car:
				GameObject carObj = Instantiate( Resources.Load("CarParts/Car"), spawnPoint, Quaternion.identity) as GameObject;
				return carObj.GetComponent<Car>();


			}
			// Only VehicleType.Car is handled; any other type returns null.
			return null;
		}
		
		
		static public CarPart GetSpecificCarPart (string prefabName, CarPartType type)
		{
			// The folder is the type name plus s, so Middle with prefab X gives
			// CarParts/Middles/X.
			string resourcePath = "CarParts/" + type.ToString () + "s/" + prefabName;
			GameObject partObject = Instantiate (Resources.Load (resourcePath)) as GameObject;
			
			
			
			CarPart carPart = partObject.GetComponent<CarPart> ();
			carPart.type = type;
			carPart.resourcePath = resourcePath;
			return carPart;
		}
			
		static public CarPart GetSpecificCarPart (int modelNumber, CarPartType type)
		{
			// Front with model 3 gives CarParts/Fronts/Front3Group.
			string resourcePath = "CarParts/" + type.ToString () + "s/" + type.ToString () + modelNumber +"Group";
			GameObject partObject = Instantiate (Resources.Load (resourcePath)) as GameObject;
			
			CarPart carPart = partObject.GetComponent<CarPart> ();
			carPart.type = type;
			carPart.resourcePath = resourcePath;
			return carPart;
		}


			
		static public Wheel GetSpecificWheel (string prefabName)
		{
			string resourcePath = "CarParts/Wheels/" + prefabName;
			GameObject partObject = Instantiate (Resources.Load (resourcePath)) as GameObject;
			return partObject.GetComponent<Wheel> ();
		}


		static public Wheel GetSpecificWheel (int modelNumber)
		{
			string resourcePath = "CarParts/Wheels/Wheel" + modelNumber;
			GameObject partObject = Instantiate (Resources.Load (resourcePath)) as GameObject;
			return partObject.GetComponent<Wheel> ();
		}
		
		static public Wheel GetRandomWheel ()
		{
			
			// Integer Random.Range excludes 10, so one of Wheel1 to Wheel9 is loaded.
			int index = UnityEngine.Random.Range(1, 10);
			string resourcePath = "CarParts/Wheels/Wheel" + index;
			GameObject partObject = Instantiate (Resources.Load (resourcePath)) as GameObject;
			return partObject.GetComponent<Wheel> ();			
		}

		
		static public CarPart GetRandomCarPart (CarPartType type)
		{

			GameObject partObject = null;
			int index = UnityEngine.Random.Range(1, 10);
			string resourcePath = null;
			// Only Front, Middle and Back get a path here.
			switch (type) {
			case CarPartType.Front:
				resourcePath = "CarParts/Fronts/Front" + index + "Group";				
				break;
			case CarPartType.Back:
				resourcePath = "CarParts/Backs/Back" + index + "Group";	
				break;
			case CarPartType.Middle:
				resourcePath = "CarParts/Middles/Middle" + index + "Group";	
				break;
			}
			
			partObject = Instantiate (Resources.Load (resourcePath)) as GameObject;			
			
			// Unlike GetSpecificCarPart, this sets only resourcePath and leaves the part's type as
			// the prefab has it.
			CarPart carPart = partObject.GetComponent<CarPart> ();
			
			carPart.resourcePath = resourcePath;
			return carPart;
		}
	}
}
