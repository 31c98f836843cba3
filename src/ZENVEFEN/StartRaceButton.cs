/*
 * Touch button that starts a race countdown. It starts hidden and untouchable. ShowButton grows it
 * in and enables its collider only after the animation. A valid press fires the countdown event at
 * once and shrinks the button, and only when that shrink finishes does the race manager start the
 * countdown itself.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

namespace ZENVEFEN {
    public class StartRaceButton : TouchHandler {
        /// <summary>
        /// Blocks repeat presses. It is reset only by ShowButton.
        /// </summary>
        bool pressed = false;

        protected override void Start() {
            base.Start();

            transform.localScale = Vector3.zero;
            // The collider is off while hidden, so raycasts cannot hit an invisible button.
            collider.enabled = false;
        }
    
        protected override void OnBeganTouch(GenericTouch touch, int fingerId) {
            // Pressing does nothing until the race manager reports at least one player.
            if(HitButton(touch) && !pressed && RaceManager.instance.GetNrofPlayers() > 0) {
                pressed = true;
                collider.enabled = false;
                iTween.PunchScale(gameObject, Vector3.one*0.5f, 0.5f);

                SoundManager.Instance.PlaySoundAtPoint("GUI/Knapptryck_1");

                RaceManager.instance.ThrowRacingEvent(RacingEvent.CountDownStarted);

                Holoville.HOTween.HOTween.To(
                    transform, 0.5f,
                    new Holoville.HOTween.TweenParms()
                    .Prop("localScale", Vector3.zero)
                    .Ease(Holoville.HOTween.EaseType.EaseInBack).Delay(0.55f)
                    .OnComplete(() => {
                        RaceManager.instance.StartCountDown();
                    })
                );
            }
        }

        private bool HitButton(GenericTouch touch) {
            Ray ray = Camera.main.ScreenPointToRay(touch.position);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit)) {
                if (hit.collider.gameObject == gameObject) {
                    return true;
                }
            }

            return false;
        }

        public void ShowButton(float delay) {
            HOTween.To(
                transform, 0.75f,
                new TweenParms()
                .Prop("localScale", Vector3.one)
                .Delay(delay).Ease(Holoville.HOTween.EaseType.EaseOutBack)
                .OnComplete(() => {
                    // The collider is enabled only once fully grown, so the button cannot be
                    // pressed mid-animation.
                    collider.enabled = true;
                })
            );
            // Reset immediately, but the press still waits on the collider being re-enabled.
            pressed = false;
        }

        public void HideButton() {
            collider.enabled = false;
            HOTween.To(
                transform, 0.75f,
                new TweenParms()
                .Prop("localScale", Vector3.zero)
                .Ease(Holoville.HOTween.EaseType.EaseInBack)
            );
        }
    }
}
