/*
 * A dial whose Meter child rotates about z between 31 degrees (empty) and -250 degrees (full).
 * Holding P or M moves it toward full or empty at 50 degrees per second through UpdateMeter. At
 * either end it stays pinned, with a random jitter of up to 3 degrees on each call. Space toggles
 * between Appear and DisAppear. SetMeterTo sets the needle directly from a fraction, and Start
 * sets it to half.
 */
using UnityEngine;

namespace ZENVEFEN {

    public class MeterBubble : MonoBehaviour {
        private GameObject meter;

        private float meterMinAngle = 31;
        private float meterMaxAngle = -250;

        private float currentAngle;
        /// <summary>
        /// Starts true even while Appear's tween is still running; only the Space toggle flips it.
        /// </summary>
        private bool isUp = true;

        private void Start() {
            meter = gameObject.GetChildByName("Layer").GetChildByName("Meter");
            Holoville.HOTween.HOTween.Init();

            SetMeterTo(0.5f);
            Appear();
        }

        private void Update() {
            if (Input.GetKeyDown(KeyCode.Space)) {
                if (isUp) {
                     DisAppear();
                } else {
                    Appear();
                }

                isUp = !isUp;
            }

            if (Input.GetKey(KeyCode.P)) {
                UpdateMeter(true);
            }

            if (Input.GetKey(KeyCode.M)) {
                UpdateMeter(false);
            }
        }

        public void UpdateMeter(bool fill) {
            // Filling subtracts degrees, because full lies at the more negative angle.
            var deg = -50f;

            if (!fill) {
                deg *= -1;
            }

            currentAngle += deg * Time.smoothDeltaTime;

            // Once clamped, WobbleMeter draws the needle instead of placing it at the exact limit,
            // so it jitters on every frame a key is held.
            if (currentAngle < meterMaxAngle) {
                currentAngle = meterMaxAngle;

                WobbleMeter();

            } else if (currentAngle > meterMinAngle) {
                currentAngle = meterMinAngle;
                WobbleMeter();
            } else {
                meter.transform.localEulerAngles = Vector3.forward * currentAngle;
            }
        }

        private void WobbleMeter() {
            var wobbleValue = currentAngle + Random.Range(-3f, 3f);
            meter.transform.localEulerAngles = Vector3.forward * wobbleValue;
        }

        public void Appear() {
            if (transform.localScale == Vector3.zero) {
                Holoville.HOTween.HOTween.To(transform, .5f, new Holoville.HOTween.TweenParms().Ease(Holoville.HOTween.EaseType.EaseOutSine).Prop("localScale", Vector3.one));

            } else {
                Holoville.HOTween.HOTween.From(transform, .5f, new Holoville.HOTween.TweenParms().Ease(Holoville.HOTween.EaseType.EaseOutSine).Prop("localScale", Vector3.zero));
            }
        }

        public void DisAppear() {
            Holoville.HOTween.HOTween.To(transform, .5f, new Holoville.HOTween.TweenParms().Ease(Holoville.HOTween.EaseType.EaseInSine).Prop("localScale", Vector3.zero));
        }

        public void SetMeterTo(float percentage) {
            var totalToFill = meterMinAngle - meterMaxAngle;
            // For example, 0.5 gives 31 - 281 * 0.5 = -109.5 degrees, the value Start uses.
            currentAngle = (meterMinAngle - (totalToFill * percentage));
            meter.transform.localEulerAngles = Vector3.forward * currentAngle;
        }

        public bool IsAtMax() {
            // This is an exact comparison. It holds after UpdateMeter clamps at an end, or after
            // SetMeterTo gets exactly 1 here (or exactly 0 for IsAtMin).
            if (currentAngle == meterMaxAngle) {
                return true;
            }

            return false;
        }

        public bool IsAtMin() {
            if (currentAngle == meterMinAngle) {
                return true;
            }

            return false;
        }
	}
}
