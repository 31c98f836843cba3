/*
 * A touch button that switches to the garage on its first hit. Until it is clicked, it pulses
 * roughly every three seconds, and each later enable re-arms it and restarts the pulse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ZENVEFEN
{
	public class StartGameButton : TouchHandler
	{			
		private bool isClicked = false;
		private bool started;
		
		protected override void Start()
		{ 
			base.Start();
			StartCoroutine(PulseRoutine());
			// In Unity, OnEnable runs before Start. started stops that first OnEnable from
			// launching a second pulse coroutine alongside this one.
			started = true;
		}
			
		protected override void OnBeganTouch (GenericTouch touch, int fingerId)
		{
			// isClicked lets only the first hit switch state, and it also ends the pulse loop.
			if(!isClicked && HitButton(touch))
			{
				isClicked = true;
				iTween.PunchScale(this.gameObject, new Vector3(0.25f, 0.25f, 0), 0.5f);
				SoundManager.Instance.PlaySoundAtPoint("GUI/Knapptryck_1");
			    GameStateManager.Instance.SwitchToState(GameState.Garage);
			}
		}

		private void OnEnable()
		{
			if(started)
			{
				EnableListener();
				isClicked = false;
				StartCoroutine(PulseRoutine());
			}
		}
		
		private IEnumerator PulseRoutine()
		{
			float elapsedTime = 0;
			while(!isClicked)
			{
				// elapsedTime is 0 on the first pass and after each reset past 3 s, so the punch
				// repeats about every 3 seconds.
				if(elapsedTime == 0)
				{
					iTween.PunchScale(gameObject, new Vector3(0.25f, 0.2f, 0), 1);
				}
				
			yield return null;
			elapsedTime += Time.deltaTime;
				
			if(elapsedTime > 3)
			{
				elapsedTime = 0;
			}
			}
		}
		
		private bool HitButton(GenericTouch touch)
		{
			Ray ray = Camera.main.ScreenPointToRay(touch.position);
			RaycastHit hit;
			
			if (Physics.Raycast(ray, out hit, 1000) && (hit.collider.gameObject == gameObject))
			{
				return true;
			}
			return false;
		}
		
		protected override void OnDestroy()
		{ 
			base.OnDestroy();
		}
	}
}
