/*
 * Shows the stored heart total as a five-digit counter made of the child TextMeshes nr1 to nr5,
 * and reads the total from Database.bonusKatalogData on every refresh. BurstHeartsFromPoint spawns
 * hearts over time and records them in a list. SuckInHearts then sends each recorded heart to the
 * meter. Each arrival calls IncreaseHeartCount, which adds one to the stored total, redraws the
 * digits and gives the meter a small random punch rotation. The list exists only after
 * BurstHeartsFromPoint has run, so SuckInHearts finds nothing before that.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace ZENVEFEN {
    public class Heartometer : MonoBehaviour {
        private TextMesh[] textMeshes;
        private int heartCount;

        private Transform _transform;
        private List<Heart> hearts;

        private static readonly string heartCountKey = "ZENVEFEN_HeartCount";

        private void Start() {
            gameObject.name = "Heartometer";
            _transform = transform;

            GetSetupTextMeshes();

            heartCount = Database.bonusKatalogData.GetHearts();

            UpdateCounter();
        }

        private void GetSetupTextMeshes() {
            // Child nrN goes to slot N-1, so nr1 holds the ten-thousands digit and nr5 the ones.
            GameObject numbers = gameObject.GetChildByName("Numbers");
            textMeshes = new TextMesh[5];
            for (int i = 1; i <= 5; i++) {
                GameObject number = numbers.GetChildByName("nr" + i).transform.gameObject;
                textMeshes[i - 1] = number.GetComponent<TextMesh>();
            }
        }

        /// <summary>
        /// Instead of using existing TextMeshes, this spawns a text prefab at each nrN position,
        /// scales it by this object's x scale and parents it under Numbers.
        /// </summary>
        private void SetupTextMeshes() {
            GameObject numbers = gameObject.GetChildByName("Numbers");
            textMeshes = new TextMesh[5];
            for (int i = 1; i <= 5; i++) {
                var temp = (GameObject)Instantiate(Resources.Load("ExitScene/Slackey3DText"));
                temp.transform.position = numbers.GetChildByName("nr" + i).transform.position;
                temp.transform.localScale *= transform.localScale.x;
                temp.transform.parent = numbers.transform;

                textMeshes[i - 1] = temp.GetComponent<TextMesh>();
            }
        }

        /// <summary>
        /// Changes nothing itself; it only redraws from the stored total.
        /// </summary>
        public void IncreaseMoneyInRegister() {
            UpdateCounter();
        }

        public void IncreaseHeartCount() {
			Database.bonusKatalogData.SetHearts(Database.bonusKatalogData.GetHearts() + 1);
            UpdateCounter();
            iTween.PunchRotation(gameObject, GetRandomPunchRotationAmount(), 0.35f);
        }

        private Vector3 GetRandomPunchRotationAmount() {
            return new Vector3(0, 0, Random.Range(-10f, 10f));
        }

        public void UpdateCounter() {
			heartCount = Database.bonusKatalogData.GetHearts();

            // Splits the total into digits; for example, 1205 gives 0, 1, 2, 0, 5. Totals of
            // 100000 or more show only their last five digits.
            var onesRounded = heartCount % 10;
            var tensRounded = (heartCount / 10) % 10;
            var hundredsRounded = (heartCount / 100) % 10;
            var thousandsRounded = (heartCount / 1000) % 10;
            var tenThousandRounded = (heartCount / 10000) % 10;

            textMeshes[0].text = tenThousandRounded.ToString();
            textMeshes[1].text = thousandsRounded.ToString();
            textMeshes[2].text = hundredsRounded.ToString();
            textMeshes[3].text = tensRounded.ToString();
            textMeshes[4].text = onesRounded.ToString();

            // Hides leading zeros. A zero is hidden only while every digit before it is hidden, so
            // 01205 displays as 1205 and keeps its inner 0.
            for (int i = 0; i < textMeshes.Length; i++) {
                TextMesh textMesh = textMeshes[i];
                if (i != 0) {
                    TextMesh prevTextMesh = textMeshes[i - 1];
                    if (textMesh.text == "0" && !prevTextMesh.renderer.enabled) {
                        textMesh.renderer.enabled = false;
                    } else {
                        textMesh.renderer.enabled = true;
                    }
                } else {
                    if (textMesh.text == "0") {
                        textMesh.renderer.enabled = false;
                    } else {
                        textMesh.renderer.enabled = true;
                    }
                }
            }
            // The ones digit is always shown, so a total of 0 still displays 0.
            textMeshes[4].renderer.enabled = true;
        }

        public void BurstHeartsFromPoint(int nrofHearts, Vector3 position) {
            // The list is created here, which is what lets SuckInHearts find hearts later. A count
            // of zero or less spawns nothing.
            if (hearts == null) {
                hearts = new List<Heart>();
            }

            if (nrofHearts > 0) {
                StartCoroutine(BurstHeartsRoutine(nrofHearts, position));
            }
        }

        private IEnumerator BurstHeartsRoutine(int nrofHearts, Vector3 position) {
            for (int i = 0; i < nrofHearts; i++) {
                var temp = (GameObject)Instantiate(Resources.Load("ExitScene/Heart"), position, Quaternion.identity);
                hearts.Add(temp.GetComponent<Heart>());
                // Spawns are spaced 0.1 to 0.3 seconds apart.
                yield return new WaitForSeconds(GetRandomWaitTime());
            }
        }
        
        public void SuckInHearts() {
            StartCoroutine(SuckInHeartsRoutine());
        }

        private IEnumerator SuckInHeartsRoutine() {
            if (hearts != null) {
                // Hearts are sent one at a time, 0.05 to 0.15 seconds apart. The list is cleared
                // afterwards, so a later call does not send them again.
                for (int i = 0; i < hearts.Count; i++) {
                    hearts[i].SuckDown(this);
                    hearts[i] = null;
                    yield return new WaitForSeconds(Random.Range(0.05f, 0.15f));
                }
                hearts.Clear();
            }
        }

        private float GetRandomWaitTime() {
            return Random.Range(0.1f, 0.3f);
        }
    }
}
