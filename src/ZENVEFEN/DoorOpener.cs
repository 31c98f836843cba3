/*
 * Turns a pull handle into the control for a garage door. A touch that hits this object's collider
 * grabs it, and vertical finger movement slides it down but never below its starting local
 * position. Release bounces it back to a rest point 50 units higher. On release, unless an
 * uninterruptable routine is flagged, the sibling GarageDoor opens and the game controller brings
 * in a new customer at an entrance or sends out the current car at an exit. While waiting to be
 * used, the handle loops its animation.
 */
using UnityEngine;
using System.Collections;

using Holoville.HOTween;

namespace ZENVEFEN
{
	public class DoorOpener : TouchHandler
	{
		private bool pickedUp;
		private bool callForAttention = true;
		private int fingerID;
		private Vector3 limit;
		private Vector3 neutral;
		private float yNeutral;
		private bool lowEndSystem = true;
		
		private Animation anim;
		private GarageDoor garageDoor;
		
		private bool started;
		
		private bool uninteruptable;
		
		protected override void Start()
		{
			base.Start();
			
			lowEndSystem = Settings.IS_LOW_END_SYSTEM;
			
			limit = transform.localPosition;
			// limit is the placed position and the lowest point allowed. The handle rests at
			// neutral, 50 units above it.
			neutral = limit + (Vector3.up * 50f);
			
			anim = GetComponentInChildren<Animation>();
			garageDoor = transform.parent.GetComponentInChildren<GarageDoor>();
			
			GameController.onGameEvent += OnGameEvent;
			TransitionEventManager.Instance.TransitionEvent += OnTransitionEvent;
			
			// Unity calls OnEnable before Start, when neutral and garageDoor are still unset. The
			// started guard skips that call, so Start invokes OnEnable itself.
			started = true;
			OnEnable();
		}
		
		void OnEnable()
		{
			if (started)
			{	
				transform.localPosition = neutral;
				garageDoor.ForceClose();
				
				if (garageDoor.doorType == DoorType.Entrance)
				{
					OnEnableEntrance();
				}
				else
				{
					OnEnableExit();
				}
			}
			
		}
		
		void OnEnableEntrance()
		{
			// Draws attention at the entrance only when no car is present and no state switch is
			// under way.
			if (Settings.currentCar == null && GameStateManager.Instance.IsSwitchingState() == false)
			{
				Settings.gameController.NewCustomerHonkingOutside();
				
				CallForAttention();		
			}

		}
		
		void OnEnableExit()
		{
			if (Settings.currentCar != null)
			{
				CallForAttention();
			}
		}
		
		public void CallForAttention()
		{
			callForAttention = true;
			StartCoroutine(CallForAttentionRoutine());
		}
		
		
		public void OnGameEvent(GameEvent gameEvent)
		{
			switch(gameEvent)
			{
				case GameEvent.StartedUninterruptableRoutine:
					uninteruptable = true;
					break;
				case GameEvent.EndedUninterruptableRoutine:
					uninteruptable = false;
					break;
					
				case GameEvent.ShowStoreReward:
					DisableListener();
					break;
					
				case GameEvent.ShowStoreRewardEnded:
					EnableListener();
					break;
			}
		}
			
		public void OnTransitionEvent(TransitionStatus type, string fromScene, string toScene )
		{
			// Only on systems not flagged low-end, and only after a transition out of the entry or
			// exit scene.
			if ( !lowEndSystem)
			{
				if (type == TransitionStatus.ended)
				{
					if ( fromScene == SceneManager.ENTRY_SCENE || fromScene == SceneManager.EXIT_SCENE)
					{
						garageDoor.ForceClose();
					}
				}
			}
		}

		IEnumerator CallForAttentionRoutine()
		{
			anim.Play();
			float elapsedTime = 0f;
			
			// Ends when the handle is grabbed or callForAttention is cleared. The 1-second wait
			// counts only frames where the clip is not playing, so the replays are spaced by the
			// clip length plus about one second.
			while(pickedUp == false && callForAttention)
			{
				if (anim.isPlaying == false)
				{
					elapsedTime += Time.deltaTime;
					if (elapsedTime > 1)
					{
						anim.Play();
						elapsedTime = 0f;
					}	
				}
				yield return null;
			}
			anim.Stop();
		}
		
		protected override void OnBeganTouch ( GenericTouch touch, int fingerId )
		{
			if (pickedUp == false)
			{
				Ray ray		= Camera.main.ScreenPointToRay( touch.position );
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit))
				{
					// Unlike DragDropper, the ray has no length limit, but the nearest collider
					// must be this one.
					if (hit.collider == collider)
					{
						pickedUp = true;	
						fingerID = fingerId;
					}
				}
			}
		}
		
		protected override void OnMovedTouch ( GenericTouch touch, int fingerId )
		{
			if (pickedUp == true && fingerId == fingerID)
			{
				// The finger's screen-space y delta is applied directly along the object's own up
				// axis, then clamped so the handle never goes below limit.
				transform.Translate(Vector3.up * touch.deltaPosition.y);
				if (transform.localPosition.y < limit.y)
				{
					transform.localPosition = limit;
				}
			}
		}
		
		protected override void OnEndedTouch ( GenericTouch touch, int fingerId )
		{
			if (pickedUp == true && fingerID == fingerId)
			{
				// fingerID is cleared at once, but pickedUp stays true until the bounce ends, so
				// no new grab can start during the tween.
				fingerID = -1;
				HOTween.To(	transform,
						   	0.75f,
						   	new TweenParms().Ease(EaseType.EaseOutBounce)
									   .Prop("localPosition",neutral)
									   .OnComplete(()=>
									   			   {
									   						pickedUp = false;
									   			   }
							)
				);
				
				// During an uninterruptable routine the handle still bounces back, but the door
				// stays shut and the attention loop keeps running.
				if (uninteruptable == false)
				{
					garageDoor.Open();
					
					if (garageDoor.doorType == DoorType.Exit &&
						Settings.currentCar != null)
					{
						// At an exit with a car present, custom cars and customers leave through
						// different controller calls.
						if (Settings.currentCar.IsCustomCar())
						{
							Settings.gameController.ExitCustomCar();
						}
						else
						{
							Settings.gameController.ExitCustomer();
						}
						
					}
					else if (garageDoor.doorType == DoorType.Entrance &&
						Settings.currentCar == null)
					{
						Settings.gameController.EnterNewCustomer();
					}
										
					callForAttention = false;
				}
			}
		}
		
		/// <summary>
		/// A cancelled touch returns the handle without opening the door.
		/// </summary>
		protected override void OnCanceledTouch ( GenericTouch touch, int fingerId )
		{
			if (pickedUp == true && fingerID == fingerId)
			{
				fingerID = -1;
				HOTween.To(	transform,
						   	0.75f,
						   	new TweenParms().Ease(EaseType.EaseOutBounce)
									   .Prop("localPosition",neutral)
									   .OnComplete(()=>
									   			   {
									   						pickedUp = false;
									   			   }
							)
				);
			}
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			GameController.onGameEvent -= OnGameEvent;
			TransitionEventManager.Instance.TransitionEvent -= OnTransitionEvent;
		}
	}
}
