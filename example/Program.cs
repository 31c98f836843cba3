using System;
using System.IO;
using EngineHost;
using UnityEngine;
using ZENVEFEN;

/// <summary>
/// The engine's part of a start: loads the first scene, runs frames, taps the start button where
/// it shows on the screen and reports what the game did.
/// </summary>
public static class Program
{
	public static int Main()
	{
		string dataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
		if (string.IsNullOrEmpty(dataPath))
		{
			dataPath = Path.Combine(Path.GetTempPath(), "car-garage-example");
		}
		Host.Reset(dataPath);

		FirstScene.Load();
		Console.WriteLine("Loaded scene: " + Application.loadedLevelName);

		// The menu fades in for a second; the fade plane catches taps until it is gone.
		Host.Run(1.5f);
		GameState before = GameStateManager.Instance.GetCurrentState();
		Console.WriteLine("State: " + before);

		GameObject startButton = GameObject.Find("MainMenu/StartGameButton");
		Vector3 screen = Camera.main.WorldToScreenPoint(startButton.transform.position);
		Console.WriteLine("Tapping the start button at (" + screen.x + ", " + screen.y + ")");
		Host.Tap(new Vector2(screen.x, screen.y));

		// Fade out, the switch, the scene load and the fade back in.
		Host.Run(3f);
		GameState after = GameStateManager.Instance.GetCurrentState();
		Console.WriteLine("State: " + before + " -> " + after);
		Console.WriteLine("Scene loaded for it: " + Application.loadedLevelName);
		Console.WriteLine("Script errors: " + Host.Errors.Count);
		foreach (Exception e in Host.Errors)
		{
			Console.WriteLine("  " + e.GetType().Name + ": " + e.Message);
		}
		return after == GameState.Garage ? 0 : 1;
	}
}
