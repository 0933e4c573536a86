// Engine stand-in: StandaloneInputModule (UnityEngine.EventSystems), run each frame by the EventSystem on its object. It
// reads Input: the touches (a pointer per fingerId) or, without touches, mouse button 0 at mousePosition (pointer -1,
// looked at only in a frame when the mouse moved or its button is held or let go: a shortcut, Unity also raycasts a still
// mouse). It raycasts at each pointer and, as Unity's module and ExecuteEvents do, sends the events to the first enabled
// handler up the hierarchy of the top-most hit: pointer down on a press (or a touch first seen), pointer up to the press
// target on release, a click when released over that target, begin-drag, drag (while the pointer moves) and end-drag to
// the drag handler found at the press once the pointer is 10 pixels from where it was pressed (Unity's default
// threshold), and exit and enter as the hit changes. A drag whose handler is not the press target sends that target its
// pointer up.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class StandaloneInputModule : UIBehaviour
    {
        internal const int MouseId = -1;
        private const float DragThreshold = 10f;

        private readonly Dictionary<int, PointerEventData> _pointers = new Dictionary<int, PointerEventData>();
        private readonly List<RaycastResult> _hits = new List<RaycastResult>();

        internal void Process()
        {
            if (Input.touchCount == 0)
            {
                ProcessMouse();
                return;
            }

            for (var i = 0; i < Input.touchCount; i++)
            {
                ProcessTouch(Input.GetTouch(i));
            }
        }

        internal bool IsPointerOverGameObject(int pointerId)
        {
            return _pointers.TryGetValue(pointerId, out var data) && data.pointerEnter != null;
        }

        /// <summary>Only in a frame when the mouse moved, or its button is held or was let go: nothing else changes.</summary>
        private void ProcessMouse()
        {
            Vector2 position = Input.mousePosition;
            var data = Pointer(MouseId, position, out var created);
            if (!created && data.position == position && !Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0))
            {
                return;
            }

            data.delta = position - data.position;
            data.position = position;
            var target = Raycast(data);
            if (Input.GetMouseButtonDown(0))
            {
                Press(data, target);
            }

            if (Input.GetMouseButtonUp(0))
            {
                Release(data, target);
            }

            Hover(data, target);
            Drag(data);
        }

        private void ProcessTouch(Touch touch)
        {
            var data = Pointer(touch.fingerId, touch.position, out var created);
            var pressed = created || touch.phase == TouchPhase.Began;
            var released = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
            data.delta = pressed ? Vector2.zero : touch.position - data.position;
            data.position = touch.position;
            var target = touch.phase == TouchPhase.Canceled ? null : Raycast(data);
            if (pressed)
            {
                Hover(data, target);
                Press(data, target);
            }

            if (released)
            {
                Release(data, target);
                Hover(data, null);
                _pointers.Remove(touch.fingerId);
                return;
            }

            Hover(data, target);
            Drag(data);
        }

        private PointerEventData Pointer(int id, Vector2 position, out bool created)
        {
            created = !_pointers.TryGetValue(id, out var data);
            if (created)
            {
                data = new PointerEventData(GetComponent<EventSystem>()) { pointerId = id, position = position };
                _pointers[id] = data;
            }

            return data;
        }

        private GameObject Raycast(PointerEventData data)
        {
            GetComponent<EventSystem>().RaycastAll(data, _hits);
            return _hits.Count > 0 ? _hits[0].gameObject : null;
        }

        private static void Press(PointerEventData data, GameObject target)
        {
            data.eligibleForClick = true;
            data.delta = Vector2.zero;
            data.dragging = false;
            data.pressPosition = data.position;
            data.pointerPress = ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data)) ?? Handler<IPointerClickHandler>(target);
            data.pointerDrag = Handler<IDragHandler>(target);
        }

        private static void Release(PointerEventData data, GameObject target)
        {
            Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
            if (data.eligibleForClick && data.pointerPress != null && data.pointerPress == Handler<IPointerClickHandler>(target))
            {
                Execute<IPointerClickHandler>(data.pointerPress, h => h.OnPointerClick(data));
            }

            data.eligibleForClick = false;
            data.pointerPress = null;
            if (data.dragging)
            {
                Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
            }

            data.dragging = false;
            data.pointerDrag = null;
        }

        private static void Drag(PointerEventData data)
        {
            if (data.delta.sqrMagnitude <= 0f || data.pointerDrag == null)
            {
                return;
            }

            if (!data.dragging && (data.pressPosition - data.position).sqrMagnitude >= DragThreshold * DragThreshold)
            {
                Execute<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
                data.dragging = true;
            }

            if (!data.dragging)
            {
                return;
            }

            if (data.pointerPress != data.pointerDrag)
            {
                Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
                data.eligibleForClick = false;
                data.pointerPress = null;
            }

            Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
        }

        /// <summary>Exit to the objects from the old hit up to the common parent, then enter to those of the new hit.</summary>
        private static void Hover(PointerEventData data, GameObject target)
        {
            if (data.pointerEnter == target)
            {
                return;
            }

            var common = CommonParent(data.pointerEnter, target);
            for (var t = data.pointerEnter == null ? null : data.pointerEnter.transform; t != null && t != common; t = t.parent)
            {
                Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
            }

            data.pointerEnter = target;
            for (var t = target == null ? null : target.transform; t != null && t != common; t = t.parent)
            {
                Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(data));
            }
        }

        private static Transform CommonParent(GameObject a, GameObject b)
        {
            for (var t = a == null ? null : a.transform; t != null; t = t.parent)
            {
                for (var u = b == null ? null : b.transform; u != null; u = u.parent)
                {
                    if (t == u)
                    {
                        return t;
                    }
                }
            }

            return null;
        }

        /// <summary>Sends the event to every enabled handler on the target, each on its own (an exception is logged).</summary>
        private static void Execute<T>(GameObject target, Action<T> send) where T : class, IEventSystemHandler
        {
            if (target == null)
            {
                return;
            }

            foreach (var handler in target.GetComponents<T>())
            {
                if (Sends(handler))
                {
                    Engine.Call(() => send(handler));
                }
            }
        }

        /// <summary>The first object from the target up its parents with an enabled handler of T, or null.</summary>
        private static GameObject Handler<T>(GameObject target) where T : class, IEventSystemHandler
        {
            for (var t = target == null ? null : target.transform; t != null; t = t.parent)
            {
                if (Array.Exists(t.gameObject.GetComponents<T>(), Sends))
                {
                    return t.gameObject;
                }
            }

            return null;
        }

        private static GameObject ExecuteHierarchy<T>(GameObject target, Action<T> send) where T : class, IEventSystemHandler
        {
            var handler = Handler<T>(target);
            Execute(handler, send);
            return handler;
        }

        private static bool Sends(object handler)
        {
            return !(handler is Behaviour behaviour) || behaviour.isActiveAndEnabled;
        }
    }
}
