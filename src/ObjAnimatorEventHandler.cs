/*
 * Passes play and stop requests for object animations to every listener of one static event.
 * PlayObjectAnim takes the animator id and the clip name in a single string joined by a colon.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ObjAnimatorEventHandler : MonoBehaviour {

	public delegate void OnObjectAnimatorEvent(ObjectAnimatorAction type, string animatorIdentifier, string animName);
	public static event OnObjectAnimatorEvent objectAnimatorEvent;

	public void ThrowObjectAnimatorEvent(ObjectAnimatorAction type, string animatorIdentifier, string animName) {
		if (objectAnimatorEvent != null) {
			objectAnimatorEvent(type, animatorIdentifier, animName);
		}
	}

	public void PlayObjectAnim(string animatorIdAndAnimName) {
		// Splitting on ':' turns "door:open" into two parts. A string with no colon, or with two
		// colons as in "a:b:c", fails the length check and is only logged.
		string[] parts = animatorIdAndAnimName.Split(new char[]{':'});

		if (parts.Length == 2) {
			ThrowObjectAnimatorEvent(ObjectAnimatorAction.play, parts[0], parts[1]);
		}
		else {
			Debug.LogError("Faulty input in animation: needs to be separated with colon, ex: animatorId:animationName");
		}
	}

	public void StopObjectAnim(string animatorId) {
		ThrowObjectAnimatorEvent(ObjectAnimatorAction.stop, animatorId, null);
	}
}
