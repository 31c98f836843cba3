/*
 * A button that drops into view when the scene starts. On its first hit it plays a sound, slides
 * back up and switches the game to the race-track menu state.
 */
using UnityEngine;
using Holoville.HOTween;

public class RaceTrackHomeButton : TouchHandler {

	private Vector3 inPos;
	private Vector3 outPos;

	private bool clicked = false;

	protected override void Start() {
		base.Start();
		
		inPos = transform.position;
		// The hidden spot is 100 units straight above the placed position; the button starts there
		// so MoveIn has a path to tween.
		outPos = inPos + Vector3.up * 100f; 
		transform.position = outPos;
		MoveIn();
	}
	
	protected override void OnBeganTouch(GenericTouch touch, int fingerId) {
		// clicked is never cleared, so only the first hit acts.
		if (!clicked && touch.phase == TouchPhase.Began && HitButton(touch)) {
			clicked = true;
			SoundManager.Instance.PlaySoundAtPoint("GUI/Knapptryck_1", 1f);
			MoveOut();
			ZENVEFEN.GameStateManager.Instance.SwitchToState(ZENVEFEN.GameState.RaceTrackMenu);
		}
	}
	
	private bool HitButton(GenericTouch touch) {
		Ray ray = Camera.main.ScreenPointToRay(touch.position);
		RaycastHit hit;
		
		if (Physics.Raycast(ray, out hit)) {
			if (hit.collider == collider) { return true; }
		}
		
		return false;
	}
	
	public void MoveIn() { 
		HOTween.To(transform, 1f, new TweenParms().Prop("position", inPos).Ease(EaseType.EaseOutBack));
	}
	
	public void MoveOut() {
		HOTween.To(transform, 1f, new TweenParms().Prop("position", outPos).Ease(EaseType.EaseInBack));
	}
}
