/// <summary>
/// Events raised by the settings screen's buttons. The reset button is a custom button, the music
/// and offroad buttons are toggles, and the info button opens the credits.
/// </summary>
public class SettingsScreenEventManager
{
	public delegate void ClickedCustomButton(string buttonName);
	public delegate void ToggledButton(bool newValue, string buttonName);
	public delegate void ClickedInfoButton();

	public static event ClickedCustomButton onClickedCustomButton;
	public static event ToggledButton onToggledButton;
	public static event ClickedInfoButton onClickedInfoButton;

	public static void ThrowClickedCustomButton(string buttonName)
	{
		if (onClickedCustomButton != null)
		{
			onClickedCustomButton(buttonName);
		}
	}

	public static void ThrowToggledButton(bool newValue, string buttonName)
	{
		if (onToggledButton != null)
		{
			onToggledButton(newValue, buttonName);
		}
	}

	public static void ThrowClickedInfoButton()
	{
		if (onClickedInfoButton != null)
		{
			onClickedInfoButton();
		}
	}
}
