// Stand-in for Unity's UnityEngine.Camera: an orthographic camera (the game is 2D) that holds its
// state and maps between screen, viewport and world points from its transform, orthographicSize and
// the screen's size; it renders nothing. Camera.main is the first enabled camera tagged "MainCamera".
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float? aspectOverride;

        /// <summary>Not Unity's to set: the near clip plane of Unity's default camera.</summary>
        internal const float nearClipPlane = 0.3f, farClipPlane = 1000f;

        public static Camera main
        {
            get { return Enabled().FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }

        internal static IEnumerable<Camera> Enabled()
        {
            foreach (var go in Host.AllGameObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (c is Camera cam && !cam.destroyed && cam.enabled) yield return cam;
        }

        /// <summary>Half the height of the view in world units.</summary>
        public float orthographicSize { get; set; } = 5f;

        /// <summary>Width over height: the camera's pixel size unless set.</summary>
        public float aspect
        {
            get { return aspectOverride ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
            set { aspectOverride = value; }
        }

        /// <summary>The part of the screen the camera draws to, from 0 to 1 (Unity's rect).</summary>
        internal Rect rect = new Rect(0, 0, 1, 1);

        /// <summary>The part of the screen the camera draws to, in pixels.</summary>
        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } }

        internal int pixelWidth { get { return (int)(Screen.width * rect.width); } }
        internal int pixelHeight { get { return (int)(Screen.height * rect.height); } }

        public RenderTexture targetTexture { get; set; }

        /// <summary>Draws the view into targetTexture in Unity; the stand-in clears the texture to nothing.</summary>
        public void Render() { }

        // Viewport (0..1, z = distance in front of the camera) to world and back.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = orthographicSize;
            var local = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = orthographicSize;
            return new Vector3(local.x / (2f * h * aspect) + 0.5f, local.y / (2f * h) + 0.5f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(
                (position.x - rect.x * Screen.width) / pixelWidth,
                (position.y - rect.y * Screen.height) / pixelHeight,
                position.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(rect.x * Screen.width + v.x * pixelWidth, rect.y * Screen.height + v.y * pixelHeight, v.z);
        }

        /// <summary>The ray from the near plane through the screen point, along the camera's view.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            var origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, transform.rotation * Vector3.forward);
        }
    }
}
