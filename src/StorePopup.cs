/*
 * Runs the modal purchase popup for a store product. The Store builds a showcase copy of the
 * product, which is scaled to fit a 190-unit box and placed at the popup's centre, and the price
 * label is set. The popup then grows in with a HOTween scale tween while the screen dimmer fades
 * in. Local scale doubles as the visibility flag: zero means hidden, and ShowPopUp ignores
 * requests that match the current state. Touches are raycast against mesh colliders added in Start
 * and routed to Yes or No. A pressed button shrinks and then, through UnPress, either completes a
 * purchase or springs back and hides the popup.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using ZENVEFEN;

public class StorePopup : TouchHandler {

	Transform _transform;
	GameObject _gameObject;
	
	Store store;
	
	GameObject yes;
	GameObject no;
	
	/// <summary>
	/// Price passed to ShowPopUp; a value of -1 creates the product as a non-car-part, and
	/// WasAbleToBuy hands this value to the Store.
	/// </summary>
	int currentPrice;
	/// <summary>
	/// Showcase copy parented under the popup; it is destroyed when the next ShowPopUp call
	/// replaces it.
	/// </summary>
	GameObject currentProduct;
	/// <summary>
	/// Second object returned by CreateProductFromName; its StoreProduct decides availability and
	/// it is what BuyThisProduct receives.
	/// </summary>
	GameObject currentProductInBonusKatalog;

	/// <summary>
	/// canBuy is recomputed each time the popup opens; clickLock blocks repeat Yes presses until
	/// the popup hides.
	/// </summary>
	bool canBuy;
	bool clickLock;

	bool dbgTestBool;

	/// <summary>
	/// Target size in world units for the larger side of the showcase object.
	/// </summary>
	float maxHeightAndWidthOfObjects = 190f;

	/// <summary>
	/// Clicks on the buttons are ignored until this drops below zero; PressButton puts it back to
	/// one second.
	/// </summary>
	float clickTimerToLetPopUpDissapear = 1.0f;

	// Use this for initialization
	protected override void Start () 
	{
 		base.Start();
		this._transform = base.transform;	
		this._gameObject = base.gameObject;
		
		// The Store is searched under this object's root, so the popup and the Store must share a
		// root.
		this.store = this._transform.root.gameObject.GetComponentInChildren<Store>();
		// Matching is by exact child name, and the last match in the hierarchy wins; a missing
		// child leaves the field null.
		this.yes = GetGameObjectCalled("Yes");	
		this.no = GetGameObjectCalled("No");	
		
		// The raycast in OnBeganTouch needs these mesh colliders to hit the popup's visible parts.
		AddCollidersForThis(this._gameObject);

		// Starting at zero scale makes PopupIsHidden true until the first show.
		_transform.localScale = Vector3.zero;
		_transform.position = new Vector3(Camera.main.transform.position.x, _transform.position.y, _transform.position.z);
	}	
	
	GameObject GetGameObjectCalled(string name) 
	{
		GameObject retObject = null;
		foreach(Transform trans in _gameObject.GetComponentsInChildren<Transform>()) {
			if(name.Equals(trans.name)) {
				retObject = trans.gameObject;
			}
		}
		return retObject;
	}	

	void AddCollidersForThis(GameObject g) 
	{
		foreach(Transform trans in g.GetComponentsInChildren<Transform>()) {
			if(trans.gameObject.GetComponent<Renderer>() != null) {
				trans.gameObject.AddComponent<MeshCollider>();
			}
		}	
	}

	public void FadeIn()
	{
		FadeScreen.Fade(0f, 0.65f, 0.3f ,150f);
	}

	public void FadeOut()
	{
		// Same fade as FadeIn with the first two values swapped.
		FadeScreen.Fade(0.65f, 0f, 0.3f ,150f);
	}

	/// <summary>
	/// Toggles colliders as well as renderers, unlike SetAllRenderersInThisTo, which leaves
	/// colliders enabled.
	/// </summary>
	void SetCollidersAndRenderersOnThis(GameObject g, bool boolean) 
	{
		foreach(Transform trans in g.GetComponentsInChildren<Transform>()) {
			if(trans.gameObject.GetComponent<Renderer>() != null) {
				trans.gameObject.GetComponent<Renderer>().enabled = boolean;
			}	
			if(trans.gameObject.GetComponent<Collider>() != null) {
				trans.gameObject.GetComponent<Collider>().enabled = boolean;
			}
		}		
	}
	
	public GameObject GetCurrentProductGameObject() 
	{
		return this.currentProduct;
	}


	public void HideFading(float durration)
	{		
		// Removes the first TextMesh under the popup, the price label.
		Destroy(this.gameObject.GetComponentInChildren<TextMesh>().gameObject);

		foreach(RageSpline rs in this.gameObject.GetComponentsInChildren<RageSpline>()) {
			rs.RefreshMesh();
			StartCoroutine(FadeColorsInRageSpline(rs, rs.fillColor1, durration));
		}
		// Destruction waits two seconds past the fade duration so the fade coroutines can run out
		// first.
		Destroy(this.gameObject, durration+2f);
	}

	IEnumerator FadeColorsInRageSpline(RageSpline rs, Color originalColor, float durration) {
		// The step is computed once, so each frame removes the same amount. For example, a 0.02 s
		// frame and a 0.5 s duration give 0.04 per frame, so alpha 1 reaches 0 in about 25 frames.
		float strenght = Time.smoothDeltaTime / durration;
		while(rs.fillColor1.a != 0f) {
			// Clamping to exactly zero lets the != 0 loop condition end.
			if(rs.fillColor1.a - strenght < 0f) {
				rs.fillColor1.a = 0f;
			} else {
				rs.fillColor1.a -= strenght;							
			}
			rs.RefreshMesh();
			yield return null;
		}
		rs.RefreshMesh();
	}

	public void ShowPopUp(bool boolean, int price, GameObject g, Product product) 
	{		
		
		// Forcing zero scale makes PopupIsHidden true, so the ShowPopUp(true) call below always
		// animates, even if the popup was already open.
		_transform.localScale = Vector3.zero;
		_transform.position = new Vector3(Camera.main.transform.position.x, _transform.position.y, _transform.position.z);
		if(currentProduct != null) {
			Destroy(currentProduct);
		}
		if(price != -1) {
			SetObjectAsMyShowCaseSpot(store.CreateProductFromName(g, isCarPart :true, price));
		} else {
			SetObjectAsMyShowCaseSpot(store.CreateProductFromName(g, isCarPart:false, price));
		}		
		// Must follow SetObjectAsMyShowCaseSpot, because SetPrice reads
		// currentProductInBonusKatalog, which is set there.
		SetPrice(price);
		ShowPopUp(boolean);
	}
	
	
	void RenderAppropiateButtons() 
	{
		// The Yes colliders stay enabled when its renderers are hidden, so canBuy is what stops
		// ClickLogic from pressing an unavailable product.
		if(CanProductBeBought()) {
			canBuy = true;
			SetAllRenderersInThisTo(yes, true);
		} else {	
			canBuy = false;
			SetAllRenderersInThisTo(yes, false);
		}
	}

	void SetObjectAsMyShowCaseSpot(GameObject[] gs) {
		// Expects at least two objects: the showcase copy first, the catalogue item second.
		GameObject g = gs[0];		
		currentProduct = gs[0];
		currentProductInBonusKatalog = gs[1];
		
		SetToMaxHeightEndWidth(g);
		
		Vector3 targetPosition = _transform.position;
		targetPosition.z -= 15f;
		g.transform.position = targetPosition;
		
		// Setting the parent keeps the world transform and rewrites localScale against the popup's
		// current scale, so the fitted scale is saved and restored around it.
		Vector3 localScale = g.transform.localScale;
		g.transform.parent = this.transform;
		g.transform.localScale = localScale;
		// This local placement overrides the world position set just above.
		g.transform.localPosition = new Vector3(0f, 0f, -30f);	
	}

	void SetPrice(int price) {
		currentPrice = price;
		// Unavailable products show "????" instead of their price.
		if (currentProductInBonusKatalog.GetComponent<StoreProduct>().product.available == false) {
			_gameObject.GetComponentInChildren<TextMesh>().text = "????";
		} else {
			_gameObject.GetComponentInChildren<TextMesh>().text = "" + currentPrice;
		}
	}
	bool CanProductBeBought() {
		return currentProductInBonusKatalog.GetComponent<StoreProduct>().product.available;
	}	
		
	
	public void ShowPopUp(bool boolean) 
	{
		// Requests that match the current state are ignored, so repeated shows or hides replay no
		// sound or tween.
		if(PopupIsHidden() &&  boolean == false) {
			return;
		} else if(!PopupIsHidden() && boolean == true) {
			return;
		}
		SoundManager.Instance.PlaySoundAtPoint("GUI/Popp", 1f);

		if(boolean) {
			store.buyMode = true;			
			// Animera in popuppen, gör den interactive och gör en checking av om produkten som är i visningen, är av rätt nivå....
			this.transform.localScale = Vector3.zero;
			// All renderers are enabled before RenderAppropiateButtons, which may hide Yes again;
			// swapping the two would always show Yes.
			SetAllRenderersInThisTo(this._gameObject, true);
			
			RenderAppropiateButtons();
			
			HOTween.To(_transform, 0.337f, new TweenParms().Ease(EaseType.EaseOutExpo).Prop("localScale", Vector3.one ));

			
			// StoreProduct listens for this event and disables its touch listener, so products
			// behind the popup cannot be touched.
			Settings.gameController.ThrowGameEvent(GameEvent.ShowStoreReward);
			// FadeDimmer
			FadeIn();
		
		} else {
			store.buyMode = false;
			// Snapping to full scale makes the shrink tween start from full size.
			this.transform.localScale = Vector3.one;
			HOTween.To(_transform, 0.337f, new TweenParms().Ease(EaseType.EaseInExpo).Prop("localScale", Vector3.zero ));			
			clickLock = false;
			// FadeDimmer
			FadeOut();
		}
	}

	public void PressButton(GameObject g) 
	{				
		clickTimerToLetPopUpDissapear = 1.0f;
		// Shrinks x and y to 0.8 and keeps z at 1, then calls UnPress with the button as the tween
		// parameter.
		Vector3 localScale = Vector3.one*0.8f;
		localScale.z = 1f;		
		HOTween.To(g.transform, 0.207f, new TweenParms().Ease(EaseType.EaseOutExpo).Prop("localScale", localScale)
			.OnComplete(UnPress, g));		
	}

	void UnPress(TweenEvent e) 
	{
		GameObject g = e.parms[0] as GameObject;
		// WasAbleToBuy performs the purchase as a side effect. After a successful purchase this
		// method does nothing more, so the button stays shrunk and the popup stays open.
		if(WasAbleToBuy(g) == false) {
			// UnShow receives false and hides the popup once the button is back at full size.
			HOTween.To(g.transform, 0.107f, new TweenParms().Ease(EaseType.EaseInExpo).Prop("localScale", Vector3.one).OnComplete(UnShow, false));		
			Settings.gameController.ThrowGameEvent(GameEvent.ShowStoreRewardEnded);
		}
	}
	
	void UnShow(TweenEvent e) {
		bool boolean = (bool) e.parms[0];
		ShowPopUp(boolean);
	}
	
	bool WasAbleToBuy(GameObject g) 
	{
		// No plays an error sound and returns false. Yes returns true only after buying, and plays
		// an error sound when the price cannot be afforded. Any other object returns false
		// silently.
		bool ret = false;	
		if(g == no) {
			SoundManager.Instance.PlaySoundAtPoint("GUI/Fel_1", 1f);
		} else if (g == yes) {
			if(store.CanProductBeAfforded(currentPrice)) {
				ret = true;
				store.BuyThisProduct(currentPrice, currentProductInBonusKatalog);
			} else { 
				SoundManager.Instance.PlaySoundAtPoint("GUI/Fel_2", 1f);
			}
		}
		return ret;
	}
	
	void SetAllRenderersInThisTo(GameObject g, bool boolean) 
	{
		foreach(Renderer renderer in g.GetComponentsInChildren<Renderer>()) {
			renderer.enabled = boolean;
		}
	}
	
	bool PopupIsHidden() 
	{
		// Unity's Vector3 equality is approximate, so a shrink tween that ends near zero still
		// counts as hidden.
		if(this.transform.localScale == Vector3.zero){
			return true;
		}
		return false;
	}

	protected override void OnBeganTouch(GenericTouch touch, int fingerId) 
	{
		RaycastHit hit;

		Ray ray = Camera.main.ScreenPointToRay(touch.position);

		// Only hits within 1000 units on the popup or its descendants reach ClickLogic.
		if (Physics.Raycast(ray, out hit, 1000)) 
		{
			if(hit.collider.transform.IsChildOf(this._transform)) {
				this.ClickLogic(hit);
			} else {
			
			}
		} else					
		{
			
		}			
	}


	// Se till att man inte kan klicka map men köpa -------------------------------------------------------------------
	void Update() {
		// Keeps counting down while the popup is hidden, so it stays negative until the next
		// PressButton.
		this.clickTimerToLetPopUpDissapear -= Time.deltaTime;		
	}
	/// <summary>
	/// A direct hit on a button and a hit on one of its children are handled alike.
	/// </summary>
	void ClickLogic(RaycastHit hit) {



		if(hit.collider.transform == this.no.transform) {
			// UnPress raises the reward-ended event once the button is back.
			if(clickTimerToLetPopUpDissapear < 0) {
				this.PressButton(this.no);
			}
		} else if(hit.collider.transform == this.yes.transform) {
			if(this.canBuy) {
				if(!this.clickLock && clickTimerToLetPopUpDissapear < 0) {
					this.PressButton(this.yes);
				}
				// The lock is set even when the cooldown blocked the press, so a Yes touch made
				// within a second of a press locks Yes until the popup hides.
				this.clickLock = true;
			}
		} else if(hit.collider.transform.IsChildOf(no.transform)) {
			if(clickTimerToLetPopUpDissapear < 0) {
				this.PressButton(this.no);
			}
		} else if(hit.collider.transform.IsChildOf(yes.transform)) {
			if(this.canBuy) {
				if(!this.clickLock && clickTimerToLetPopUpDissapear < 0) {
					this.PressButton(this.yes);	
				}
				this.clickLock = true;
			}						
		} else {			
		}
	}
	void SetToMaxHeightEndWidth(GameObject g) {
		float maxNonExistingMeasureForMyLogic = 7777.7f;
		float height = 0;
		float width = 0;

		float minX = maxNonExistingMeasureForMyLogic;
		float maxX = -maxNonExistingMeasureForMyLogic;
		float minY = maxNonExistingMeasureForMyLogic;
		float maxY = -maxNonExistingMeasureForMyLogic;
		// Uses world-space bounds of the current collider; without a BoxCollider the extremes stay
		// at ±7777.7 and an error is logged.
		if(g.GetComponent<BoxCollider>() != null) {
			minX = g.collider.bounds.min.x;
			maxX = g.collider.bounds.max.x;
			minY = g.collider.bounds.min.y;
			maxY = g.collider.bounds.max.y;
		} else {
			Debug.LogError("Collider was null on : " + g.name);
		}


		width = maxX - minX;
		height = maxY - minY;

		float scale = 1f;
		float heightScale = 1f;
		float widthScale = 1f;
		
		// For example, width 100 and height 50 give heightScale 3.8. Since 100 × 3.8 = 380 exceeds
		// 190, scale becomes 1.9 and the result is 190 by 95. With width 50 and height 100, 50 ×
		// 1.9 = 95 fits, so scale is 1.9.
		heightScale = maxHeightAndWidthOfObjects/height;
		
		if(maxHeightAndWidthOfObjects < (width * heightScale)) {
			scale = maxHeightAndWidthOfObjects/width;			
		} else {
			scale = heightScale;
		}		
		// The computed scale replaces localScale rather than multiplying it; z is fixed at 1.
		Vector3 s = new Vector3(scale, scale, 1);
		g.transform.localScale = s;		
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
