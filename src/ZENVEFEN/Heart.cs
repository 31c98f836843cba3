/*
 * A heart that scales up from nothing after it spawns and rises in a random upward direction,
 * speeding up, until its world y passes 500. Heartometer calls SuckDown, which moves the heart to
 * a random x near the meter, shrinks it and flies it onto the meter. On arrival it increments the
 * meter's count and destroys itself.
 */
using UnityEngine;
using System.Collections;


namespace ZENVEFEN {
    public class Heart : MonoBehaviour {
        private Vector3 direction;
        private float speed = 100f;
        private bool outsideScreen;

        private void Start() {
            StartCoroutine(BubbleUpRoutine());
        }

        private IEnumerator BubbleUpRoutine() {
            SetRandomDirection();
            Holoville.HOTween.HOTween.From(transform, 1, new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.zero).Ease(Holoville.HOTween.EaseType.EaseInCubic));

            while (!outsideScreen) {
                // Speed starts at 100 and grows by 100 per second, so the climb accelerates.
                transform.Translate(direction * speed * Time.smoothDeltaTime);
                speed += Time.smoothDeltaTime * 100;

                if (transform.position.y > 500) {
                    outsideScreen = true;
                }

                yield return null;
            }
        }

        public void SuckDown(Heartometer heartometer) {
            Vector3 newPosition = heartometer.transform.position;
            // Only x jumps to near the meter; y and z are kept, so the heart flies in from its
            // current height.
            transform.position = new Vector3(newPosition.x + GetRandomXOffset(), transform.position.y, transform.position.z);
            Holoville.HOTween.HOTween.To(transform, 1, new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.one * 0.25f).Ease(Holoville.HOTween.EaseType.EaseInCubic));
            Holoville.HOTween.HOTween.To(transform, 1, new Holoville.HOTween.TweenParms().Prop("position", newPosition).Ease(Holoville.HOTween.EaseType.EaseInCubic).OnComplete(() => { heartometer.IncreaseHeartCount(); Destroy(gameObject); }));

        }

        private float GetRandomXOffset() {
            return Random.Range(-75f, 75f);
        }

        private void SetRandomDirection() {
            // An x of -50 to 50 against a y of 150 keeps the normalised direction within about 18
            // degrees of straight up.
            var xPos = Random.Range(-50f, 50f);
            var yPos = 150;
            var zPos = 0;

            direction = new Vector3(xPos, yPos, zPos).normalized;
        }
    }
}
