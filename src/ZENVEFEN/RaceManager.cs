/*
 * Runs each race as a singleton. Start spawns four speedometer prefabs, and AddPlayerButton
 * instances add and remove cars here. StartRace broadcasts RaceStarted and calls UpdateControls on
 * every joined car each frame. Cars report laps back and finishers are numbered in order. Two
 * seconds after the last one finishes, the manager broadcasts RaceCompleted and resets.
 */
using UnityEngine;
using System.Collections;

namespace ZENVEFEN {
	
	public class RaceManager : MonoBehaviour {
		public static RaceManager instance = null;
		
		public delegate void OnRacingEvent(RacingEvent racingEvent);
		public event OnRacingEvent onRacingEvent;
		
		private bool 					raceRoutineStarted;
		private bool 					countDownStarted;
		private bool 					raceInProgress;
		
		private StartRaceButton 		startButton;
		private TrafficLight 			trafficLight;
		private RaceCarController[] 	players;
		
		private int 					nrofFinishedPlayers;
		private Timer 					timer;
		
		private void Awake() {
			// A duplicate removes only this component, not its game object.
			if (instance == null) { instance = this; } 
			else { DestroyImmediate(this); }
		}
		
		private void Start() {
			startButton = GameObject.Find("RaceController/GUI/StartRaceButton").GetComponent<StartRaceButton>();
			trafficLight = GameObject.Find("RaceController/GUI/startLights").GetComponent<TrafficLight>();
			timer = GameObject.Find("RaceController/GUI/Timer").GetComponent<Timer>();
			
			Instantiate(Resources.Load("RacingGame/Speedometer1"));
			Instantiate(Resources.Load("RacingGame/Speedometer2"));
			Instantiate(Resources.Load("RacingGame/Speedometer3"));
			Instantiate(Resources.Load("RacingGame/Speedometer4"));
			
			gameObject.AddComponent<RacingSoundManager>();
		}
		
		private void Reset() {
			timer.Reset();
			
			raceInProgress = false;
			raceRoutineStarted = false;
			countDownStarted = false;
			// Emptying the list means each joined button must re-add its car before the next race.
			players = null;
			
			startButton.ShowButton(7f);
		}
		
		public void StartCountDown() {
			trafficLight.ShowStartSignal();
		}
		
		public void StartRace() {
			// The flag, cleared only by Reset, keeps a second loop from starting.
			if (!raceRoutineStarted) { StartCoroutine(RaceRoutine()); }
		}
		
		private IEnumerator RaceRoutine() {
			raceRoutineStarted = true;
			raceInProgress = true;
			
			ThrowRacingEvent(RacingEvent.RaceStarted);
			
			nrofFinishedPlayers  = 0;
			
			// The loop runs until Reset clears raceInProgress, so finished cars keep being
			// updated.
			while (raceInProgress) { 
				foreach (RaceCarController player in players) {
					player.UpdateControls();
				}
				yield return null; 
			}
		}
		
		public void OnLapCompleted(RaceCarController controller, int nrofLapsCompleted) {
			// Equality counts a car once: with 3 laps, its third lap completion gives it the next
			// place, and later laps are ignored.
			if (nrofLapsCompleted == TrackManager.instance.GetNrofLapsForCurrentTrack()) { 
				nrofFinishedPlayers ++;
				controller.gasPedal.OnFinishedRace(nrofFinishedPlayers, timer.GetCurrentTimeString());
				if (nrofFinishedPlayers == players.Length) { StartCoroutine(EndRaceRoutine()); }
			}
		}
		
		private IEnumerator EndRaceRoutine() {
			yield return new WaitForSeconds(2);
			ThrowRacingEvent(RacingEvent.RaceCompleted);
			Reset();
		}
		
		public int GetNrofPlayers() {
			if (players == null) { return 0; }
			return players.Length;
		}
        
        public void AddPlayer(RaceCarController controller) {
        	// The first player also brings up the start button; later ones grow the array by one
        	// and are appended last.
        	if (players == null) {
        		players = new RaceCarController[1];
        		players[0] = controller;
        		startButton.ShowButton(0);
        	}
        	else {
       			RaceCarController[] temp = new RaceCarController[players.Length + 1];
				for (int i = 0; i <= players.Length; i++) {
					if(i == players.Length) { temp[i] = controller; }
					else { temp[i] = players[i]; }
				}
				players = temp;
			}
        }
        
        public void RemovePlayer(RaceCarController controller) {
        	if (players.Length == 1) { players = null; startButton.HideButton(); }
        	else {
				// Copies all but the removed car in order: [A, B, C] minus B takes A, then C from
				// the next slot; removing C copies A and B.
				RaceCarController[] temp = new RaceCarController[players.Length - 1];
				bool startIndexSwitching = false;
				
				for (int i = 0; i < temp.Length; i++) {
					if (players[i] == controller) { startIndexSwitching = true; }
					if (!startIndexSwitching) { temp[i] = players[i]; }
					else if (startIndexSwitching) { temp[i] = players[i+1]; }
				}
				players = temp;
			}
        }
        
        public void ThrowRacingEvent(RacingEvent racingEvent) {
			// Skips the call when no listener is subscribed.
			if (onRacingEvent != null) {
				onRacingEvent(racingEvent);
			}
		}
		
		private void OnDestroy() {
			if (instance == this) { instance = null; }
		}
	}
}
