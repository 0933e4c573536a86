// Engine stand-in: UIBehaviour, EventSystem and the event data (UnityEngine.EventSystems). Each frame the current
// EventSystem runs the StandaloneInputModule beside it. RaycastAll hits what a GraphicRaycaster on each canvas would:
// the active, enabled raycast-target graphics whose screen rectangle holds the position, top-most first. The pointer is
// over an object when the module's last pointer event for that pointer entered one.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        /// <summary>The first active and enabled EventSystem, or null when there is none.</summary>
        public static EventSystem current
        {
            get
            {
                foreach (var system in FindObjectsOfType<EventSystem>())
                {
                    if (system.isActiveAndEnabled)
                    {
                        return system;
                    }
                }

                return null;
            }
        }

        /// <summary>Over an object for the mouse (pointer id -1), as Unity's input module answers.</summary>
        public bool IsPointerOverGameObject()
        {
            return IsPointerOverGameObject(StandaloneInputModule.MouseId);
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            var module = GetComponent<StandaloneInputModule>();
            return module != null && module.IsPointerOverGameObject(pointerId);
        }

        /// <summary>Every active, enabled raycast-target Graphic on a canvas whose rect holds eventData.position, top-most
        /// first: a later canvas over an earlier one, and in a canvas the graphic drawn later (the greater depth, counted
        /// in hierarchy order) over the one drawn before.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var canvases = Canvas.RootCanvases();
            for (var i = canvases.Length - 1; i >= 0; i--)
            {
                var hits = new List<RaycastResult>();
                var depth = 0;
                Collect(canvases[i].transform, eventData.position, hits, ref depth);
                hits.Reverse();
                raycastResults.AddRange(hits);
            }
        }

        private static void Collect(Transform node, Vector2 point, List<RaycastResult> hits, ref int depth)
        {
            foreach (var graphic in node.gameObject.GetComponents<Graphic>())
            {
                if (!graphic.isActiveAndEnabled)
                {
                    continue;
                }

                depth++;
                var rect = graphic.rectTransform;
                if (graphic.raycastTarget && rect.rect.Contains(rect.InverseTransformPoint(new Vector3(point.x, point.y, rect.position.z))))
                {
                    hits.Add(new RaycastResult { gameObject = node.gameObject, depth = depth });
                }
            }

            foreach (var child in node.Children)
            {
                if (child.gameObject.activeSelf)
                {
                    Collect(child, point, hits, ref depth);
                }
            }
        }

        /// <summary>Runs the input module each frame, as Unity's EventSystem does.</summary>
        private void Update()
        {
            var module = GetComponent<StandaloneInputModule>();
            if (module != null && module.isActiveAndEnabled && current == this)
            {
                module.Process();
            }
        }
    }

    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public int pointerId { get; set; }

        public Vector2 position { get; set; }

        public Vector2 delta { get; set; }

        public Vector2 pressPosition { get; set; }

        /// <summary>The object that got the pointer down (or would take the click).</summary>
        public GameObject pointerPress { get; set; }

        /// <summary>The object that takes the drag events of this press.</summary>
        public GameObject pointerDrag { get; set; }

        /// <summary>Null: the canvases are screen-space overlays.</summary>
        public Camera pressEventCamera { get; set; }

        /// <summary>The object the pointer is over (the module's own bookkeeping, as the following).</summary>
        internal GameObject pointerEnter { get; set; }

        internal bool dragging { get; set; }

        internal bool eligibleForClick { get; set; }
    }

    public struct RaycastResult
    {
        public int depth;

        public GameObject gameObject { get; set; }
    }
}
