/*
 * Shows a fuel level by moving the vertical texture offset of two gas-layer materials, while their
 * horizontal offsets drift in opposite directions each time UpdateMeter is called. It has no
 * Update of its own: a caller passes the target fill to UpdateMeter, which forwards it to
 * SetMeterTo. Fill maps inversely to offset, so 0 gives 0.45 and 1 gives maxTextureOffset.
 * maxTextureOffset is never assigned and stays 0. Appear and Disappear scale the object in and out
 * with HOTween and set isUp.
 */
using UnityEngine;

namespace ZENVEFEN {

    public class FuelTankMeter : MonoBehaviour {

        private float maxTextureOffset;
        private float minTextureOffset = 0.45f;

        private Material gasLayer1;
        private Material gasLayer2;
        private float currentTextureOffsetY;

        private float currentTextureOffsetX1;
        private float currentTextureOffsetX2;

        private bool isUp;

        private void Start() {
            gameObject.name = "FuelTankMeter";

            Holoville.HOTween.HOTween.Init();

            // The materials are fetched only here, so SetMeterTo or UpdateMeter called before
            // Start would dereference null fields.
            gasLayer1 = gameObject.GetChildByName("Layer").GetChildByName("Effects").GetChildByName("Gas1").GetComponent<Renderer>().material;
            gasLayer2 = gameObject.GetChildByName("Layer").GetChildByName("Effects").GetChildByName("Gas2").GetComponent<Renderer>().material;

            gasLayer1.mainTextureOffset = new Vector2(currentTextureOffsetX1, currentTextureOffsetY);
            gasLayer2.mainTextureOffset = new Vector2(currentTextureOffsetX2, currentTextureOffsetY);


            Appear();
        }

        /// <summary>
        /// Only stores the offset; for example, 0.5 gives 0.45 - 0.45 * 0.5 = 0.225. The materials
        /// pick it up when Start or SetMeterTo runs.
        /// </summary>
        public void SetStartValue(float fillPercentage) {
            var totalToFill = minTextureOffset - maxTextureOffset;
            currentTextureOffsetY = (minTextureOffset - (totalToFill * fillPercentage));
        }

        public void UpdateMeter(float toPercentage) {
            // The two layers drift at 0.5 texture units per second in opposite directions, so they
            // slide past each other.
            var meterIncrease = 0.5f;
            currentTextureOffsetX1 += meterIncrease * Time.smoothDeltaTime;
            currentTextureOffsetX2 -= meterIncrease * Time.smoothDeltaTime;

            SetMeterTo(toPercentage);
        }

        public void Appear() {
            if (transform.localScale == Vector3.zero) {
                Holoville.HOTween.HOTween.To(transform, .5f, new Holoville.HOTween.TweenParms().Ease(Holoville.HOTween.EaseType.EaseOutSine).Prop("localScale", Vector3.one).OnComplete(() => { isUp = true; }));

            } else {
                Holoville.HOTween.HOTween.From(transform, .5f, new Holoville.HOTween.TweenParms().Ease(Holoville.HOTween.EaseType.EaseOutSine).Prop("localScale", Vector3.zero).OnComplete(() => { isUp = true; }));
            }
        }

        public void Disappear(bool selfDestruct) {
            isUp = false;

            if (selfDestruct) {
                Holoville.HOTween.HOTween.To(transform, .25f, new Holoville.HOTween.TweenParms().Ease(Holoville.HOTween.EaseType.EaseInSine).Prop("localScale", Vector3.zero).OnComplete(SelfDestruct));

            } else {
                Holoville.HOTween.HOTween.To(transform, .25f, new Holoville.HOTween.TweenParms().Ease(Holoville.HOTween.EaseType.EaseInSine).Prop("localScale", Vector3.zero));
            }
        }

        /// <summary>
        /// Percentages are not clamped, so values outside 0 to 1 push the offset beyond the 0 to
        /// 0.45 range.
        /// </summary>
        public void SetMeterTo(float percentage) {
            var totalToFill = minTextureOffset - maxTextureOffset;
            currentTextureOffsetY =  (minTextureOffset - (totalToFill * percentage));

            gasLayer1.mainTextureOffset = new Vector2(currentTextureOffsetX1, currentTextureOffsetY);
            gasLayer2.mainTextureOffset = new Vector2(currentTextureOffsetX2, currentTextureOffsetY);
        }

        public bool IsFullEnough() {
            // Counts as full enough once the offset drops below 0.45 * 0.33 = 0.1485, which is a
            // fill above about 0.67.
            if (currentTextureOffsetY < (minTextureOffset *.33f)) {
                return true;
            }
            
            return false;
        }

        public bool IsAtMax() {
            // These are exact float comparisons: IsAtMax holds only after a percentage of exactly
            // 1 (offset 0), and IsAtMin only after exactly 0 (offset 0.45).
            if (currentTextureOffsetY == maxTextureOffset) {
                return true;
            }

            return false;
        }

        public bool IsAtMin() {
            if (currentTextureOffsetY == minTextureOffset) {
                return true;
            }

            return false;
        }

        public bool IsUp() {
            return isUp;
        }

        public void SelfDestruct() {
            Destroy(gameObject);
        }
    }
}
