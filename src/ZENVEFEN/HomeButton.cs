/*
 * A home button that switches to the main menu on one tap, ignored during transitions. It also
 * slides out and back in on uninterruptable-routine events. It announces EnteredGarage when it
 * starts.
 */
using UnityEngine;
using Holoville.HOTween;

namespace ZENVEFEN
{
    public class HomeButton : TouchHandler
    {
        const float raycastDepth = 1000;
        bool isClicked = false;
        bool isIn = true;
        Vector3 inPosition;
        Vector3 outPosition;

        protected override void Start()
        {
            base.Start();
            inPosition = transform.position;
            // The out position is one collider width to the left and one height up, which moves it
            // off by its own size.
            outPosition = new Vector3(inPosition.x - collider.bounds.size.x, inPosition.y + collider.bounds.size.y, inPosition.z);
            GameController.onGameEvent += OnGameEvent;

            Settings.gameController.ThrowGameEvent(GameEvent.EnteredGarage);
        }

        void OnEnable()
        {
            // Each time the button is enabled again, one more tap is allowed.
            isClicked = false;
        }

        protected override void OnBeganTouch(GenericTouch touch, int fingerId)
        {
            if (!isClicked && !TransitionManager.isTransitioning && HitButton(touch))
            {
                isClicked = true;
                iTween.PunchScale(gameObject, Vector3.one * 0.25f, 0.75f);
                SoundManager.Instance.PlaySoundAtPoint("GUI/Knapptryck_1");
                GameStateManager.Instance.SwitchToState(GameState.MainMenu);
            }
        }
		
		/// <summary>
		/// Store reward events pause and resume touch listening. The routine events move the button
		/// out or in.
		/// </summary>
		public void OnGameEvent(GameEvent gameEvent)
		{
			switch (gameEvent)
			{
				case GameEvent.ShowStoreReward:
				DisableListener();
				break;
				case GameEvent.ShowStoreRewardEnded:
				EnableListener();
				break;
			}
			
			if (gameEvent == GameEvent.StartedUninterruptableRoutine)
			{
				MoveOut();
			}
			else if (gameEvent == GameEvent.EndedUninterruptableRoutine)
			{
				MoveIn();
			}
		}

        bool HitButton(GenericTouch touch)
        {
            Ray ray = Camera.main.ScreenPointToRay(touch.position);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, raycastDepth) && hit.collider.gameObject == gameObject)
            {
                return true;
            }
            return false;
        }

        public void MoveOut()
        {
            // isIn makes repeated events harmless, so no second tween starts. Unlike MoveOut,
            // MoveIn enables the collider at once, before its slide ends.
            if (isIn)
            {
                isIn = false;
                collider.enabled = false;
                HOTween.To(transform, 1, new TweenParms().Prop("position", outPosition).Ease(EaseType.EaseInCubic));
            }
        }


        public void MoveIn()
        {
            if (!isIn)
            {
                isIn = true;
                collider.enabled = true;
                HOTween.To(transform, 1, new TweenParms().Prop("position", inPosition).Ease(EaseType.EaseInCubic));
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            GameController.onGameEvent -= OnGameEvent;
        }
    }
}
