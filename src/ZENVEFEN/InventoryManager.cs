/*
 * Builds item lists from text assets in Resources/Inventory, each naming one item per line in menu
 * order. The owned-list methods keep, in that order, the items Database.bonusKatalogData reports
 * as owned, and engine parts also keep any name containing "TOOL". The path methods prefix each
 * name with its CarParts folder for Resources loading. All methods are static and share only the
 * folder constants.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace ZENVEFEN
{		
	public class InventoryManager : MonoBehaviour
	{	
		/// <summary>
		/// Folders relative to Resources, used without file extensions.
		/// </summary>
		private static readonly string path = "Inventory/";
		private static readonly string frontsPath = "CarParts/Fronts/";
		private static readonly string middlesPath = "CarParts/Middles/";
		private static readonly string backsPath = "CarParts/Backs/";
		private static readonly string wheelsPath = "CarParts/Wheels/";
		private static readonly string addOnsPath = "CarParts/AddOns/";
		
		#region Owned Items List Methods		
		public static List<string> GetSortedOwnedSparePartsList()
		{
			TextAsset textFile = Resources.Load(path + "SparePartsMenuItemOrder") as TextAsset;
			char[] splitter = {'\r', '\n'};
			// Splitting on both \r and \n with empty entries removed handles either line ending
			// and blank lines, so "A\r\nB\n\nC" gives A, B and C. Names are not trimmed.
			string[] items = textFile.text.Split(splitter, StringSplitOptions.RemoveEmptyEntries); 			// split the text
			
			List<string> ownedItems = new List<string>();
			
			for(int i = 0; i < items.Length; i++)
			{
				if(Database	.bonusKatalogData.DoesPlayerOwnThisItem(items[i]))
				{
					ownedItems.Add(items[i]);
				}
			}
			// The result keeps the file's order, and a name listed twice appears twice if owned.
			return ownedItems;
		}
		
		public static List<string> GetSortedOwnedWheelsList()
		{
			TextAsset textFile = Resources.Load(path + "WheelsMenuItemOrder") as TextAsset;
			char[] splitter = {'\r', '\n'};
			string[] items = textFile.text.Split(splitter, StringSplitOptions.RemoveEmptyEntries); 			// split the text
			
			List<string> ownedItems = new List<string>();
			
			for(int i = 0; i < items.Length; i++)
			{
				if(Database.bonusKatalogData.DoesPlayerOwnThisItem(items[i]))
				{
					ownedItems.Add(items[i]);
				}
			}
			return ownedItems;
		}
		
		public static List<string> GetSortedOwnedAddonsList()
		{
			TextAsset textFile = Resources.Load(path + "AddonsMenuItemOrder") as TextAsset;
			char[] splitter = {'\r', '\n'};
			string[] items = textFile.text.Split(splitter, StringSplitOptions.RemoveEmptyEntries); 			// split the text
			
			List<string> ownedItems = new List<string>();
			
			for(int i = 0; i < items.Length; i++)
			{
				if(Database.bonusKatalogData.DoesPlayerOwnThisItem(items[i]))
				{
					ownedItems.Add(items[i]);
				}
			}
			return ownedItems;
		}
		
		public static List<string> GetSortedOwnedEnginePartsList()
		{
			TextAsset textFile = Resources.Load(path + "EnginePartsMenuItemOrder") as TextAsset;
			char[] splitter = {'\r', '\n'};
			string[] items = textFile.text.Split(splitter, StringSplitOptions.RemoveEmptyEntries); 			// split the text
			
			List<string> ownedItems = new List<string>();
			
			for(int i = 0; i < items.Length; i++)
			{
				// "TOOL" entries are listed whether owned or not, and the check is case-sensitive.
				if(Database.bonusKatalogData.DoesPlayerOwnThisItem(items[i]) || items[i].Contains("TOOL"))
				{
					ownedItems.Add(items[i]);
				}
			}
			return ownedItems;
		}
		#endregion
		
		#region Get All Item Methods
		/// <summary>
		/// Car parts come from the spare parts list. Each name goes to the folder of the first of
		/// Front, Middle or Back it contains, checked in that order, and an unmatched name is
		/// logged and returned without a folder.
		/// </summary>
		public static string[] GetAllCarPartPaths()
		{
			TextAsset textFile = Resources.Load(path + "SparePartsMenuItemOrder") as TextAsset;
			char[] splitter = {'\r', '\n'};
			string[] items = textFile.text.Split(splitter, StringSplitOptions.RemoveEmptyEntries); 			// split the text
			
			string frontPrefix = "Front", middlePrefix = "Middle", backPrefix = "Back";
			
			for(int i = 0; i < items.Length; i++)
			{				
				if(items[i].Contains(frontPrefix))
				{
					items[i] = frontsPath + items[i];
				}
				else if(items[i].Contains(middlePrefix))
				{ 
					items[i] = middlesPath + items[i];
				}
				else if(items[i].Contains(backPrefix))
				{ 
					items[i] = backsPath + items[i];
				}
				else
				{
					Debug.LogWarning("CarPartsList contains an unknown object: " + items[i]);
				}
			}
			
			return items;
		}
		
		public static string[] GetAllWheelPaths()
		{
			TextAsset textFile = Resources.Load(path + "WheelsMenuItemOrder") as TextAsset;
			char[] splitter = {'\r', '\n'};
			string[] items = textFile.text.Split(splitter, StringSplitOptions.RemoveEmptyEntries); 			// split the text
			
			for(int i = 0; i < items.Length; i++)
			{
				// For example, "Rim1" becomes "CarParts/Wheels/Rim1".
				items[i] = wheelsPath + items[i];
			}
			
			return items;
		}
		
		public static string[] GetAllAddOnPaths()
		{
			TextAsset textFile = Resources.Load(path + "AddonsMenuItemOrder") as TextAsset;
			char[] splitter = {'\r', '\n'};
			string[] items = textFile.text.Split(splitter, StringSplitOptions.RemoveEmptyEntries); 			// split the text
			
			for(int i = 0; i < items.Length; i++)
			{
				items[i] = addOnsPath + items[i];
			}
			
			return items;
		}
		#endregion
		
		#region Utility Methods
		/// <summary>
		/// The first pass counts matches to size the array exactly and the second copies them in
		/// order, so "Front" in {"Front1", "Back1", "Front2"} gives {"Front1", "Front2"}. With no
		/// matches it returns null rather than an empty array.
		/// </summary>
		private static string[] GetStringsContaining(string str, string[] strings)
		{
			int count = 0;
			foreach(string s in strings)
			{
				if(s.Contains(str))
				{
					count++;
				}
			}
			
		 	if(count > 0)
			{
				int index = 0;
				string[] output = new string[count];
				for(int i = 0; i < strings.Length; i++)
				{
					if(strings[i].Contains(str))
					{
						output[index] = strings[i];
						index++;
					}
				}
				return output;
			}
			return null;
		}
		#endregion
	}
}
