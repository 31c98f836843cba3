/*
 * Serializable description of one customer: the prefab name of each face part, whether the skirt
 * is shown, a voice index, and a palette color index for each part group. Customer assembly loads
 * each prefab from its Resources folder and looks up each index in a named palette.
 */
using UnityEngine;
using System;

[System.Serializable]
public class CustomerData 
{
	[SerializeField]
	public int id;
	[SerializeField]
	public string name;

	[SerializeField]
	public string eyesPrefab;
	/// <summary>
	/// Ear rings, glasses and neck accessories accept the literal "None", which leaves the part
	/// out.
	/// </summary>
	[SerializeField]
	public string earRingsPrefab;
	[SerializeField]
	public string eyeBrowsPrefab;
	[SerializeField]
	public string glassesPrefab;
	[SerializeField]
	public string headAccessoriesPrefab; //for now hair/wig/hat
	[SerializeField]
	public string mouthPrefab;
	[SerializeField]
	public string neckAccessoriesPrefab; //scarf
	[SerializeField]
	public string nosePrefab;
	
	[SerializeField]
	public bool hasSkirt; //this means trousers or skirt
	
	/// <summary>
	/// Customer adds one before passing this to the reaction sounds, so voice 0 becomes 1.
	/// </summary>
	[SerializeField]
	public int voice; //indices of speech sounds
		
	/// <summary>
	/// Each index picks one color from the palette that Customer pairs with it, for example
	/// bodyColorIndex in "BodyColored". It must lie within that palette's color count.
	/// </summary>
	[SerializeField]
	public int topColorIndex;
	
	[SerializeField]
	public int bottomColorIndex;
	
	[SerializeField]
	public int shoeColorIndex;
	
	[SerializeField]
	public int eyeColorIndex;
	
	[SerializeField]
	public int hairColorIndex;
	
	[SerializeField]
	public int bodyColorIndex;
	
	[SerializeField]
	public int earRingsColorIndex;
	
	[SerializeField]
	public int glassesColorIndex;
	
	[SerializeField]
	public int headAccessoryColorIndex;
	
	[SerializeField]
	public int neckAccessoryColorIndex;
}
