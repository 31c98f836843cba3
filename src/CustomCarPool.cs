/*
 * A scene-surviving pool of the custom cars, parked at z 10000, which are built, saved and deleted
 * together. The first read of Instance creates the pool object and has the vehicle factory build
 * the cars, then loads their saved add-ons and parents them to the pool. Other code borrows cars
 * through GetCar and gives them back with CollectCars or SaveAndReturnCustomCar. Unload saves
 * every car and tears the pool down, and the next Instance read rebuilds it from saved data.
 */
using UnityEngine;
using ZENVEFEN;

public class CustomCarPool : MonoBehaviour
{
    static Car[] customCars;
    static Transform carPool;
    private static CustomCarPool _instance = null;
    public static CustomCarPool Instance
    {
        get
        {
            // The cars are built lazily on first access. DontDestroyOnLoad keeps the pool and its
            // parked cars across scene loads.
            if (_instance == null)
            {
                carPool = new GameObject("CustomCarPool").transform;
                carPool.position = new Vector3(0, 0, 10000);
                _instance = carPool.gameObject.AddComponent<CustomCarPool>();
                DontDestroyOnLoad(carPool.gameObject);
                customCars = Settings.vehicleFactory.CreateCustomCars();
                for (int i = 0; i < customCars.Length; i++)
                {
                    customCars[i].LoadCustomCarAddons();
                    customCars[i].transform.parent = carPool;
                    customCars[i].transform.localPosition = Vector3.zero;
                    customCars[i].transform.localScale = Vector3.one;
                }
            }
            return _instance;
        }
    }

    public Car[] GetCars()
    {
        return customCars;
    }

    /// <summary>
    /// Model numbers start at 1, so model 1 maps to index 0 and model 4 to index 3. Any other
    /// number returns null.
    /// </summary>
    public Car GetCar(int modelNr)
    {
        if (modelNr >= 1 && modelNr <= 4)
        {
            return customCars[modelNr-1];
        }

        return null;
    }

    public void CollectCars()
    {
        // Every parked car loses its RaceCarController. All cars except the one in use are pulled
        // back to the pool origin with their transform reset.
        for (int i = 0; i < 4; i++)
        {
            RemoveRacingAttributes(customCars[i]);

            if (customCars[i] != Settings.currentCar)
            {
                customCars[i].transform.parent = carPool;
                customCars[i].transform.localPosition = Vector3.zero;
                customCars[i].transform.localRotation = Quaternion.identity;
                customCars[i].transform.localScale = Vector3.one;
            }
        }
    }

    void RemoveRacingAttributes(Car car)
    {
        RaceCarController raceCarController = car.GetComponent<RaceCarController>();
        if (raceCarController != null)
        {
            Destroy(raceCarController);
        }
    }

    /// <summary>
    /// Only the matching car is parked and saved. A car that isn't in the pool is ignored.
    /// </summary>
    public void SaveAndReturnCustomCar(Car car)
    {
        // Save the custom car and return it to carPool
        for (int i = 0; i < customCars.Length; i++)
        {
            if (customCars[i] == car)
            {
                // The car's colliders are switched off so the parked car can't be hit or dragged.
                car.SetAddOnCollidersEnabled(false);
                car.SetWheelCollidersEnabled(false);
                car.SetCarPartsCollidersEnabled(false);

                customCars[i].transform.parent = carPool;
                customCars[i].transform.localPosition = Vector3.zero;
                customCars[i].transform.localRotation = Quaternion.identity;
                customCars[i].transform.localScale = Vector3.one;
                customCars[i].SaveCarData();
                customCars[i].SaveCustomCarAddonsData();
                print("Saved " + customCars[i].name + " and returned to CarPool");
            }
        }
    }

    public static void DeleteCustomCarData()
    {
        // Deletes the stored keys for cars 1 to 4, such as "CustomCar1_ADDONS" and
        // "CARDATA_CustomCar1". Cars already in memory are left as they are.
        for (int i = 1; i <= 4; i++)
        {
            PlayerPrefs.DeleteKey("CustomCar" + i + "_ADDONS");
            PlayerPrefs.DeleteKey("CARDATA_CustomCar" + i);
        }
    }

    public static void Unload()
    {
        if (_instance != null)
        {
            for (int i = 0; i < customCars.Length; i++)
            {
                customCars[i].SaveCarData();
                customCars[i].SaveCustomCarAddonsData();

                // Don't destroy current car it is managed by game logic
                if (customCars[i] != Settings.currentCar)
                {
                    Destroy(customCars[i].gameObject);
                }
                customCars[i] = null;
            }
            customCars = null;
            // Once _instance is null, the next Instance access builds a new pool from the saved
            // data.
            Destroy(carPool.gameObject);
            carPool = null;
            _instance = null;
        }
    }
}
