using UnityEngine;

/// <summary>
/// A plain settings screen in front of the camera: a row of four tappable buttons (music toggle,
/// offroad toggle, reset and info). A tap that hits none of them closes the screen.
/// </summary>
public class SettingsScreen : TouchHandler
{
	public const string MUSIC_TOGGLE_BUTTON = "MusicToggleButton";
	public const string OFFROAD_TOGGLE_BUTTON = "OffroadToggleButton";
	public const string RESET_BUTTON = "ResetButton";
	public const string INFO_BUTTON = "InfoButton";

	/// <summary>
	/// Toggle buttons are named "...ToggleButton" and store their state under the name plus this
	/// suffix, as bool.ToString().
	/// </summary>
	public const string TOGGLE_BUTTON_SUFFIX = "ToggleButton";
	public const string PLAYER_PREFS_KEY_SUFFIX = "_PlayerPrefsKey";

	private static readonly string[] BUTTON_NAMES = new string[]
	{
		MUSIC_TOGGLE_BUTTON, OFFROAD_TOGGLE_BUTTON, RESET_BUTTON, INFO_BUTTON
	};

	/// <summary>
	/// The screen sits 10 units in front of the camera, behind the fade plane (5 units), so fades
	/// still cover it.
	/// </summary>
	private const float DISTANCE_FROM_CAMERA = 10f;

	/// <summary>
	/// Button edge as a share of the camera's orthographic size; buttons are a quarter edge apart.
	/// </summary>
	private const float BUTTON_SIZE = 0.4f;
	private const float BUTTON_SPACING = 1.25f;

	private static GameObject settingsScreen;

	/// <summary>
	/// Does nothing while the screen is already open.
	/// </summary>
	public static void OpenSettingsScreen()
	{
		if (settingsScreen != null)
		{
			return;
		}

		Camera camera = Camera.main;

		settingsScreen = new GameObject("SettingsScreen");
		settingsScreen.transform.position = camera.transform.position + camera.transform.forward * DISTANCE_FROM_CAMERA;
		settingsScreen.transform.rotation = camera.transform.rotation;

		float buttonSize = camera.orthographicSize * BUTTON_SIZE;
		// The row is centred: with four buttons the first sits 1.5 steps left of the middle.
		float firstOffset = -(BUTTON_NAMES.Length - 1) * 0.5f;

		for (int i = 0; i < BUTTON_NAMES.Length; i++)
		{
			Vector3 localPosition = Vector3.right * (firstOffset + i) * buttonSize * BUTTON_SPACING;
			CreateButton(BUTTON_NAMES[i], localPosition, buttonSize);
		}

		settingsScreen.AddComponent<SettingsScreen>();
	}

	public static void DestroySettingsScreen()
	{
		if (settingsScreen != null)
		{
			Destroy(settingsScreen);
			settingsScreen = null;
		}
	}

	/// <summary>
	/// The collider keeps its default unit size, so the button's scale is its edge length; it is
	/// one unit deep, since a ray that starts inside a collider does not hit it.
	/// </summary>
	private static void CreateButton(string buttonName, Vector3 localPosition, float size)
	{
		GameObject button = new GameObject(buttonName);
		button.transform.parent = settingsScreen.transform;
		button.transform.localPosition = localPosition;
		button.transform.localRotation = Quaternion.identity;
		button.transform.localScale = new Vector3(size, size, 1);
		button.AddComponent<BoxCollider>();
		button.AddComponent<SettingsScreenButton>();
	}

	protected override void OnBeganTouch(GenericTouch touch, int fingerId)
	{
		if (!HitScreenButton(touch))
		{
			DestroySettingsScreen();
		}
	}

	private bool HitScreenButton(GenericTouch touch)
	{
		Ray ray = Camera.main.ScreenPointToRay(touch.position);
		RaycastHit hit;

		if (Physics.Raycast(ray, out hit, 1000) && hit.collider.transform.parent == transform)
		{
			return true;
		}
		return false;
	}
}
