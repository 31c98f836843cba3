/*
 * Drives a charge bar that grows over time. Update calls UpdateMeter every frame, which widens the
 * LoadingBar child along x and floors that width into a whole charge level from 0 to 4.
 * SetStartValue only seeds the width, and the per-frame growth then raises it. Start applies
 * whatever width is set at that point. Appear and Disappear scale the whole object in and out with
 * HOTween and set isUp, which IsUp reports. The Is* queries read the integer level, not the raw
 * width.
 */
using UnityEngine;

namespace ZENVEFEN {

    public class BatteryChargeMeter : MonoBehaviour {

        /// <summary>
        /// UpdateMeter divides the level by this value, so a full bar returns 1.
        /// </summary>
        private float maxChargeLevel = 4f;
        private float maxScale = 4f;
        /// <summary>
        /// minScale is never assigned, so it stays 0 and SetStartValue works over the whole range
        /// from 0 to maxScale.
        /// </summary>
        private float minScale;
        private float currentScale;
        private float currentChargeLevel;
        private Transform loadingBar;

        private bool isUp;

        private void Start() {
            gameObject.name = "BatteryChargeMeter";

            Holoville.HOTween.HOTween.Init();

            loadingBar = gameObject.GetChildByName("Layer").GetChildByName("Effects").GetChildByName("LoadingBar").transform;

            loadingBar.localScale = new Vector3(currentScale, 1, 1);

            Appear();
        }

        /// <summary>
        /// Sets the width to fillPercentage of the range. For example, 0.6 gives 4 * 0.6 = 2.4 and
        /// level 2. The bar is only resized in Start or on the next UpdateMeter, and values above 1
        /// are not clamped here.
        /// </summary>
        public void SetStartValue(float fillPercentage) {
            var totalToFill = maxScale - minScale;
            currentScale = totalToFill * fillPercentage;

            if (currentScale < 1) {
                currentChargeLevel = 0;
            } else if (currentScale < 2) {
                currentChargeLevel = 1;
            } else if (currentScale < 3) {
                currentChargeLevel = 2;
            } else if (currentScale < 4) {
                currentChargeLevel = 3;
            } else {
                currentChargeLevel = 4;
            }
        }

        private void Update() {
            UpdateMeter();
        }

        public float UpdateMeter() {
            // The bar grows by 0.35 width units per second, so an empty bar reaches level 4 after
            // about 11.4 seconds (4 / 0.35).
            var chargeIncrease = 0.35f;
            currentScale += chargeIncrease * Time.smoothDeltaTime;

            if (currentScale > maxScale) {
                currentScale = maxScale;
            }

            // Each full unit of width is one level, so a width of 3.7 gives level 3.
            if (currentScale < 1) {
                currentChargeLevel = 0;
            } else if (currentScale < 2) {
                currentChargeLevel = 1;
            } else if (currentScale < 3) {
                currentChargeLevel = 2;
            } else if (currentScale < 4) {
                currentChargeLevel = 3;
            } else {
                currentChargeLevel = 4;
            }


            loadingBar.localScale = new Vector3(currentScale, 1, 1);
            // Returns the level in steps of 0.25; for example, level 3 returns 0.75.
            return (currentChargeLevel / maxChargeLevel);
        }

        /// <summary>
        /// At zero scale the object tweens up to one; otherwise it tweens from zero back to its
        /// current scale. In both cases isUp becomes true only when the tween completes.
        /// </summary>
        public void Appear() {
            if (transform.localScale == Vector3.zero) {
                Holoville.HOTween.HOTween.To(transform, .5f, new Holoville.HOTween.TweenParms().Ease(Holoville.HOTween.EaseType.EaseOutSine).Prop("localScale", Vector3.one).OnComplete(() => { isUp = true; }));

            } else {
                Holoville.HOTween.HOTween.From(transform, .5f, new Holoville.HOTween.TweenParms().Ease(Holoville.HOTween.EaseType.EaseOutSine).Prop("localScale", Vector3.zero).OnComplete(() => { isUp = true; }));
            }
        }

        /// <summary>
        /// isUp is cleared at once, before the shrink ends. With selfDestruct set, the object is
        /// destroyed when the 0.25 s tween finishes.
        /// </summary>
        public void Disappear(bool selfDestruct) {
            isUp = false;

            if (selfDestruct) {
                Holoville.HOTween.HOTween.To(transform, .25f, new Holoville.HOTween.TweenParms().Ease(Holoville.HOTween.EaseType.EaseInSine).Prop("localScale", Vector3.zero).OnComplete(this.SelfDestruct));

            } else {
                Holoville.HOTween.HOTween.To(transform, .25f, new Holoville.HOTween.TweenParms().Ease(Holoville.HOTween.EaseType.EaseInSine).Prop("localScale", Vector3.zero));
            }
        }

        public bool IsChargedEnough() {
            // Level 3 or higher counts as enough, which needs a bar width of at least 3.
            if (currentChargeLevel >= 3) {
                return true;
            }
       
            return false;
        }

        public bool IsAtMax() {
            // The level only ever holds whole numbers from 0 to 4, so this equality becomes true
            // once the width reaches 4.
            if (currentChargeLevel == maxChargeLevel) {
                return true;
            }

            return false;
        }

        public bool IsAtMin() {
            if (currentChargeLevel == 0) {
                return true;
            }

            return false;
        }

        public bool IsUp() {
            return isUp;
        }

        public  void SelfDestruct() {
            Destroy(gameObject);
        }
    }
}
