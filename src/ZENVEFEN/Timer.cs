/*
 * Race timer drawn on two TextMeshes, one for whole seconds and one for tenths. RaceManager's
 * racing events drive it: countdown start resets it, race start begins the timing coroutine and
 * race completion stops it. The coroutine adds Time.deltaTime on every unpaused frame, refreshes
 * the text and stops by itself at 99.9 seconds. Start also reparents the timer under
 * "RaceController/GUI".
 */
using UnityEngine;
using System.Collections;

namespace ZENVEFEN {
public class Timer : MonoBehaviour {
	
	bool paused = false;
	bool timerOn = false;
	
	float elapsedTime = 0f;
	
	TextMesh secondsText;
	TextMesh deciSecondsText;
	
	void Start () {		
		GameObject numbers = gameObject.GetChildByName("Numbers");
		secondsText = numbers.GetChildByName("SecondsText").GetComponent<TextMesh>();
		deciSecondsText = numbers.GetChildByName("DecisecondsText").GetComponent<TextMesh>();

		RaceManager.instance.onRacingEvent += new RaceManager.OnRacingEvent(OnRacingEvent);
		
		transform.parent = GameObject.Find("RaceController/GUI").transform;
	}
	
	public void OnRacingEvent(RacingEvent racingEvent) {
		switch(racingEvent) {
		case RacingEvent.CountDownStarted:
			Reset();
			break;
		case RacingEvent.RaceStarted:
			StartTimer();
			break;
		case RacingEvent.RaceCompleted:
			Stop();
			break;
		}
	}
	
	public void StartTimer() {
		// TimingRoutine zeroes elapsedTime itself, so each start counts from zero.
		StartCoroutine(TimingRoutine());
	}
	
	public void Stop() {
		timerOn = false;
	}
	
	public void Pause() {
		paused = true;
	}
	
	public void Unpause() {
		paused = false;
	}
	
	public void Reset() {
		// Clearing timerOn ends a running coroutine after its current frame.
		timerOn = false;
		paused = false;
		elapsedTime = 0f;
		UpdateTimeStrings();
	}

	public float GetCurrentTime() 
	{
		return elapsedTime;
	}

	public string GetCurrentTimeString() {
		int seconds = (int)elapsedTime;
		// Tenths come from dropping the whole seconds: 12.37 gives 123 − 120 = 3, formatted as
		// "12:3"; 5.4 gives "05:4".
		int deciSeconds = (int)(elapsedTime* 10) - 10 * (int)(elapsedTime);
		
		string timeString = string.Empty;		
		
		if(seconds < 10) {
			timeString = "0";
		} 		
		timeString = timeString + seconds + ":";
		timeString = timeString + deciSeconds;
		
		return timeString;		
	}
	
	IEnumerator TimingRoutine() {
		timerOn = true;
		paused = false;
		elapsedTime = 0f;
		while(timerOn)
		{	
			if(!paused) {				
				elapsedTime += Time.deltaTime;

				UpdateTimeStrings();
			}
			yield return null;
			// Checked after the yield, so the last frame can push the time past 99.9 before the
			// loop ends.
			if(elapsedTime >= 99.900f) {
				timerOn = false;
			}
		}
		// Caps the value GetCurrentTime returns; the text was already drawn from the unclamped
		// value.
		if(elapsedTime > 99.9f) {
			elapsedTime = 99.9f;
		}
	}
	void UpdateTimeStrings() {
		int seconds = (int)elapsedTime;
		int deciSeconds = (int)(elapsedTime*10) - 10 * (int)(elapsedTime);		
		
		if(seconds < 10) {
			secondsText.text = "0" + seconds;
		} else {
			secondsText.text = "" + seconds;
		}
		deciSecondsText.text = "" + deciSeconds;
	}
	
	void OnDestroy() {
		// RaceManager may already be gone during teardown, hence the guard.
		if(RaceManager.instance != null) {
			RaceManager.instance.onRacingEvent -= new RaceManager.OnRacingEvent(OnRacingEvent);
		}
	}
}
}
