/*
 * Shows the buy dialog for one catalog product. ShowPopUp with a price replaces the displayed
 * product with a copy from BonusKatalog.CreateProductFromName, fits it to 190 units, sets the
 * price text and scales the dialog up. The matching catalog object is kept, and its Product's
 * available flag decides both the shown price and whether Yes can be pressed. A touch on Yes or No
 * starts a tween chain that calls Logic to buy or reject and then hides the dialog.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class BonusKatalogPopUp : TouchHandler
{
	private Transform _transform;
	private GameObject _gameObject;
	private BonusKatalog bonusKatalog;
	private GameObject yes;
	private GameObject no;
	private int currentPrice;
	private GameObject currentProduct;
	private GameObject currentProductInBonusKatalog;
	private bool canBuy;
	
	private float maxHeightAndWidthOfObjects = 190;
	
	
	protected override void Start()
	{
		base.Start();
		_transform = this.transform;
		_gameObject = this.gameObject;
		// Looks up the BonusKatalog on the hierarchy root, so the dialog must sit under the
		// catalog object.
		bonusKatalog = _transform.root.gameObject.GetComponent<BonusKatalog>();
		
		yes = GetGameObjectCalled("Yes");
		no = GetGameObjectCalled("No");
		
		AddCollidersForThis(_gameObject);
		// Starts hidden at zero scale; showing tweens it back to one.
		_transform.localScale = Vector3.zero;
	}
	
	private GameObject GetGameObjectCalled(string name)
	{
		// Uses an exact, case-sensitive name match over all descendants. If several match, the
		// last one found wins; if none match, the result is null.
		GameObject g = null;
		foreach(Transform t in _gameObject.GetComponentsInChildren<Transform>())
		{
			if(t.name.Equals(name))
			{
				g = t.gameObject;
			}
		}
		return g;
	}
	
	private void AddCollidersForThis(GameObject g)
	{
		foreach(Transform r in g.GetComponentsInChildren<Transform>())
		{
			
			if(r.gameObject.GetComponent<Renderer>() != null)
			{
				r.gameObject.AddComponent<MeshCollider>();
			}
		}
	}
	
	private void Update()
	{
	}

	
	private void SetCollidersAndRenderersOnThis(GameObject g, bool boolean)
	{
		foreach(Transform r in g.GetComponentsInChildren<Transform>())
		{
			if(r.gameObject.GetComponent<Renderer>() != null)
			{
				r.gameObject.GetComponent<Renderer>().enabled = boolean;
			}
			if(r.gameObject.GetComponent<Collider>() != null)
			{
				r.gameObject.GetComponent<Collider>().enabled = boolean;
			}
		}
	}

	public void ShowPopUp(bool boolean, int price, GameObject g, Product product, int productIndex)
	{
		if(currentProduct != null)
		{
			// Keeps only one showcase copy at a time by destroying the previous one first.
			Destroy(currentProduct);
		}
		if(price != -1)
		{
			SetObjectAsMyShowCaseSpot(bonusKatalog.CreateProductFromName(g,true,price));
		}
		else
		{
			SetObjectAsMyShowCaseSpot(bonusKatalog.CreateProductFromName(g,false,price));
		}
		SetPrice(price);
		ShowPopUp(boolean);
	}
	
	private void RenderAppropiateButtons()
	{
		if(CanProductBeBought())
		{
			canBuy = true;
			SetAllRenderersInThisTo(yes,true);
		}
		else
		{
			canBuy = false;
			SetAllRenderersInThisTo(yes,false);
		}
	}
	
	/// <summary>
	/// Index 0 is the showcase copy, and index 1 is the catalog object whose BonusProduct data is
	/// read later. Assigning transform.parent keeps the world scale, which would change the fitted
	/// local scale, so that scale is restored afterwards. The final localPosition puts the copy 30
	/// units in front of the dialog.
	/// </summary>
	private void SetObjectAsMyShowCaseSpot(GameObject[] gs)
	{
		GameObject g = gs[0];
		currentProduct = gs[0];
		currentProductInBonusKatalog = gs[1];
		SetToMaxHeightEndWidth(g);
		
		Vector3 whereShowSpot = _transform.position;
		whereShowSpot.z -= 15;
		
		g.transform.position = whereShowSpot ;

		Vector3 originalScale = g.transform.localScale;
		g.transform.parent = this.transform;
		g.transform.localScale = originalScale;
		g.transform.localPosition = new Vector3(0,0,-30);
	}
	
	private void SetPrice(int price)
	{
		currentPrice = price;
		// Hides an unavailable product's price behind "????", written to the first TextMesh found.
		if (currentProductInBonusKatalog.GetComponent<BonusProduct>().GetProductData().available == false)
		{
			_gameObject.GetComponentInChildren<TextMesh>().text = "????";
		}
		else
		{
			_gameObject.GetComponentInChildren<TextMesh>().text = string.Empty + currentPrice;
		}
	}
	
	private bool CanProductBeBought()
	{
		return currentProductInBonusKatalog.GetComponent<BonusProduct>().GetProductData().available;
	}
	
	public void ShowPopUp(bool boolean)
	{
		SoundManager.Instance.PlaySoundAtPoint("GUI/Popp",1.0f);
		if(boolean == true)
		{
			_transform.localScale = Vector3.zero;
			SetAllRenderersInThisTo(_gameObject,true);
			// Must follow the renderer loop above, because that loop turns Yes on and this call
			// may hide it again.
			RenderAppropiateButtons();
			HOTween.To(_transform,0.337f,new TweenParms().Ease(EaseType.EaseOutExpo).Prop("localScale",Vector3.one));
		}
		else
		{
			// Hiding only scales the dialog to zero; its renderers stay enabled.
			_transform.localScale = Vector3.one;
			HOTween.To(_transform,0.337f,new TweenParms().Ease(EaseType.EaseOutExpo).Prop("localScale",Vector3.zero));
		}
	}
	
	public void PressButton(GameObject g)
	{
		Vector3 butt = Vector3.one*0.8f;
		butt.z = 1.0f;
		// Hands the button to UnPress through the tween's OnComplete parameters, where it is read
		// back as e.parms[0].
		HOTween.To(g.transform,0.337f,new TweenParms().Ease(EaseType.EaseOutExpo).Prop("localScale",butt).OnComplete(UnPress,g));
	}
	
	private void UnPress(TweenEvent e)
	{
		GameObject g = e.parms[0] as GameObject;
		Logic(g);
		
		// Both Yes and No end here, so the dialog closes after every press; UnShow receives false
		// and hides it.
		HOTween.To(g.transform, 0.337f, new TweenParms().Ease(EaseType.EaseOutExpo).Prop("localScale", Vector3.one).OnComplete(UnShow, false));
	}
	
	private void UnShow(TweenEvent e)
	{
		bool boolean = (bool)e.parms[0];
		ShowPopUp(boolean);
	}
	
	private void Logic(GameObject g)
	{
		if(g == no)
		{
			SoundManager.Instance.PlaySoundAtPoint("GUI/Fel_1",1.0f);
		}
		else if(g == yes)
		{
			// Buys only when CanProductBeAfforded accepts currentPrice; the dialog closes either
			// way.
			if(bonusKatalog.CanProductBeAfforded(currentPrice))
			{
					bonusKatalog.BuyThisProduct(currentPrice,currentProductInBonusKatalog);
					SoundManager.Instance.PlaySoundAtPoint("Allmant/Tada",1);
			}
			else
			{
				SoundManager.Instance.PlaySoundAtPoint("GUI/Fel_2",1.0f);
			}
		}
	}
	
	private void SetAllRenderersInThisTo(GameObject g, bool boolean)
	{
		foreach(Renderer r in g.GetComponentsInChildren<Renderer>())
		{
			r.enabled = boolean;
		}
	}
	
	protected override void OnBeganTouch(GenericTouch touch, int fingerId)
	{
		RaycastHit hit;
		if(Physics.Raycast(Camera.main.ScreenPointToRay(touch.position), out hit, 1000.0f) && hit.collider.transform.IsChildOf(_transform))
		{
			ClickLogic(hit);
		}
	}
	
	private void ClickLogic(RaycastHit hit)
	{
		// A hit counts for a button when it lands on the button or any descendant, and Yes is
		// ignored unless canBuy is set. Hits on other parts of the dialog do nothing.
		if(hit.collider.transform == no.transform)
		{
			PressButton(no);
			return;
		}
		else if(hit.collider.transform == yes.transform)
		{
			if(canBuy == true)
			{
				PressButton(yes);
			}
			return;
		}
		else if(hit.collider.transform.IsChildOf(no.transform))
		{
			PressButton(no);
			return;
		}
		else if(hit.collider.transform.IsChildOf(yes.transform))
		{
			if(canBuy == true)
			{
				PressButton(yes);
			}
			return;
		}
	}
	
	/// <summary>
	/// Scales the object so its larger side becomes 190 units, using the world-space bounds of its
	/// BoxCollider. For example, width 50 and height 20: fitting the height gives 190/20 = 9.5, but
	/// 50 × 9.5 = 475 exceeds 190, so the factor is 190/50 = 3.8. The factor replaces localScale
	/// rather than multiplying it, and z is set to 1.
	/// </summary>
	private void SetToMaxHeightEndWidth(GameObject g)
	{
		float extraBigNumber = 7777.7f;
		float height = 0;
		float width = 0;
		
		float x1  = extraBigNumber;
		float x2 = -extraBigNumber;
		
		float y1 = extraBigNumber;
		float y2 = -extraBigNumber;
		
		if(g.GetComponent<BoxCollider>() != null)
		{
			x1 = g.collider.bounds.min.x;
			x2 = g.collider.bounds.max.x;
			
			y1 = g.collider.bounds.min.y;
			y2 = g.collider.bounds.max.y;
		}
		else
		{
			Debug.LogError("Collider was null on : " + g.name);
		}
		
		width = x2-x1;
		height = y2-y1;
		
		float percentFix = 1f;
		
		float whatItWouldBeToFitTheHeight = 1f;
		whatItWouldBeToFitTheHeight = maxHeightAndWidthOfObjects/height;
		
		if(maxHeightAndWidthOfObjects < (width)*whatItWouldBeToFitTheHeight )
		{
			percentFix = maxHeightAndWidthOfObjects/width;
		}
		else
		{
			percentFix = whatItWouldBeToFitTheHeight; 
		}
		
		Debug.Log(percentFix);
		Vector3 v = new Vector3(percentFix,percentFix,1);
		g.transform.localScale = v;
		Debug.Log(g.transform.localScale);
		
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
