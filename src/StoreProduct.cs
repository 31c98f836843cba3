/*
 * Makes a store item touchable. A touch hitting anything under this object's parent asks the Store
 * to open the purchase popup with this product's price. The component listens to global game
 * events: it ignores touches during uninterruptible routines and disables its touch listener while
 * the reward popup is shown. SetStoreAndProduct must run before any touch, since the touch path
 * reads both fields.
 */
using UnityEngine;



public class StoreProduct : TouchHandler {

	Store store;
	public Product product;

	/// <summary>
	/// Set and cleared by the StartedUninterruptableRoutine and EndedUninterruptableRoutine events.
	/// </summary>
	bool uninteruptable = false;

	public void SetStoreAndProduct(Store store, Product p) {
		this.store = store;
		this.product = p;
	}



	protected override void Start () 
	{
		base.Start();
		GameController.onGameEvent += new GameController.OnGameEvent(this.OnGameEvent);
	}	


	protected override void OnBeganTouch (GenericTouch touch, int fingerId)
	{	
		RaycastHit hit;
		
		Ray ray = Camera.main.ScreenPointToRay(touch.position);

		if (!uninteruptable && Physics.Raycast(ray, out hit, 1000)) 
		{
			// Any hit under the parent counts, so sibling pieces of the item also open the popup.
			if(hit.collider.transform.IsChildOf(this.transform.parent))
			{
				this.store.ShowPopUp(true, product.price, this.gameObject, product);
			}
		} else {
		
		}			
	}

	public void OnGameEvent(GameEvent gameEvent) {
		switch(gameEvent) {
			case GameEvent.StartedUninterruptableRoutine:
				uninteruptable = true;
				break;
			case GameEvent.EndedUninterruptableRoutine:
				uninteruptable = false;
				break;
			case GameEvent.ShowStoreReward:
				// These two events are raised by StorePopup when it opens and when a button press
				// ends without a purchase.
				this.DisableListener();
				break;
			case GameEvent.ShowStoreRewardEnded:
				this.EnableListener();
				break;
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

	public void SetToOwned() {
		// Tar bort den som visar priser
		Destroy(transform.FindChild("Prislapp(Clone)").gameObject);
		// Tar bort detta scriptet som klickplugin
		Destroy(this);
	}

	protected override void OnDestroy() {
		// A fresh delegate instance still unsubscribes, because delegate equality compares target
		// and method.
		GameController.onGameEvent -= new GameController.OnGameEvent(this.OnGameEvent);
		base.OnDestroy ();
	}
}
