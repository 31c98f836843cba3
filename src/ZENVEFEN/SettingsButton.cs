/*
 * Opens the settings screen on tap and reacts to that screen's events. Reset wipes saved progress
 * and writes back the current music and offroad choices. The toggles forward to the game
 * controller, info opens the credits, and closing the credits returns to the main menu. Every
 * subscription made in Start is removed in OnDestroy.
 */
using UnityEngine;

namespace ZENVEFEN
{
	public class SettingsButton : TouchHandler 
	{		
		private GameObject credits;
		
		protected override void Start() 
		{ 
			base.Start();
			
			// Subscribe to settings events
			SettingsScreenEventManager.onClickedCustomButton += OnClickedCustomButton;
			SettingsScreenEventManager.onToggledButton += OnClickedToggleButton;
			SettingsScreenEventManager.onClickedInfoButton += OnClickedInfoButton;
		    
			// Subscribe to credits close event
			CreditsEventManager.Instance.ClosedCreditsEvent += OnClosedCredits;
		}
		
		protected override void OnBeganTouch (GenericTouch touch, int fingerId) 
		{
			if(HitButton(touch))
			{
				iTween.PunchScale(this.gameObject, Vector3.one * 0.25f, 0.75f);
				SoundManager.Instance.PlaySoundAtPoint("GUI/Knapptryck_1");
			 	SettingsScreen.OpenSettingsScreen();		
			}
		}
		
		public void OnClickedCustomButton(string buttonName)
		{
			if(buttonName == "ResetButton")
			{
				// The custom car pool is unloaded and the backyard destroyed before the saved data
				// is wiped.
				CustomCarPool.Unload();
				
				if(Backyard.instance != null)
					Destroy(Backyard.instance.gameObject);
				
				// DeleteAll clears every PlayerPrefs key, so the steps below rebuild the language,
				// music and offroad settings.
				PlayerPrefs.DeleteAll();
				CustomCarPool.DeleteCustomCarData();
				Database.bonusKatalogData.GetCurrentProductData();
				CustomCarTexturesManager.DeleteTextures();
				
				BaseComponentsSettings.UpdateLanguageSetting(BaseComponentsSettings.languageUsed);
				
				// The in-memory music and offroad flags are saved again and reapplied, so these
				// two choices survive the reset.
				PlayerPrefs.SetString("MusicToggleButton_PlayerPrefsKey", Settings.allowMusic.ToString());
				Settings.gameController.ToggleMusic(Settings.allowMusic);
				
				PlayerPrefs.SetString("OffroadToggleButton_PlayerPrefsKey", Settings.allowOffroad.ToString());
				Settings.gameController.ToggleOffroad(Settings.allowOffroad);
				
				// The scene manager object is destroyed as the reset's final step.
				if(Settings.sceneManager != null)
				{
					Destroy(Settings.sceneManager.gameObject);
				}
			}
		}
		
		public void OnClickedToggleButton(bool newValue, string buttonName)
		{
			// Any other toggle name is ignored.
			if(buttonName == "MusicToggleButton")
			{
				print("Changed music setting: " + newValue);
				Settings.gameController.ToggleMusic(newValue);
			}
			else if(buttonName == "OffroadToggleButton")
			{
				print ("Changed offroad setting: " + newValue);
				Settings.gameController.ToggleOffroad(newValue);
			}
		}
		
		public void OnClickedInfoButton()
		{
			// An info click is dropped while a state switch is already under way.
			if(!GameStateManager.Instance.IsSwitchingState())
				GameStateManager.Instance.SwitchToState(GameState.Credits);
		}
		
		public void OnClosedCredits()
		{
			GameStateManager.Instance.SwitchToState(GameState.MainMenu);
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
		
		protected override void OnDestroy()
		{ 
			base.OnDestroy();
			SettingsScreenEventManager.onClickedCustomButton -= OnClickedCustomButton;
			SettingsScreenEventManager.onToggledButton -= OnClickedToggleButton;
			SettingsScreenEventManager.onClickedInfoButton -= OnClickedInfoButton;
			// The credits handler is removed through the manager's Instance, matching how it was
			// added in Start.
			CreditsEventManager.Instance.ClosedCreditsEvent -= OnClosedCredits;
		}
	}
}
