/*
 * Resolves music keys to clips under Sound/Music in a Resources folder, logging an error and
 * returning null when a key loads no AudioClip.
 */
using UnityEngine;

namespace ZENVEFEN{
public class Music{
	public const string PATH = "Sound/Music/"; 
	
	public const string MAIN_THEME = "MainTheme";

	public const string RALLY_THEME = "RallyTheme";
	
	public static AudioClip Load(string key){
		AudioClip soundFile = Resources.Load(PATH + key) as AudioClip;
		
		if(soundFile == null){
			Debug.LogError("Music.Load(): MusicFile is NULL! path: " + PATH + key);
		}
		
		return soundFile;
	}
}
}
