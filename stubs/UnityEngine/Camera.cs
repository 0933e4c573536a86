// Engine stand-in: UnityEngine.Camera keeps its settings and converts between screen and world with a plain perspective
// projection from its transform, fieldOfView and the Screen size; nothing is rendered. A Canvas is a screen-space overlay
// canvas (its RectTransform covers the screen, see Transform.cs) whose graphics the EventSystem's raycast hits, as with
// Unity's default GraphicRaycaster; scaleFactor stays 1, as nothing scales it. CanvasGroup keeps its alpha.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>
        /// Fixed at Unity's default nearClipPlane. Unlike Unity, this stub gives no way to change
        /// it.
        /// </summary>
        private const float NearClipPlane = 0.3f;

        /// <summary>Every camera component made so far; the destroyed ones are dropped when the list is read.</summary>
        private static readonly List<Camera> _cameras = new List<Camera>();

        public Camera()
        {
            _cameras.Add(this);
        }

        /// <summary>The first enabled camera on an active object tagged "MainCamera", or null.</summary>
        public static Camera main => LiveCameras().FirstOrDefault(c => c.CompareTag("MainCamera"));

        /// <summary>Every enabled camera on an active object.</summary>
        public static Camera[] allCameras => LiveCameras().ToArray();

        public float fieldOfView { get; set; } = 60f;

        public int cullingMask { get; set; } = -1;

        public Ray ScreenPointToRay(Vector3 position)
        {
            var rotation = transform.rotation;
            var local = ViewDirection(position.x, position.y);
            return new Ray(transform.position + rotation * (local * NearClipPlane), rotation * local);
        }

        /// <summary>x and y in pixels from the bottom left of the screen; z the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var depth = local.z;
            var divisor = Math.Abs(depth) < 1e-6f ? (depth < 0f ? -1e-6f : 1e-6f) : depth;
            var tan = HalfFieldTangent();
            var x = (local.x / (divisor * tan * Aspect) + 1f) * 0.5f * Screen.width;
            var y = (local.y / (divisor * tan) + 1f) * 0.5f * Screen.height;
            return new Vector3(x, y, depth);
        }

        private static float Aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;

        private float HalfFieldTangent()
        {
            return MathF.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
        }

        /// <summary>The direction, in the camera's own space with z = 1, through the given screen pixel.</summary>
        private Vector3 ViewDirection(float screenX, float screenY)
        {
            var tan = HalfFieldTangent();
            var x = (screenX / Math.Max(Screen.width, 1) * 2f - 1f) * tan * Aspect;
            var y = (screenY / Math.Max(Screen.height, 1) * 2f - 1f) * tan;
            return new Vector3(x, y, 1f);
        }

        private static IEnumerable<Camera> LiveCameras()
        {
            _cameras.RemoveAll(c => c.IsDestroyed);
            return _cameras.Where(c => c.gameObject != null && c.isActiveAndEnabled).ToArray();
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        /// <summary>Every canvas component made so far, in the order made; the destroyed ones are dropped when it is read.</summary>
        private static readonly List<Canvas> _canvases = new List<Canvas>();

        public Canvas()
        {
            _canvases.Add(this);
        }

        public float scaleFactor { get; set; } = 1f;

        /// <summary>A root canvas with a higher order is drawn over one with a lower order.</summary>
        public int sortingOrder { get; set; }

        /// <summary>The enabled canvases on active objects with no canvas above them, by sortingOrder, then in the order
        /// made: a later one is drawn over an earlier one.</summary>
        internal static Canvas[] RootCanvases()
        {
            _canvases.RemoveAll(c => c.IsDestroyed);
            return _canvases.Where(c => c.gameObject != null && c.isActiveAndEnabled
                && (c.transform.parent == null || c.transform.parent.GetComponentInParent<Canvas>() == null))
                .OrderBy(c => c.sortingOrder).ToArray();
        }
    }

    public class CanvasGroup : Behaviour
    {
        private float _alpha = 1f;

        /// <summary>Kept between 0 and 1, as Unity does.</summary>
        public float alpha
        {
            get { return _alpha; }
            set { _alpha = Mathf.Clamp01(value); }
        }
    }
}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>Plain: the screen point taken as a world point in the rectangle's plane.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            // cam and the rectangle's rotation are ignored, and true is always returned. Unity
            // casts a ray from cam into the rectangle's plane and returns false on a miss.
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return true;
        }
    }
}
