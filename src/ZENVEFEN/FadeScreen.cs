using UnityEngine;
using Holoville.HOTween.Core;
using Holoville.HOTween;

namespace ZENVEFEN
{
    public class FadeScreen : MonoBehaviour
    {
        private static GameObject fadePlane = null;

        /// <summary>
        /// Builds a quad covering the visible area plus a 0.5 margin on each side. It is centred on
        /// the screen and survives scene loads.
        /// </summary>
        private static GameObject CreateFadePlane(Color color, float zPosition)
        {
            // have to compensate for the square plane, or else it would fill the whole screen
            Vector3 screenUpperRightWorldPoint = Camera.main.ViewportToWorldPoint(Vector3.one);
            // The viewport's upper-right corner in world space serves as the half-extent. This
            // assumes the camera looks at the origin.
            float width = screenUpperRightWorldPoint.x;
            float height = screenUpperRightWorldPoint.y;

            Mesh mesh = new Mesh();
            mesh.name = "Scripted_Plane_Mesh";
            mesh.vertices = new Vector3[] 
            {  
                new Vector3(-width - 0.5f, -height - 0.5f, 0),
                new Vector3(-width - 0.5f, height + 0.5f, 0),
                new Vector3(width + 0.5f, height + 0.5f, 0),
                new Vector3(width + 0.5f, -height - 0.5f, 0)
            };
            mesh.uv = new Vector2[]
            {
                new Vector2(0, 0),
                new Vector2(0, 1),
                new Vector2(1, 1),
                new Vector2(1, 0)
            };
            mesh.triangles = new int[]
            {
                0, 1, 2,
                0, 2, 3
            };
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();

            GameObject plane = new GameObject("FadePlane", typeof(MeshRenderer), typeof(MeshFilter));
            plane.GetComponent<MeshFilter>().mesh = mesh;
            plane.renderer.material = new Material(Shader.Find("Unlit/UnlitAlphaWithFade"));
            plane.renderer.material.color = color;

            Vector3 center = Camera.main.ViewportToWorldPoint(Vector3.one * 0.5f);

            plane.transform.position = new Vector3(center.x, center.y, zPosition);
            // The collider lets the plane catch raycasts, blocking touches on objects behind it
            // while it is shown.
            plane.AddComponent<BoxCollider>();
            DontDestroyOnLoad(plane);
            return plane;
        }

        /// <summary>
        /// Fades the screen (in and/or out) from one alpha to another over a period of time.
        /// </summary>
        /// <param name="fromAlpha">The starting alpha value.</param>
        /// <param name="toAlpha">The ending alpha value.</param>
        /// <param name="time">The time it should take for the fading to finish.</param>
        /// <param name="cameraZOffset">How many units in front of the camera the fade plane should be.</param>
        public static void Fade(float fromAlpha, float toAlpha, float time = 1.0f, float cameraZOffset = 5.0f)
        {
            Fade(Color.black, fromAlpha, toAlpha, time, cameraZOffset);
        }

        /// <summary>
        /// Fades the screen (in and/or out) from one alpha to another over a period of time.
        /// </summary>
        /// <param name="color">The color of the fade.</param>
        /// <param name="fromAlpha">The starting alpha value</param>
        /// <param name="toAlpha">The ending alpha value.</param>
        /// <param name="time">The time it should take for the fading to finish.</param>
        /// <param name="cameraZOffset">How many units in front of the camera the fade plane should be.</param>
        public static void Fade(Color color, float fromAlpha, float toAlpha, float time = 1.0f, float cameraZOffset = 5.0f)
        {
            Color endColor = new Color(color.r, color.g, color.b, toAlpha);
            Color startColor = new Color(color.r, color.g, color.b, fromAlpha);
            if (fadePlane == null)
            {
                // The plane is created once and reused. Later fades only reset its colour and move
                // it in front of the camera.
                fadePlane = CreateFadePlane(startColor, Camera.main.transform.position.z + cameraZOffset);
            }
            else
            {
                fadePlane.renderer.material.color = startColor;
                fadePlane.transform.position = Camera.main.transform.position + Vector3.forward * cameraZOffset;
            }
            fadePlane.SetActive(true);

            // if we are fading out, deactivate the fade plane when done
            if (toAlpha == 0.0f)
            {
                HOTween.To(fadePlane.renderer.material, time, new TweenParms().Prop("color", endColor).OnComplete(delegate()
                    {
                        fadePlane.SetActive(false);
                        return;
                    }));
            }
            else
            {
                HOTween.To(fadePlane.renderer.material, time, new TweenParms().Prop("color", endColor));
            }
        }

        /// <summary>
        /// Updates the position of the fade screen.
        /// </summary>
        public static void UpdatePosition()
        {
            if (fadePlane != null)
            {
                // Uses a fixed 5-unit offset, so a plane placed with another cameraZOffset in Fade
                // is moved back to 5 here.
                fadePlane.transform.position = Camera.main.transform.position + Vector3.forward * 5.0f;
            }
        }
    }
}
