/*
 * Makes a toolbox object touchable by giving every child that has a Renderer but no Collider a
 * BoxCollider, so raycasts can hit it. A touch on the toolbox punches its scale through iTween
 * when no car is loaded. When a car is loaded, it looks up the "Scenes/EngineScene" object
 * instead.
 */
using UnityEngine;
using ZENVEFEN;

public class ToolBox : TouchHandler {
	
	Transform _transform;
	GameObject _gameObject;

	GameObject _engine;

	public AudioClip clip;

	// Use this for initialization
	protected override void Start () 
	{
		base.Start();
		_transform = transform;
		_gameObject = gameObject;
		this.SetupToolBox();
	}

	void SetupToolBox() 
	{
		foreach(Renderer renderer in _gameObject.GetComponentsInChildren<Renderer>()) {
			// Existing colliders are kept, and only children without one get a BoxCollider.
			if(renderer.gameObject.collider == null) {
				renderer.gameObject.AddComponent<BoxCollider>();
			}
		}
	}



	protected override void OnBeganTouch (GenericTouch touch, int fingerId)
	{
		RaycastHit hit;
		
		Ray ray = Camera.main.ScreenPointToRay(touch.position);
		if (Physics.Raycast(ray, out hit, 1000)) 
		{
			if(hit.collider.transform.IsChildOf(this._transform))
			{
				if(ZENVEFEN.Settings.currentCar != null) {
					_engine = GameObject.Find("Scenes/EngineScene");
					if(_engine != null) {}
				} else {
					// Punch of 0.25 on each axis over 0.5 seconds.
					iTween.PunchScale(_gameObject, Vector3.one * 0.25f, 0.5f);				
				}
			}
		} else					
		{

		}			
	}
	
	void TouchEndedOrCanceledLogic(int fingerId)
	{
		
	}
	
	protected override void OnEndedTouch (GenericTouch touch, int fingerId)
	{
		this.TouchEndedOrCanceledLogic(fingerId);
	}
	
	protected override void OnCanceledTouch (GenericTouch touch, int fingerId)
	{
		this.TouchEndedOrCanceledLogic(fingerId);
	}
}
