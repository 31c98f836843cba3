using UnityEngine;

/// <summary>
/// One button of the settings screen; what a tap does follows from the button's name.
/// </summary>
public class SettingsScreenButton : TouchHandler
{
	private bool isToggle;
	private bool toggleValue;

	protected override void Start()
	{
		base.Start();

		isToggle = gameObject.name.EndsWith(SettingsScreen.TOGGLE_BUTTON_SUFFIX);

		// A toggle never stored counts as on, the default of both settings.
		if (isToggle)
		{
			string key = GetPlayerPrefsKey();
			toggleValue = !PlayerPrefs.HasKey(key) || PlayerPrefs.GetString(key) == true.ToString();
		}
	}

	protected override void OnBeganTouch(GenericTouch touch, int fingerId)
	{
		if (HitButton(touch))
		{
			if (isToggle)
			{
				// Stored before the event is raised, so listeners already read the new value.
				toggleValue = !toggleValue;
				PlayerPrefs.SetString(GetPlayerPrefsKey(), toggleValue.ToString());
				SettingsScreenEventManager.ThrowToggledButton(toggleValue, gameObject.name);
			}
			else if (gameObject.name == SettingsScreen.INFO_BUTTON)
			{
				SettingsScreenEventManager.ThrowClickedInfoButton();
			}
			else
			{
				SettingsScreenEventManager.ThrowClickedCustomButton(gameObject.name);
			}
		}
	}

	private string GetPlayerPrefsKey()
	{
		return gameObject.name + SettingsScreen.PLAYER_PREFS_KEY_SUFFIX;
	}

	private bool HitButton(GenericTouch touch)
	{
		Ray ray = Camera.main.ScreenPointToRay(touch.position);
		RaycastHit hit;

		if (Physics.Raycast(ray, out hit, 1000) && (hit.collider.gameObject == gameObject))
		{
			return true;
		}
		return false;
	}
}
