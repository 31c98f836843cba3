/*
 * Slides a garage door up by 450 local units and back down at 160 units per second using a
 * restartable coroutine. isOpen holds the requested state and moving holds whether a slide is
 * running. Exit and entrance doors close themselves on their own game events.
 */
using UnityEngine;
using System.Collections;

namespace ZENVEFEN
{
	public class GarageDoor : MonoBehaviour {
		
		public DoorType doorType;
		
		private Transform trans;
		private Vector3 downPosition;
		private Vector3 upPosition;
		private bool isOpen;
		private bool moving;
		private float moveAmount = 450f;
		
		private void Awake() {
			trans = transform;
			downPosition = trans.localPosition;
			// At 160 units per second, a full 450-unit travel takes about 2.8 s.
			upPosition = trans.localPosition + Vector3.up * moveAmount;
			GameController.onGameEvent += OnGameEvent;
		}
		
		public void Open() {
			// A move still running the other way is stopped and the door turns back.
			if(!isOpen) {
				StopCoroutine("MoveTo");
				StartCoroutine("MoveTo", upPosition);
			}
			// Calling Open on a door that is already open does not restart the slide.
			isOpen = true;
		}
		
		public void Close() {
			if(isOpen) {
				StopCoroutine("MoveTo");
				StartCoroutine("MoveTo", downPosition);
			}
			isOpen = false;
		}
		
		/// <summary>
		/// Ends any slide and puts the door straight at the bottom, with no sound.
		/// </summary>
		public void ForceClose()
		{
			if(moving)
				StopCoroutine("MoveTo");
			
			moving = false;
			isOpen = false;
			trans.localPosition = downPosition;
		}
		
		IEnumerator MoveTo(Vector3 targetPosition)
		{
			moving = true;
			
			if(targetPosition == upPosition)
			{
				SoundManager.Instance.PlaySoundAtPoint("Allmant/Garageport");
			}
			else if(targetPosition == downPosition)
			{
				SoundManager.Instance.PlaySoundAtPoint("Allmant/Garageport");
			}
			
			while(Vector3.Distance(trans.localPosition, targetPosition) > 0.1f) 
			{
				trans.localPosition = Vector3.MoveTowards(trans.localPosition, targetPosition, Time.deltaTime * 160.0f);
				yield return null;
			}
			moving = false;
		}
		
		public void OnGameEvent(GameEvent gameEvent)
		{
			switch(gameEvent)
			{
			// An exit door closes when the customer leaves, and an entrance door closes once the
			// car is inside. Other events are ignored.
			case GameEvent.CustomerExited:
				if(doorType == DoorType.Exit)
					Close();
				break;
	
			case GameEvent.CarEnteredGarage:
				if(doorType == DoorType.Entrance)
					Close();
				break;
			}
		}
		
		private void OnDestroy()
		{
			// The event is static, so it would keep this handler after the door is destroyed
			// unless it is removed here.
			GameController.onGameEvent -= OnGameEvent;
		}
	}
}
