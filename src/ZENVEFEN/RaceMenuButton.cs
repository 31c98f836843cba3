/*
 * A touch button that opens the race track menu. It slides out diagonally during uninterruptable
 * routines and back afterwards, and stops listening for touches while a store reward is shown.
 */
using UnityEngine;
using Holoville.HOTween;

namespace ZENVEFEN
{
	public class RaceMenuButton : TouchHandler
	{
		private Vector3 inPosition;
		private Vector3 outPosition;
		private float raycastDepth = 1000f;
		private bool isIn = true;
		
		protected override void Start()
		{ 
			base.Start();
			inPosition = transform.position;
			// The out position is shifted by the collider's full width and height. For example, a
			// 120 × 60 button moves 120 right and 60 up.
			outPosition = new Vector3(inPosition.x + collider.bounds.size.x, inPosition.y + collider.bounds.size.y, inPosition.z);
			GameController.onGameEvent += OnGameEvent;
		}
		
		void OnEnable()
		{
			// In Unity, OnEnable runs before Start. On first activation isIn is still true, so
			// MoveIn does nothing until a MoveOut has happened.
			MoveIn();
		}
		
		protected override void OnBeganTouch (GenericTouch touch, int fingerId)
		{
			// Taps are ignored while another navigation is being handled or a transition is
			// running.
			if (GameController.isProcessingNavigationInteraction == false && TransitionManager.isTransitioning == false && HitButton(touch))
			{
				GameController.isProcessingNavigationInteraction = true;
				iTween.PunchScale(gameObject, Vector3.one * 0.25f, 0.75f);
				SoundManager.Instance.PlaySoundAtPoint("GUI/Knapptryck_1");
				GameStateManager.Instance.SwitchToState(GameState.RaceTrackMenu);
				GameController.isProcessingNavigationInteraction = false;
			}
		}
		
		public void OnGameEvent(GameEvent gameEvent)
		{
			switch(gameEvent)
			{
			case GameEvent.ShowStoreReward:
				DisableListener();
				break;
			case GameEvent.ShowStoreRewardEnded:
				EnableListener();
				break;
			case GameEvent.StartedUninterruptableRoutine:
				MoveOut();
				break;
			case GameEvent.EndedUninterruptableRoutine:
				MoveIn();
				break;
			}
		}
		
	    private bool HitButton(GenericTouch touch)
    	{
    		Ray ray = Camera.main.ScreenPointToRay(touch.position);
			RaycastHit hit;
			
			// The ray must hit this button's own collider first, within 1000 units.
			if (Physics.Raycast(ray, out hit, raycastDepth) && (hit.collider.gameObject == gameObject))
 			{
				return true;
			}
			return false;
		}
		
		public void MoveOut()
		{
			if (isIn)
			{
				isIn = false;
				// Disabling the collider while the button is out means raycast taps cannot reach
				// it.
				collider.enabled = false;
				HOTween.To(transform, 1.0f, new TweenParms().Prop("position", outPosition).Ease(EaseType.EaseInCubic));
			}
		}
		
		public void MoveIn()
		{
			if (!isIn)
			{
				isIn = true;
				collider.enabled = true;
				HOTween.To(transform, 1.0f, new TweenParms().Prop("position", inPosition).Ease(EaseType.EaseInCubic));
			}
		}
		
	    protected override void OnDestroy()
		{ 
			base.OnDestroy();
			GameController.onGameEvent -= OnGameEvent;
		}
	}
}
