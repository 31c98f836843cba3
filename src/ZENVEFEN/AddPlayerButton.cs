/*
 * A per-player button that first toggles whether that player's car joins the race and then acts as
 * its gas pedal. Start reads the player number from the object name, parks a pooled car in a slot
 * on the button and slides the button in. Racing events from RaceManager make it a pedal at race
 * start and a join toggle again after RestartRoutine. The car polls IsPressed each race frame, and
 * OnFinishedRace shows a placed prize and time.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

namespace ZENVEFEN {
	public class AddPlayerButton : TouchHandler {
		
		private enum ButtonFunction { PlayerSelect, GasPedal, None }
		private ButtonFunction function;
	
		private int playerId;
		
		private bool playerActivated;
		
		
		private GameObject _gameObject;
		private Transform 	carPos;
		
		private RaceCarController 	carController;
		private Speedometer 		speedometer;
		
		private bool isPressed;
		/// <summary>
		/// -1 means no finger holds the pedal; OnEndedTouch only releases for the finger that
		/// pressed.
		/// </summary>
		private int 	playerFinger = -1;
	
		private Vector3 inPosition;
		private Vector3 outPosition;
		
		/// <summary>
		/// Set last in Start so that OnEnable, which Unity runs before the first Start, only
		/// rebuilds the car on later re-enables.
		/// </summary>
		private bool started = false;
		
		private bool playerUsedAsGasPedal;
		
		
		private GameObject 	prize;
		private GameObject 	goalTime;
		private GameObject 	starBurst;
		
		private PlaceComponent placingScript;
		
		protected override void Start () {
		 	placingScript = GetComponent<PlaceComponent>();
			speedometer = GetComponent<Speedometer>();
			_gameObject = this.gameObject;
			carPos = _gameObject.GetChildByName("CarPosition").transform;
			
			this.transform.parent = GameObject.Find("RaceController/GUI").transform;
			
			EnableListener();
	
			_gameObject.name = _gameObject.name.Replace("(Clone)", string.Empty);
			// The name must reduce to a plain integer: a clone of Speedometer3 becomes
			// Speedometer3, then 3; anything else makes Convert.ToInt32 throw.
			playerId = System.Convert.ToInt32(_gameObject.name.Replace("Speedometer", string.Empty));
			
			print("ID: " + playerId);
			
			RaceManager.instance.onRacingEvent += OnRacingEvent;
			
			transform.position = new Vector3(transform.position.x, transform.position.y, placingScript.GetOriginalPosition().z);
			
			inPosition = transform.position;
			outPosition = GetOutPosition();
			transform.position = outPosition;
		
			CreateCar();
			
			StartCoroutine(DelayedMoveIn());
			
			started = true;
		}
		
		private void OnEnable() {		
			if (started) { 
				CreateCar();
				StartCoroutine(DelayedMoveIn()); 
			}
		}
		
		private IEnumerator DelayedMoveIn() {
			yield return null;
			yield return null;
			yield return null;
			
			MoveIn();
		}
		
		public void OnRacingEvent(RacingEvent racingEvent) {
			switch (racingEvent) {
				case RacingEvent.CountDownStarted:
					function = ButtonFunction.None;
					// A player who has not joined has its button slide away; a joined one gets an
					// uncovered meter and a visible pedal icon.
					if (!playerActivated) { MoveOut(); }
					else {
						speedometer.CoverUpMeter(false);
						speedometer.ShowPedalIcon(true);
					}
					break;
				case RacingEvent.RaceStarted:
					if (playerActivated) { 
						function = ButtonFunction.GasPedal;
						// Started by name because StopCoroutine with a string, used on
						// RaceCompleted, only stops coroutines started the same way.
						StartCoroutine("DrawAttentionRoutine");
					}
						break;
				case RacingEvent.RaceCompleted:
					function = ButtonFunction.None;
					// A DrawAttentionRoutine still running ends, and the flag is cleared for the
					// next race.
					StopCoroutine("DrawAttentionRoutine");
					playerUsedAsGasPedal = false;
					if (playerActivated) { speedometer.CoverUpMeter(true); }
					StartCoroutine(RestartRoutine());
					break;
			}
		}
		
		/// <summary>
		/// Bounces the pedal icon at once and again every 1.5 s, about every 90 frames at 60 fps,
		/// until the player first presses the pedal.
		/// </summary>
		private IEnumerator DrawAttentionRoutine() {
			float elapsedTime = 0f;
			speedometer.BouncePedalIcon();
		
			while (!playerUsedAsGasPedal) {
				elapsedTime += Time.deltaTime;
				if (elapsedTime >= 1.5f) { speedometer.BouncePedalIcon(); elapsedTime = 0; }
				yield return null;
			}
		}
		
		/// <summary>
		/// Five seconds after completion the prize and time fly outward over one second and are
		/// destroyed 1.5 s later. The button then returns as a join toggle. Joined players get a
		/// reset car re-added, since RaceManager.Reset has emptied its list.
		/// </summary>
		private IEnumerator RestartRoutine() {
			yield return new WaitForSeconds(5);
			
			if (prize != null) {
				// Both objects tween to the same point, 300 units outward from the prize.
				Vector3 outPos = GetPrizeOutPosition();
				HOTween.To(prize.transform, 1f, new TweenParms().Prop("position", outPos).Ease(EaseType.EaseOutBack));
				HOTween.To(goalTime.transform, 1f, new TweenParms().Prop("position", outPos).Ease(EaseType.EaseOutBack));
			}
			
			yield return new WaitForSeconds(1.5f);
			if (prize != null) {
				Destroy(prize);
				Destroy(goalTime);
				prize = null;
				goalTime = null;
			}
			
			function = ButtonFunction.PlayerSelect;
			MoveIn();
			
			if (playerActivated) { 
				carController.Reset();
				AddPlayerCar(); 
			}
		}
		
		/// <summary>
		/// place is RaceManager's finish counter, so 1 means the first car to complete the last
		/// lap; it picks the prize prefab and sound.
		/// </summary>
		public void OnFinishedRace(int place, string timeString) {
			string prizePath = string.Empty;
			switch (place) {
				case 1:
					prizePath = "RacingGame/Prizes/Pokal1";
					SoundManager.Instance.PlaySoundAtPoint("Raceing/Race_win_1", 1f);
					break; 
				case 2:
					prizePath = "RacingGame/Prizes/Pokal2";
					SoundManager.Instance.PlaySoundAtPoint("Raceing/Race_win_2", 1f);
					break; 
				case 3:
					prizePath = "RacingGame/Prizes/Pokal3";
					SoundManager.Instance.PlaySoundAtPoint("Raceing/Race_win_3", 1f);
					break; 
				case 4:
					prizePath = "RacingGame/Prizes/Pokal4";
					SoundManager.Instance.PlaySoundAtPoint("Raceing/Race_win_4", 1f);
					break; 
			}
			
			// Releasing the pedal here lets the car coast down, since RaceManager keeps calling
			// UpdateControls on finished cars until everyone is done.
			function = ButtonFunction.None;
			isPressed = false;
			playerFinger = -1;
			RacingSoundManager.instance.OnPlayerFinishedRace(playerId);
			
			StartCoroutine(ShowPrizeRoutine(timeString, prizePath));
			
			MoveOut();
		}
		
		protected override void OnBeganTouch(GenericTouch touch, int fingerId) {
			if(HitButton(touch)) {
				if (function == ButtonFunction.GasPedal) {
					playerFinger = fingerId;
					isPressed = true;
					playerUsedAsGasPedal = true;
				}
				else if (function == ButtonFunction.PlayerSelect) {
					if (playerActivated) { 
						SoundManager.Instance.PlaySoundAtPoint("GUI/Knapptryck_1", 1f);	
						RemovePlayerCar();
					}
					else {
						AddPlayerCar();
						SoundManager.Instance.PlaySoundAtPoint("GUI/Knapptryck_1", 1f);
					}
						
					playerActivated = !playerActivated;
				}
			}
		}
	
		protected override void OnEndedTouch(GenericTouch touch, int fingerId) {
			if (isPressed && fingerId == playerFinger) {
				isPressed = false;
				playerFinger = -1;
			}
		}
		
		public int GetPlayerID() {
			return playerId;
		}
		
		public bool IsPressed() {
			return isPressed;
		}
		
		/// <summary>
		/// The collider, disabled by MoveOut, comes back only when the slide-in completes, so taps
		/// during the 0.1 s delay and 1 s tween miss.
		/// </summary>
		private void MoveIn() {
			HOTween.To(this.transform, 1f, 
					   new TweenParms().Prop("position", inPosition)
					   .Delay(0.1f)
					   .Ease(EaseType.EaseOutCubic)
					   .OnComplete(delegate() { collider.enabled = true; })
					   );
		}
		
		private void MoveOut() {
			collider.enabled = false;
			
			HOTween.To(this.transform, 0.5f, 
					   new TweenParms().Prop("position", outPosition)
					   .Ease(EaseType.EaseInCubic)
					   );
		}
		
		private bool HitButton(GenericTouch touch) {
			Ray ray = Camera.main.ScreenPointToRay(touch.position);
			RaycastHit hit;
			
			if (Physics.Raycast(ray, out hit)) {
				if (hit.collider.gameObject == _gameObject) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Each call takes the player's car from the pool and attaches a new RaceCarController,
		/// linked back to this button as its gas pedal.
		/// </summary>
		private void CreateCar() {
			Car tempCar = CustomCarPool.Instance.GetCar(playerId);
			carController = tempCar.gameObject.AddComponent<RaceCarController>();
			carController.gasPedal = this;
			carController.zLayer = GetZLayer();
			PositionCar();
		}
		
		/// <summary>
		/// Gives each player its own z: player 1 sits at 0 and each next player 10 units lower,
		/// down to -30 for player 4; other ids use 0.
		/// </summary>
		private float GetZLayer() {
			switch (playerId) {
				case 1: return 0;
				case 2: return -10;
				case 3: return -20;
				case 4: return -30;
				default: return 0;
			}
		}
		
		private void PositionCar() {		
			carController.transform.position = carPos.position;
			carController.transform.parent = carPos;
		}
		
		private void AddPlayerCar() {
			RaceManager.instance.AddPlayer(carController);
			carController.transform.parent = null;
			carController.PlaceOnTrack();
		}
		
		private void RemovePlayerCar() {
			RaceManager.instance.RemovePlayer(carController);
			carController.transform.position = carPos.position;
			carController.transform.parent = carPos;
			carController.transform.localRotation = Quaternion.identity;
			carController.SetScale();
		}
		
		/// <summary>
		/// Moves the button 200 units along each axis toward its aligned side: LEFT subtracts in x,
		/// LOWER subtracts in y, other alignments add. For example, inPosition (50, 30) with LEFT
		/// and LOWER gives (-150, -170).
		/// </summary>
		private Vector3 GetOutPosition() {
			float xSign = 1;
			float ySign = 1;
			if (placingScript.alignmentX == AlignmentX.LEFT) { xSign = -1; }
			if (placingScript.alignmentY == AlignmentY.LOWER) { ySign = -1; } 
			return new Vector3(inPosition.x + 200 * xSign, inPosition.y + 200 * ySign, inPosition.z); 
		}
		
		/// <summary>
		/// Half a second after finishing, spawns a star burst, the prize and the time text. It lays
		/// them out inward from the button and scales them in, then removes the star burst two
		/// seconds later.
		/// </summary>
		private IEnumerator ShowPrizeRoutine(string timeString, string prizePath) {
			yield return new WaitForSeconds(0.5f);
			
			starBurst = (GameObject)Instantiate(Resources.Load("IssueBubbles/VerrySmallStarBurst"));
			prize = (GameObject)Instantiate(Resources.Load(prizePath));
			goalTime = (GameObject)Instantiate(Resources.Load("RacingGame/GoalTime"));
			TextMesh textMesh = goalTime.GetComponent<TextMesh>();
			textMesh.text = timeString;
			
			prize.transform.parent = RaceManager.instance.transform;
			goalTime.transform.parent = RaceManager.instance.transform; 
			starBurst.transform.parent = RaceManager.instance.transform;
			
			float dirX = 1;
			float dirY = 1;
			if (placingScript.alignmentX == AlignmentX.RIGHT) { dirX = -1; }
			if (placingScript.alignmentY == AlignmentY.UPPER) { dirY = -1; } 
			
			float spacing = 10f;
			
			// The prize centre sits its half-size plus 10 units inward; with extents (20, 15) at a
			// RIGHT and UPPER button it lands at (x - 30, y - 25).
			prize.transform.position = new Vector3(inPosition.x + prize.collider.bounds.extents.x * dirX, inPosition.y + prize.collider.bounds.extents.y * dirY, inPosition.z);
			prize.transform.position += new Vector3(spacing * dirX, spacing * dirY, 0);
			
			// The time text goes at the prize's full size inward, pulled back 15 units toward the
			// button.
			textMesh.transform.position = new Vector3(inPosition.x + prize.collider.bounds.size.x * dirX, inPosition.y + prize.collider.bounds.size.y * dirY, inPosition.z);
			textMesh.transform.position += new Vector3(-15f * dirX, -15f * dirY, 0);
			
			starBurst.transform.position = prize.transform.position + Vector3.forward * -100f;
			
			Vector3 rotation = GetPrizeRotation();
			
			prize.transform.Rotate(rotation);
			textMesh.transform.Rotate(rotation);
			starBurst.transform.Rotate(rotation);
			
			// From a localScale of (0, 0, 1) the prize springs out to its own scale; the time text
			// below widens from zero x scale.
			HOTween.From(prize.transform, 1f, 
					   new TweenParms().Prop("localScale", Vector3.forward)
					   .Ease(EaseType.EaseOutElastic)
					   );
			
			HOTween.From(goalTime.transform, 1f, 
					   new TweenParms().Prop("localScale", new Vector3(0, 1, 1))
					   .Ease(EaseType.EaseOutElastic)
					   );
					   
			yield return new WaitForSeconds(2f);
			
			Destroy(starBurst);
			starBurst = null;
		}
		
		/// <summary>
		/// LEFT-LOWER tilts -45 degrees, RIGHT-LOWER 45, LEFT-UPPER 225, and every other pairing
		/// -225.
		/// </summary>
		private Vector3 GetPrizeRotation() {
			if (placingScript.alignmentX == AlignmentX.LEFT && placingScript.alignmentY == AlignmentY.LOWER) { return new Vector3(0, 0, -45); }
			else if (placingScript.alignmentX == AlignmentX.RIGHT && placingScript.alignmentY == AlignmentY.LOWER) { return new Vector3(0, 0, 45); }
			else if (placingScript.alignmentX == AlignmentX.LEFT && placingScript.alignmentY == AlignmentY.UPPER) { return new Vector3(0, 0, 225); }
			else { return new Vector3(0, 0, -225); }
		}
		
		private Vector3 GetPrizeOutPosition() { 
			float xSign = 1;
			float ySign = 1;
			if (placingScript.alignmentX == AlignmentX.LEFT) { xSign = -1; }
			if (placingScript.alignmentY == AlignmentY.LOWER) { ySign = -1; }
			
			return prize.transform.position + new Vector3(300 * xSign, 300 * ySign, 0); 
		}
		
		protected override void OnDestroy() {
			base.OnDestroy();
			if (RaceManager.instance != null) { 
				RaceManager.instance.onRacingEvent -= OnRacingEvent;
			}
		}
	}
}
