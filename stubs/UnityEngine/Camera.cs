// Stand-in for the Unity engine's Camera: an orthographic camera's screen/world conversions, no rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private float m_OrthographicSize = 5f;

        internal Camera()
        {
        }

        // The first enabled camera of the live scene, in creation order; null if there is none.
        public static Camera main
        {
            get
            {
                List<Camera> cameras = Object.FindLive<Camera>();
                foreach (Camera camera in cameras)
                {
                    if (camera.enabled)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        // Half the height of the view in world units.
        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        // World units per screen pixel.
        private float UnitsPerPixel
        {
            get
            {
                float h = Screen.height;
                return h > 0f ? 2f * m_OrthographicSize / h : 0f;
            }
        }

        // A screen point (pixels, origin bottom left; z = distance in front of the camera) to world space.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unit = UnitsPerPixel;
            Vector3 local = new Vector3(
                (position.x - Screen.width / 2f) * unit,
                (position.y - Screen.height / 2f) * unit,
                position.z);
            return transform.position + transform.rotation * local;
        }

        // A world point to screen pixels, with z the distance along the camera's forward axis.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float unit = UnitsPerPixel;
            float pixelsPerUnit = unit > 0f ? 1f / unit : 0f;
            return new Vector3(
                local.x * pixelsPerUnit + Screen.width / 2f,
                local.y * pixelsPerUnit + Screen.height / 2f,
                local.z);
        }

        // A viewport point (0..1 across the screen, z as for screen points) to world space.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return ScreenToWorldPoint(ViewportToScreenPoint(position));
        }

        internal Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
        }

        // A ray from the screen point on the camera's plane, along the camera's forward axis.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, 0f));
            return new Ray(origin, transform.rotation * Vector3.forward);
        }
    }
}
