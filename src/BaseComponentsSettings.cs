using UnityEngine;

/// <summary>
/// The language setting, kept in PlayerPrefs. Each language's name is its upper-case language
/// code, the one the main menu's logo resources are named by ("Logos/LogoEN").
/// </summary>
public class BaseComponentsSettings
{
	public enum Language
	{
		EN,
		SV,
		DE,
		FR,
		ES
	}

	public const string LANGUAGE_PLAYER_PREFS_KEY = "BaseComponentsSettings_Language";

	private static Language language = Language.EN;
	private static bool languageLoaded = false;

	/// <summary>
	/// Read from PlayerPrefs on first use only, so after the stored preferences are cleared the
	/// value held in memory stays; a missing or unknown stored value gives English.
	/// </summary>
	public static Language languageUsed
	{
		get
		{
			if (!languageLoaded)
			{
				if (PlayerPrefs.HasKey(LANGUAGE_PLAYER_PREFS_KEY))
				{
					string storedLanguage = PlayerPrefs.GetString(LANGUAGE_PLAYER_PREFS_KEY);
					if (System.Enum.IsDefined(typeof(Language), storedLanguage))
					{
						language = (Language)System.Enum.Parse(typeof(Language), storedLanguage);
					}
				}
				languageLoaded = true;
			}
			return language;
		}
	}

	public static void UpdateLanguageSetting(Language newLanguage)
	{
		language = newLanguage;
		languageLoaded = true;
		PlayerPrefs.SetString(LANGUAGE_PLAYER_PREFS_KEY, newLanguage.ToString());
	}
}
