/*
 * Drives a wheel that can be dragged onto and off the current car and whose tyre scale stands for
 * air pressure. Events from its DragDropper attach it through the car's AddWheel, detach it on
 * pick-up, or send it tumbling off screen when it is dropped away from the car. The Rubber1
 * child's x scale is kept between MIN_SCALE and MAX_SCALE by Inflate and Deflate. That scale is
 * mapped onto an inflation rate and checked against a middle band for normal pressure.
 */
using UnityEngine;
using System.Collections;
namespace ZENVEFEN
{
	public class Wheel : MonoBehaviour	
	{
		private DragDropper	dragDropper;
		// on screen menu interface
		private ScrollMenuItem menuItem;
		
		//check if we are attached to the car
		private bool 		isAttached;
		
		private SphereCollider sphere;
		private Transform		rubbersGroup;
		
		static public float MAX_SCALE = 1.25f;
		static public float MIN_SCALE = 0.83f;
	
		void Awake ()
		{
			dragDropper = GetComponent<DragDropper> ();
			//create a nwe one if wheel does not have it yet
			if (dragDropper==null) {
				dragDropper = gameObject.AddComponent<DragDropper> ();
			}
			
			// The cast requires the wheel's collider to be a SphereCollider; its radius feeds
			// GetRubberHeight.
			sphere = (SphereCollider)collider;
			
		}
		
		// Use this for initialization	
		void Start ()
		{
			// Strips the suffix Instantiate adds, so the name matches the prefab.
			gameObject.name = gameObject.name.Replace ("(Clone)", string.Empty);
			
			
			collider.isTrigger = true;			
			// Subscribes to whichever DragDropper is held when Start runs; OnDestroy unsubscribes
			// from the one held then.
			dragDropper.onDragDropperEvent+= OnDragDropperEvent;
			
			menuItem = this.GetComponent<ScrollMenuItem>();
			rubbersGroup = gameObject.GetChildByName("Rubber1").transform;
		}
		
		public void OnDragDropperEvent (DragDropEvent _event, Vector3 position)
		{
			switch (_event) {			
			case DragDropEvent.PickUp:
				
				if (isAttached) {
					RemoveFromCar ();
				
					gameObject.transform.localScale = Vector3.one;
					// Restores normal size and sets z to the camera's z plus the collider's
					// half-depth plus 1.
					gameObject.transform.position = new Vector3 (transform.position.x, transform.position.y, (Camera.main.transform.position.z + collider.bounds.extents.z + 1));				
				
				} else {
									
					if(menuItem!=null)
					{
						menuItem.OnPickUp();
					}
				}				
				
				break;
				
			case DragDropEvent.Drag:
						
				
				break;			
				
			case DragDropEvent.Drop:					
			
					//dragged us off the screen, but not on the car
					if (menuItem == null && ! PlaceOnCar (Settings.currentCar)) {				
						FallOffScreenAndRemove ();
					}			
				
				break;
					
					
			}
		}
		
		
		private void FallOffScreenAndRemove()
		{
			Vector3 iTweenAnimationEnd = transform.position;
			iTweenAnimationEnd.y = -2000;
			
			
			float time = 1.337f;
			
			// iTween calls End by name when the move finishes, destroying the wheel after 1.337 s.
			Hashtable moveParams = iTween.Hash("position", iTweenAnimationEnd, 
				                                   	"time", time, 
			                                      	"easetype", iTween.EaseType.easeInSine, 
			                                      	"oncomplete", "End");
			
			iTween.MoveTo(gameObject, moveParams);
				
			float rotation = 180f;
			
			// Integer Random.Range(0, 2) yields 0 or 1, so the spin direction is a coin toss.
			if(UnityEngine.Random.Range(0, 2)==1)
			{				
				rotation=-180f;
			}
			else
			{
				rotation = 180f;				
			}
			
			Hashtable rotateParams = iTween.Hash("z", transform.rotation.eulerAngles.z + rotation,
			                                     	"time", time,
			                                     	"easetype", iTween.EaseType.easeInSine);
			
			iTween.RotateTo(gameObject, rotateParams);			
		}
		
		private void End()
		{
			Destroy(gameObject);
		}
			
		public float Inflate()
		{
			// Each call grows the tyre by 0.75%; from scale 1.0, about 30 calls reach the 1.25
			// cap.
			Vector3 scale = new Vector3(rubbersGroup.localScale.x * 1.0075f, rubbersGroup.localScale.y * 1.0075f, 1);
			
			if(scale.x > MAX_SCALE)
			{				
				scale = new Vector3(MAX_SCALE, MAX_SCALE, 1);
			}
			
			rubbersGroup.localScale = scale;
			
			return GetInflationRate();
		}


		public float Deflate()
		{
			// Each call shrinks the tyre by 0.75%; from 1.0, about 25 calls hit the 0.83 floor.
			Vector3 scale = new Vector3(rubbersGroup.localScale.x * 0.9925f, rubbersGroup.localScale.y * 0.9925f, 1);
			
			if(scale.x < MIN_SCALE)
			{			
				scale = new Vector3(MIN_SCALE, MIN_SCALE, 1);
				
			}
			
			rubbersGroup.localScale = scale;
			return GetInflationRate();
		}
		
		public void WobbleScale()
		{
			// Sets the scale to 1.30 to 1.35, above MAX_SCALE, so GetInflationRate then exceeds 1;
			// for example, 1.30 gives about 1.12.
			float scaleOffset = MAX_SCALE + UnityEngine.Random.Range(0.05f, 0.1f);
			
			rubbersGroup.localScale = new Vector3(scaleOffset, scaleOffset, 1);		
		}

		public void SetToMaxScale()
		{
			rubbersGroup.localScale = new Vector3(MAX_SCALE, MAX_SCALE, 1);		
		}
///<summary>
///return value from 0.0f to 1.0f
///</summary>
		public float GetInflationRate()
		{
			float scale_diff = MAX_SCALE - MIN_SCALE;
			float value 		= rubbersGroup.localScale.x;
			// Linear map over the 0.42 span: 0.83 gives 0, 1.04 gives 0.5 and 1.25 gives 1.
			return (value - MIN_SCALE) / scale_diff;
		}
		
		public float GetScale()
		{
			return rubbersGroup.localScale.x;
		}
		
	  
		
	  public float GetRubberHeight ()
		{		
			// Looked up here as well because this may be called before Start has set it.
			if (rubbersGroup == null) {
				rubbersGroup = gameObject.GetChildByName ("Rubber1").transform;
			}
			return (sphere.radius * rubbersGroup.localScale.x);
		}
		
		

		
		public bool PlaceOnCar (Car car)
		{
			// The car decides through AddWheel; only on success is the wheel marked attached and
			// its collider disabled.
			if (car != null && car.AddWheel (this)) {
				isAttached = true;
				collider.enabled = false;
				return true;			
			}
			
			return false;			
		}
		
		private void RemoveFromCar ()
		{			
			Settings.currentCar.RemoveWheel (this);
			transform.localEulerAngles = Vector3.zero;			
			isAttached = false;
		}
			

		
		public void EnableDragdropping (bool enable)
		{			
			dragDropper.EnableDragDrop (enable);
		}
		
		
		public void AttachToDragDropper (DragDropper _dragDropper)
		{
			// Only swaps the reference; the event subscription made in Start is not moved.
			this.dragDropper = _dragDropper;
		}

		static public float GetRandomLowAirPressureValue()
		{
			float diff = MAX_SCALE - MIN_SCALE;
			float rndValue = UnityEngine.Random.Range(0.0f, 0.25f);
			// The scale falls between 0.83 and 0.935, below the normal band.
			return MIN_SCALE + (rndValue * diff);
		}

		static public float GetRandomHighAirPressureValue()
		{
			float diff = MAX_SCALE - MIN_SCALE;
			float rndValue = UnityEngine.Random.Range(0.75f, 0.95f);
			// The scale falls between 1.145 and 1.229, above the normal band.
			return MIN_SCALE + (rndValue * diff);
		}

		public bool IsAirPressureInNormalRange()
		{			
			float diff = MAX_SCALE - MIN_SCALE;
			// The normal band is 40% to 60% of the range, a scale of 0.998 to 1.082 with both ends
			// included.
			float low = MIN_SCALE + (0.4f * diff);
			float high = MIN_SCALE + (0.6f * diff);

			if(rubbersGroup.localScale.x >= low && rubbersGroup.localScale.x <= high)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		void OnDestroy() {			
			if(dragDropper != null)
			{
				dragDropper.onDragDropperEvent-= OnDragDropperEvent;
			}
		}
				
	}// class Wheel
}
