/*
 * A ScriptableObject asset that holds a serialized list of customer records. On enable it makes
 * sure the list exists and publishes itself through the static Database.customerDatabase field,
 * which is how other code reaches it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class CustomerDatabase : ScriptableObject
{
	[SerializeField]
	private List<CustomerData> _customerDatas;
	
	public void OnEnable()
	{
		if (_customerDatas == null)
			_customerDatas = new List<CustomerData>();
		
		Database.customerDatabase = this;
	}
	
	public void AddCustomerData(CustomerData customerData)
	{
		_customerDatas.Add(customerData);
	}
	
	public CustomerData GetCustomerData(int customerIndex)
	{
		return _customerDatas[customerIndex];
	}
		
		
	public CustomerData GetRandomCustomerData()
	{
		// The integer form of Random.Range excludes its upper bound, so the index always falls
		// inside the list.
		return _customerDatas[UnityEngine.Random.Range(0,_customerDatas.Count)];
	}
	
		public CustomerData GetRaceCharacterData()
	{
		CustomerData raceCharacter = null;
		foreach (CustomerData customerData in _customerDatas)
		{
			// Matches the exact, case-sensitive name and returns null if no entry has it.
			if (customerData.name == "RaceCarDriver")
			{
				raceCharacter = customerData;
				break;
			}
		}
		return raceCharacter;
	}
	
	public int GetNrofCustomers()
	{
		return _customerDatas.Count;
	}

}
