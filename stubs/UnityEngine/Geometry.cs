// Stand-in for the Unity engine's Rect, Bounds, Ray and RaycastHit: plain geometry value types.
using System;
using System.Globalization;

namespace UnityEngine
{
    // A 2D rectangle given by its minimum corner and size.
    [Serializable]
    public struct Rect
    {
        internal float m_XMin;
        internal float m_YMin;
        internal float m_Width;
        internal float m_Height;

        /// <summary>
        /// This constructor is internal here, unlike Unity's public Rect(x, y, width, height).
        /// </summary>
        internal Rect(float x, float y, float width, float height)
        {
            m_XMin = x;
            m_YMin = y;
            m_Width = width;
            m_Height = height;
        }

        public float width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        public float height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

        public Vector2 center
        {
            get { return new Vector2(m_XMin + m_Width / 2f, m_YMin + m_Height / 2f); }
            set
            {
                m_XMin = value.x - m_Width / 2f;
                m_YMin = value.y - m_Height / 2f;
            }
        }

        // Setting a min or max edge moves that edge only, keeping the opposite one.
        public float xMin
        {
            get { return m_XMin; }
            set
            {
                float oldMax = xMax;
                m_XMin = value;
                m_Width = oldMax - m_XMin;
            }
        }

        public float yMin
        {
            get { return m_YMin; }
            set
            {
                float oldMax = yMax;
                m_YMin = value;
                m_Height = oldMax - m_YMin;
            }
        }

        public float xMax
        {
            get { return m_XMin + m_Width; }
            set { m_Width = value - m_XMin; }
        }

        public float yMax
        {
            get { return m_YMin + m_Height; }
            set { m_Height = value - m_YMin; }
        }

        // Inside when xMin <= x < xMax and yMin <= y < yMax; z is ignored.
        public bool Contains(Vector3 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_XMin, m_YMin, m_Width, m_Height);
        }
    }

    // An axis-aligned box given by its centre and half size.
    [Serializable]
    public struct Bounds
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Extents * 2f; }
            set { m_Extents = value * 0.5f; }
        }

        public Vector3 extents
        {
            get { return m_Extents; }
            set { m_Extents = value; }
        }

        public Vector3 min
        {
            get { return m_Center - m_Extents; }
            set { SetMinMax(value, max); }
        }

        public Vector3 max
        {
            get { return m_Center + m_Extents; }
            set { SetMinMax(min, value); }
        }

        internal void SetMinMax(Vector3 min, Vector3 max)
        {
            m_Extents = (max - min) * 0.5f;
            m_Center = min + m_Extents;
        }

        // Inclusive of the faces.
        public bool Contains(Vector3 point)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            return point.x >= lo.x && point.x <= hi.x
                && point.y >= lo.y && point.y <= hi.y
                && point.z >= lo.z && point.z <= hi.z;
        }

        // True when the boxes overlap or touch.
        public bool Intersects(Bounds bounds)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            Vector3 otherLo = bounds.min;
            Vector3 otherHi = bounds.max;
            return lo.x <= otherHi.x && hi.x >= otherLo.x
                && lo.y <= otherHi.y && hi.y >= otherLo.y
                && lo.z <= otherHi.z && hi.z >= otherLo.z;
        }

        // Distance along the ray to where it enters the box, or false if it misses (or starts inside).
        internal bool IntersectRay(Ray ray, out float distance)
        {
            distance = 0f;
            Vector3 lo = min;
            Vector3 hi = max;
            double tEnter = double.NegativeInfinity;
            double tExit = double.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                double o = ray.origin[axis];
                double d = ray.direction[axis];
                double a = lo[axis];
                double b = hi[axis];
                if (Math.Abs(d) < 1e-12)
                {
                    if (o < a || o > b)
                    {
                        return false;
                    }
                    continue;
                }
                double t1 = (a - o) / d;
                double t2 = (b - o) / d;
                if (t1 > t2)
                {
                    double swap = t1;
                    t1 = t2;
                    t2 = swap;
                }
                if (t1 > tEnter)
                {
                    tEnter = t1;
                }
                if (t2 < tExit)
                {
                    tExit = t2;
                }
                if (tEnter > tExit)
                {
                    return false;
                }
            }
            if (tEnter < 0.0)
            {
                // The ray starts inside the box (or the box is behind it): a physics ray does not hit it.
                return false;
            }
            distance = (float)tEnter;
            return true;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", m_Center, m_Extents);
        }
    }

    // A half-line from origin along a unit direction.
    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        /// <summary>
        /// Here origin and direction are internal, while Unity's Ray exposes both publicly.
        /// </summary>
        internal Vector3 origin
        {
            get { return m_Origin; }
            set { m_Origin = value; }
        }

        internal Vector3 direction
        {
            get { return m_Direction; }
            set { m_Direction = value.normalized; }
        }

        internal Vector3 GetPoint(float distance)
        {
            return m_Origin + m_Direction * distance;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Origin: {0}, Dir: {1}", m_Origin, m_Direction);
        }
    }

    // What a physics ray hit: the collider, the distance from the ray's origin and the texture coordinate.
    public struct RaycastHit
    {
        private Collider m_Collider;
        private float m_Distance;
        private Vector2 m_TextureCoord;

        internal RaycastHit(Collider collider, float distance, Vector2 textureCoord)
        {
            m_Collider = collider;
            m_Distance = distance;
            m_TextureCoord = textureCoord;
        }

        public Collider collider
        {
            get { return m_Collider; }
        }

        /// <summary>
        /// This property is internal here, while Unity's RaycastHit.distance is public.
        /// </summary>
        internal float distance
        {
            get { return m_Distance; }
        }

        public Vector2 textureCoord
        {
            get { return m_TextureCoord; }
        }
    }
}
