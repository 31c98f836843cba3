// Stand-in for the plugin RageSpline (RageTools): keeps fill, colours and texturing, manages its mesh collider.
using UnityEngine;

public class RageSpline : MonoBehaviour
{
    public enum Fill
    {
        Solid
    }

    public enum Physics
    {
        None,
        MeshCollider
    }

    public enum UVMapping
    {
        Fill
    }

    public Color fillColor1 = Color.white;
    public Color fillColor2 = Color.white;
    public bool LockPhysicsToAppearence;
    public float colliderZDepth = 100f;

    // Unset (null) until a setter is called.
    internal Fill? fill;
    internal Physics? physics;
    internal UVMapping? texturing1;
    internal UVMapping? texturing2;
    internal Vector2 textureOffset;
    internal Vector2 textureOffset2;
    internal float textureScaleInv = 1f;
    internal float textureScale2Inv = 1f;
    // The collider this spline made for Physics.MeshCollider, removed again for Physics.None.
    internal MeshCollider addedCollider;

    internal RageSpline()
    {
    }

    public void SetFill(Fill fill)
    {
        this.fill = fill;
    }

    public void SetFillColor1(Color color)
    {
        fillColor1 = color;
    }

    public void SetFillColor2(Color color)
    {
        fillColor2 = color;
    }

    // Takes effect at the next RefreshMesh, as in the plugin.
    public void SetPhysics(Physics physicsValue)
    {
        physics = physicsValue;
    }

    public void SetTexturing1(UVMapping texturing)
    {
        texturing1 = texturing;
    }

    public void SetTexturing2(UVMapping texturing)
    {
        texturing2 = texturing;
    }

    public void SetTextureOffset(Vector2 offset)
    {
        textureOffset = offset;
    }

    public void SetTextureOffset2(Vector2 offset)
    {
        textureOffset2 = offset;
    }

    public void SetTextureScaleInv(float scale)
    {
        textureScaleInv = scale;
    }

    public void SetTextureScale2Inv(float scale)
    {
        textureScale2Inv = scale;
    }

    // Nothing is drawn; the physics setting is applied to the colliders.
    public void RefreshMesh()
    {
        RefreshPhysics();
    }

    public void RefreshMeshInEditor(bool forceFillRefresh, bool forceEdgeRefresh, bool forcePhysicsRefresh)
    {
        if (forcePhysicsRefresh)
        {
            RefreshPhysics();
        }
    }

    // The spline's extent in its own local space: the mesh's bounds, else the box collider's, else
    // a unit square round the origin (the size a mesh-less renderer has).
    public Rect GetBounds()
    {
        MeshFilter filter = GetComponent<MeshFilter>();
        if (filter != null && filter.sharedMesh != null)
        {
            Bounds b = filter.sharedMesh.bounds;
            return new Rect(b.min.x, b.min.y, b.size.x, b.size.y);
        }
        BoxCollider box = GetComponent<BoxCollider>();
        if (box != null)
        {
            return new Rect(box.center.x - box.size.x * 0.5f, box.center.y - box.size.y * 0.5f, box.size.x, box.size.y);
        }
        return new Rect(-0.5f, -0.5f, 1f, 1f);
    }

    private void RefreshPhysics()
    {
        if (physics == Physics.MeshCollider)
        {
            MeshCollider meshCollider = GetComponent<MeshCollider>();
            if (meshCollider == null)
            {
                meshCollider = gameObject.AddComponent<MeshCollider>();
                addedCollider = meshCollider;
            }
            meshCollider.enabled = true;
        }
        else if (physics == Physics.None)
        {
            if (addedCollider != null)
            {
                DestroyImmediate(addedCollider);
            }
            addedCollider = null;
        }
    }
}
