/*
 * Main menu controller. It registers itself as the static instance, reparents a CrossPromo object
 * if one exists, fades the screen in, and keeps a logo for the current language under the LogoPos
 * child.
 */
using UnityEngine;

namespace ZENVEFEN
{
	public class MainMenuLogic : MonoBehaviour 
	{
		GameObject logo;

		public static MainMenuLogic instance;

		GameObject crossPromo;

		bool started = false;

		string currentLanguage = string.Empty;

		private void Awake()
		{	
			instance = this;
		}

		void Start () 
		{
			GameObject crossPromo = GameObject.Find("CrossPromo");
			if(crossPromo != null)
				crossPromo.transform.parent = transform;

			LogoLoadLogic();
			FadeScreen.Fade(1, 0, 1.0f, 5.0f);
			started = true;
		}

		void Update ()
		{
			LogoLoadLogic();
		}
		
		/// <summary>
		/// Called every frame, but reloads only when the language string changes.
		/// </summary>
		void LogoLoadLogic()
		{
			if(BaseComponentsSettings.languageUsed.ToString() != currentLanguage)
			{
				currentLanguage = BaseComponentsSettings.languageUsed.ToString();
				
				GameObject logoToUnload = null;
				GameObject logoToLoad = null;
				if(logo != null)
				{
					logoToUnload = logo;
				}
				try
				{
					logoToLoad = Instantiate(Resources.Load("Logos/Logo"+currentLanguage.ToUpper())) as GameObject;
				}
				catch(System.Exception)
				{
					// Falls back to the English logo if loading or creating the localized one
					// throws.
					logoToLoad = Instantiate(Resources.Load("Logos/LogoEN")) as GameObject;
				}
				if(logoToLoad != null)
				{
					// The old logo is destroyed only once a new one exists.
					if(logoToUnload != null)
					{
						Destroy(logoToUnload);
					}

					Transform _logoPosition = transform.FindChild("LogoPos");
					
					logo = logoToLoad;
					logo.transform.position = _logoPosition.position;
					logo.transform.parent = _logoPosition;
				}
			}
		}

		private void OnEnable()
		{
			// OnEnable also runs before Start, so the flag skips that first call.
			if(started && Settings.customerQueue != null)
				Settings.customerQueue.UpdateQueue();
		}
	}
}
