/*
 * Serializable record for one car: its id and name, the prefab names of its front, middle and back
 * body sections and its wheels, the wheel scales, a palette name, and engine and fan strings.
 */
using UnityEngine;
using System;


[System.Serializable]
public class CarData
{
	[SerializeField]
	public int id;
	[SerializeField]
	public string name;

	[SerializeField]
	public string frontPrefab;
	[SerializeField]
	public string middlePrefab;
	[SerializeField]
	public string backPrefab;
	
	[SerializeField]
	public string frontWheelPrefab;
	[SerializeField]
	public string backWheelPrefab;
	
	[SerializeField]
	public float frontWheelScale;
	[SerializeField]
	public float backWheelScale;
	[SerializeField]
	public string paletteName;

	[SerializeField]
	public string engine;
	[SerializeField]
	public string fan;
}
