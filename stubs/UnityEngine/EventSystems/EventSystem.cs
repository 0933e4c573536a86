// Engine stand-in: UIBehaviour, EventSystem and the event data (UnityEngine.EventSystems). Nothing is hit by a
// raycast and the pointer is never over an object; event data only keeps what it is given.
using System.Collections.Generic;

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

        public bool IsPointerOverGameObject()
        {
            return false;
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return false;
        }

        /// <summary>Nothing is hit: the list is cleared.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults?.Clear();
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

        public Vector2 position { get; set; }

        public Vector2 delta { get; set; }

        public Camera pressEventCamera { get; set; }
    }

    public struct RaycastResult
    {
        public int depth;

        public GameObject gameObject { get; set; }
    }
}
