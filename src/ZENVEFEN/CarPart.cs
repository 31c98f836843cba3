/*
 * A car body piece the player drags on and off the current car, typed as front, middle or back
 * from its name. Awake caches its references and makes sure it has a DragDropper. Start subscribes
 * to the DragDropper and runs Init unless that has already been called. Picking an attached part
 * up detaches it and flags a replace issue. Dropping it above the inventory menu attaches it and
 * reports that issue fixed, and any other drop makes it fall off and destroy itself. The part also
 * sets up its body splines for painting and can add a fuel or socket cap at its "Fuel" child.
 */
using UnityEngine;
using System.Linq;

namespace ZENVEFEN
{
    public class CarPart : MonoBehaviour
    {
        public GameObject _gameObject;
        public Transform _transform;

        public CarPartType type;
        public bool autoAttach;

        public string resourcePath;
        /// <summary>
        /// This is the local position recorded when Init runs, so it is where the part sits on the
        /// car.
        /// </summary>
        public Vector3 positionOnCar;

        DragDropper dragDropper;
        bool isAttached = false;
        public bool isReadyForPainting = false;
        /// <summary>
        /// Set by Init, so that Start doesn't run it a second time when the caller has already run
        /// Init with a colour.
        /// </summary>
        public bool inited = false;

        ScrollMenuItem menuItem;
        /// <summary>
        /// One field holds both cap kinds, so a part has at most one cap of either kind.
        /// </summary>
        GameObject fuelCap;

        public CarPartHelper carPartHelper;

        void Awake()
        {
            _transform = transform;
            _gameObject = gameObject;

            AttachDragDropper();

            name = name.Replace("(Clone)", string.Empty);// remove unneeded word if it is pasted in
        }

        void Start()
        {
            carPartHelper = _gameObject.GetComponent<CarPartHelper>();
            if (carPartHelper == null)
            {
                Debug.LogError("CarPart missing CarPartsHelper component: " + gameObject.name);
            }
            if (!inited)
            {
                Init();
            }
            dragDropper.onDragDropperEvent += OnDragDropperEvent;
            if (autoAttach)
            {
                // An auto-attached part counts as on the car, so its first pick-up goes through
                // the detach path.
                isAttached = true;
            }

            menuItem = GetComponent<ScrollMenuItem>();
            // A trigger collider still sees touches but doesn't push against other physics bodies.
            collider.isTrigger = true;
        }

        public void Init()
        {
            // Color.clear means "no fill colour" to ApplyCarDefaultSurfaceMaterial.
            Init(Color.clear);
        }

        public void Init(Color carVertexColor)
        {
            // This must run while the part sits in its place on the car, because later drags move
            // it.
            positionOnCar = transform.localPosition;
            SetType();
            inited = true;
            ApplyCarDefaultSurfaceMaterial(carVertexColor);

            Vector3 pulledPosition;
            // If a pick-up position is waiting, the new part is moved there, so it starts at the
            // drag point.
            if (dragDropper.HasPickUpPosition(out pulledPosition))
            {
                transform.position = pulledPosition;
            }
        }

        public void AttachDragDropper()
        {
            dragDropper = GetComponent<DragDropper>();
            if (dragDropper == null)
            {
                dragDropper = gameObject.AddComponent<DragDropper>();
            }
        }

        public void OnDragDropperEvent(DragDropEvent _event, Vector3 position)
        {
            switch (_event)
            {
                case DragDropEvent.PickUp:
                    if (isAttached)
                    {
                        // Scale goes back to 1 and z moves 30 in front of the camera's z, so the
                        // loose part shows apart from the car. Taking off a front, middle or back
                        // piece raises its replace issue only where IssueManager treats it as one.
                        RemoveFromCar();
                        transform.localScale = Vector3.one;
                        transform.position = new Vector3(transform.position.x, transform.position.y, Camera.main.transform.position.z + 30);
                        switch (type)
                        {
                            case CarPartType.Front:
                                if (IssueManager.IsThisAnIssue(IssueType.ReplaceCarFront))
                                {
                                    IssueManager.ReportIssueAdded(IssueType.ReplaceCarFront);
                                }
                                break;
                            case CarPartType.Middle:
                                if (IssueManager.IsThisAnIssue(IssueType.ReplaceCarMiddle))
                                {
                                    IssueManager.ReportIssueAdded(IssueType.ReplaceCarMiddle);
                                }
                                break;
                            case CarPartType.Back:
                                if (IssueManager.IsThisAnIssue(IssueType.ReplaceCarBack))
                                {
                                    IssueManager.ReportIssueAdded(IssueType.ReplaceCarBack);
                                }
                                break;
                        }
                    }
                    else if (menuItem != null)
                    {
                        menuItem.OnPickUp();
                    }
                    break;

                case DragDropEvent.Drag:
                    break;

                case DragDropEvent.Drop:
                    // Menu items are ignored here. Only parts not held in a menu are placed or
                    // dropped off the screen.
                    if (menuItem == null)
                    {
                        if (!PlaceOnCar())
                        {
                            FallOffScreenAndRemove();
                        }
                    }
                    break;
            }
        }

        void FallOffScreenAndRemove()
        {
            // The fall works like an add-on's: no collider, a tween down to y -2000 with a random
            // half turn, then End destroys the object.
            collider.enabled = false;

            Vector3 goal = transform.position;
            goal.y = -2000;

            iTween.MoveTo(gameObject, iTween.Hash("position", goal, "time", 1.337f, "easetype", iTween.EaseType.easeInSine, "oncomplete", "End"));

            float rotationFactor = 180f;
            if (Random.Range(0, 2) == 1)
            {
                rotationFactor = -180f;
            }
            else
            {
                rotationFactor = 180f;
            }

            iTween.RotateTo(gameObject, iTween.Hash("z", _transform.rotation.eulerAngles.z + rotationFactor, "time", 1.337f, "easetype", iTween.EaseType.easeInSine));
        }

        void End()
        {
            Destroy(gameObject);
        }

        public bool PlaceOnCar()
        {
            if (Settings.currentCar != null)
            {
                // A drop at or below the menu's top edge counts as a miss. An Unspecified part
                // still attaches and plays the drop sound, but it reports no issue.
                if (_transform.position.y > InventoryScrollMenu.MENU_TOP_Y)
                {
                    Settings.currentCar.AddCarPart(this);
                    isAttached = true;

                    switch (type)
                    {
                        case CarPartType.Front:
                            IssueManager.ReportIssueFixed(IssueType.ReplaceCarFront, new Vector3(_transform.position.x, _transform.position.y, Camera.main.transform.position.z + 10f), Vector3.zero, true);
                            break;
                        case CarPartType.Middle:
                            IssueManager.ReportIssueFixed(IssueType.ReplaceCarMiddle, new Vector3(_transform.position.x, _transform.position.y, Camera.main.transform.position.z + 10f), Vector3.zero, true);
                            break;
                        case CarPartType.Back:
                            IssueManager.ReportIssueFixed(IssueType.ReplaceCarBack, new Vector3(_transform.position.x, _transform.position.y, Camera.main.transform.position.z + 10f), Vector3.zero, true);
                            break;
                    }
                    SoundCollective.PlayRandomPartDropAtPoint();
                    return true;
                }
            }
            return false;
        }

        public Vector3 GetPositionOnCar() { return positionOnCar; }

        public void RemoveFromCar()
        {
            // Settings.currentCar is dereferenced with no null check.
            Settings.currentCar.RemoveCarPart(this);
            isAttached = false;
        }

        void SetType()
        {
            // The checks run in order and are case-sensitive, so a name holding both "Front" and
            // "Back" counts as Front.
            if (gameObject.name.Contains("Front"))
            {
                type = CarPartType.Front;
            }
            else if (gameObject.name.Contains("Middle"))
            {
                type = CarPartType.Middle;
            }
            else if (gameObject.name.Contains("Back"))
            {
                type = CarPartType.Back;
            }
            else
            {
                type = CarPartType.Unspecified;
                print("Could not determine type for car part " + gameObject.name);
            }
        }

        public void EnableDragdropping(bool enable)
        {
            dragDropper.EnableDragDrop(enable);
            collider.enabled = enable;
        }

        public void ApplyCarDefaultSurfaceMaterial()
        {
            ApplyCarDefaultSurfaceMaterial(Color.clear);
        }

        public void ApplyCarDefaultSurfaceMaterial(Color carVertexColor)
        {
            // Color.clear is transparent black, so only transparent black can't be applied as a
            // fill colour.
            bool colorFill = !carVertexColor.Equals(Color.clear);
            // This can run from Init before Start has cached the helper, so the helper is fetched
            // on demand.
            if (carPartHelper == null)
            {
                carPartHelper = _gameObject.GetComponent<CarPartHelper>();
            }
            if (carPartHelper.bodyRageSplines.Length > 0)
            {
                Material newMaterial = Resources.Load("Paint/Material/CarDefaultSurface") as Material;
                foreach (RageSpline body in carPartHelper.bodyRageSplines)
                {
                    body.renderer.material = newMaterial;
                    body.SetFill(RageSpline.Fill.Solid);
                    if (colorFill)
                    {
                        body.SetFillColor1(carVertexColor);
                    }
                    body.SetTexturing1(RageSpline.UVMapping.Fill);
                    body.SetTexturing2(RageSpline.UVMapping.Fill);
                    // The world origin in the spline's local space is used as the texture offset,
                    // so each spline's texture is anchored at the same world point.
                    Vector2 uvOrigo = body.transform.InverseTransformPoint(Vector3.zero);
                    body.SetTextureOffset(uvOrigo);
                    body.SetTextureOffset2(uvOrigo);
                    body.SetTextureScaleInv(PaintSceneLogic.CAR_TEXTURE_SCALE_1);
                    body.SetTextureScale2Inv(PaintSceneLogic.CAR_TEXTURE_SCALE_2);
                    body.RefreshMesh();
                }
            }
        }

        public void MakePaintable(Material material)
        {
            // This runs once. The flag is set whenever the part has any splines, even if none is
            // named "Body". A part with no splines can try again later.
            if (!isReadyForPainting)
            {
                if (carPartHelper == null)
                {
                    carPartHelper = _gameObject.GetComponent<CarPartHelper>();
                }
                RageSpline[] bodyParts = carPartHelper.bodyRageSplines;
                if (bodyParts.Length > 0)
                {
                    RageSpline body = null;
                    for (int i = 0; i < bodyParts.Length; i++)
                    {
                        body = bodyParts[i];
                        // Only splines named "Body" get the paint material and white fills. Other
                        // body splines keep their surface.
                        if (body.name == "Body")
                        {
                            body.gameObject.renderer.material = material;
                            body.SetFill(RageSpline.Fill.Solid);
                            body.SetFillColor1(Color.white);
                            body.SetFillColor2(Color.white);
                            body.RefreshMesh();
                        }
                    }
                    isReadyForPainting = true;
                }
            }
        }

        public FuelCap AddFuelCap()
        {
            // Only one cap per part
            if (fuelCap != null) return fuelCap.GetComponent<FuelCap>();

            // The cap is placed at the "Fuel" child with z 10 lower than the part. It is parented
            // to the part so it moves with it. A part without that child gets null.
            GameObject capPos = gameObject.GetChildByName("Fuel");
            if (capPos != null)
            {
                fuelCap = (GameObject)Instantiate(Resources.Load("CarParts/FuelCap"));
                fuelCap.transform.position = new Vector3(capPos.transform.position.x, capPos.transform.position.y, transform.position.z-10f);

                fuelCap.transform.parent = transform;
                return fuelCap.GetComponent<FuelCap>();
            }

            return null;
        }

        public FuelCap AddSocketCap()
        {
            // Only one cap per part
            if (fuelCap != null) return fuelCap.GetComponent<FuelCap>();

            // This is the same as AddFuelCap but with the socket prefab. Here the z offset is
            // written as Vector3.forward times -10.
            GameObject capPos = gameObject.GetChildByName("Fuel");
            if (capPos != null)
            {
                fuelCap = (GameObject)Instantiate(Resources.Load("CarParts/SocketCap"));
                fuelCap.transform.position = capPos.transform.position + Vector3.forward * -10f;

                fuelCap.transform.parent = transform;
                return fuelCap.GetComponent<FuelCap>();
            }

            return null;
        }

        void OnDestroy()
        {
            if (dragDropper != null)
            {
                dragDropper.onDragDropperEvent -= OnDragDropperEvent;
            }
        }
    }
}
