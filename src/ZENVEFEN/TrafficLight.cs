/*
 * Animates a start light that slides up, lights red, yellow and then green one second apart with
 * beeps, and starts the race on green. One second later it slides back down and switches green
 * off. The object begins hidden below its placed position, and InitLights must run before any
 * light is switched.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

namespace ZENVEFEN {
    public class TrafficLight : MonoBehaviour {
        /// <summary>
        /// RED has no initializer, so it is 0, giving indexes 0, 1 and 2 into the light arrays.
        /// </summary>
        private int RED, YELLOW = 1, GREEN = 2;
        private GameObject[] lightsOn, lightsOff;
        private Vector3 upPosition, downPosition;

        private void Start() {
            upPosition = transform.position;
            // The placed position is the visible one, and the hidden position is 768 units below
            // it.
            downPosition = transform.position - Vector3.up * 768;
            transform.position = downPosition;

            InitLights();
        }

        public void ShowStartSignal() {
            StartCoroutine(StartSignalRoutine());
        }

        private IEnumerator StartSignalRoutine() {
            MoveUp();
            yield return new WaitForSeconds(1f);

            TurnOnLight(RED);
            SoundManager.Instance.PlaySoundAtPoint("Raceing/Race_start_1");
            yield return new WaitForSeconds(1f);

            TurnOnLight(YELLOW);
            SoundManager.Instance.PlaySoundAtPoint("Raceing/Race_start_1");
            yield return new WaitForSeconds(1f);

            TurnOnLight(GREEN);
            SoundManager.Instance.PlaySoundAtPoint("Raceing/Race_start_2");
            // The race starts at the moment green shows, before the final one-second pause.
            RaceManager.instance.StartRace();
            yield return new WaitForSeconds(1f);

            MoveDown();
        }

        public void MoveUp() {
            HOTween.To(transform, 0.65f, new TweenParms().Prop("position", upPosition).Ease(EaseType.EaseOutBack));
        }

        public void MoveDown() {
            HOTween.To(
                transform, 0.5f,
                new TweenParms()
                .Prop("position", downPosition)
                .Ease(EaseType.EaseInBack)
                .OnComplete (() => {
                    // Green is cleared only after the slide down finishes, so it stays lit while
                    // it leaves the screen.
                    lightsOn[GREEN].SetActive(false);
                    lightsOff[GREEN].SetActive(true);
                })
            );
        }

        /// <summary>
        /// Exactly one light is on after each call, and the other two show their off sprites.
        /// </summary>
        private void TurnOnLight(int light) {
            for (int i = 0; i < 3; i++) {
                if (i == light) {
                    lightsOn[i].SetActive(true);
                    lightsOff[i].SetActive(false);
                } else {
                    lightsOn[i].SetActive(false);
                    lightsOff[i].SetActive(true);
                }
            }
        }

        private void InitLights() {
            lightsOn = new GameObject[3];
            lightsOff = new GameObject[3];

            GameObject lightsContainer = gameObject.GetChildByName("lights");

            lightsOn[RED] = lightsContainer.GetChildByName("redOn");
            lightsOff[RED] = lightsContainer.GetChildByName("redOff");

            lightsOn[YELLOW] = lightsContainer.GetChildByName("yellowOn");
            lightsOff[YELLOW] = lightsContainer.GetChildByName("yellowOff");

            lightsOn[GREEN] = lightsContainer.GetChildByName("greenOn");
            lightsOff[GREEN] = lightsContainer.GetChildByName("greenOff");

            // Only the on sprites are hidden at setup. The off sprites keep whatever active state
            // they had in the scene.
            lightsOn[RED].SetActive(false);
            lightsOn[YELLOW].SetActive(false);
            lightsOn[GREEN].SetActive(false);
        }
    }
}
