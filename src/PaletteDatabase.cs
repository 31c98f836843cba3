/*
 * Stores named colour palettes as a ScriptableObject and publishes itself through
 * Database.paletteDatabase on enable. Every name lookup goes through GetPaletteIndex, which
 * returns the first case-insensitive match or -1. Adding therefore refuses a name that already
 * exists in any casing, and updating replaces the entry at the matched position. A lookup that
 * misses logs an error and returns null, and the random colour picker then falls back to cyan.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Random = UnityEngine.Random;

[System.Serializable]
public class PaletteData
{
	[SerializeField]
	public bool scrollPosition;
	
	[SerializeField]
	public string name;
	
	[SerializeField]
	public List<Color> colors;
}

[System.Serializable]
public class PaletteDatabase : ScriptableObject
{
	[SerializeField]
	private List<PaletteData> _paletteDatas;
	
	/// <summary>
	/// Static, so it is shared by every instance and is not saved with the asset.
	/// </summary>
	[System.NonSerialized]
	public static string[] paletteOptions;

	public void OnEnable()
	{
		if (_paletteDatas == null)
			_paletteDatas = new List<PaletteData>();
		
		Database.paletteDatabase = this;
	}
	
	public bool AddPaletteData(PaletteData paletteData)
	{
		int palettePos = GetPaletteIndex(paletteData.name);
		bool failed = palettePos != -1;
		if (failed == false)
		{
			_paletteDatas.Add(paletteData);	
		}
		else
		{
			Debug.LogWarning("Failed to save, paletteName already exist in database, pick another");
		}

		return !failed;
	}
	
	public bool UpdatePaletteData(string paletteName, PaletteData paletteData)
	{
		int palettePos = GetPaletteIndex(paletteName);
		bool success = palettePos != -1;
		if (success)
		{
			// Replaces the whole entry. The new data's own name is not checked against
			// paletteName.
			_paletteDatas[palettePos] = paletteData;	
		}
		else
		{
			Debug.LogWarning("Failed to update palette, no palette by the name: " + paletteName + " in database.");
		}

		return success;
	}
	
	private int GetPaletteIndex(string paletteName)
	{
		int index = -1;
		for (int i = 0; i < _paletteDatas.Count; i++)
		{
			// Both sides are lowercased, so "Red" and "red" count as the same palette.
			if (_paletteDatas[i].name.ToLower().Equals(paletteName.ToLower()))
			{
				index = i;
				break;
			}
		}

		return index;
	}
	
	public Color GetRandomColorFromPaletteData(string paletteName)
	{
		Color color = Color.cyan;
		PaletteData paletteData = GetPaletteData(paletteName);
		if (paletteData != null)
		{
			// The integer Range excludes its upper bound, so the index stays inside the colour
			// list.
			color = paletteData.colors[Random.Range(0,paletteData.colors.Count)];
		}
		
		return color;
	}
	
	public PaletteData GetPaletteData(string paletteName)
	{
		PaletteData paletteData = null;
		int palettePos = GetPaletteIndex(paletteName);
		bool success = palettePos != -1;
		if (success)
		{
			paletteData = _paletteDatas[palettePos];
		}
		else
		{
			Debug.LogError("Could not find Palette in PaletteDatabase with name: " + paletteName);
		}
		
		return paletteData;
	}
	
	public string[] ListPaletteNames()
	{
		string[] options = null;
		
		if (_paletteDatas != null)
		{
			options = new string[_paletteDatas.Count];
			
			int i=0;
			foreach ( PaletteData paletteData in _paletteDatas)
			{
				options[i] = paletteData.name;
				i++;
			}
		}
		else
		{
			// An empty array rather than null, so callers can iterate the result without a check.
			options = new string[0];
		}
		
		return options;
	}

	
}
