/*
 * Opens the bonus catalog when the book object is touched. Start gives every rendered child
 * without a collider a BoxCollider, so the raycast in OnBeganTouch can hit it. A hit on this
 * object or a child creates the catalog at (0,0,-450) and keeps its reference.
 */
using UnityEngine;

public class BonusKatalogOpener : TouchHandler
{
	private Transform _transform;
	private GameObject _gameObject;
	private GameObject bonusKatalog;
	public AudioClip clip;
	
	protected override void Start()
	{
		base.Start();
		_transform = this.transform;
		_gameObject = this.gameObject;
		SetupBook();
	}
	
	private void SetupBook()
	{
		foreach (Renderer r in _gameObject.GetComponentsInChildren<Renderer>())
		{
			if(r.gameObject.collider == null)
			{
				r.gameObject.AddComponent<BoxCollider>();
			}
		}
	}
	
	
	protected override void OnBeganTouch(GenericTouch touch, int fingerId)
	{
		RaycastHit hit;
		// The null check stops a second catalog from opening. Unity compares a destroyed object
		// equal to null, so another catalog can open once this one is destroyed.
		if(Physics.Raycast(Camera.main.ScreenPointToRay(touch.position), out hit, 1000.0f) && hit.collider.transform.IsChildOf(_transform) && bonusKatalog == null)
		{
			bonusKatalog = BonusKatalog.CreateBonusKatalog(new Vector3(0,0,-450));
		}
	}
	
	private void TouchEndedOrCanceledLogic(int fingerId)
	{
		
	}
	
	protected override void OnEndedTouch(GenericTouch touch, int fingerId)
	{
		TouchEndedOrCanceledLogic(fingerId);
	}
	
	protected override void OnCanceledTouch(GenericTouch touch, int fingerId)
	{
		TouchEndedOrCanceledLogic(fingerId);
	}
}
