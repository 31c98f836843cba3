/*
 * A touchable button that switches the game to the backyard state. A touch counts only when no
 * other navigation touch is being handled, the button has not fired since it was last enabled, and
 * a ray from the main camera through the touch hits this object's own collider within 1000 units.
 */
using UnityEngine;

namespace ZENVEFEN {
	public class BackyardButton : TouchHandler 
	{
		private bool isClicked;		
		
		protected override void Start()
		{
			base.Start();
		}
		
		// Use this for initialization	
		void OnEnable () {
			// Re-armed every time the button is enabled.
			isClicked = false;
		}
		
		protected override void OnBeganTouch(GenericTouch touch, int fingerId)
		{	
			if (GameController.isProcessingNavigationInteraction == false &&
			    isClicked == false &&
			    HitButton(touch)) {

				GameController.isProcessingNavigationInteraction = true;
				isClicked = true;

				// punch scale effect
				iTween.PunchScale(gameObject, new Vector3(0.3f, 0.2f, 0.0f), 0.5f);

				SoundManager.Instance.PlaySoundAtPoint("GUI/Knapptryck_1");
	    		
	    		GameStateManager.Instance.SwitchToState(GameState.Backyard);

				GameController.isProcessingNavigationInteraction = false;
			}
		}
		
		private bool HitButton(GenericTouch touch)
		{
			Ray ray = Camera.main.ScreenPointToRay(touch.position);
			RaycastHit hit;
			
			if(Physics.Raycast(ray, out hit, 1000) && hit.collider.gameObject == gameObject)
				return true;
			return false;
		}
		
		protected override void OnDestroy() {
			base.OnDestroy();
		}
	}
}
