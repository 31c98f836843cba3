/*
 * Moves one player's car around the track. Each frame, RaceManager's race loop calls
 * UpdateControls. The pedal button's pressed state raises or lowers speed, and speed advances the
 * lap fraction. The car is then placed at that track point, drawn toward where its current heading
 * would take it, and turned to face its motion. Going fast inside a danger zone sends it into a
 * two-second spin before it is put back where it left. Finished laps go to RaceManager, and speed
 * goes to the pedal's speedometer.
 */
using UnityEngine;
using System.Collections;

namespace ZENVEFEN {
	public class RaceCarController : MonoBehaviour {
		public AddPlayerButton 	gasPedal;
		public Quaternion 		startRotation;
		
		/// <summary>
		/// Speed is lap fraction per second, so at top speed 0.3 a lap takes about 3.3 s.
		/// </summary>
		private float 			maxSpeed = 0.3f;
		/// <summary>
		/// Applied per frame: from the restart value 0.05, reaching 0.3 takes about 180 frames,
		/// since 1.01^180 is roughly 6.
		/// </summary>
		private float 			accelerationRate = 1.01f;
		private float 			decelerationRate = 0.95f;
		
		private float 			speed;
		private float 			percentOfLapCompleted;
		
		private Vector3 		lastPos;
		private Vector3 		lastControlPoint;
		private Vector3 		lastDistortionVector;
		
		private Vector3 		controlPointAtOfftrack;
		private Vector3 		directionAtOfftrack;
		private float 			wiggleLimit;
		
		private Car 			car;
		private Wheel[] 		wheels;
		private float 			wheelsAngle;
		private float 			lastSpeed;
		private bool 			offtrack;
		private bool 			inDangerZone;
		
		private int 			lapsCompleted;
		
		private Speedometer 	speedometer;
		
		private Transform 		driver;
		
		private int 			playerID;
		
		private GameObject 		shadow;
		
		public float zLayer;
		
		private void Start() {
			car = GetComponent<Car>();
			wheels = GetComponentsInChildren<Wheel>();
			
			wiggleLimit = maxSpeed * 0.6f;
			
			SetScale();
			AddDriver();		
		
			transform.localRotation = Quaternion.identity;
			
			speedometer = gasPedal.GetComponent<Speedometer>();
			
			speedometer.UpdateMeter(speed, maxSpeed);
			
			playerID = gasPedal.GetPlayerID() - 1;
			
			shadow = this.gameObject.GetChildByName("Shadow");
			shadow.SetActive(false);
		}
		
		public void Reset() {
			offtrack = false;
			inDangerZone = false;
			wheelsAngle = 0;
			lastSpeed = 0;
			lapsCompleted = 0;
			
			decelerationRate = 0.95f;
		
			speed = 0;
			percentOfLapCompleted = 0f;
			
			speedometer.UpdateMeter(speed, maxSpeed);
		}
		
		private void AddDriver() {
			GameObject _driver = Resources.Load("RacingGame/Driver") as GameObject;
			_driver = (GameObject)Instantiate(_driver);
			driver = _driver.transform;
			
			// Odd player ids seat the driver 40 units along the car's up axis, even ids 40 units
			// along its right axis.
			if (gasPedal.GetPlayerID() % 2 == 1) { driver.position = car.transform.position + car.transform.up * 40; }
			else { driver.position = car.transform.position + car.transform.right * 40; }
			driver.parent = car.transform;
			driver.localScale = new Vector3(5, 5, 0);
		}
		
		public void SetScale() { this.transform.localScale = new Vector3(0.2f, 0.2f, 1f); }
		
		public void PlaceOnTrack() {
			lastPos = TrackManager.instance.GetStartPosition();
			lastPos = new Vector3(lastPos.x, lastPos.y, zLayer);
			lastControlPoint = lastPos;
			
			transform.position = lastPos;
			// Identity first so transform.forward is +z; the LookRotation below then turns the
			// car's right axis along the track direction.
			transform.rotation = Quaternion.identity;
			
			Vector3 directionVector = TrackManager.instance.GetPositionAt(Time.smoothDeltaTime) - transform.position;
			Vector3 upward = new Vector3(-directionVector.y, directionVector.x, 0);
			
			transform.rotation = Quaternion.LookRotation(transform.forward, upward);
			
			SetScale();
		}
		
		
		/// <summary>
		/// Controls are ignored while off track; the spin starts once, on the frame MoveForward
		/// sets offtrack.
		/// </summary>
		public void UpdateControls() {
			if (!offtrack) {
				if (gasPedal.IsPressed()) { Accelerate(); }
				else { Decelerate(); }
				
				MoveForward();
				
				if (offtrack) { StartCoroutine(OfftrackRoutine()); }
			}
		}
		
		public void DecelerateFast() {
			decelerationRate = 0.8f;
		}
		
		public void Accelerate() {
			if (speed <= 0) { speed = 0.05f; }
			else {
				speed *= accelerationRate; 
				if (speed > maxSpeed) { speed = maxSpeed; }
			}
			
			AnimateWheels();
			
			speedometer.UpdateMeter(speed, maxSpeed);
			
			if (speed < maxSpeed * 0.75f) { RacingSoundManager.instance.PlayAccelerationSound(playerID); }
			else { RacingSoundManager.instance.PlayMaxSound(playerID); }
		}
		
		public void Decelerate() {
			speed *= decelerationRate;
			
			// Speeds under one frame's deltaTime, about 0.017 at 60 fps, snap to zero so the car
			// stops.
			if (speed < Time.deltaTime) { speed = 0; }

			AnimateWheels();
			speedometer.UpdateMeter(speed, maxSpeed);
			
			if (speed > 0) { RacingSoundManager.instance.PlayDecelerationSound(playerID); }
		}
		
		/// <summary>
		/// wheelsAngle is the spin added to each wheel every frame: rising speed ramps it by 10
		/// degrees per second toward -10, and falling speed eases it back to 0.
		/// </summary>
		public void AnimateWheels() {
			if (wheels.Length > 0 && speed > 0) {
				float angleChange = speed - lastSpeed;
				float minAngle = -10f;
				float rotationRate = 10f;
				if (angleChange > 0 && wheelsAngle > minAngle) { 
					wheelsAngle -= rotationRate * Time.smoothDeltaTime;
					if (wheelsAngle < minAngle) { wheelsAngle = minAngle; }
				}
				else if (angleChange < 0 && wheelsAngle < 0) { 
					wheelsAngle += rotationRate * Time.smoothDeltaTime;
					if (wheelsAngle > 0) { wheelsAngle = 0; }
				}
				
				foreach (Wheel wheel in wheels) {
					wheel.transform.Rotate(new Vector3(0, 0, wheelsAngle));
				}
			}
			lastSpeed = speed;
		}
		
		public void MoveForward() {
			if (speed > 0) {
				percentOfLapCompleted += speed * Time.smoothDeltaTime;
				
				// Crossing 1 wraps the fraction and counts a lap; 0.998 plus 0.005 becomes 0.003
				// with one more lap.
				if (percentOfLapCompleted > 1f) {
					percentOfLapCompleted--;
					lapsCompleted++;
					RaceManager.instance.OnLapCompleted(this, lapsCompleted); 
				}
				
				Vector3 controlPoint = TrackManager.instance.GetPositionAt(percentOfLapCompleted);
				controlPoint = new Vector3(controlPoint.x, controlPoint.y, zLayer);
				transform.position = GetNextPosition(controlPoint);
			
				OrientToPath();
			}
		}
		
		/// <summary>
		/// distanceLength is this frame's step along the track, and nextForwardPos is where that
		/// step would carry the car straight along its heading (transform.right). The capped gap
		/// from the track point, scaled by speed / maxSpeed, gives the final spot: all of it at top
		/// speed, half of it at half speed.
		/// </summary>
		private Vector3 GetNextPosition(Vector3 controlPoint) {
			Vector3 directionVector = controlPoint - lastControlPoint;
			
			float distanceLength = Mathf.Sqrt(directionVector.x * directionVector.x + directionVector.y * directionVector.y);
			
			Vector3 nextForwardPos = transform.position + transform.right * distanceLength;
			
			Vector3 distortion = GetDistortionVector(nextForwardPos, controlPoint);
			
			Vector3 actualPos = controlPoint + distortion * (speed / maxSpeed);
			Vector3 actualDistortion = actualPos - controlPoint;
			float distortionLength = Mathf.Sqrt(actualDistortion.x * actualDistortion.x + actualDistortion.y * actualDistortion.y);
			
			
			if (Settings.allowOffroad) {
				inDangerZone = TrackManager.instance.IsInDangerZone(actualPos);
				// Going off track needs a danger-zone hit above 70 % of max speed, 0.21; the point
				// and step are kept for the return.
				if (inDangerZone && speed > maxSpeed * 0.7f && !offtrack) {
					controlPointAtOfftrack = controlPoint;
					directionAtOfftrack = directionVector;
					offtrack = true;
				}
			} 
			
			lastControlPoint = controlPoint;
			
			return actualPos;
		}
		
		/// <summary>
		/// Caps the offset at 40 units: (60, 80), length 100, is divided by 2.5 to give (24, 32).
		/// </summary>
		private Vector3 GetDistortionVector(Vector3 nextForwardPos, Vector3 controlPoint) {
			float distortionLimit = 40f;
			Vector3 direction = nextForwardPos - controlPoint;
			
			float directionLength = Mathf.Sqrt(Mathf.Pow(direction.x, 2) + Mathf.Pow(direction.y, 2));
			if (directionLength > distortionLimit) {
				direction = direction / (directionLength / distortionLimit);
			}
			
			return direction;
		}
		
		private void OrientToPath() {
			Vector3 heading = transform.position - lastPos;
		    Vector3 upwards = new Vector3(-heading.y, heading.x, 0);
			transform.rotation = Quaternion.LookRotation(transform.forward, upwards);

		    lastPos = transform.position;
		}
		
		/// <summary>
		/// For two seconds the car slides one track step per frame along its heading while its
		/// first child spins 15 degrees a frame. It then returns to where it left, facing that
		/// step, with a squash and a drained meter. After 0.75 s speed is zero and control is back;
		/// lap progress is untouched throughout.
		/// </summary>
		private IEnumerator OfftrackRoutine() {
			float elapsedTime = 0f;
			float dist = Mathf.Sqrt(directionAtOfftrack.x * directionAtOfftrack.x + directionAtOfftrack.y * directionAtOfftrack.y);
			
			Transform baseLine = transform.GetChild(0);
			Quaternion orgRotation = baseLine.rotation;
			
			SoundCollective.PlayRandomCarCrashAtPoint();
			RacingSoundManager.instance.PlayDecelerationSound(playerID);
			
			while (elapsedTime < 2.0f) {
				transform.position = transform.position + transform.right * dist;
				
				baseLine.Rotate(new Vector3(0, 0, 15));
				yield return null;
				elapsedTime += Time.smoothDeltaTime;
			}
			
			transform.position = controlPointAtOfftrack;
			baseLine.rotation = orgRotation;
			
			Vector3 upward = new Vector3(-directionAtOfftrack.y, directionAtOfftrack.x, 0);
			transform.rotation = Quaternion.LookRotation(transform.forward, upward);
			
			iTween.PunchScale(gameObject, new Vector3(-0.2f, -0.2f, 0), 0.75f);
			speedometer.DrainMeter(0.5f);
			
			yield return new WaitForSeconds(0.75f);
			
			speed = 0;
			offtrack = false;
		}
	
		private void OnDestroy() {
			shadow.SetActive(true);
			Destroy(driver.gameObject);
		}
		
	}

}
