/*
 * Lets the player drag a pump handle by touch, within reach of the hose, and play the pump's
 * docking effects while its tip is at the docking point. Start reads hose length and anchor from
 * Pump, moves the handle to its attach point and subscribes OnTouch. A touch that begins on the
 * handle picks it up, moves clamp it to the hose length and may start DockingRoutine, and ending
 * the touch starts OnReleaseHandle, which tweens it back and then starts IdleFloatRoutine. The
 * flag fields tie these coroutines together, and OnSceneExit and OnSceneEnter freeze and resume
 * the hose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ZENVEFEN
{
	public class HoseHandle : MonoBehaviour
	{		
		/// <summary>
		/// Z rotation in degrees, applied once in Start.
		/// </summary>
		public float handleAngle;
		public Transform[] 	hoseSegments;

		private HoseRenderer	hoseRenderer;
		private Pump			pump;
		
		private Transform hoseHandle;
		private Transform handleTip;
		private Vector3 startPos;
		
		/// <summary>
		/// docked keeps DockingRoutine looping, releasing blocks new pick-ups and is cleared to cut
		/// a return short, idle keeps IdleFloatRoutine looping, and exiting stops the float from
		/// restarting after a release.
		/// </summary>
		private bool pickedUpHandle,
						idle,
						docked,
						releasing,
						exiting;
		
		/// <summary>
		/// Only the finger that picked the handle up can move or release it, and other fingers are
		/// ignored.
		/// </summary>
		private int touchID;
		private float hoseLength;
		
		private Vector3 anchorPoint;
		
		private Vector3 lastPos;
		
		public bool draw = true;
		
		private GameObject idleHandle, dockedHandle;
		
		#region Initialization
		private void Start()
		{
			hoseRenderer = GetComponent<HoseRenderer>();
			pump = GetComponent<Pump>();

			hoseHandle = transform;			
			hoseLength = pump.CalculateHoseLength(hoseSegments);
			anchorPoint = pump.CalculateAnchorPoint(hoseSegments);
			
			// Toggle the 2 handles
			string pump_name = transform.parent.parent.gameObject.name;
			// Handle parts are found by path under the grandparent's name, so the scene hierarchy
			// must match these paths.
			idleHandle = GameObject.Find(pump_name + "/Device/Handle/Handle1");
			dockedHandle = GameObject.Find(pump_name + "/Device/Handle/Handle2");
			
			// Optional for pumps with no 2 handles
			if(idleHandle != null && dockedHandle != null)
			    dockedHandle.SetActive(false);
			
			GameObject hoseAnchor = GameObject.Find(pump_name + "/Device/Handle/HoseAttachPoint");
			handleTip = GameObject.Find(pump_name + "/Device/Handle/HandleTip").transform;
			hoseHandle.position = new Vector3(hoseAnchor.transform.position.x, hoseAnchor.transform.position.y, hoseHandle.position.z);
			transform.Rotate(new Vector3(0, 0, handleAngle));
			// Reparents the attach point's grandparent onto this handle so the dispenser handle
			// follows the dragged handle.
			hoseAnchor.transform.parent.parent = hoseHandle; // attach dispenser handle and anchor to body

			// The handle and segments stay invisible because LateUpdate draws the hose through
			// HoseRenderer.
			renderer.enabled = false;
			foreach(Transform child in hoseSegments)
			{
				child.renderer.enabled = false;
			}
			
			startPos = hoseHandle.position;
			
			// Removed again in OnDestroy.
			TouchManager.Instance.GeneralTouchEvent += OnTouch;
		}
		
		/// <summary>
		/// Re-reads the return position and anchor, for use after the handle or hose has been
		/// moved.
		/// </summary>
		public void Init()
		{
			startPos = hoseHandle.position;
			anchorPoint = pump.CalculateAnchorPoint(hoseSegments);
		}
		#endregion
		
		#region Scene Transition Methods
		public void OnSceneEnter()
		{
			exiting = false;
			collider.enabled = true;
			FreezeHose(false);
			// Started by name so that FreezeHose can stop it with
			// StopCoroutine("IdleFloatRoutine").
			StartCoroutine("IdleFloatRoutine");
		}
		
		public void OnSceneExit()
		{
			exiting = true;
			releasing = false;
			docked = false;
			FreezeHose(true);
			pickedUpHandle = false;
			collider.enabled = false;
		}
		
		/// <summary>
		/// Freezing makes segments kinematic with colliders off. Either call also stops any running
		/// idle float.
		/// </summary>
		private void FreezeHose(bool freeze)
		{
			if(idle)
			{
				idle = false;
				StopCoroutine("IdleFloatRoutine");
			}
			
			foreach(Transform child in hoseSegments)
			{
				child.rigidbody.isKinematic = freeze;
				child.collider.enabled = !freeze;
			}
		}
		#endregion
 		
		#region Update Methods		
		private void LateUpdate()
		{	
			if(!draw)
				return;
			
			hoseRenderer.DrawHose();
		}
		
		public void OnTouch(GenericTouch[] touches)
		{
			foreach(GenericTouch gTouch in touches)
			{
				switch(gTouch.phase)
				{
					case TouchPhase.Began:
					
						// A handle that is still returning cannot be grabbed.
						if(!pickedUpHandle && !releasing)
						{
							Ray ray = Camera.main.ScreenPointToRay(gTouch.position);
							RaycastHit hitInfo;
							bool hit = Physics.Raycast(ray, out hitInfo, 500);
							
							if(hit)
							{
								// pick up handle
								if(hitInfo.collider.transform == hoseHandle)
								{
									idle = false;
									pickedUpHandle = true;
									touchID = gTouch.fingerId;
									pump.OnPickedUpHandle();
								}
							}
						}
					break;
					
					case TouchPhase.Moved:
						
						if(pickedUpHandle && gTouch.fingerId == touchID)
						{
							MoveHandle(gTouch);
							
							if(pump.IsAtDockingPoint(handleTip.position))
							{
								// Only starts the routine on entering the docking point. Leaving
								// clears docked, which ends the routine at its next frame.
								if(!docked)
								{
									StartCoroutine(DockingRoutine());
								}
							}
							else
							{
								if(docked)
								{
									docked = false;
								}
							}
						}
					break;
																							
					case TouchPhase.Ended:
						
						if(pickedUpHandle && gTouch.fingerId == touchID)
						{
							// pickedUpHandle stays true until OnReleaseHandle finishes, so the
							// handle cannot be picked up again during the return.
							docked = false;
							StartCoroutine("OnReleaseHandle");
						}
					break;
				}
			}
		}	
		#endregion
		
		#region Private Methods
		public void DropHandle()
		{
			pickedUpHandle = false;
			docked = false;
			StartCoroutine("OnReleaseHandle");
		}
		
		private void MoveHandle(GenericTouch touch)
		{
			Vector3 pos = Camera.main.ScreenToWorldPoint(touch.position);
			
			Vector3 dist = pos - anchorPoint;
						
			// Distance in the XY plane only. For example, with the anchor at (0,0), a touch at
			// (30,40) and hoseLength 25, the distance is 50 and the ratio 0.5, so the handle goes
			// to (15,20).
			float currentDist = Mathf.Sqrt(Mathf.Pow(dist.x, 2) + Mathf.Pow(dist.y, 2));
			if(currentDist > hoseLength)
			{
				float ratio = hoseLength / currentDist;
				
				Vector3 scaledDist = (pos - anchorPoint) * ratio;
				
				pos = new Vector3(anchorPoint.x + scaledDist.x, anchorPoint.y + scaledDist.y, 0);
			}
			
			hoseHandle.position = new Vector3(pos.x, pos.y, hoseHandle.position.z);
		}
		
		private IEnumerator DockingRoutine()
		{
			docked = true;
			pump.OnDockingRoutineStarted();
			
			// Reposition the handle
			if(idleHandle != null && dockedHandle != null)
			{
				dockedHandle.SetActive(true);
				idleHandle.SetActive(false);
			}
			
			// Runs once a frame until a move off the docking point, a touch end, DropHandle or
			// OnSceneExit clears docked.
			while(docked)
			{
				hoseRenderer.AnimateHose();
				pump.OnDockingRoutineUpdate();
				
				yield return null;
			}
			
			// Reposition the handle
			if(idleHandle != null && dockedHandle != null)
			{
				dockedHandle.SetActive(false);
				idleHandle.SetActive(true);
			}
			
			pump.OnDockingRoutineEnded();
			hoseRenderer.StopAnimating();
		}
		
		private IEnumerator OnReleaseHandle()
		{
			releasing = true;
			pump.OnReleasedHandle();
			
			float duration = 0.3F;
			
			Hashtable args = new Hashtable();
			args.Add("position", startPos);
			args.Add("time", duration);
			args.Add("easetype", iTween.EaseType.easeInSine);
			iTween.MoveTo(hoseHandle.gameObject, args);
			
			float elapsedTime = 0;
			
			// Waits out the tween unless OnSceneExit clears releasing, then snaps to startPos in
			// either case.
			while(elapsedTime < duration)
			{
				if(!releasing)
				{
					break;
				}
				
				yield return null;
				
				elapsedTime += Time.deltaTime;
			}
			
			hoseHandle.position = startPos;
			
			pickedUpHandle = false;
			releasing = false;
			
			if(!exiting)
			{
				StartCoroutine("IdleFloatRoutine");
			}
		}
		
		private IEnumerator IdleFloatRoutine()
		{
			idle = true;
			
			float elapsedTime 	= 0,
				  distanceX 	= GetRandomDistance(),
				  distanceY 	= GetRandomDistance(),		
				  multiplier 	= 0.1F;
			
			int dir = 1;
			
			yield return new WaitForSeconds(0.3F);
			
			Vector3 start 	= transform.position, 
					end 	= new Vector3(transform.position.x + distanceX, transform.position.y + distanceY, transform.position.z);
					
			while(idle)
			{
				// elapsedTime is the lerp fraction from 0 to 1, and multiplier sets how fast it
				// grows, at full rate in the middle half of each leg.
				transform.position = Vector3.Lerp(start, end, elapsedTime);
				
				yield return null;
				
				// Speeds up in the first quarter and slows in the last, growing 5% a frame or
				// shrinking 5% every 60th of a second, for an eased drift.
				if(elapsedTime < 0.25F)
				{
					multiplier *= 1.05F;
				}
				else if(elapsedTime > 0.75F)
				{
					multiplier *= Mathf.Pow(0.95F, Time.deltaTime * 60F);
				}
				else
				{
					multiplier = 1;
				}
				
				elapsedTime += Time.deltaTime * multiplier;
				
				// A finished leg starts a new one from the current position with dir flipped, so
				// the drift alternates back and forth by 5 to 20 units on each axis.
				if(elapsedTime > 1)
				{
					start = transform.position;
					dir = -dir;
					distanceX = GetRandomDistance() * dir;
					distanceY = GetRandomDistance() * dir;
					end = new Vector3(transform.position.x + distanceX, transform.position.y + distanceY, transform.position.z);
					
					elapsedTime = 0;
					multiplier = 0.1F;
				}
			}			
		}
		
		private float GetRandomDistance()
		{
			return Random.Range(5F, 20F);
		}
		#endregion
		
		public Transform[] GetHoseSegments()
		{
			return hoseSegments;
		}
		
		private void OnDestroy()
		{
			TouchManager.Instance.GeneralTouchEvent -= OnTouch;
		}
	}
}
