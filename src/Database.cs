/*
 * A static registry. The palette and customer databases assign themselves here in their OnEnable,
 * and the string constants name palettes to look up in the palette database.
 */
using UnityEngine;

public class Database : MonoBehaviour
{
	public const string COLORED_PALETTE_NAME = "Colored";
	public const string COLORED_CAR_PALETTE_NAME = "ColoredCar";
	public const string COLORED_HAIR_PALETTE_NAME = "HairColored";
	public const string COLORED_BODY_PALETTE_NAME = "BodyColored";
	public const string COLORED_EYES_PALETTE_NAME = "EyesColored";
	
	public static PaletteDatabase paletteDatabase;
	public static CarDatabase carDatabase;
	public static CustomerDatabase customerDatabase;
	public static BonusKatalogData bonusKatalogData;

}
