/*
 * Makes one catalog product touchable. SetupScript must run before Start, because Start's
 * SetupColliders uses the collider size it stores. Touching the object then asks the catalog to
 * show the popup with the stored price, Product and index.
 */
using UnityEngine;

public class BonusProduct : TouchHandler
{
	private Transform _transform;
	private GameObject _gameObject;
	private GameObject _engine;
	public AudioClip clip;
	private float sizeOfCollider;
	private BonusKatalog bKatalog;
	private int price;
	Product product;
	int productIndex;

	public void SetupScript(BonusKatalog bk,int thePrice,float sizeOfBoxCollider, Product product, int productIndex)
	{
		this.sizeOfCollider = sizeOfBoxCollider;
		this.price = thePrice;
		this.bKatalog = bk;
		this.product = product;
		this.productIndex = productIndex;
	}

	protected override void Start()
	{
		base.Start();
		_transform = this.transform;
		_gameObject = this.gameObject;
		SetupColliders();
	}
	
	public Product GetProductData()
	{
		return product;
	}

	public int GetProductIndex()
	{
		return productIndex;
	}

	
	private void SetupColliders()
	{
		if(_gameObject.GetComponent<Collider>() == null)
		{
			// Adds a cube BoxCollider with side sizeOfCollider, but only when no collider exists.
			BoxCollider b = _gameObject.AddComponent<BoxCollider>();
			b.size = new Vector3(sizeOfCollider,sizeOfCollider,sizeOfCollider);
		}
	}
	
	
	protected override void OnBeganTouch(GenericTouch touch, int fingerId)
	{
		RaycastHit hit;
		if(Physics.Raycast(Camera.main.ScreenPointToRay(touch.position), out hit, 1000.0f) && hit.collider.transform.IsChildOf(_transform))
		{
			bKatalog.ShowPopUp(true, price, _gameObject, product,productIndex);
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
	
	/// <summary>
	/// Marks the product as owned on screen by removing the "Prislapp(Clone)" child, which must
	/// exist, and this component. After that, touching the product no longer opens the popup.
	/// </summary>
	public void SetToOwned()
	{
		Destroy(_transform.FindChild("Prislapp(Clone)").gameObject);
		Destroy(this);
	}
}
