using UnityEngine;

/// <summary>
/// Keeps a single pending scene load. Further requests are ignored until the current one is
/// cleared.
/// </summary>
public class AsyncSceneLoader : MonoBehaviour {
	private static AsyncOperation async = null;
	
	public static void BeginLoadingScene(string sceneName) {
		if (async == null) {
			// Low-end systems replace the current scene; others load the new scene alongside it.
			if (ZENVEFEN.Settings.IS_LOW_END_SYSTEM) {
				async = Application.LoadLevelAsync(sceneName);
			}
			else {
				async = Application.LoadLevelAdditiveAsync(sceneName);
			}
			async.allowSceneActivation = true; //these scenes can be activated instantly, exit transition is shown while loading (like a loading screen)
		}
	}

	public static void BeginLoadingSceneAdditive(string sceneName) {
		if (async == null) {
			async = Application.LoadLevelAdditiveAsync(sceneName);
			async.allowSceneActivation = true; //these scenes can be activated instantly, exit transition is shown while loading (like a loading screen)
		}
	}

	public static void BeginLoadingSceneSingle(string sceneName) {
		if (async == null) {
			async = Application.LoadLevelAsync(sceneName);
			async.allowSceneActivation = true; //these scenes can be activated instantly, exit transition is shown while loading (like a loading screen)
		}
	}

	/// <summary>
	/// Clears the stored load right away, so a new load can start before this one has finished.
	/// </summary>
	public static void CompleteSceneLoading() {
		if (async != null) {
			async.allowSceneActivation = true;
			async = null;
		}
	}
	
	public static bool LoadingInProgress() {
		if (async != null) {
			if (async.isDone == false) {
				return true;
			}
			else {
				// A finished load is cleared here, so the next request can start.
				async = null;
				return false;
			}
		} else {
			return false;
		}
	}

	public static float GetProgress() {
		if (async != null) {
			return async.progress;
		}
		return 0;
	}
}
