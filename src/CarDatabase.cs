/*
 * Asset that holds every CarData in one serialized list and registers itself as
 * Database.carDatabase when Unity enables it. Cars are found by name, ignoring case. A name prefix
 * of "Custom" splits custom cars from the rest, and random picks come only from the non-custom
 * cars. Adding refuses a name that is already stored, and updating replaces an existing entry in
 * place.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[System.Serializable]
public class CarDatabase:ScriptableObject
{
	[SerializeField]
	private List<CarData> _carDatas;
	
	/// <summary>
	/// Unity calls this when the asset loads. It ensures the list exists before any lookup and
	/// publishes this instance through Database.
	/// </summary>
	public void OnEnable()
	{
		if(_carDatas == null)
			_carDatas = new List<CarData>();
		
		Database.carDatabase = this;
	}

	public bool AddCarData(CarData carData)
	{
		// Duplicates are detected by name alone, ignoring case, so adding "taxi" while "Taxi" is
		// stored fails and returns false.
		int index = GetCarIndex(carData.name);

		bool exists = (index != -1);

        if (!exists)
        {
            _carDatas.Add(carData);
        }
        else
        {
            Debug.LogWarning("Failed to save, carName already exist in database, pick another");
        }

		return (!exists);
	}

	public bool UpdateCarData(string carName, CarData carData)
	{
		int index = GetCarIndex(carName);
		bool updated = (index!= -1);
		
		if(updated)
		{
			// The whole entry is swapped at the same list position. carData.name may differ from
			// carName.
			_carDatas[index] = carData;
		}
		else
		{
            Debug.LogWarning("Failed to update car, no car by the name: " + carName + " in database.");
		}
		return updated;
	}

	private int GetCarIndex(string carName)
	{
		// Returns the index of the first match, or -1 when no name matches.
		int index = -1;
		for(int i = 0; i < _carDatas.Count; i++)
		{
			if(_carDatas[i].name.ToLower().Equals(carName.ToLower()))
			{
				index = i;
				break;
			}
		}
		return index;
	}
	
	public CarData GetRandomCarData()
	{
		CarData[] currentDatas = GetAllNonCustomCars();
		// Integer Range excludes its upper bound, so with 5 non-custom cars the index runs from 0
		// to 4.
		int randomNumber = UnityEngine.Random.Range(0, currentDatas.Length);
		return currentDatas[randomNumber];
	}

	private CarData[] GetAllNonCustomCars()
	{
		List<CarData> currentDatas = new List<CarData>();

		for(int i = 0; i < _carDatas.Count;i++)
		{
			// The "Custom" test is case-sensitive, unlike the name lookups, so "customVan" counts
			// as non-custom.
			if(!_carDatas[i].name.StartsWith("Custom"))
			{
				currentDatas.Add(_carDatas[i]);
			}
		}

		return currentDatas.ToArray();
	}
	
	public CarData[] GetCustomCarData()
	{
		List<CarData> currentDatas = new List<CarData>();

		for(int i = 0; i < _carDatas.Count; i++)
		{
			if(_carDatas[i].name.StartsWith("Custom"))
			{
				currentDatas.Add(_carDatas[i]);
			}
		}

		return currentDatas.ToArray();
	}

	public CarData GetCarData(string name)
	{
		CarData result = null;

		foreach(CarData cData in _carDatas)
		{
			if(name.ToLower().Equals(cData.name.ToLower()))
			{
				result = cData;
				break;
			}
		}
		return result;
		
	}

	public string[] ListCarNames()
	{
		string[] names = new string[_carDatas.Count];
		int added = 0;
		foreach(CarData pData in _carDatas)
		{
			names[added] = pData.name;
			added ++;
		}
		
		return names;
	}
	
}
