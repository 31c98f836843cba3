/*
 * A back button whose tap goes one step back depending on the current game state or vertical
 * scene. MoveOut and MoveIn slide it between its start position and a spot 150 units left and 150
 * units up.
 */
using Holoville.HOTween;
using UnityEngine;

namespace ZENVEFEN
{
	public class BackButton : TouchHandler
	{
		Transform _transform;
		GameObject _gameObject;
		
		Vector3 inPos;
		Vector3 outPos;
		
		protected override void Start()
		{
			base.Start();
			_transform = transform;
			_gameObject = gameObject;
			// Puts the button 10 units in front of the camera before inPos is captured, so both
			// slide positions keep that depth.
			_transform.position = new Vector3(_transform.position.x, _transform.position.y, Camera.main.transform.position.z + 10);
			inPos = transform.localPosition;
			outPos = new Vector3(inPos.x - 150, inPos.y + 150, inPos.z);
		}
		
		protected override void OnBeganTouch(GenericTouch touch, int fingerId)
		{
			RaycastHit hit;
			if (Physics.Raycast(Camera.main.ScreenPointToRay(touch.position), out hit, 1000))
			{
				// The shared flag is held only while ClickLogic runs, so other handlers that check
				// it skip their own navigation during that time.
				if (!GameController.isProcessingNavigationInteraction){
					GameController.isProcessingNavigationInteraction = true;
					if (hit.collider.gameObject == _gameObject)
					{
						ClickLogic();
					}
					GameController.isProcessingNavigationInteraction = false;
				}
			}
		}
		
		/// <summary>
		/// The punch scale always plays. The first matching branch wins: Backyard goes to
		/// RaceTrackMenu, RaceTrackMenu goes to Garage, no vertical scene closes the bonus book if
		/// one is found, and the engine scene is exited.
		/// </summary>
		private void ClickLogic(){
			iTween.PunchScale(_gameObject, Vector3.one * 0.25f, 0.75f);
			if (GameStateManager.Instance.CurrentStateIs(GameState.Backyard))
			{
				SoundManager.Instance.PlaySoundAtPoint("GUI/Knapptryck_1");
				GameStateManager.Instance.SwitchToState(GameState.RaceTrackMenu);
			}else if (GameStateManager.Instance.CurrentStateIs(GameState.RaceTrackMenu))
			{
				SoundManager.Instance.PlaySoundAtPoint("GUI/Knapptryck_1");
				GameStateManager.Instance.SwitchToState(GameState.Garage);
			}else if (SceneManager.CURRENT_VERTICAL_SCENE == SceneManager.NO_SCENE){
				GameObject bonusKatalog = GameObject.Find("BonusKatalog");
				if (bonusKatalog != null)
				{
					bonusKatalog.GetComponent<BonusKatalog>().CloseBook();
				}
			}else if (SceneManager.CURRENT_VERTICAL_SCENE == SceneManager.ENGINE_SCENE){
				GameObject engineScene = GameObject.Find("EngineScene");
				if (engineScene != null)
				{
					engineScene.GetComponent<Engine>().ExitEngineScene();
				}
				SoundManager.Instance.PlaySoundAtPoint("Allmant/Stang_motorhuv");
			}
		}
		
		private void TouchEndedOrCanceledLogic(int fingerId)
		{
		}
		
		protected override void OnEndedTouch(GenericTouch touch, int fingerId)
		{
			TouchEndedOrCanceledLogic(fingerId);
		}
		
		protected override void OnCanceledTouch(GenericTouch touch, int fingerId)
		{
			TouchEndedOrCanceledLogic(fingerId);
		}
		
		public void MoveOut()
		{
			collider.enabled = false;
			HOTween.To(_transform, 1, new TweenParms().Prop("localPosition", outPos).Ease(EaseType.EaseInBack));
		}
		
		public void MoveIn()
		{
			// The collider is turned back on only when the slide finishes, so taps are ignored
			// while the button moves in.
			HOTween.To(_transform, 1, new TweenParms().Prop("localPosition", inPos).Ease(EaseType.EaseOutBack).OnComplete(()=>{collider.enabled = true;}));
		}
	}
}
