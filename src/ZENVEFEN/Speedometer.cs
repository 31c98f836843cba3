/*
 * Drives an on-screen speed gauge. A slice sprite rotates from 90 degrees at zero speed to 0 at
 * full speed, and its colour shifts from green through yellow to red. It also shows and animates a
 * pedal icon, can cover the meter, and can drain the gauge to empty over a given time.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

namespace ZENVEFEN {
    public class Speedometer : MonoBehaviour {
        public exSprite meterSlice;
        public GameObject meterCover;
        public GameObject pedalIcon;
        
        /// <summary>
        /// Rotation in degrees at zero speed. Full speed gives 0.
        /// </summary>
        private float minRotation = 90;
        
        private void Start() {
            meterSlice.UpdateMesh(meterSlice.meshFilter.mesh);
        }
        
        public void CoverUpMeter(bool cover) {
            meterCover.SetActive(cover);
        }
        
        public void ShowPedalIcon(bool show) {
            pedalIcon.SetActive(show);
            if(show) {
                HOTween.From(
                    pedalIcon.transform, 0.75f, new TweenParms()
                    .Prop("localScale", new Vector3(0, 0, 1)).Ease(EaseType.EaseOutBack)
                );
            }
        }
        
        public void BouncePedalIcon() {
            iTween.PunchScale(pedalIcon, new Vector3(1, 1, 0), 0.75f);
        }
        
        public void UpdateMeter(float currentSpeed, float maxSpeed) {
            meterSlice.HFlip();
            meterSlice.VFlip();
            
            meterSlice.scale = new Vector2(0.6f, 0.6f);
            
            // Clamped only above 1, so speeds over maxSpeed show as full.
            float percentage = currentSpeed/maxSpeed;
            if(percentage > 1) percentage = 1;
            // Maps speed linearly to angle. For example, half speed gives 90 - 90 * 0.5 = 45
            // degrees.
            float rotation = minRotation - minRotation * percentage;
            
            meterSlice.transform.localEulerAngles = Vector3.forward * rotation;
            
            // The colour blend is split at the halfway point. For example, 0.25 gives green to
            // yellow at t = 0.5, and 0.75 gives yellow to red at t = 0.5.
            if(percentage < 0.5f)
                meterSlice.color = LerpColor(Color.green, Color.yellow, percentage*2);
            else
                meterSlice.color = LerpColor(Color.yellow, Color.red, (percentage-0.5f)*2);
        }
        
        private Color LerpColor(Color _from, Color _to, float t) {
            float rFrom = Mathf.Lerp(_from.r, _to.r, t);
            float gFrom = Mathf.Lerp(_from.g, _to.g, t);
            float bFrom = Mathf.Lerp(_from.b, _to.b, t);

            // Alpha is always forced to 1, whatever alpha the input colours have.
            return new Color(rFrom, gFrom, bFrom, 1f);
        }
    
        public void DrainMeter(float time) {
            StartCoroutine(DrainMeterRoutine(time));
        }
        
        /// <summary>
        /// Feeds the remaining time as the speed and the total time as the maximum. For a 2-second
        /// drain, the gauge starts full and reaches half after 1 second. The final call sets it
        /// exactly to zero, since the loop can exit before the remaining time reaches 0.
        /// </summary>
        public IEnumerator DrainMeterRoutine(float time) {
            float elapsedTime = 0;
            while(elapsedTime < time) {
                UpdateMeter(
                    time-elapsedTime, time
                );
                yield return null;
                elapsedTime += Time.smoothDeltaTime;
            }
            UpdateMeter(0, time);
        }
        
        public void SetScale() {
            PlaceComponent place = GetComponent<PlaceComponent>();
            // Mirrors the whole gauge on each axis anchored to the right or lower edge, so it
            // reads correctly from any screen corner.
            float factorY = 1, factorX = 1;
            if(place.alignmentX == AlignmentX.RIGHT) factorX = -1;
            if(place.alignmentY == AlignmentY.LOWER) factorY = -1;
            
            meterSlice.transform.localRotation = Quaternion.identity;
            transform.localScale = new Vector3(factorX, factorY, 1);
        }
    }
}
