/*
 * Runs an in-game store: it fills five part containers with the current unowned product of each
 * type, loaded as prefabs, stripped of gameplay components, scaled and centred, with a price tag.
 * A StorePopup shows details unless buyMode is set. When BuyThisProduct is called, hearts are
 * deducted, the product is marked owned and a timed chain of coroutines and HOTween tweens runs.
 * The chain detaches and discards the price tag, shrinks the container, and plays a celebration
 * with a rotating two-colour circle, bounces and star bursts. The bought object then flies to a
 * navigator button, and after six seconds the emptied container is refilled with the next product.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class Store : MonoBehaviour {

	/// <summary>
	/// Runtime copies of the two circle materials; the fade-in coroutine reads their alpha as the
	/// target, so they must exist before any circle is made.
	/// </summary>
	Material circleMaterial1, circleMaterial2;
	
	public bool buyMode;

	/// <summary>
	/// Replaced by a fresh popup each time a purchase detaches the shown product, so later calls
	/// always reach the newest popup.
	/// </summary>
	StorePopup popUp;

	Transform navigatorButtons;

	bool started;
	/// <summary>
	/// Flipped on every star burst so consecutive bursts alternate the sound call's third argument
	/// between 1.2 and 1.
	/// </summary>
	bool				varannan		= false;
	protected string enginePath 	= "EngineScene/FinishedPrefabs/";
	protected string carPath		= "CarParts/";
	/// <summary>
	/// Upper bound, in world units, for a product's width and height inside a container; smaller
	/// products are never enlarged.
	/// </summary>
	float maxHeightAndWidthOfObjects = 59f;
	/// <summary>
	/// The popup is placed this far toward lower z than the store, so it sits in front of the
	/// containers.
	/// </summary>
	float zOffsetFrom_transform = 115f;
	
	void OnEnable(){
		// The flag skips the heart counter refresh on the first enable, before Start has run;
		// later re-enables refresh it.
		if(started)
			transform.parent.GetComponentInChildren<ZENVEFEN.Heartometer>().UpdateCounter();
		}
	
	
	void Start () {
		// The materials are loaded first because the containers and the celebration circle depend
		// on them; the navigator lookup only happens after the items are placed.
		circleMaterial1 = (Material)Instantiate( Resources.Load( "Store/Materials/CircleMaterial1"));
		circleMaterial2 = (Material)Instantiate( Resources.Load( "Store/Materials/CircleMaterial2"));
		CreatePopup();
		PlaceStoreItems();
		navigatorButtons = ZENVEFEN.Settings.navigatorMenu.transform.FindChild( "Icons");
		started = true;
	}
	
	
	/// <summary>
	/// Builds a flat disc of 60 triangle slices fanned around a centre at z 32; with the default
	/// radii of 1000 it covers a large area behind the bought item.
	/// </summary>
	GameObject CreateCircle( float radiusX = 1000, float radiusY = 1000){
		GameObject g = new GameObject("Circle");
		
		int points 		= 60;
		Vector3 center 	= new Vector3 (0,0,32f);
		List<Vector3> vecList = new List<Vector3>();
		List<GameObject> list = new List<GameObject>();
		
		//generate cicle
		for (int i=0; i<points; i++) {
		    // For i = 15, interpolated is 0.25 and the angle is π/2, so the point is (radiusX, 0);
		    // i = 0 gives (0, radiusY), so points go clockwise from the top.
		    float interpolated = i*1f/points;
		    float angle 	= interpolated * Mathf.PI * 2;
		    float x 		= Mathf.Sin (angle)*radiusX;
		    float y 		= Mathf.Cos (angle)*radiusY;
	 
		    Vector3 pos = new Vector3 (x,y,0) + center;
		    vecList.Add(pos);
		    
		}
		
		bool useFirstMaterial =  false;
		//Make objects
		for(int i = 0; i < vecList.Count; i ++){
			// Toggled before use, so slice 0 gets circleMaterial1, slice 1 circleMaterial2 and so
			// on; 60 is even, so the last and first slices also differ.
			useFirstMaterial = !useFirstMaterial;
			// The final slice closes the ring by joining the last point back to the first.
			if(i + 1 == vecList.Count){
				list.Add( CreatePolygonGameObject(vecList[i], vecList[0], center));
				
				} else {
					list.Add( CreatePolygonGameObject(vecList[i], vecList[i+1], center));
					
					}
			list[i].name = "pice" + i+1;
			if(useFirstMaterial){
				list[i].renderer.material = circleMaterial1;
				} else {list[i].renderer.material = circleMaterial2;}
		}
		
		//set to parrent
		foreach(GameObject circle in list){
			circle.transform.parent = g.transform;
			}
			
		return g;
		}
	
	/// <summary>
	/// One triangle with no meaningful UVs; all slices share zero UVs, so only the material's
	/// colour shows.
	/// </summary>
	GameObject CreatePolygonGameObject(Vector3 v1, Vector3 v2, Vector3 v3){
		GameObject g 	 	= new GameObject();
		MeshRenderer mr	 	= g.AddComponent<MeshRenderer>();
		MeshFilter meshFilter	= g.AddComponent<MeshFilter>();
		
		Mesh mesh = new Mesh();
		mesh.vertices = new Vector3[]{v1,v2,v3};
		mesh.triangles = new int[]{0,1,2};
		mesh.uv = new Vector2[]{new Vector2(0,0),new Vector2(0,0),new Vector2(0,0)};
		mesh.RecalculateNormals ();
		mesh.RecalculateBounds();
		meshFilter.mesh = mesh;
		
		return g;
		
	
		}
	
	void CreatePopup(){
		GameObject g = (GameObject)Instantiate(Resources.Load("Store/PopUp"));
		g.transform.parent = gameObject.transform;
		popUp = g.AddComponent<StorePopup>();
		// Only z is offset from the store; the popup is centred at x 0, y 0 in world space.
		popUp.transform.position = new Vector3(0f, 0f, gameObject.transform.position.z - zOffsetFrom_transform);
		}
	
	void PlaceStoreItems(){
		SetToCurrentProductState("Back");
		SetToCurrentProductState("Middle");
		SetToCurrentProductState("Front");
		SetToCurrentProductState("Wheel");
		SetToCurrentProductState("AddOn");
		
		}
	
	/// <summary>
	/// Replaces the container of the given type with a new random box and fills it when the
	/// database returns a product; an empty box is left when none remains.
	/// </summary>
	GameObject SetToCurrentProductState(string str){
	
		GameObject g = ChangeBoxCover(str);
		Product p = GetCurrentProductItem(str);
		
		if(p != null){
			SetupProductForContainer(g, p);
			}
		return g;
		}
	
	/// <summary>
	/// Looks up the container first by its original scene name, e.g. "Box4", and then by its type
	/// name. After the first swap the replacement carries the type name, e.g. "Wheel", so the
	/// second lookup finds it.
	/// </summary>
	GameObject ChangeBoxCover(string str){
		GameObject g = null;
		if(str.Contains("Back")){
			g = GetPartContainer("Box1", "Back");
		} else if(str.Contains("Middle")){
			g = GetPartContainer("Box2", "Middle");
		} else if(str.Contains("Front")){
			g = GetPartContainer("Box3", "Front");
		} else if(str.Contains("Wheel")){
			g = GetPartContainer("Box4", "Wheel");
		} else{
			g = GetPartContainer("Box5", "AddOn");
		}
		// Random.Range with integers excludes the upper bound, so one of the prefabs Store/Box1 to
		// Store/Box5 is picked.
		GameObject newobj = (GameObject)Instantiate(Resources.Load( "Store/Box" + Random.Range(1, 6)));
		newobj.transform.position = g.transform.position;
		newobj.name = str;
		newobj.transform.parent = g.transform.parent;
		// Unity's Destroy is deferred to the end of the frame; the new box has already taken the
		// old box's place and parent.
		Destroy(g);
		g = newobj;
		g.transform.FindChild("inside").gameObject.AddComponent<MeshCollider>();
		return g;
		}

	void UpdateCurrentContainer(GameObject gobj){
			// The container's name is its type name, set in ChangeBoxCover, so it serves as the
			// lookup key for both the box swap and the product query.
			GameObject g = ChangeBoxCover(gobj.name);
			Product p = GetCurrentProductItem(g.name);
			
			if(p != null){
				SetupProductForContainer(g, p);
				}
			 // Pops the refilled box in from zero scale to full size in 0.3 seconds.
			 g.transform.localScale = Vector3.zero;
			HOTween.To(g.transform, 0.3f, new TweenParms().Ease(EaseType.EaseOutBounce).Prop("localScale", Vector3.one));
		}
	
	
	/// <summary>
	/// The order matters: scripts are stripped before parenting, scale is set from the collider
	/// before centring, and the price tag is placed after centring because it uses the product's
	/// final z.
	/// </summary>
	void SetupProductForContainer(GameObject g, Product p){
		GameObject product = (GameObject)Instantiate(Resources.Load(GetLoadPath(p)));
		RemoveUnWantedScripts(product);
		product.transform.parent = g.transform;
		product.transform.localPosition = Vector3.zero;
		CalcSizeDependingOnCollider(product, p);
		product.AddComponent<StoreProduct>().SetStoreAndProduct(this, p);
		PositionInMiddleOfParent(product);
		SetPrisLappForProduct(product, p);
		// An existing ContainerUpdater on the box is reused, so at most one is added per box.
		ContainerUpdater updater = g.GetComponent<ContainerUpdater>();
		if(updater == null){
			updater = g.AddComponent<ContainerUpdater>();
			}
		updater.SetCurrentPrice(p.price);
		
		}
	
	/// <summary>
	/// Tag sits at the container's x and y, 20 units toward lower z than the product. It is then
	/// parented to the product, so it moves with it and RemovePriceTagProcedure can find it by its
	/// clone name.
	/// </summary>
	void SetPrisLappForProduct(GameObject g, Product p){
		GameObject prisLapp = (GameObject)Instantiate(Resources.Load("Store/Prislapp"));
		prisLapp.transform.position = g.transform.parent.position;
		prisLapp.transform.parent = g.transform.parent;
		prisLapp.transform.position = new Vector3(g.transform.parent.position.x, g.transform.parent.position.y, g.transform.position.z - 20);
		
		TextMesh textMesh = prisLapp.GetComponentInChildren<TextMesh>();
		textMesh.text = "" + p.price;
		prisLapp.transform.parent = g.transform;
		}
	
	
	
	/// <summary>
	/// GetComponentsInChildren includes the store object itself. The primary name is tried across
	/// the whole hierarchy before the secondary one, and null is returned when neither matches.
	/// </summary>
	GameObject GetPartContainer(string partContainerName, string secondaryName){
		GameObject g = null;
		
		foreach(Transform t in gameObject.GetComponentsInChildren<Transform>()){
			if(partContainerName.Equals(t.name)){
				g = t.gameObject;
				break;
				}
			}
		if(g == null){
			foreach(Transform t in gameObject.GetComponentsInChildren<Transform>()){
				if(secondaryName.Equals(t.name)){
					g = t.gameObject;
					break;
					}
				}
			}
		
		return g;
		}
	
	
	Product GetCurrentProductItem(string str){
		return Database.bonusKatalogData.GetCurrentUnOwnedProductByType(str);
		}
	
	
	
	/// <summary>
	/// Requests are ignored entirely while buyMode is true; a null object means the popup is shown
	/// or hidden without product details.
	/// </summary>
	public void ShowPopUp(bool boolean, int price, GameObject g, Product product){
		if(!buyMode){
			if(g != null){
				popUp.ShowPopUp(boolean, price, g, product);
				} else {
					popUp.ShowPopUp(boolean);
					}
			}
		}
	
	/// <summary>
	/// The hearts are subtracted without a check here; CanProductBeAfforded exists for callers to
	/// check first.
	/// </summary>
	public void BuyThisProduct(int priceOfProduct, GameObject g){
		if(g != null){
			popUp.FadeOut();
			// g is the product and its parent is the container. Captured before the container is
			// scaled away, but the delayed refill does not use it.
			Vector3 originalPosition = g.transform.parent.position;
			Database.bonusKatalogData.SetHearts(Database.bonusKatalogData.GetHearts() - priceOfProduct);
			transform.parent.GetComponentInChildren<ZENVEFEN.Heartometer>().UpdateCounter();
			
			Database.bonusKatalogData.SetItemToOwned(g.GetComponent<StoreProduct>().product);
			ZENVEFEN.Settings.gameController.ThrowGameEvent(GameEvent.UpdateInventoryItems);

			// Staged timeline: the dialog fades in 0.5 s, the tag starts falling at 0.3 s, the
			// container shrinks over 0.3 s and the product is destroyed at 0.31 s. The container
			// is refilled at 6 s.
			RemoveDialogBoxProceure(0.5f);
			StartCoroutine(RemovePriceTagProcedure(g, 0.7f, 0.30f));
			RemovePackageContainerProcedure(g, g.transform.parent.gameObject, 0.30f);
			StartCoroutine(WaitforDurrationThenUpdateContainer(g.transform.parent.gameObject, 6f, originalPosition));
			}
		}
	
	void RemoveDialogBoxProceure(float durration){
		GameObject justBoughtObj = popUp.GetCurrentProductGameObject();
		
		if(justBoughtObj != null){
			
			// Detaching keeps the shown product alive while its popup fades; a new popup is then
			// created so the store stays usable.
			justBoughtObj.transform.parent = null;
			popUp.HideFading(durration);
			StartCoroutine(CreateRaysAndEnlargeThemRotatinglyAfterSomeTime(justBoughtObj, durration));
			CreatePopup();
			}
		
		}
	
	/// <summary>
	/// Moves the bought object to 10 units past the camera's z, then slides it to y 0 over the
	/// delay. After that the rays circle appears 10 units further back and the rotation, bounce and
	/// closing steps run in parallel.
	/// </summary>
	IEnumerator CreateRaysAndEnlargeThemRotatinglyAfterSomeTime(GameObject objectBought, float delay){
		List<GameObject> garbageObjects = new List<GameObject>();
	
		// Collected so EndYouBoughtItemFestivities can shrink and destroy everything created for
		// the celebration; index 0 is the item, index 1 the rays.
		garbageObjects.Add( objectBought );
		
		Vector3 newPositionInfrontOfCammera = objectBought.transform.position;
		newPositionInfrontOfCammera.z = Camera.main.transform.position.z + 10;
		
		objectBought.transform.position = newPositionInfrontOfCammera;
		newPositionInfrontOfCammera.y = 0;
		HOTween.To(objectBought.transform, delay, new TweenParms().Ease(EaseType.EaseOutSine).Prop("position", newPositionInfrontOfCammera));
		yield return new WaitForSeconds(delay);
		newPositionInfrontOfCammera.z = newPositionInfrontOfCammera.z + 10;
		
		GameObject rays 		    = CreateCircle();
		garbageObjects.Add( rays );
		
		rays.transform.position = newPositionInfrontOfCammera;
		
		ScaleUpAndFadeIn(rays);
		
		
		StartCoroutine(RotateObject(rays));
		StartCoroutine(BounceObject(objectBought));
		StartCoroutine(EndYouBoughtItemFestivities(garbageObjects, 3.8f, rays));
		
	}
	

	/// <summary>
	/// The original scale is captured before zeroing, so the tween restores it over 1.337 s while
	/// each renderer's alpha rises over the same time.
	/// </summary>
	void ScaleUpAndFadeIn(GameObject g){
		Vector3 scale= g.transform.localScale;
		g.transform.localScale = Vector3.zero;
		HOTween.To(g.transform, 1.337f, new TweenParms().Ease(EaseType.EaseOutExpo).Prop("localScale",scale));
		foreach(Renderer r in g.GetComponentsInChildren<Renderer>()){
			StartCoroutine(FadeInColorsInDurration(r, 1.337f));
			}
		}
	
	void ScaleDownAndFadeOut(GameObject g){
		foreach(Renderer r in g.GetComponentsInChildren<Renderer>()){
			StartCoroutine(FadeOutColorsInDurration(r, 0.5f));
			}
		}

	/// <summary>
	/// The per-frame step is fixed once from the current smoothed frame time. At about 0.0167 s per
	/// frame and 1.337 s, it is about 0.0125, so alpha rises from 0 to 1 in about 80 frames.
	/// </summary>
	IEnumerator FadeInColorsInDurration(Renderer r, float durration){
		
		float strenght = Time.smoothDeltaTime/durration;
		Color startColor = r.material.color;
		startColor.a = 0f;
		r.material.SetColor("_Color", startColor);
		
		Material targetMaterial = null;
		// Each slice was given one of the two instanced materials. Its per-renderer copy keeps
		// that name as a prefix, so the match shows which alpha to climb to; anything else targets
		// circleMaterial2.
		if(r.material.name.Contains(circleMaterial1.name)){
			targetMaterial = circleMaterial1;
			} else {
				targetMaterial = circleMaterial2;
				}
		
		while(r.material.color.a < targetMaterial.color.a){
			Color current = r.material.color;
			
			// Clamps the last step so alpha lands exactly on the target and the loop ends.
			if(current.a + strenght > targetMaterial.color.a){
				current.a = targetMaterial.color.a;
				} else {
			
					current.a += strenght;
					}
			
			r.material.SetColor("_Color", current);
			
			yield return null;
			}
		
		}
	
	IEnumerator FadeOutColorsInDurration(Renderer r, float durration){
		
		float strenght = Time.smoothDeltaTime/durration;
		Color startColor = r.material.color;
		startColor.a = 1f;
		r.material.SetColor("_Color", startColor);
		
		
		// The null check ends the fade if the renderer's object is destroyed first, which the
		// 0.777 s destroy in the closing step can cause.
		while(r != null && r.material.color.a > 0f){
			Color current = r.material.color;
			
			if(current.a - strenght < 0){
				current.a = 0f;
				} else {
			
					current.a -= strenght;
					}
			
			r.material.SetColor("_Color", current);
			
			yield return null;
			}
		
		}


	/// <summary>
	/// Checks run in order and later matches overwrite earlier ones. A name containing both "Wheel"
	/// and "AddOn" gets Button2, and a name matching none returns null.
	/// </summary>
	Transform GetButtonFromNavigatorMenueDependingOnNameOfObject(string gString){
		Transform button = null;
		if(	(gString.Contains("Back") && gString.Contains("Group") )|| (gString.Contains("Front") && gString.Contains("Group") ) || (gString.Contains("Middle") && gString.Contains("Group")) ){
			button = navigatorButtons.FindChild( "Button3" );
			}

		if(gString.Contains("AddOn")){
			button = navigatorButtons.FindChild( "Button4" );
			}
		
		if(gString.Contains("Wheel")){
			button = navigatorButtons.FindChild( "Button2" );
			}

		return button;
		}
	
	/// <summary>
	/// Passed g is the rays circle: it only fades out. Every other collected object shrinks over
	/// 0.777 s and, if a navigator button matches its name, flies to that button at its own z.
	/// Everything is destroyed after 0.777 s.
	/// </summary>
	IEnumerator EndYouBoughtItemFestivities(List<GameObject> garbageObjects, float delay, GameObject g){
		 yield return new WaitForSeconds(delay);
		
		ScaleDownAndFadeOut(g);
		foreach(GameObject garbageObj in garbageObjects){
			if(garbageObj != g){
				HOTween.To(garbageObj.transform, 0.777f, new TweenParms().Ease(EaseType.EaseOutSine).Prop("localScale", Vector3.zero));
				Transform buttonTransform = GetButtonFromNavigatorMenueDependingOnNameOfObject(garbageObj.name);
				
				if(buttonTransform != null){
					Vector3 pos = buttonTransform.position;
					pos.z = garbageObj.transform.position.z;
					HOTween.To(garbageObj.transform, 0.777f, new TweenParms().Ease(EaseType.EaseOutSine).Prop("position", pos));
					}
				}
			Destroy(garbageObj, 0.777f);
			}

		// buyMode is cleared only after the destroy delay, while the reward-ended event is thrown
		// immediately.
		StartCoroutine(WaitThenSetBuyMode(0.777f, false));
		ZENVEFEN.Settings.gameController.ThrowGameEvent(GameEvent.ShowStoreRewardEnded);
		}
		
    IEnumerator WaitThenSetBuyMode(float delay, bool boolean){
		yield return new WaitForSeconds(delay);
		buyMode = boolean;
		}
	
	void StarBurstHere(Vector3 pos){
		GameObject g 		= (GameObject)Instantiate(Resources.Load( "Store/StarBurst"));
		g.transform.position 	= pos;
		
		g.particleSystem.Play();
		if(varannan){
			SoundManager.Instance.PlaySound ("Allmant/Tada", false, 1.2f); 		
			} else  {
				SoundManager.Instance.PlaySound ("Allmant/Tada", false, 1f); 
				}
		varannan = !varannan;
		// The particle object is removed after 3 seconds whether or not playback has finished.
		Destroy( g, 3);
		}
	
	/// <summary>
	/// Scales x and y up to twice the original while keeping z at 1, then hands off to BounceDown
	/// with a bounce count of 0.
	/// </summary>
	IEnumerator BounceObject(GameObject g, float delay = 0f){
		Vector3 originalScale 	= g.transform.localScale;
		Vector3 bounceScale   	= originalScale * 2;
		bounceScale.z 			= 1;
		int bounces 		  	= 0;
		
		yield return new WaitForSeconds(delay);
		
		Vector3 starP = g.transform.position;
		starP.z ++;
		StarBurstHere(starP);
		HOTween.To(g.transform, 1.337f, new TweenParms().Ease(EaseType.EaseOutElastic).Prop("localScale",bounceScale)
	                      	.OnComplete( BounceDown, g, bounces, originalScale));
		}
	
	/// <summary>
	/// With bounces 0 it bounces once more with count 1; with count 1 the chain stops. That gives
	/// two bounces and two star bursts in all, each 1.337 s up and 0.877 s down.
	/// </summary>
	void BounceUpContinue(TweenEvent e){
		GameObject g 		 	= (GameObject) e.parms[0];
		int bounces 	 	 	= (int) e.parms[1];
		Vector3 originalScale   = (Vector3) e.parms[2];
		Vector3 bounceScale   	= originalScale * 2;
		bounceScale.z 			= 1;
		
		if(bounces < 1){
			Vector3 starP = g.transform.position;
			starP.z ++;
			StarBurstHere(starP);
			HOTween.To(g.transform, 1.337f, new TweenParms().Ease(EaseType.EaseOutElastic).Prop("localScale", bounceScale)
			          .OnComplete( BounceDown, g, bounces + 1, originalScale));
			}
		}
	
	/// <summary>
	/// Returns to the original scale and then asks BounceUpContinue whether to bounce again,
	/// passing the count unchanged.
	/// </summary>
	void BounceDown(TweenEvent e){
		GameObject g 		 	= (GameObject) e.parms[0];
		int bounces 	 	 	= (int) e.parms[1];
		Vector3 originalScale   = (Vector3) e.parms[2];
		
		HOTween.To(g.transform, 0.877f, new TweenParms().Ease(EaseType.EaseInSine).Prop("localScale",originalScale)
					 .OnComplete( BounceUpContinue, g, bounces, originalScale));
		}
	
	IEnumerator RotateObject(GameObject g){
		// Spins about z at 10 degrees per second until the object is destroyed, which ends the
		// coroutine.
		while(g != null){
			g.transform.Rotate( new Vector3(0, 0, Time.smoothDeltaTime * 10));
			yield return null;
			}
		}
	
	
	IEnumerator WaitforDurrationThenUpdateContainer(GameObject gParent, float durration, Vector3 originalPosition){
		
		yield return new WaitForSeconds(durration);
		// gParent is the emptied container; refilling swaps it for a fresh box and the next
		// unowned product of its type.
		UpdateCurrentContainer(gParent);
	
		}

	/// <summary>
	/// Shrinks the container to zero over the duration and destroys the product 0.01 s later; the
	/// container object stays for the later refill to replace.
	/// </summary>
	void RemovePackageContainerProcedure(GameObject g, GameObject gParent, float durration){
		Vector3 containerGoDownPosition = gParent.transform.position;
		
		gParent.transform.position = containerGoDownPosition;
		containerGoDownPosition.y -= 277f;
		
		containerGoDownPosition.x = containerGoDownPosition.x + UnityEngine.Random.Range(-100, 100);
		HOTween.To(gParent.transform, durration, new TweenParms().Ease(EaseType.EaseInBack).Prop("localScale", Vector3.zero));
		Destroy(g, durration + 0.01f);
		}
	
	/// <summary>
	/// Only the last child named "Prislapp(Clone)" is kept. It is unparented before the wait
	/// because the product, its parent, is destroyed at 0.31 s, before the tag starts falling after
	/// 0.30 s.
	/// </summary>
	IEnumerator RemovePriceTagProcedure(GameObject g, float durration, float delay){
		GameObject prislapp = null;
		foreach(Transform t in g.GetComponentsInChildren<Transform>()){
			if(t.name == "Prislapp(Clone)"){
				prislapp = t.gameObject;
				}
			}
		prislapp.transform.parent = null;
		yield return new WaitForSeconds(delay);
		// Integer Range(1, 3) yields 1 or 2, so the tag spins either way with equal odds while
		// dropping 177.7 units.
		if(UnityEngine.Random.Range(1, 3) == 2){
			HOTween.To(prislapp.transform, durration, new TweenParms().Ease(EaseType.EaseInCubic).Prop("rotation", new Vector3(0, 0, 180)));
			} else {
				HOTween.To(prislapp.transform, durration, new TweenParms().Ease(EaseType.EaseInCubic).Prop("rotation", new Vector3(0, 0, -180)));
				}
		Vector3 newPositionVector = prislapp.transform.position;
		newPositionVector.y -= 177.7f;
		HOTween.To(prislapp.transform, durration, new TweenParms().Ease(EaseType.EaseInCubic).Prop("position", newPositionVector));
		Destroy(prislapp, durration + 0.01f);
		}
	
	public bool CanProductBeAfforded(int price){
		// Affordable when the balance would not go negative, so 5 hearts and a price of 5 gives 0
		// and returns true.
		if(Database.bonusKatalogData.GetHearts() - price >= 0){
			return true;
			} else {
				return false;
				}
		}
	
	/// <summary>
	/// Builds a fresh stripped instance of the product held by oldG and returns it together with
	/// oldG in that order.
	/// </summary>
	public GameObject[] CreateProductFromName(GameObject oldG, bool isCarPart, int price){
	
		GameObject newObj;
		Product p = oldG.GetComponent<StoreProduct>().product;
		string loadPath = GetLoadPath(p);
		newObj = (GameObject)Instantiate(Resources.Load(loadPath));
		RemoveUnWantedScripts(newObj);
		return new GameObject[] { newObj, oldG };
		}

	/// <summary>
	/// The first matching keyword wins, in the order Back, Middle, Front, AddOn, Wheel, ENGINE,
	/// FAN. "WheelA" maps to "CarParts/Wheels/WheelA" and "FAN1" maps to
	/// "EngineScene/FinishedPrefabs/FAN1".
	/// </summary>
	string GetLoadPath(Product product){
		string mPath = string.Empty;

		bool engine = false;
		if(product.prefabPartName.Contains("Back")){
				mPath = "Backs";
				} else if(product.prefabPartName.Contains("Middle")){
					mPath = "Middles";
					} else if(product.prefabPartName.Contains("Front")){
						mPath = "Fronts";
						} else if(product.prefabPartName.Contains("AddOn")){
							mPath = "AddOns";
							} else if(product.prefabPartName.Contains("Wheel")){
								mPath = "Wheels";
								} else if(product.prefabPartName.Contains("ENGINE")){
									engine = true;
									mPath = string.Empty;
									} else if(product.prefabPartName.Contains("FAN")){
										engine = true;
										mPath = string.Empty;
										} else {
											// After the error, the else branch below still builds
											// a path, e.g. "CarParts//Other".
											Debug.LogError("I cant handle parts like :" + product.prefabPartName + " yet!");
											}
		if(engine){
			mPath = enginePath + product.prefabPartName;
			} else {
				mPath = carPath + mPath + "/" + product.prefabPartName;
				}
		
		return mPath;
		}
	
	/// <summary>
	/// Finds the vertical middle of the container's own renderers, skipping the product's
	/// renderers, and places the product there at the container's x and 20.5 units toward lower z.
	/// </summary>
	void PositionInMiddleOfParent(GameObject g){
		
		GameObject parent 	   = g.transform.parent.gameObject;
		// Sentinels mean that with no other renderers the result is 7777.7 + (-15555.4 × 0.5) = 0,
		// so the product lands at y 0.
		float min 	= 7777.7f;
		float max 	= -7777.7f;
		
		foreach(Renderer r in parent.GetComponentsInChildren<Renderer>()){
			if(!r.transform.IsChildOf(g.transform)){
				if(r.bounds.max.y > max){
					max = r.bounds.max.y;
				}
				if(r.bounds.min.y < min){
					min = r.bounds.min.y;
				}
			}
		}
		float middle = min + ((max - min) * 0.5f);
		
		g.transform.position = new Vector3(parent.transform.position.x, middle, parent.transform.position.z - 20.5f);
		}
	
	/// <summary>
	/// Ensures a BoxCollider, using a 150 × 150 × 1 box when the collider is missing or of another
	/// type. It then scales x and y uniformly so the larger side fits within
	/// maxHeightAndWidthOfObjects.
	/// </summary>
	void CalcSizeDependingOnCollider(GameObject g, Product product){
		
		float sentinel 	= 7777.7f;
		float yValue	= 0f;
		float xValue	= 0f;
		float xPlacement= sentinel;
		float xPlacement2= -sentinel;
		float yPlacement = sentinel;
		float yPlacement2 = -sentinel;
		
		if(g.GetComponent<BoxCollider>() != null){
			xPlacement = g.collider.bounds.min.x;
			xPlacement2 = g.collider.bounds.max.x;
			yPlacement = g.collider.bounds.min.y;
			yPlacement2 = g.collider.bounds.max.y;
			} else if(g.GetComponent<Collider>() == null){
				BoxCollider box =  g.AddComponent<BoxCollider>();
				box.size = new Vector3(150f, 150f, 1f);
				} else {
					// Destroyed at once, so g.collider below is the new box.
					DestroyImmediate(g.GetComponent<Collider>());
					BoxCollider box =  g.AddComponent<BoxCollider>();
					box.size = new Vector3(150f, 150f, 1f);
					}
		xPlacement = g.collider.bounds.min.x;
		xPlacement2 = g.collider.bounds.max.x;
		yPlacement = g.collider.bounds.min.y;
		yPlacement2 = g.collider.bounds.max.y;
		
		xValue = xPlacement2 - xPlacement;
		
		yValue = yPlacement2 - yPlacement;
	
		float maxScale = 1;
		float maxHorizontal = 1;
		float maxVertical = 1;
		
		// Example: a 150-wide box gives 59 / 150 ≈ 0.393. A side of 59 or less leaves its factor
		// at 1, and the smaller of the two factors is used so both sides fit.
		if(xValue > maxHeightAndWidthOfObjects){
			maxHorizontal = maxHeightAndWidthOfObjects / xValue;
			}
		
		if(yValue > maxHeightAndWidthOfObjects){
			maxVertical = maxHeightAndWidthOfObjects / yValue;
			}
		
		if(maxVertical < maxHorizontal){
			maxScale = maxVertical;
			} else { 
				maxScale = maxHorizontal;
				}
		
		// The scale is assigned absolutely, replacing the prefab's own local x and y scale; z is
		// always reset to 1.
		Vector3 scale = new Vector3(maxScale, maxScale, 1f);
		g.transform.localScale = scale;
		}
	
	/// <summary>
	/// Removes gameplay components so the store copy is only for display. Wheels go through
	/// RemoveWheelScripts, which also swaps their collider.
	/// </summary>
	void RemoveUnWantedScripts(GameObject g){
		if(g.GetComponent<ZENVEFEN.CarPart>()){
			DestroyImmediate( g.GetComponent<ZENVEFEN.CarPart>() );
			}
		if(g.GetComponent<CarAddOn>()){
			DestroyImmediate( g.GetComponent<CarAddOn>() );
			}
		if(g.GetComponent<ZENVEFEN.Wheel>()){
			RemoveWheelScripts(g);
			}
		
		if(g.GetComponent<DragDropper>()){
			Destroy( g.GetComponent<DragDropper>() );
			}
		}
	
	/// <summary>
	/// Replaces the first sphere collider found in the hierarchy with a 150 × 150 × 1 box on the
	/// same object, reusing an existing box there. It then removes "Rubber" children whose names
	/// contain any digit from 2 to 6 and finally the Wheel component itself.
	/// </summary>
	void RemoveWheelScripts(GameObject g){
		SphereCollider sphereCol = g.GetComponentInChildren<SphereCollider>();
		GameObject child = sphereCol.gameObject;
		DestroyImmediate(sphereCol);
		BoxCollider boxCol;
		if(child.GetComponent<BoxCollider>() != null){
			boxCol = child.GetComponent<BoxCollider>();
			} else {
		       boxCol = child.AddComponent<BoxCollider>();
				}
		boxCol.size = new Vector3(150f, 150f, 1f);
		
		foreach(Transform t in g.GetComponentsInChildren<Transform>()){
			if(t.name.Contains("Rubber")){
				// The concatenations produce the strings "2" to "6", so "Rubber3" is removed while
				// "Rubber1" stays.
				if(t.name.Contains(2 + "") || t.name.Contains(3 + "") || t.name.Contains(4 + "")|| t.name.Contains(5+"")|| t.name.Contains(6+"")){
					Destroy(t.gameObject);
					}
				}
			}
		DestroyImmediate( g.GetComponent<ZENVEFEN.Wheel>() );
		}
	}
