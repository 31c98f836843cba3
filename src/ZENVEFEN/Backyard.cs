/*
 * Shows the custom cars parked in the backyard and lets a tap send one into the garage. Start
 * fills four slots from CustomCarPool, placing them at the Pos children. OnEnable parks the
 * returning current custom car in a free slot and drives it in. A tap on a car seats a shared
 * driver in it, drives it off, makes it Settings.currentCar and switches to the Garage state. The
 * slot of a car that has left stays null until ReturnCustomCar fills it. The driver is created on
 * enable and destroyed on disable only when every slot holds a car.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

namespace ZENVEFEN {
	public class Backyard : TouchHandler {
		public static Backyard instance = null;
		
		private Transform[] carPositions;
		private Car[] customCars;
		private bool carSelected = false;
		/// <summary>
		/// The x scale also takes the slot's x scale, so a position with x scale -1 gives x = -0.6
		/// and mirrors the car.
		/// </summary>
		private float carScale = 0.6f;
		
		private BackButton backButton;

		/// <summary>
		/// Slot of the car that currently carries the driver, or -1. DriveOutCarAndExit takes the
		/// driver out of that car before seating one in another car.
		/// </summary>
		private int previousSelectedCarIndex = -1;

		private Customer driver;

		protected override void Start() {
			base.Start();
			SetCarPositions();
			// Four slots, so the CarPositions object needs at least the children Pos0 to Pos3.
			customCars = new Car[4];
			for (int i = 0; i < customCars.Length; i++) {
				// Pool car numbers are 1-based, so slot i holds car i+1.
				customCars[i] = CustomCarPool.Instance.GetCar(i+1);
				customCars[i].transform.position = carPositions[i].position;
				customCars[i].transform.localScale = new Vector3(carScale * carPositions[i].localScale.x, carScale, 1);
				customCars[i].transform.parent = this.transform;
			}

			backButton = this.GetComponentInChildren<BackButton>();

			// Set last. OnEnable checks it, so the slot work there is skipped until Start has
			// filled customCars.
			instance = this;
		}

		void OnEnable() {

			if (driver == null) {
				// Created once and reused on each visit until RemoveDriver destroys it.
				driver = Settings.customerFactory.CreateRaceCarDriver();
			}

			if (instance != null) {
				for (int i = 0; i < customCars.Length; i++) {
					
					if (customCars[i] != null) {
						customCars[i].transform.position = carPositions[i].position;
						customCars[i].transform.localScale = new Vector3(carScale * carPositions[i].localScale.x, carScale, 1);
						customCars[i].transform.parent = this.transform;
					}
				}

				if (Settings.currentCar != null && Settings.currentCar.IsCustomCar()) {
					// The returning car goes into the first free slot, the one its car left. That
					// slot becomes the previous selection, because the driver still sits in that
					// car.
					previousSelectedCarIndex = ReturnCustomCar(Settings.currentCar);
					Settings.currentCar = null;

					if (previousSelectedCarIndex >= 0) {
						StartCoroutine(DriveInCar(previousSelectedCarIndex));
					}
				}

				if (backButton != null) {
					backButton.MoveIn();
				}

				// Resetting this lets a tap choose a car again.
				carSelected = false;
			}
		}

		protected override void OnBeganTouch(GenericTouch touch, int fingerId) {
			// Once a car is chosen, further taps are ignored until the next OnEnable.
			if (carSelected == false) {
				int car = HitCar(touch);
				if (car >= 0) {
					carSelected = true;
					backButton.MoveOut();
					SoundCollective.PlayRandomPlopAtPoint();
					StartCoroutine(DriveOutCarAndExit(car));
				}
			}
		}

		private IEnumerator DriveInCar(int carIndex) {
			Car car = customCars[carIndex];

			// The start x is -1366 times the slot's x scale. A slot with x scale -1 gives 1366, so
			// the car slides in from that side over one second.
			Vector3 startPos = new Vector3(-1366 * carPositions[carIndex].localScale.x, car.transform.position.y, car.transform.position.z);
			HOTween.From(car.transform, 1, new TweenParms().Prop("position", startPos).Ease(EaseType.EaseOutCubic));
			AnimateWheels(car);
			StartCoroutine(EngineSoundRoutine(0.75f, car.carEngine));

			yield return null;
		}
		
		private IEnumerator DriveOutCarAndExit(int carIndex) {

			yield return null;

			Car car = customCars[carIndex];

			print("Selected car index: " + carIndex + " Prev car index: " + previousSelectedCarIndex);

			iTween.PunchScale(car.gameObject, new Vector3(0.25f, 0.25f, 0), 1);

			// Tapping the car the driver already sits in skips the reseating.
			if (previousSelectedCarIndex != carIndex) {

				if (previousSelectedCarIndex >= 0) {
					// The Customer in the previous car shrinks to zero. If it is the shared driver
					// it is kept and moved below, and any other customer is destroyed.
					Transform prevDriver = customCars[previousSelectedCarIndex].gameObject.GetComponentInChildren<Customer>().transform;

					HOTween.To(prevDriver, 0.5f, new TweenParms().Prop("localScale", new Vector3(0, 0, 1)).Ease(EaseType.EaseInBack).OnComplete(delegate() {
						if (prevDriver != driver.transform)
							Destroy(prevDriver.gameObject);
					}));

					yield return new WaitForSeconds(0.5f);
				}

				// The driver is put on this car's frame at half scale, then grows in from zero.
				driver.transform.parent = car.frame;
				driver.controllerTrans.localPosition += Customer.CUSTOMER_IN_CAR_OFFSET;
				driver.transform.localRotation = Quaternion.identity;
				driver.transform.localScale = new Vector3(0.5f, 0.5f, 1);
				driver.transform.localPosition = new Vector3(0, 0, 50);

				HOTween.From(driver.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(0, 0, 1)).Ease(EaseType.EaseOutBack));
			}

			yield return new WaitForSeconds(1f);

			// The car leaves to the side it came in from, using the same formula as DriveInCar.
			Vector3 targetPos = new Vector3(-1366 * carPositions[carIndex].localScale.x, car.transform.position.y, car.transform.position.z);
			HOTween.To(car.transform, 1, new TweenParms().Prop("position", targetPos).Ease(EaseType.EaseInCubic));
			AnimateWheels(car);
			StartCoroutine(EngineSoundRoutine(0.75f, car.carEngine));

			yield return new WaitForSeconds(1f);

			// From here the car belongs to the garage. It becomes the current car with empty tanks
			// and is taken out of the backyard at full scale.
			Settings.currentCar = car;
			car.EmptyTanks();
			
			car.transform.parent = null;
			car.transform.localScale = Vector3.one;

			car.transform.position = new Vector3(0, -125, 0);
			
			Settings.gameController.ThrowGameEvent(GameEvent.CustomCarEnteredGarage);
			
			// Clearing the slot makes HitCar skip it and lets ReturnCustomCar put a car back
			// there.
			customCars[carIndex] = null;
			DontDestroyOnLoad(car.gameObject);
			GameStateManager.Instance.SwitchToState(GameState.Garage);
		}

		private void AnimateWheels(Car targetCar) {
			if (targetCar != null) {
				Transform[] wheelTransforms = targetCar.GetWheelTransforms();
				
				// Each wheel turns 216 degrees from its current rotation over one second. Cars
				// numbered above 2 turn the other way.
				Vector3 wheelRotation = -Vector3.forward * 216.00002f;
				int forwardBackward = targetCar.GetCustomCarNr() > 2 ? -1 : 1;
				
				for (int i = 0; i < wheelTransforms.Length; i++) {
					Tweener tween = HOTween.To (wheelTransforms[i], 1f, new TweenParms().Prop("localRotation", forwardBackward * wheelRotation, true).Ease (EaseType.EaseInOutSine));
					tween.Play();
				}
			}
		}

		/// <summary>
		/// Callers pass 0.75 seconds, so the engine sound fades before the one-second drive ends.
		/// </summary>
		public IEnumerator EngineSoundRoutine(float duration, CarEngine carEngine) {
			float elapsedTime = 0;

			SoundManager.Instance.PlaySound(carEngine.GetRunningSound());
			
			while (elapsedTime < duration) {
				yield return null;
				elapsedTime += Time.deltaTime;
			}
			
			SoundManager.Instance.FadeOutSound(carEngine.GetRunningSound());
		}

		private int HitCar(GenericTouch touch) {
			// The touch is turned into a world point and tested against each parked car's bounds.
			// The lowest matching slot wins, and -1 means no car was hit.
			Vector3 point = Camera.main.ScreenToWorldPoint(touch.position);
			
			//input intresects activeCarBounds -> select an active car
			for (int i = 0; i < customCars.Length; i++) {
				if (customCars[i] != null && customCars[i].PointIntersectsCarBounds(point)) {
					return i;
				}
			}
			
			return -1;
		}

		/// <summary>
		/// Returns the slot used, or -1 when all slots are full. In that case the car is neither
		/// placed nor saved.
		/// </summary>
		public int ReturnCustomCar(Car car) {

			for (int i = 0; i < customCars.Length; i++) {
				
				if (customCars[i] == null) {
					customCars[i] = car;
					customCars[i].transform.position = carPositions[i].position;
					customCars[i].transform.localScale = new Vector3(carScale * carPositions[i].localScale.x, carScale, 1);
					customCars[i].transform.parent = this.transform;

					// Car data, add-on data and the texture are saved as the car is parked.
					customCars[i].SaveCarData();
					customCars[i].SaveCustomCarAddonsData();
					car.SaveCustomCarTexture();

					// All three collider groups are turned off while the car is parked.
					car.SetAddOnCollidersEnabled(false);
					car.SetWheelCollidersEnabled(false);
					car.SetCarPartsCollidersEnabled(false);

					return i;
				}
			}
			return -1;
		}
		
		private void SetCarPositions() {
			GameObject child = this.gameObject.GetChildByName("CarPositions");
			// The children must be named Pos0 up to childCount-1.
			carPositions = new Transform[child.transform.childCount];
			
			for (int i=0; i< carPositions.Length; i++) {
				carPositions[i] = child.GetChildByName("Pos" + i).transform;
			}
		}

		public void RemoveDriver() {

			// The driver is kept while any slot is empty, because the car that left has the driver
			// parented to its frame. It is only destroyed when every car is back.
			bool shouldRemoveDriver = true;

			for (int i = 0; i < customCars.Length; i++) {
				if (customCars[i] == null) {
					shouldRemoveDriver = false;
				}
			}

			if (shouldRemoveDriver && driver != null) {
				Destroy(driver.gameObject);
				driver = null;
				previousSelectedCarIndex = -1;
			}
		}

		void OnDisable() {
			RemoveDriver();
		}
		
	}
}
