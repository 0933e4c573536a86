// Engine stand-in: UnityEngine.Transform and RectTransform: the hierarchy, and position, rotation and scale through parents.
// A RectTransform has Unity's rect maths: it keeps anchorMin/anchorMax, pivot, sizeDelta and anchoredPosition (the
// pivot's offset from the anchor reference point), and its rect and localPosition follow from them and the parent's
// rect. A root canvas's RectTransform covers the screen (Screen.width x Screen.height, from its bottom left corner), so
// the world position of a UI element under it is its pivot in screen pixels.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();
        private Transform _parent;
        private Vector3 _localPosition;

        public Vector3 localPosition
        {
            get { return GetLocalPosition(); }
            set { SetLocalPosition(value); }
        }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public Transform root => _parent == null ? this : _parent.root;

        public int childCount => Children.Count;

        public Vector3 position
        {
            get
            {
                if (_parent == null)
                {
                    return localPosition;
                }

                return _parent.position + _parent.rotation * Vector3.Scale(_parent.lossyScale, localPosition);
            }
            set
            {
                localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
            }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 right => rotation * Vector3.right;

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }

        public Transform GetChild(int index)
        {
            return Children[index];
        }

        public int GetSiblingIndex()
        {
            // A root gives 0 here, unlike Unity, where a root's sibling index is its place among
            // the scene's root objects.
            return _parent == null ? 0 : _parent.Children.IndexOf(this);
        }

        public void SetAsFirstSibling()
        {
            // On a root this does nothing, unlike Unity, which moves the object to the front of
            // the scene's root objects.
            if (_parent != null)
            {
                _parent.Children.Remove(this);
                _parent.Children.Insert(0, this);
            }
        }

        public void SetAsLastSibling()
        {
            // On a root this does nothing, unlike Unity, which moves the object to the end of the
            // scene's root objects.
            if (_parent != null)
            {
                _parent.Children.Remove(this);
                _parent.Children.Add(this);
            }
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, _parent))
            {
                return;
            }

            var wasActive = gameObject.activeInHierarchy;
            var worldPosition = position;
            var worldRotation = rotation;
            var worldScale = lossyScale;
            _parent?.Children.Remove(this);
            _parent = p;
            p?.Children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                var parentScale = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }

            Engine.HierarchyChanged(gameObject, wasActive);
        }

        internal virtual Vector3 GetLocalPosition()
        {
            return _localPosition;
        }

        internal virtual void SetLocalPosition(Vector3 value)
        {
            _localPosition = value;
        }

        internal void SetParentQuiet(Transform p)
        {
            _parent?.Children.Remove(this);
            _parent = p;
            p?.Children.Add(this);
        }

        internal void Detach()
        {
            _parent?.Children.Remove(this);
            _parent = null;
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? a : a / b;
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return Quaternion.Inverse(rotation) * direction;
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            return position + rotation * Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var local = Quaternion.Inverse(rotation) * (point - position);
            var scale = lossyScale;
            return new Vector3(Divide(local.x, scale.x), Divide(local.y, scale.y), Divide(local.z, scale.z));
        }

        public void LookAt(Vector3 worldPosition)
        {
            LookAt(worldPosition, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var direction = worldPosition - position;
            if (direction.sqrMagnitude > 0f)
            {
                rotation = Quaternion.LookRotation(direction, worldUp);
            }
        }

        internal virtual void CopyFrom(Transform other)
        {
            _parent = other._parent;
            if (_parent != null)
            {
                _parent.Children[_parent.Children.IndexOf(other)] = this;
            }

            Children.AddRange(other.Children);
            foreach (var child in Children)
            {
                child._parent = this;
            }

            localPosition = other.localPosition;
            localRotation = other.localRotation;
            localScale = other.localScale;
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        /// <summary>The pivot's offset from the anchor reference point (the anchors' point at the pivot's fraction).</summary>
        public Vector2 anchoredPosition { get; set; }

        /// <summary>In the object's own space, around its pivot: the parent's size times the anchors' spread, plus sizeDelta.</summary>
        public Rect rect
        {
            get
            {
                var size = IsRootCanvas ? new Vector2(Screen.width, Screen.height) : Vector2.Scale(ParentSize, anchorMax - anchorMin) + sizeDelta;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>
        /// Read only here, unlike Unity, where setting offsetMin or offsetMax moves and resizes the
        /// rect.
        /// </summary>
        public Vector2 offsetMin => anchoredPosition - Vector2.Scale(sizeDelta, pivot);

        public Vector2 offsetMax => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);

        /// <summary>A Canvas with no canvas above it: the screen drives its rect and position.</summary>
        private bool IsRootCanvas
        {
            get
            {
                if (!HasCanvas(this))
                {
                    return false;
                }

                for (var t = parent; t != null; t = t.parent)
                {
                    if (HasCanvas(t))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        private static bool HasCanvas(Transform t)
        {
            var components = t.gameObject?.Components;
            for (var i = 0; components != null && i < components.Count; i++)
            {
                if (components[i] is Canvas && !components[i].IsDestroyed)
                {
                    return true;
                }
            }

            return false;
        }

        private Vector2 ParentSize => parent is RectTransform rectParent ? rectParent.rect.size : Vector2.zero;

        /// <summary>Nothing to do: the rect is worked out whenever it is read.</summary>
        public void ForceUpdateRectTransforms()
        {
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var parentSize = ParentSize;
            sizeDelta = axis == Axis.Horizontal
                ? new Vector2(size - parentSize.x * (anchorMax.x - anchorMin.x), sizeDelta.y)
                : new Vector2(sizeDelta.x, size - parentSize.y * (anchorMax.y - anchorMin.y));
        }

        /// <summary>The rect's corners in world space (screen pixels under a screen-space canvas): bottom left, top left,
        /// top right, bottom right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            // A null array or one shorter than four throws here, unlike Unity, which logs an error
            // and leaves the array as it is.
            var r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }

        /// <summary>The anchor reference point, in the parent's space (around the parent's pivot); zero without a rect parent.</summary>
        private Vector2 AnchorReference()
        {
            if (!(parent is RectTransform rectParent))
            {
                return Vector2.zero;
            }

            var parentRect = rectParent.rect;
            var anchor = anchorMin + Vector2.Scale(anchorMax - anchorMin, pivot);
            return parentRect.position + Vector2.Scale(parentRect.size, anchor);
        }

        /// <summary>x and y follow from anchoredPosition (a root canvas's from the screen); z is kept.</summary>
        internal override Vector3 GetLocalPosition()
        {
            var z = base.GetLocalPosition().z;
            if (IsRootCanvas)
            {
                return new Vector3(pivot.x * Screen.width, pivot.y * Screen.height, z);
            }

            var position = AnchorReference() + anchoredPosition;
            return new Vector3(position.x, position.y, z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            base.SetLocalPosition(new Vector3(0f, 0f, value.z));
            if (!IsRootCanvas)
            {
                anchoredPosition = new Vector2(value.x, value.y) - AnchorReference();
            }
        }

        /// <summary>Takes the other's anchors, pivot, size and anchored position.</summary>
        internal void CopyRect(RectTransform other)
        {
            anchorMin = other.anchorMin;
            anchorMax = other.anchorMax;
            pivot = other.pivot;
            sizeDelta = other.sizeDelta;
            anchoredPosition = other.anchoredPosition;
        }

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            if (other is RectTransform rect)
            {
                CopyRect(rect);
            }
        }
    }
}
