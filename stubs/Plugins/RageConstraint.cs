// Stand-in for the plugin RageConstraint (RageTools): a controller that passes its local motion to its follower.
using UnityEngine;

public class RageConstraint : MonoBehaviour
{
    private GameObject follower;
    private bool hasLast;
    private Vector3 lastLocalPosition;
    private Quaternion lastLocalRotation;

    // Kept as set; the plugin shows or hides the constraint's gizmo with it.
    public bool Visible;

    internal RageConstraint()
    {
    }

    public GameObject Follower
    {
        get { return follower; }
        set
        {
            follower = value;
            hasLast = false;
        }
    }

    // The change of this controller's local position and rotation since the last frame is applied
    // to the follower's local position and rotation; a still controller leaves the follower alone.
    private void LateUpdate()
    {
        Transform own = transform;
        if (follower == null)
        {
            hasLast = false;
            return;
        }
        if (hasLast)
        {
            Vector3 moved = own.localPosition - lastLocalPosition;
            Quaternion turned = own.localRotation * Quaternion.Inverse(lastLocalRotation);
            Transform target = follower.transform;
            if (moved != Vector3.zero)
            {
                target.localPosition = target.localPosition + moved;
            }
            if (System.Math.Abs(turned.w) < 0.9999999f)
            {
                target.localRotation = turned * target.localRotation;
            }
        }
        lastLocalPosition = own.localPosition;
        lastLocalRotation = own.localRotation;
        hasLast = true;
    }
}
