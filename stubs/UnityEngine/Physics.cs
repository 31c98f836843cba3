// Stand-in for the Unity engine's Physics and colliders: rays against the world boxes and spheres of enabled colliders, no simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, Mathf.Infinity);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            List<RaycastHit> hits = Cast(ray, distance);
            if (hits.Count == 0)
            {
                hitInfo = default(RaycastHit);
                return false;
            }
            hitInfo = hits[0];
            return true;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, distance);
        }

        public static RaycastHit[] RaycastAll(Ray ray)
        {
            return RaycastAll(ray, Mathf.Infinity);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float distance)
        {
            // Unity makes no promise about the order of RaycastAll results, but this stub returns
            // them sorted nearest first, so a caller may come to depend on an order that Unity
            // does not give.
            return Cast(ray, distance).ToArray();
        }

        // Every enabled collider of the live scene that the ray hits within maxDistance, nearest first.
        internal static List<RaycastHit> Cast(Ray ray, float maxDistance)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (ray.direction.sqrMagnitude < 0.5f || maxDistance < 0f)
            {
                return hits;
            }
            foreach (Collider collider in Object.FindLive<Collider>())
            {
                if (!collider.enabled)
                {
                    continue;
                }
                float distance;
                if (!collider.IntersectRay(ray, out distance) || distance > maxDistance)
                {
                    continue;
                }
                Vector3 point = ray.GetPoint(distance);
                hits.Add(new RaycastHit(collider, distance, collider.TextureCoordAt(point)));
            }
            // A stable sort, so colliders at the same distance keep their creation order.
            List<RaycastHit> sorted = new List<RaycastHit>(hits.Count);
            foreach (RaycastHit hit in hits)
            {
                int index = sorted.Count;
                while (index > 0 && sorted[index - 1].distance > hit.distance)
                {
                    index--;
                }
                sorted.Insert(index, hit);
            }
            return sorted;
        }
    }

    // Base of the colliders. Rays test the collider's world axis-aligned box (a sphere for SphereCollider).
    public abstract class Collider : Component
    {
        private bool m_Enabled = true;

        internal Collider()
        {
        }

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger { get; set; }

        // The world axis-aligned box around the collider; an empty box at the origin when the collider is disabled
        // or its GameObject inactive, as in Unity.
        public Bounds bounds
        {
            get
            {
                if (!m_Enabled || !gameObject.activeInHierarchy)
                {
                    return new Bounds(Vector3.zero, Vector3.zero);
                }
                Bounds world;
                return TryGetWorldBounds(out world) ? world : new Bounds(Vector3.zero, Vector3.zero);
            }
        }

        internal abstract bool TryGetWorldBounds(out Bounds worldBounds);

        internal virtual bool IntersectRay(Ray ray, out float distance)
        {
            Bounds world;
            if (!TryGetWorldBounds(out world))
            {
                distance = 0f;
                return false;
            }
            // Unity tests a BoxCollider against its rotated box and a MeshCollider against its
            // triangles. This stub tests only the axis-aligned world box, so a rotated box or a
            // non-box mesh reports hits in empty corners that Unity would miss.
            return world.IntersectRay(ray, out distance);
        }

        // The hit point's place within the collider's local x/y extents, 0..1 (x left to right, y bottom up).
        internal virtual Vector2 TextureCoordAt(Vector3 worldPoint)
        {
            return Vector2.zero;
        }

        internal static Vector2 TextureCoordInBox(Transform transform, Bounds localBox, Vector3 worldPoint)
        {
            Vector3 local = transform.InverseTransformPoint(worldPoint);
            Vector3 lo = localBox.min;
            Vector3 size = localBox.size;
            float u = size.x != 0f ? (local.x - lo.x) / size.x : 0f;
            float v = size.y != 0f ? (local.y - lo.y) / size.y : 0f;
            return new Vector2(Mathf.Clamp01(u), Mathf.Clamp01(v));
        }
    }

    public class BoxCollider : Collider
    {
        private Vector3 m_Center = Vector3.zero;
        private Vector3 m_Size = Vector3.one;

        internal BoxCollider()
        {
        }

        // As in Unity, a box added beside a MeshFilter that holds a mesh takes the mesh's bounds.
        internal override void OnAdded()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter != null && filter.sharedMesh != null)
            {
                m_Center = filter.sharedMesh.bounds.center;
                m_Size = filter.sharedMesh.bounds.size;
            }
        }

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override bool TryGetWorldBounds(out Bounds worldBounds)
        {
            worldBounds = RendererMaths.TransformBounds(transform, new Bounds(m_Center, m_Size));
            return true;
        }

        /// <summary>
        /// Unity gives Vector2.zero for RaycastHit.textureCoord on any collider but a MeshCollider.
        /// This stub instead returns the hit's place across the box's local x/y extents: for
        /// example, (0.5, 0.5) at the centre of a face that faces along z.
        /// </summary>
        internal override Vector2 TextureCoordAt(Vector3 worldPoint)
        {
            return TextureCoordInBox(transform, new Bounds(m_Center, m_Size), worldPoint);
        }
    }

    public class SphereCollider : Collider
    {
        private Vector3 m_Center = Vector3.zero;
        private float m_Radius = 0.5f;

        internal SphereCollider()
        {
        }

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        internal Vector3 WorldCenter
        {
            get { return transform.TransformPoint(m_Center); }
        }

        internal float WorldRadius
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                float largest = Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
                return Math.Abs(m_Radius) * largest;
            }
        }

        internal override bool TryGetWorldBounds(out Bounds worldBounds)
        {
            float r = WorldRadius;
            worldBounds = new Bounds(WorldCenter, new Vector3(r, r, r) * 2f);
            return true;
        }

        internal override bool IntersectRay(Ray ray, out float distance)
        {
            distance = 0f;
            Vector3 c = WorldCenter;
            float r = WorldRadius;
            Vector3 toOrigin = ray.origin - c;
            double b = Vector3.Dot(toOrigin, ray.direction);
            double cc = (double)toOrigin.sqrMagnitude - (double)r * r;
            if (cc <= 0.0)
            {
                if (cc == 0.0)
                {
                    // Starting on the surface counts as a hit at distance 0 when the ray goes in.
                    if (b < 0.0)
                    {
                        return true;
                    }
                }
                // Starting inside: a physics ray does not hit this sphere.
                return false;
            }
            if (b > 0.0)
            {
                return false;
            }
            double discriminant = b * b - cc;
            if (discriminant < 0.0)
            {
                return false;
            }
            distance = (float)(-b - Math.Sqrt(discriminant));
            return true;
        }
    }

    // A mesh collider tested by the box of its GameObject's MeshFilter mesh (no mesh: never hit).
    public class MeshCollider : Collider
    {
        internal MeshCollider()
        {
        }

        private bool TryGetLocalBounds(out Bounds localBounds)
        {
            localBounds = default(Bounds);
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter == null)
            {
                return false;
            }
            // Reading filter.mesh rather than sharedMesh gives a filter that still shares its mesh
            // a private copy the first time a ray or bounds query reaches here. In Unity, a
            // raycast never replaces the mesh a MeshFilter holds.
            Mesh mesh = filter.mesh;
            if (mesh == null)
            {
                return false;
            }
            localBounds = mesh.bounds;
            return true;
        }

        internal override bool TryGetWorldBounds(out Bounds worldBounds)
        {
            Bounds local;
            if (!TryGetLocalBounds(out local))
            {
                worldBounds = default(Bounds);
                return false;
            }
            worldBounds = RendererMaths.TransformBounds(transform, local);
            return true;
        }

        /// <summary>
        /// Unity reads the UV of the mesh triangle that was hit. This stub uses the hit's place
        /// within the mesh's local bounding box in x and y, so the mesh's uv array has no effect on
        /// the result.
        /// </summary>
        internal override Vector2 TextureCoordAt(Vector3 worldPoint)
        {
            Bounds local;
            if (!TryGetLocalBounds(out local))
            {
                return Vector2.zero;
            }
            return TextureCoordInBox(transform, local, worldPoint);
        }
    }
}
