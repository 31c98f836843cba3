/*
 * Shows a two-page catalog of products from Database.bonusKatalogData, lets the player page
 * through it two pages at a time, and spends hearts to buy items. CreateBonusKatalog instantiates
 * the prefab and stores where the book should grow from. Start then reads the product array, sets
 * up the pop-up and arrows, builds the first spread, and runs a chain of tweens: the book, then
 * its background, then the back button. Each spread rebuild destroys the previous product objects,
 * loads each prefab or silhouette through GetLoadPath, strips gameplay components, grays
 * unaffordable ones, fits them into a 100-unit cell and adds a price tag. CloseBook runs the
 * tweens in reverse and ends by destroying the back button and the catalog itself.
 */
using UnityEngine;
using Holoville.HOTween;
using System.Collections.Generic;
using ZENVEFEN;

public class BonusKatalog : MonoBehaviour {
	
	private Transform _transform;
	private GameObject _gameObject;
	private GameObject _background;
	private GameObject _backButton;
	/// <summary>
	/// Set by SetStartLerpPosition before Start runs; SetupBookInitialState snaps the book here so
	/// the opening tween starts from this point.
	/// </summary>
	private Vector3 startLerpPosition;
	private BonusKatalogPopUp popUp;
	
	/// <summary>
	/// Index of the left page of the shown spread; the right page is currentPage + 1. It starts at
	/// 0 and only moves in steps of 2, so it is always even. Page n holds product indices n*15
	/// through n*15+14.
	/// </summary>
	private int currentPage = 0;
	
	private GameObject leftArrow;
	private GameObject rightArrow;
	/// <summary>
	/// Instances on the current spread. This component owns them: each rebuild destroys the old
	/// ones and starts a fresh list.
	/// </summary>
	private List<GameObject> products;
	
	/// <summary>
	/// Fetched once in Start. Every page layout and every index-based helper reads from this array.
	/// </summary>
	private Product[] productMatrix;
	
	/// <summary>
	/// Resource folder prefixes that GetLoadPath joins with a part folder and name. Available
	/// products load from carPath or enginePath; unavailable ones load from the silhouette folders.
	/// </summary>
	protected string				carSilhuettePath    = "BonusKatalog/CarParts/Silhuettes/";
	protected string				enginePath			= "EngineScene/FinishedPrefabs/";
	protected string				engineSilhuettePath = "EngineScene/Silhuettes/";
	protected string				carPath				= "CarParts/";
	
	/// <summary>
	/// Layout constants in world units. The pop-up sits 20 units nearer the camera on z than the
	/// book. Rows start at y 295 and step down 100*1.2 = 120. Columns are 130 apart around x -210
	/// on the left page and x 230 on the right.
	/// </summary>
	private float zOffsetFrom_transform = 20;
	private float maxHeightAndWidthOfObjects = 100;
	private float top = 295;
	private float middleOfLeftSide = -210;
	private float middleOfRightSide = 230;
	private float xPadding = 130;
	private float yPadding = 1.2f;
	/// <summary>
	/// Local z of a price tag inside its product, applied after parenting.
	/// </summary>
	private float prisLappLocalPositionZ = -2;
	
	/// <summary>
	/// The order here matters. productMatrix must be filled before any page is built, and popUp
	/// must exist before SetupBookInitialState hides its renderers.
	/// </summary>
	void Start () {
		_transform = transform;
		_gameObject = gameObject;
		// Strips the suffix Instantiate adds, so the object's name matches its prefab's.
		_gameObject.name = _gameObject.name.Replace("(Clone)", string.Empty);
		_background = _transform.FindChild("Background").gameObject;
		
		SetPriceMatrix();
		
		GameObject g = _transform.FindChild("PopUp").gameObject;
		popUp = g.AddComponent<BonusKatalogPopUp>();
		// Keeps the pop-up's x and y and moves it 20 units in front of the book on z.
		popUp.transform.position = new Vector3(popUp.transform.position.x,popUp.transform.position.y,_transform.position.z-zOffsetFrom_transform);
		
		leftArrow = GetGameObjectCalled("ArrowLeft");
		rightArrow = GetGameObjectCalled("ArrowRight");
		leftArrow.AddComponent<BonusKatalogPageArrow>().SetupArrow(this);
		rightArrow.AddComponent<BonusKatalogPageArrow>().SetupArrow(this);
		SetupBookInitialState();
		StartShowBookRoutines();
	}
	
	public int GetCurrentPage(){
		return currentPage;
	}
	
	public int GetProductMatrixLength(){
		return productMatrix.Length;
	}
	
	/// <summary>
	/// Searches this object and its descendants. It returns the last match in hierarchy order, or
	/// null when nothing has that name.
	/// </summary>
	private GameObject GetGameObjectCalled(string name){
		GameObject returnObject = null;
		foreach(Transform child in _gameObject.GetComponentsInChildren<Transform>()){
			if(child.name.Equals(name)){
				returnObject = child.gameObject;
			}
		}
		return returnObject;
	}
	
	/// <summary>
	/// Adds a MeshCollider to every object in g's hierarchy that has a Renderer.
	/// </summary>
	private void AddCollidersForThis(GameObject g){
		foreach(Transform t in g.GetComponentsInChildren<Transform>()){
			if(t.gameObject.GetComponent<Renderer>()!= null){
				t.gameObject.AddComponent<MeshCollider>();
			}
		}
	}
	
	/// <summary>
	/// The left arrow is hidden on the first spread. The right arrow is hidden when the next spread
	/// would start at or past the end. For example, with 40 products: page 0 gives 30 &gt;= 40,
	/// false, so it is shown; page 2 gives 60 &gt;= 40, so it is hidden.
	/// </summary>
	public void RequestRendering(){
		if(currentPage <= 0){
			leftArrow.GetComponent<BonusKatalogPageArrow>().SetRendererAndCollidersTo(false);
		}else{
			leftArrow.GetComponent<BonusKatalogPageArrow>().SetRendererAndCollidersTo(true);
		}
		
		if(((currentPage + 2) * 15) >= GetProductMatrixLength()){
			rightArrow.GetComponent<BonusKatalogPageArrow>().SetRendererAndCollidersTo(false);
		}else{
			rightArrow.GetComponent<BonusKatalogPageArrow>().SetRendererAndCollidersTo(true);
		}
	}
	
	/// <summary>
	/// The spread is built and parented while the book still has its prefab scale. Scale is set to
	/// zero only afterwards, ready for the grow tween in StartShowBookRoutines.
	/// </summary>
	private void SetupBookInitialState(){
		// Hides every renderer under the pop-up until it is asked to show.
		SetAllRenderersInThisTo(popUp.gameObject,false);
		CreateProductPages(currentPage,currentPage+1);
		_transform.position = startLerpPosition;
		_transform.localScale = Vector3.zero;
	}
	
	/// <summary>
	/// The guard keeps currentPage at 0 or above. From page 2 it moves to 0; from 0 it returns
	/// without rebuilding.
	/// </summary>
	public void StepLeftThroughPages(){
		if(currentPage-2 < 0){
			return;
		}
		currentPage -=2;
		CreateProductPages(currentPage,currentPage+1);
	}
	
	public void StepRightThroughPages(){
		// Returns without changing anything when no product lies past this spread.
		if(GetProductMatrixLength() <= (currentPage + 2) * 15){
			return;
		}
		// Example with 40 products: from page 0, 40 <= 30 is false, so the spread moves to pages 2
		// and 3. Page 2 shows products 30–39, and page 3 stays empty.
		currentPage +=2;
		CreateProductPages(currentPage,currentPage+1);
	}
	
	private void SetAllRenderersInThisTo(GameObject g){
		
	}
	
	/// <summary>
	/// The left page is always laid out at the left-side x centre and the right page at the
	/// right-side one.
	/// </summary>
	private void CreateProductPages(int page1, int page2){
		EmptyOldProducts();
		
		products = new List<GameObject>();
		CreateProductPage(page1,true);
		CreateProductPage(page2,false);
		
	}
	
	/// <summary>
	/// Destroy takes effect at the end of the frame, so the old objects still exist while the new
	/// spread is being built.
	/// </summary>
	private void EmptyOldProducts(){
		if(products != null){
			foreach(GameObject g in products){
				UnityEngine.Object.Destroy(g);
			}
		}
	}
	
	private void SetPriceMatrix(){
		productMatrix = Database.bonusKatalogData.GetCurrentProductData();
	}
	
	/// <summary>
	/// True when hearts would not go below zero. For example, 10 hearts and a price of 10 gives 0
	/// &gt;= 0, so the product is affordable.
	/// </summary>
	public bool CanProductBeAfforded(int price){

		if(Database.bonusKatalogData.GetHearts() - price >= 0){
			return true;
		}
		else{
			return false;
		}
	}
	
	/// <summary>
	/// Subtracts the price without checking it, so the caller must make sure hearts are at least
	/// the price. The owned flag is set through the product index held by the BonusProduct on g.
	/// </summary>
	public void BuyThisProduct(int priceOfProduct,GameObject g){
		Database.bonusKatalogData.SetHearts(Database.bonusKatalogData.GetHearts() - priceOfProduct);
		Database.bonusKatalogData.SetItemToOwned(g.GetComponent<BonusProduct>().GetProductIndex());
		SetThisObjectToOwned(g);
		Settings.gameController.ThrowGameEvent(GameEvent.UpdateInventoryItems);
		//reset progress and add next
		Database.bonusKatalogData.SetUnlockedCount(Database.bonusKatalogData.GetUnlockedItemCount()+1);
		// Every third purchase triggers UnlockNext and resets the counter. For example, a count of
		// 2 becomes 3, UnlockNext runs, the count returns to 0 and the current spread is rebuilt.
		if(Database.bonusKatalogData.GetUnlockedItemCount() == 3){
			Database.bonusKatalogData.UnlockNext();
			Database.bonusKatalogData.SetUnlockedCount(0);
			CreateProductPages(currentPage,currentPage+1);
		}
	}
	
	private void SetThisObjectToOwned(GameObject g){
		g.GetComponent<BonusProduct>().SetToOwned();
	}
	
	private int GetProductIndexForThis(BonusProduct bp){
		return bp.GetProductIndex();
	}
	
	/// <summary>
	/// The first keyword found wins, checked in this order: Back, Middle, Front, AddOn, Wheel,
	/// ENGINE, FAN. Contains is case-sensitive. For "Wheel3", an available product gives
	/// "CarParts/Wheels/Wheel3" and an unavailable one gives
	/// "BonusKatalog/CarParts/Silhuettes/Wheels/Wheel3". For "ENGINE2", the available path is
	/// "EngineScene/FinishedPrefabs/ENGINE2". A name that matches nothing logs an error and leaves
	/// an empty folder part, giving "CarParts//name".
	/// </summary>
	private string GetLoadPath(Product product){
		string loadPath = string.Empty;
		bool ignoreCarPath = false;
		if(product.prefabPartName.Contains("Back")){
			loadPath = "Backs";	
		}
		else if(product.prefabPartName.Contains("Middle")){
			loadPath = "Middles";	
		}
		else if(product.prefabPartName.Contains("Front")){
			loadPath = "Fronts";
		}
		else if(product.prefabPartName.Contains("AddOn")){
			loadPath = "AddOns";
		}
		else if(product.prefabPartName.Contains("Wheel")){
			loadPath = "Wheels";
		}
		else if(product.prefabPartName.Contains("ENGINE")){
			ignoreCarPath = true;
			loadPath = string.Empty;
		}
		else if(product.prefabPartName.Contains("FAN")){
			ignoreCarPath = true;
			loadPath = string.Empty;
		}
		else{
			Debug.LogError("I cant handle parts like :" + product.prefabPartName + " yet!");
		}
		
		if(product.available){
			if(ignoreCarPath){
				loadPath = enginePath + product.prefabPartName;
			}
			else{
				loadPath = carPath + loadPath + "/" + product.prefabPartName;
			}
		}
		else{
			if(ignoreCarPath){
				loadPath = engineSilhuettePath + product.prefabPartName;
			}
			else{
				loadPath = carSilhuettePath + loadPath + "/" + product.prefabPartName;
			}
		}
		return loadPath;
	}
	
	/// <summary>
	/// Lays out up to 15 products and stops early at the end of productMatrix. Column and row
	/// restart at 0 for each page. Example: index 20 on page 1 is that page's sixth item, so column
	/// 2 and row 1. On the right page that gives x = 230 + 130 = 360 and y = 295 - 120 = 175.
	/// </summary>
	private void CreateProductPage(int pageNr,bool left){
		
		float xOffsetForPart = 0;
		float yOffsetForPart = 0;
		int rowNumberForPart = 0;
		int colNumberForPart = 0;
		
		for(int i=pageNr*15; i<15*pageNr + 15; i++){
			
			if(i >= productMatrix.Length)
				return;
			
			Product p = productMatrix[i];
			xOffsetForPart = GetXOffset(colNumberForPart);
			GameObject newObject = UnityEngine.Object.Instantiate(Resources.Load( GetLoadPath(p) )) as GameObject;
			
			// Owned products get neither a BonusProduct nor a price tag. Only available, unowned
			// ones are stripped early and may be grayed.
			if(!p.owned){
				
				if(p.available){
					RemoveUnWantedScripts(newObject);
					if(!IsCarAffordable(p)){
						SetAllColorsOnCarToGray(newObject.transform);
					}
				}
				
				BonusProduct b = newObject.AddComponent<BonusProduct>();
				b.SetupScript(this,p.price,maxHeightAndWidthOfObjects,p,i);
			}
			// The y argument is ignored by SetPositionInPage, which recomputes y from the row.
			SetPositionInPage(newObject,xOffsetForPart, yOffsetForPart,rowNumberForPart,left);	
			// Runs after positioning, because the fit reads world-space collider bounds.
			SetToMaxHeightEndWidth(newObject,p);
			
			if(!p.owned){
				// The tag is parented after scaling. Because parenting keeps world scale, the tag
				// does not shrink along with the product.
				CreatePrisLappForThis(newObject.transform,p);
			}
			
			// Runs for every product, including owned and silhouette ones. Components already
			// removed earlier are simply not found again.
			RemoveUnWantedScripts(newObject);
			
			// Parenting to the book makes the open and close tweens move and scale the products
			// with it. It also means they are destroyed together with the book.
			newObject.transform.parent = _transform;
			products.Add(newObject);
			
			//needed to handle the x and y for the parts
			colNumberForPart++;
			if(colNumberForPart == 3){
				colNumberForPart = 0;
				rowNumberForPart++;
			}
		}
	}
	
	/// <summary>
	/// CarPart, CarAddOn and Wheel are removed immediately, so GetComponent checks later in the
	/// same frame no longer see them. DragDropper uses the deferred Destroy instead.
	/// </summary>
	private void RemoveUnWantedScripts(GameObject g){
		if(g.GetComponent<CarPart>())
			UnityEngine.Object.DestroyImmediate(g.GetComponent<CarPart>());
		if(g.GetComponent<CarAddOn>())
			UnityEngine.Object.DestroyImmediate(g.GetComponent<CarAddOn>());
		if(g.GetComponent<Wheel>())
			RemoveWheelScripts(g);
		if(g.GetComponent<DragDropper>())
			UnityEngine.Object.Destroy(g.GetComponent<DragDropper>());
	}
	
	/// <summary>
	/// Swaps the first SphereCollider found for a 150x150x1 box on the same object, reusing a box
	/// that is already there. Then it deletes every "Rubber" child whose name contains a digit from
	/// 2 to 6. For example, "Rubber3" and "Rubber12" are deleted, while "Rubber1" is kept.
	/// </summary>
	private void RemoveWheelScripts(GameObject g){
		SphereCollider sc = g.GetComponentInChildren<SphereCollider>();
		GameObject connector = sc.gameObject;
		UnityEngine.Object.DestroyImmediate(sc);
		BoxCollider newCollider;
		if(connector.GetComponent<BoxCollider>() != null){
			newCollider = connector.GetComponent<BoxCollider>();
		}else{
			newCollider = connector.AddComponent<BoxCollider>();
		}
		newCollider.size = new Vector3(150,150,1);
		foreach(Transform t in g.GetComponentsInChildren<Transform>()){
			if(t.name.Contains("Rubber")){
				if(t.name.Contains("" + 2)
				   ||t.name.Contains("" + 3)
				   ||t.name.Contains("" + 4)
				   ||t.name.Contains("" + 5)
				   ||t.name.Contains("" + 6)
				   ){
					UnityEngine.Object.Destroy(t.gameObject);
				}
			}
		}
		UnityEngine.Object.DestroyImmediate(g.GetComponent<Wheel>());
	}
	
	/// <summary>
	/// Builds a fresh, unparented and unscaled instance of the product carried by oldG's
	/// BonusProduct, and returns it first in the array with oldG second. A price equal to the
	/// hearts is not grayed, which matches IsCarAffordable.
	/// </summary>
	public GameObject[] CreateProductFromName(GameObject oldG, bool isCarPart, int price){
		GameObject newG;
		Product p = oldG.GetComponent<BonusProduct>().GetProductData();
		string loadPath = GetLoadPath(p);
		if(p.available){
			
			newG = UnityEngine.Object.Instantiate(Resources.Load(loadPath)) as GameObject;
			RemoveUnWantedScripts(newG);
			if(price > Database.bonusKatalogData.GetHearts()){
				SetAllColorsOnCarToGray(newG.transform);	
			}
			
		}else{
			
			newG = UnityEngine.Object.Instantiate(Resources.Load(loadPath)) as GameObject;
		}
		
		return new GameObject[]{newG,oldG};
	}
	
	/// <summary>
	/// These index helpers read productMatrix directly; an index outside the array throws.
	/// </summary>
	private int Price(int productIndex){
		return productMatrix[productIndex].price;
	}
	
	private bool CanThisProductBeBought(int productIndex){
		if(productMatrix[productIndex].owned){
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Example for row 2: y = 295 - 100*1.2*2 = 55. Row 0 gives 295 and row 4 gives -185. Left-page
	/// columns land at x -340, -210 and -80; right-page columns at 100, 230 and 360. The product
	/// sits 10 units in front of the book on z.
	/// </summary>
	private void SetPositionInPage(GameObject g,float x,float y, int row, bool left){
		//cant have these influancing on the component
		if(g.GetComponent<CarPart>() != null){
			UnityEngine.Object.DestroyImmediate(g.GetComponent<CarPart>());
		}
		
		Vector3 tempPos = g.transform.position;
		tempPos.z = _transform.position.z - 10;
		y = top - maxHeightAndWidthOfObjects*yPadding*row;
		tempPos.y = y;
		
		if(left){
			tempPos.x = middleOfLeftSide + x;
		}else{
			tempPos.x = middleOfRightSide + x;
		}
		
		g.transform.position = tempPos;
	}
	
	/// <summary>
	/// 0 maps to Back, 1 to Middle, and every other value to Front.
	/// </summary>
	private string GetLoadPartString(int index){
		string loadPath = string.Empty;
		if(index == 0){
			loadPath = "Back";
		}else if(index == 1){
			loadPath = "Middle";
		}else{
			loadPath = "Front";
		}
		return loadPath;
	}
	
	/// <summary>
	/// Column 0 gives -130, column 1 gives 0, and every other column gives +130.
	/// </summary>
	private float GetXOffset(int index){
		float offset = 0;
		if(index == 0){
			offset = -xPadding;
		}else if(index == 1){
			offset = 0;
		}else{
			offset = xPadding;
		}
		return offset;
	}
	
	private bool IsCarAwailible(int productIndex){
		return productMatrix[productIndex].available;
	}
	
	/// <summary>
	/// Treats a price equal to the current hearts as affordable.
	/// </summary>
	private bool IsCarAffordable(Product product){
		if(product.price <= Database.bonusKatalogData.GetHearts()){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// The tag is placed 45 units below its product in world space and then parented. Its local z
	/// is then forced to prisLappLocalPositionZ, which replaces the earlier world z offset.
	/// Unavailable products show "?" instead of a price.
	/// </summary>
	private void CreatePrisLappForThis(Transform t, Product product){
		GameObject prisLapp = UnityEngine.Object.Instantiate(Resources.Load("BonusKatalog/PrisLapp")) as GameObject;
		Vector3 tempPos = t.position;
		tempPos.y -= 45;
		tempPos.z -= 10;
		prisLapp.transform.position = tempPos;
		prisLapp.transform.parent = t;
		
		Vector3 tempLocalPos = prisLapp.transform.localPosition;
		tempLocalPos.z = prisLappLocalPositionZ;
		prisLapp.transform.localPosition = tempLocalPos;
		
		int productPrice = product.price;
		if(!product.available){
			prisLapp.GetComponentInChildren<TextMesh>().text = "?";	
		}else{
			prisLapp.GetComponentInChildren<TextMesh>().text = "" + productPrice;
		}
	}
	
	/// <summary>
	/// Only descendants whose name contains "Body" are changed. RefreshMesh rebuilds the spline
	/// mesh so the new fill colour becomes visible.
	/// </summary>
	private void SetAllColorsOnCarToGray(Transform t){
		foreach(Transform child in t.gameObject.GetComponentsInChildren<Transform>()){
			if(child.name.Contains("Body")){
				RageSpline spline  =child.gameObject.GetComponent<RageSpline>();
				spline.fillColor1 = new Color(0.3f,0.3f,0.3f);
				spline.RefreshMesh();
			}
		}
	}
	
	private void SetToMaxHeightEndWidth(GameObject g,Product product){
		CalcSizeDependingOnCollider(g,product);
	}
	
	/// <summary>
	/// The scale is the smaller of the two axis factors, and each factor is at most 1. For example,
	/// width 200 and height 50 give scaleWidth 0.5 and scaleHeight 1, so the scale is 0.5. Objects
	/// that already fit are never enlarged. The factor is written as the absolute localScale and is
	/// not multiplied into the existing scale. z scale stays 1.
	/// </summary>
	private void CalcSizeDependingOnCollider(GameObject g, Product product)
	{
		float constForStartpos = 7777.7f;
		float height = 0;
		float width = 0;
		float minx = constForStartpos; 
		float maxx = -constForStartpos;
		float miny = constForStartpos; 
		float maxy = -constForStartpos;
		// An existing BoxCollider is measured as it is. Any other collider is replaced with a
		// fixed 150x150 box, which is measured: the old collider stays until the end of the frame,
		// where a wheel's script removal still finds it.
		if(g.GetComponent<BoxCollider>() != null){
			minx = g.collider.bounds.min.x;
			maxx = g.collider.bounds.max.x;
			miny = g.collider.bounds.min.y;
			maxy = g.collider.bounds.max.y;
		}else{
			if(g.GetComponent<Collider>() == null){
				BoxCollider c = g.AddComponent<BoxCollider>();
				c.size = new Vector3(150,150,1);
			}else{
				UnityEngine.Object.Destroy(g.GetComponent<Collider>());
				BoxCollider c = g.AddComponent<BoxCollider>();
				c.size = new Vector3(150,150,1);
			}
			minx = g.GetComponent<BoxCollider>().bounds.min.x;
			maxx = g.GetComponent<BoxCollider>().bounds.max.x;
			miny = g.GetComponent<BoxCollider>().bounds.min.y;
			maxy = g.GetComponent<BoxCollider>().bounds.max.y;
		}
		width = maxx - minx;
		height = maxy - miny;
		float scale = 1;
		float scaleWidth = 1;
		float scaleHeight = 1;
		if(width > maxHeightAndWidthOfObjects){
			scaleWidth = maxHeightAndWidthOfObjects/ width;
		}
		if(height > maxHeightAndWidthOfObjects){
			scaleHeight = maxHeightAndWidthOfObjects / height;
		}
		if(scaleHeight < scaleWidth){
			scale = scaleHeight;
		}else{
			scale = scaleWidth;
		}
		Vector3 set = new Vector3(scale,scale,1);
		g.transform.localScale = set;
	}
	
	/// <summary>
	/// Uses the same fit rule, but measures in screen pixels through Camera.main. It takes the
	/// top-left and bottom-right corners of each renderer's bounds.
	/// </summary>
	private void CalcMesh(GameObject g,Product product){
		float constForStartpos = 7777.7f;
		float height = 0;
		float width = 0;
		float minx = constForStartpos; 
		float maxx = -constForStartpos;
		float miny = constForStartpos; 
		float maxy = -constForStartpos;
		
		//calculate min max x and y possitions
		foreach(Renderer r in g.GetComponentsInChildren<Renderer>()){
			GameObject child = r.gameObject;
			Vector3 localCenter = child.transform.InverseTransformPoint(child.renderer.bounds.center);
			Vector3 sPos =  Camera.main.WorldToScreenPoint(child.transform.TransformPoint(localCenter + new Vector3(-child.renderer.bounds.extents.x,child.renderer.bounds.extents.y,0)));
			Vector3 sPos2 = Camera.main.WorldToScreenPoint(child.transform.TransformPoint(localCenter + new Vector3(child.renderer.bounds.extents.x,-child.renderer.bounds.extents.y,0)));
			minx = Mathf.Min(minx,sPos.x);
			maxx = Mathf.Max(maxx,sPos2.x);
			miny = Mathf.Min(miny,sPos2.y);
			maxy = Mathf.Max(maxy,sPos.y);
		}
		width = maxx - minx;
		height = maxy - miny;
		
		float scale = 1;
		float scaleWidth = 1;
		float scaleHeight = 1;
		
		if(width > maxHeightAndWidthOfObjects){
			scaleWidth = maxHeightAndWidthOfObjects/ width;
		}
		if(height > maxHeightAndWidthOfObjects){
			scaleHeight = maxHeightAndWidthOfObjects / height;
		}
		
		
		if(scaleHeight < scaleWidth){
			scale = scaleHeight;
		}else{
			scale = scaleWidth;
		}
		
		Vector3 set = new Vector3(scale,scale,1);
		g.transform.localScale = set;
	}
	
	/// <summary>
	/// Uses the same fit rule on each mesh's own bounds, which ignore the object's transforms. If
	/// there are no meshes, width and height stay 0 and the scale is 1.
	/// </summary>
	private void SetToMaxHeightEndWidthMeshBounds(GameObject g,Product product){
		float constForStartpos = 7777.7f;
		float height = 0;
		float width = 0;
		float minx = constForStartpos; 
		float maxx = -constForStartpos;
		float miny = constForStartpos; 
		float maxy = -constForStartpos;
		foreach(MeshFilter mf in g.GetComponentsInChildren<MeshFilter>()){
			mf.mesh.RecalculateBounds();
			mf.mesh.RecalculateNormals();
			//min x
			if(mf.mesh.bounds.min.x < minx){
				minx = mf.mesh.bounds.min.x;
			}
			
			//max x
			if(mf.mesh.bounds.max.x > maxx){
				maxx = mf.mesh.bounds.max.x;
			}
			
			//min y
			if(mf.mesh.bounds.min.y < miny){
				miny = mf.mesh.bounds.min.y;
			}
			
			//max y
			if(mf.mesh.bounds.max.y > maxy){
				maxy = mf.mesh.bounds.max.y;
			}
			width = maxx - minx;
			height = maxy - miny;
		}
		
		float scale = 1;
		float scaleWidth = 1;
		float scaleHeight = 1;
		
		if(width > maxHeightAndWidthOfObjects){
			scaleWidth = maxHeightAndWidthOfObjects/ width;
		}
		if(height > maxHeightAndWidthOfObjects){
			scaleHeight = maxHeightAndWidthOfObjects / height;
		}
		
		
		if(scaleHeight < scaleWidth){
			scale = scaleHeight;
		}else{
			scale = scaleWidth;
		}
		
		Vector3 set = new Vector3(scale,scale,1);
		g.transform.localScale = set;
	}
	
	/// <summary>
	/// Uses the same fit rule on the combined world-space bounds of all renderers.
	/// </summary>
	private void SetToMaxHeightEndWidthForEverythingElse(GameObject g,Product product){
		float constForStartpos = 7777.7f;
		float height = 0;
		float width = 0;
		float minx = constForStartpos; 
		float maxx = -constForStartpos;
		float miny = constForStartpos; 
		float maxy = -constForStartpos;
		
		foreach(Renderer r in g.GetComponentsInChildren<Renderer>()){
			//min x
			if(r.bounds.min.x < minx){
				minx = r.bounds.min.x;
			}
			
			//max x
			if(r.bounds.max.x > maxx){
				maxx = r.bounds.max.x;
			}
			
			//min y
			if(r.bounds.min.y < miny){
				miny = r.bounds.min.y;
			}
			
			//max y
			if(r.bounds.max.y > maxy){
				maxy = r.bounds.max.y;
			}
			width = maxx - minx;
			height = maxy - miny;
		}
		
		float scale = 1;
		float scaleWidth = 1;
		float scaleHeight = 1;
		
		if(width > maxHeightAndWidthOfObjects){
			scaleWidth = maxHeightAndWidthOfObjects/ width;
		}
		if(height > maxHeightAndWidthOfObjects){
			scaleHeight = maxHeightAndWidthOfObjects / height;
		}
		
		
		if(scaleHeight < scaleWidth){
			scale = scaleHeight;
		}else{
			scale = scaleWidth;
		}
		
		Vector3 set = new Vector3(scale,scale,1);
		g.transform.localScale = set;
	}
	
	/// <summary>
	/// Uses the same fit rule on RageSpline bounds, taking each spline's centre plus or minus half
	/// its width and height.
	/// </summary>
	private void SetToMaxHeightEndWidthForWheelAndEngineSilhuetteOrAddon(GameObject g,Product product){
		float constForStartpos = 7777.7f;
		float height = 0;
		float width = 0;
		float minx = constForStartpos; 
		float maxx = -constForStartpos;
		float miny = constForStartpos; 
		float maxy = -constForStartpos;
		
		foreach(RageSpline r in g.GetComponentsInChildren<RageSpline>()){
			Vector2 pos = r.GetBounds().center;
			Vector2 dist = new Vector2(r.GetBounds().width*0.5f,r.GetBounds().height*0.5f);
			//min x
			if(pos.x - dist.x < minx){
				minx = pos.x - dist.x;
			}
			
			//max x
			if(pos.x + dist.x > maxx){
				maxx = pos.x + dist.x;
			}
			
			//min y
			if(pos.y - dist.y < miny){
				miny = pos.y - dist.y;
			}
			
			//max y
			if(pos.y + dist.y > maxy){
				maxy = pos.y + dist.y;
			}
			width = maxx - minx;
			height = maxy - miny;
		}
		
		float scale = 1;
		float scaleWidth = 1;
		float scaleHeight = 1;
		
		if(width > maxHeightAndWidthOfObjects){
			scaleWidth = maxHeightAndWidthOfObjects/ width;
		}
		if(height > maxHeightAndWidthOfObjects){
			scaleHeight = maxHeightAndWidthOfObjects / height;
		}
		
		
		if(scaleHeight < scaleWidth){
			scale = scaleHeight;
		}else{
			scale = scaleWidth;
		}
		
		Vector3 set = new Vector3(scale,scale,1);
		g.transform.localScale = set;
	}
	
	/// <summary>
	/// Two 1.337 s tweens run together. One moves the book to the camera's x and y, 100 units
	/// further along z. The other grows the book from zero to unit scale. The scale tween's
	/// completion starts the background, and the background's completion shows the back button.
	/// </summary>
	private void StartShowBookRoutines(){
		_background.transform.localScale = Vector3.zero;
		Vector3 pos = new Vector3(Camera.main.transform.position.x,Camera.main.transform.position.y,Camera.main.transform.position.z + 100);
		HOTween.To (_transform, 1.337f, new TweenParms().Ease (EaseType.EaseOutSine).Prop("position",pos));
		HOTween.To (_transform, 1.337f, new TweenParms().Ease (EaseType.EaseOutSine).Prop("localScale",Vector3.one).OnComplete(AlsoShowBackground));
	}
	
	private void AlsoShowBackground(){
		HOTween.To (_background.transform, 0.337f, 
		            new TweenParms()
		            .Ease (EaseType.EaseOutSine)
		            .Prop("localScale",Vector3.one)
		            .OnComplete(ShowBackButton)
		            );
	}
	
	/// <summary>
	/// EndBook destroys the button instance kept in this field.
	/// </summary>
	private void ShowBackButton(){
		if(_backButton != null){
			UnityEngine.Object.Destroy(_backButton);
		}else{
			_backButton = UnityEngine.Object.Instantiate(Resources.Load("backButton")) as GameObject;
		}
	}
	
	/// <summary>
	/// Refreshes the Heartometer counter first, so hearts spent here show up. Then the background
	/// shrinks over 0.337 s, the book shrinks over 1.337 s, and EndBook destroys the button and the
	/// catalog.
	/// </summary>
	public void CloseBook(){
		GameObject g = GameObject.Find("Scenes/ExitScenePrefab/Heartometer").gameObject;
		g.GetComponent<ZENVEFEN.Heartometer>().UpdateCounter();
		HOTween.To (_background.transform, 0.337f, 
		            new TweenParms()
		            .Ease (EaseType.EaseOutSine)
		            .Prop("localScale",Vector3.zero)
		            .OnComplete(CloseBackgroundComplete)
		            );
	}
	
	private void CloseBackgroundComplete(){
		LerpCloseBook();		
	}
	
	private void LerpCloseBook(){
		_background.transform.localScale = Vector3.zero;
		HOTween.To (_transform, 1.337f, new TweenParms().Ease (EaseType.EaseOutSine).Prop("localScale",Vector3.zero).OnComplete(EndBook));
	}
	
	private void EndBook(){
		UnityEngine.Object.Destroy(_backButton);
		UnityEngine.Object.Destroy(_gameObject);
	}
	
	/// <summary>
	/// Only z is taken from positionToLerpFrom for now. The full position becomes the tween start
	/// once Start runs, which happens later than this call.
	/// </summary>
	public static GameObject CreateBonusKatalog(Vector3 positionToLerpFrom){
		GameObject g = UnityEngine.Object.Instantiate(Resources.Load("BonusKatalog/BonusKatalog")) as GameObject;
		BonusKatalog b = g.AddComponent<BonusKatalog>();
		Vector3 tempPos = g.transform.position;
		tempPos.z = positionToLerpFrom.z;
		g.transform.position = tempPos;
		b.SetStartLerpPosition(positionToLerpFrom);
		return g;
	}
		
	/// <summary>
	/// With a null g, only the visibility flag is passed on to the pop-up.
	/// </summary>
	public void ShowPopUp(bool boolean, int price,GameObject g,Product product, int productIndex){
		if(g!= null)
			popUp.ShowPopUp(boolean,price,g,product,productIndex);
		else
			popUp.ShowPopUp(boolean);
	}
	
	/// <summary>
	/// Toggles every renderer on g and its descendants.
	/// </summary>
	private void SetAllRenderersInThisTo(GameObject g, bool boolean){
		foreach(Renderer r in g.GetComponentsInChildren<Renderer>()){
			r.enabled = boolean;
		}
	}
	
	public void SetStartLerpPosition(Vector3 stLerp){
		startLerpPosition = stLerp;
	}
	
	void Update () {
	
	}
}
