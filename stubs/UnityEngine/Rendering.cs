// Stand-in for the Unity engine's rendering types (Shader, Material, Mesh, MeshFilter, Renderer, MeshRenderer, LineRenderer, TextMesh): they keep their state and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        internal Shader()
        {
        }

        internal const string DefaultName = "Diffuse";

        // Unity returns the same shader object for a name; a missing shader is still handed out here,
        // since no shader files exist in the stand-in.
        public static Shader Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            Shader shader;
            if (!found.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader();
                shader.name = name;
                found[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        internal const string MainColor = "_Color";
        internal const string MainTex = "_MainTex";

        internal Shader shader;
        internal int renderQueueValue = -1;
        internal Dictionary<string, Color> colors = new Dictionary<string, Color>();
        internal Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        internal Dictionary<string, Vector2> textureOffsets = new Dictionary<string, Vector2>();

        internal Material()
            : this(Shader.Find(Shader.DefaultName))
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            colors[MainColor] = new Color(1f, 1f, 1f, 1f);
        }

        public Material(Material source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            name = source.name;
            CopyFrom(source);
        }

        internal void CopyFrom(Material source)
        {
            shader = source.shader;
            renderQueueValue = source.renderQueueValue;
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
            textureOffsets = new Dictionary<string, Vector2>(source.textureOffsets);
        }

        public Color color
        {
            get { return GetColor(MainColor); }
            set { SetColor(MainColor, value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture(MainTex); }
            set { SetTexture(MainTex, value); }
        }

        public Vector2 mainTextureOffset
        {
            get
            {
                Vector2 v;
                return textureOffsets.TryGetValue(MainTex, out v) ? v : new Vector2(0f, 0f);
            }
            set { textureOffsets[MainTex] = value; }
        }

        // -1 means "the shader's queue", which is Geometry (2000) for every stand-in shader.
        public int renderQueue
        {
            get { return renderQueueValue < 0 ? 2000 : renderQueueValue; }
            set { renderQueueValue = value; }
        }

        public void SetColor(string propertyName, Color color)
        {
            colors[propertyName] = color;
        }

        internal Color GetColor(string propertyName)
        {
            Color c;
            return colors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f);
        }

        public void SetTexture(string propertyName, Texture texture)
        {
            textures[propertyName] = texture;
        }

        internal Texture GetTexture(string propertyName)
        {
            Texture t;
            return textures.TryGetValue(propertyName, out t) ? t : null;
        }

        internal override void OnClonedFrom(Object original, Func<Object, Object> remap)
        {
            base.OnClonedFrom(original, remap);
            CopyFrom((Material)original);
        }
    }

    public sealed class Mesh : Object
    {
        internal Vector3[] vertexArray = new Vector3[0];
        internal Vector3[] normalArray = new Vector3[0];
        internal Vector2[] uvArray = new Vector2[0];
        internal int[] triangleArray = new int[0];
        internal Bounds boundsValue;

        public Mesh()
        {
        }

        // Like Unity, the arrays are copied in and out: changing a returned array leaves the mesh alone.
        public Vector3[] vertices
        {
            get { return (Vector3[])vertexArray.Clone(); }
            set
            {
                Vector3[] v = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                foreach (int index in triangleArray)
                {
                    if (index >= v.Length)
                    {
                        // Unity refuses a vertex array smaller than the triangles refer to.
                        Debug.LogError("Mesh.vertices is too small: the triangles refer to more vertices.");
                        return;
                    }
                }
                vertexArray = v;
                RecalculateBounds();
            }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])uvArray.Clone(); }
            // Unity logs an error when the uv array's length differs from the vertex count. This
            // stub stores an array of any length without that check.
            set { uvArray = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return (int[])triangleArray.Clone(); }
            set
            {
                int[] t = value == null ? new int[0] : (int[])value.Clone();
                // Unity reports a bad triangle list and keeps the old one.
                if (t.Length % 3 != 0)
                {
                    Debug.LogError("Mesh.triangles: the array length must be a multiple of 3.");
                    return;
                }
                foreach (int index in t)
                {
                    if (index < 0 || index >= vertexArray.Length)
                    {
                        Debug.LogError("Mesh.triangles: an index refers to a vertex out of bounds.");
                        return;
                    }
                }
                triangleArray = t;
                RecalculateBounds();
            }
        }

        public Bounds bounds
        {
            get { return boundsValue; }
            set { boundsValue = value; }
        }

        public void RecalculateBounds()
        {
            if (vertexArray.Length == 0)
            {
                boundsValue = new Bounds(new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
                return;
            }
            boundsValue = RendererMaths.Enclose(vertexArray);
        }

        // Vertex normals: the area-weighted sum of the normals of the triangles using each vertex.
        public void RecalculateNormals()
        {
            float[] sum = new float[vertexArray.Length * 3];
            for (int t = 0; t + 2 < triangleArray.Length; t += 3)
            {
                int i0 = triangleArray[t];
                int i1 = triangleArray[t + 1];
                int i2 = triangleArray[t + 2];
                Vector3 a = vertexArray[i0];
                Vector3 b = vertexArray[i1];
                Vector3 c = vertexArray[i2];
                float ex = b.x - a.x, ey = b.y - a.y, ez = b.z - a.z;
                float fx = c.x - a.x, fy = c.y - a.y, fz = c.z - a.z;
                float nx = ey * fz - ez * fy;
                float ny = ez * fx - ex * fz;
                float nz = ex * fy - ey * fx;
                foreach (int i in new[] { i0, i1, i2 })
                {
                    sum[i * 3] += nx;
                    sum[i * 3 + 1] += ny;
                    sum[i * 3 + 2] += nz;
                }
            }
            normalArray = new Vector3[vertexArray.Length];
            for (int i = 0; i < vertexArray.Length; i++)
            {
                float x = sum[i * 3], y = sum[i * 3 + 1], z = sum[i * 3 + 2];
                float len = (float)Math.Sqrt(x * x + y * y + z * z);
                normalArray[i] = len > 1e-12f ? new Vector3(x / len, y / len, z / len) : new Vector3(0f, 0f, 0f);
            }
        }

        internal override void OnClonedFrom(Object original, Func<Object, Object> remap)
        {
            base.OnClonedFrom(original, remap);
            vertexArray = (Vector3[])vertexArray.Clone();
            normalArray = (Vector3[])normalArray.Clone();
            uvArray = (Vector2[])uvArray.Clone();
            triangleArray = (int[])triangleArray.Clone();
        }

        internal Mesh Copy()
        {
            Mesh m = new Mesh();
            m.name = name;
            m.vertexArray = (Vector3[])vertexArray.Clone();
            m.normalArray = (Vector3[])normalArray.Clone();
            m.uvArray = (Vector2[])uvArray.Clone();
            m.triangleArray = (int[])triangleArray.Clone();
            m.boundsValue = boundsValue;
            return m;
        }
    }

    public sealed class MeshFilter : Component
    {
        internal Mesh sharedMesh;

        // True when sharedMesh belongs to this filter alone (assigned to it, or copied for it);
        // a cloned filter shares its original's mesh until `mesh` is read, as in Unity.
        internal bool ownsMesh;

        internal MeshFilter()
        {
        }

        public Mesh mesh
        {
            get
            {
                if (sharedMesh != null && !ownsMesh)
                {
                    Mesh copy = sharedMesh.Copy();
                    copy.name = sharedMesh.name + " Instance";
                    sharedMesh = copy;
                    ownsMesh = true;
                }
                return sharedMesh;
            }
            set
            {
                sharedMesh = value;
                ownsMesh = true;
            }
        }

        internal override void OnClonedFrom(Object original, Func<Object, Object> remap)
        {
            base.OnClonedFrom(original, remap);
            ownsMesh = false;
        }
    }

    public class Renderer : Component
    {
        internal Material sharedMaterial;

        // True when sharedMaterial is this renderer's own instance (made by `material` or assigned to it).
        internal bool ownsMaterial;

        internal Renderer()
        {
            enabled = true;
        }

        public bool enabled { get; set; }

        // The first read makes a per-renderer copy of the shared material, as Unity does.
        public Material material
        {
            get
            {
                if (!ownsMaterial)
                {
                    Material instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                    instance.name = (sharedMaterial != null ? sharedMaterial.name : "Default-Material") + " (Instance)";
                    sharedMaterial = instance;
                    ownsMaterial = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownsMaterial = true;
            }
        }

        public Bounds bounds
        {
            get { return ComputeBounds(); }
        }

        // World-space box: the MeshFilter's mesh bounds put through the transform; with no mesh,
        // a box the size of the object's scale at its position.
        internal virtual Bounds ComputeBounds()
        {
            Transform t = transform;
            MeshFilter filter = gameObject.GetComponent<MeshFilter>();
            if (filter != null && filter.sharedMesh != null)
            {
                return RendererMaths.TransformBounds(t, filter.sharedMesh.bounds);
            }
            return new Bounds(t.position, t.lossyScale);
        }

        internal override void OnClonedFrom(Object original, Func<Object, Object> remap)
        {
            base.OnClonedFrom(original, remap);
            ownsMaterial = false;
        }
    }

    public class MeshRenderer : Renderer
    {
        internal MeshRenderer()
        {
        }
    }

    public sealed class LineRenderer : Renderer
    {
        internal Vector3[] positions = new Vector3[0];
        internal float startWidth = 1f;
        internal float endWidth = 1f;
        internal bool useWorldSpace = true;

        internal LineRenderer()
        {
        }

        public void SetVertexCount(int count)
        {
            if (count < 0)
            {
                count = 0;
            }
            Vector3[] resized = new Vector3[count];
            Array.Copy(positions, resized, Math.Min(count, positions.Length));
            positions = resized;
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length)
            {
                throw new IndexOutOfRangeException("LineRenderer.SetPosition: index " + index
                    + " is out of bounds for " + positions.Length + " positions.");
            }
            positions[index] = position;
        }

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }

        // The box around the line's points (world space, or local points put through the transform).
        internal override Bounds ComputeBounds()
        {
            if (positions.Length == 0)
            {
                return new Bounds(transform.position, new Vector3(0f, 0f, 0f));
            }
            Vector3[] points = new Vector3[positions.Length];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = useWorldSpace ? positions[i] : transform.TransformPoint(positions[i]);
            }
            return RendererMaths.Enclose(points);
        }

        internal override void OnClonedFrom(Object original, Func<Object, Object> remap)
        {
            base.OnClonedFrom(original, remap);
            positions = (Vector3[])positions.Clone();
        }
    }

    public sealed class TextMesh : Component
    {
        private string textValue = "";

        internal TextMesh()
        {
        }

        public string text
        {
            get { return textValue; }
            set { textValue = value; }
        }
    }

    internal static class RendererMaths
    {
        // The axis-aligned box around the 8 corners of a local box put through the transform.
        internal static Bounds TransformBounds(Transform t, Bounds local)
        {
            Vector3 c = local.center;
            Vector3 e = local.extents;
            Vector3[] corners = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                corners[i] = t.TransformPoint(new Vector3(
                    c.x + ((i & 1) != 0 ? e.x : -e.x),
                    c.y + ((i & 2) != 0 ? e.y : -e.y),
                    c.z + ((i & 4) != 0 ? e.z : -e.z)));
            }
            return Enclose(corners);
        }

        // The axis-aligned box around points (at least one).
        internal static Bounds Enclose(Vector3[] points)
        {
            float minX = float.MaxValue, minY = float.MaxValue, minZ = float.MaxValue;
            float maxX = float.MinValue, maxY = float.MinValue, maxZ = float.MinValue;
            foreach (Vector3 p in points)
            {
                minX = Math.Min(minX, p.x);
                minY = Math.Min(minY, p.y);
                minZ = Math.Min(minZ, p.z);
                maxX = Math.Max(maxX, p.x);
                maxY = Math.Max(maxY, p.y);
                maxZ = Math.Max(maxZ, p.z);
            }
            return new Bounds(
                new Vector3((minX + maxX) * 0.5f, (minY + maxY) * 0.5f, (minZ + maxZ) * 0.5f),
                new Vector3(maxX - minX, maxY - minY, maxZ - minZ));
        }
    }
}
