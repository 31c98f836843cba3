/*
 * Lets the player drop a decoration onto the current car, then twist and pinch it with two fingers
 * to turn and resize it. An add-on that misses the car falls off the screen and destroys itself.
 * DragDropper raises the events, and Start subscribes to them and sets the resize limits. When
 * both data and owner are set before Start, the add-on skips dragging and restores itself straight
 * onto the owner's add-on group. CarAddOnData captures the same local transform that Start later
 * applies.
 */
using UnityEngine;

public class CarAddOn : MonoBehaviour
{
    /// <summary>
    /// The resize range runs from half the starting scale up to three times it (start plus twice
    /// the start).
    /// </summary>
    private const float ADDON_RESIZE_MIN_SCALAR = 0.5f;
    private const float ADDON_RESIZE_MAX_SCALAR = 2f;

    /// <summary>
    /// Saved placement. Start applies it only when owner is also set.
    /// </summary>
    public CarAddOnData data;
    public ZENVEFEN.Car owner;

    private DragDropper dragDropper;
    private ZENVEFEN.ScrollMenuItem menuItem;
    private Transform _transform;

    /// <summary>
    /// These are the angle and length of the two-finger vector from the previous event, which are
    /// the baseline for each step of ScaleAndRotate.
    /// </summary>
    private float lastAngle;
    private float lastSize;
    private Vector2 minSize;
    private Vector2 maxSize;

    public bool isAttachedToCar = false;

    void Awake()
    {
        dragDropper = GetComponent<DragDropper>();
        if (dragDropper == null)
        {
            dragDropper = gameObject.AddComponent<DragDropper>();
        }
    }
    void Start()
    {
        // Drops "(Clone)" so the name matches the wanted-add-on name compared on Drop and the
        // prefab name stored in CarAddOnData.
        name = name.Replace("(Clone)", string.Empty);
        menuItem = gameObject.GetComponent<ZENVEFEN.ScrollMenuItem>();
        _transform = transform;

        // The limits come from the scale before any saved scale is applied below, so they are
        // based on the prefab. For example, an x scale of 2 gives limits of 1 to 6.
        minSize = new Vector2(_transform.localScale.x - _transform.localScale.x * ADDON_RESIZE_MIN_SCALAR, _transform.localScale.y - _transform.localScale.y * ADDON_RESIZE_MIN_SCALAR);
        maxSize = new Vector2(_transform.localScale.x + _transform.localScale.x * ADDON_RESIZE_MAX_SCALAR, _transform.localScale.y + _transform.localScale.y * ADDON_RESIZE_MAX_SCALAR);

        dragDropper.EnableDragDrop(true);
        dragDropper.EnableTwoFingerEvents(true);
        dragDropper.onDragDropperEvent += OnDragDropperEvent;
        dragDropper.onTwoFingerEvent += OnTwoFingerEvent;

        if (data != null && owner != null)
        {
            _transform.parent = owner.GetAddOnsGroup();
            _transform.localScale = data.localScale.ConvertToVector3();
            _transform.localPosition = data.localPosition.ConvertToVector3();
            _transform.localRotation = data.localRotation.ConvertToQuaternion();
            // A restored add-on is already on the car, so its collider is turned off and it can't
            // be picked up again.
            collider.enabled = false;
            isAttachedToCar = true;
        }
    }

    public void Remove()
    {
        _transform.parent = null;
        // The flag decides whether the current car's add-on count is lowered as the add-on falls
        // away.
        FallOffScreenAndRemove(isAttachedToCar);
    }

    public void OnDragDropperEvent(DragDropEvent _event, Vector3 position)
    {
        switch (_event)
        {
            case DragDropEvent.PickUp:

                break;

            case DragDropEvent.Drag:

                break;

            case DragDropEvent.Drop:
                // A drop that the current car refuses, or a drop with no current car, throws the
                // add-on off the screen. An accepted drop may also settle the current "wants new
                // add-on" issue, reported 10 units in front of the camera's z.
                if (!PlaceOnCar())
                {
                    Remove();
                }
                else if (ZENVEFEN.IssueManager.GetCurrentWantedAddonName() == this.name)
                {
                    ZENVEFEN.IssueManager.ReportIssueFixed(ZENVEFEN.IssueType.WantsNewAddon, new Vector3(position.x, position.y, Camera.main.transform.position.z + 10f), Vector3.zero, true);
                }
                break;
        }
    }

    public void OnTwoFingerEvent(TwoFingerEvent _event, Vector3 deltaPosition)
    {
        switch (_event)
        {
            case TwoFingerEvent.TwoFingerDown:
                // Atan of y/x gives an angle between -90 and 90 degrees. Together with the length
                // this becomes the baseline that the next drag step compares against.
                lastAngle = Mathf.Atan((deltaPosition.y) / (deltaPosition.x)) * Mathf.Rad2Deg;
                lastSize = Mathf.Sqrt(Mathf.Pow(deltaPosition.x, 2f) + Mathf.Pow(deltaPosition.y, 2f));

                break;

            case TwoFingerEvent.TwoFingerDrag:
                ScaleAndRotate(deltaPosition);
                break;
        }
    }

    void ScaleAndRotate(Vector3 deltaPosition)
    {
        // Each drag applies only the change since the last event, so rotation and scale build up
        // step by step instead of being set outright.
        float angle = Mathf.Atan((deltaPosition.y) / (deltaPosition.x)) * Mathf.Rad2Deg;
        float diffAngle = angle - lastAngle;
        // Crossing the vertical makes the raw difference jump by about 180. For example, going
        // from 80 to -80 gives a raw -160, which becomes 20.
        if (angle < 0f && lastAngle > 0f)
        {
            if (diffAngle < -90f)
            {
                diffAngle = 180f + diffAngle;
            }
        }
        else if (angle > 0f && lastAngle < 0f)
        {
            // This is the mirror case. Going from -80 to 80 gives a raw 160, which becomes -20.
            // Small crossings through zero, such as -5 to 5, stay at 10.
            if (diffAngle > 90f)
            {
                diffAngle = diffAngle - 180f;
            }
            else
            {
                diffAngle = angle - lastAngle;
            }
        }

        _transform.Rotate(new Vector3(0, 0, diffAngle));

        float size = Mathf.Sqrt(Mathf.Pow(deltaPosition.x, 2f) + Mathf.Pow(deltaPosition.y, 2f));
        // The scale follows the ratio of the finger spreads. Going from 100 to 150 multiplies the
        // scale by 1.5, then each axis is clamped to the limits set in Start. Z is held at 1.
        float diffSize = size / lastSize;
        _transform.localScale = new Vector3(Mathf.Clamp(_transform.localScale.x * diffSize, minSize.x, maxSize.x), Mathf.Clamp(_transform.localScale.y * diffSize, minSize.y, maxSize.y), 1f);

        lastAngle = angle;
        lastSize = size;
    }

    bool PlaceOnCar()
    {
        // With no current car the placement counts as a failure, and the caller drops the add-on
        // off the screen.
        if (ZENVEFEN.Settings.currentCar != null)
        {
            return ZENVEFEN.Settings.currentCar.AddAddOn(this);
        }

        return false;
    }

    void FallOffScreenAndRemove(bool reduceUsedAddonsAmount = false)
    {
        // The collider is turned off so the add-on can't be grabbed again while it falls.
        collider.enabled = false;

        Vector3 goal = _transform.position;
        goal.y = -2000;

        // iTween calls End by name when the one-second-plus fall to y -2000 finishes, and End
        // destroys the object.
        iTween.MoveTo(gameObject, iTween.Hash("position", goal, "time", 1.337f, "easetype", iTween.EaseType.easeInSine, "oncomplete", "End"));

        float rotationFactor = 180f;
        // A coin flip picks the direction, so the add-on spins half a turn either way as it falls.
        if (Random.Range(0, 2) == 1)
        {
            rotationFactor = -180f;
        }
        else
        {
            rotationFactor = 180f;
        }

        iTween.RotateTo(gameObject, iTween.Hash("z", _transform.rotation.eulerAngles.z + rotationFactor, "time", 1.337f, "easetype", iTween.EaseType.easeInSine));

        if (reduceUsedAddonsAmount)
        {
            ZENVEFEN.Settings.currentCar.addOnCount--;
        }
    }

    /// <summary>
    /// This is the target of the iTween "oncomplete" message.
    /// </summary>
    void End()
    {
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        // Unsubscribing stops the DragDropper from calling back into a destroyed add-on.
        dragDropper.onDragDropperEvent -= OnDragDropperEvent;
        dragDropper.onTwoFingerEvent -= OnTwoFingerEvent;
    }
}

/////////////////////////////////////////////////////////////////////////

[System.Serializable]
public class CarAddOnData
{
    public string addonPrefabName;
    public SerializableVector3 localPosition;
    public SerializableVector3 localScale;
    public SerializableQuaternion localRotation;

    /// <summary>
    /// An empty constructor for serializers.
    /// </summary>
    public CarAddOnData()
    {
    }

    public CarAddOnData(CarAddOn addon)
    {
        // The name is stored after Start has removed "(Clone)", so it names the prefab.
        addonPrefabName = addon.name;
        localPosition = new SerializableVector3(addon.transform.localPosition);
        localScale = new SerializableVector3(addon.transform.localScale);
        localRotation = new SerializableQuaternion(addon.transform.localRotation);
    }
}
