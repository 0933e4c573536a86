// Engine stand-in: UnityEngine.GameObject: hierarchy, tags, active state and components, with Unity's messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        private bool _activeSelf = true;
        private string _tag = "Untagged";

        /// <summary>A prefab loaded by Resources: a template outside every scene that gets no messages.</summary>
        internal bool IsAsset;

        /// <summary>Kept when another scene loads (DontDestroyOnLoad).</summary>
        internal bool KeptOnLoad;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool rect, bool asset)
        {
            this.name = name;
            IsAsset = asset;
            var t = rect ? new RectTransform() : new Transform();
            t.Attach(this);
            Components.Add(t);
            transform = t;
            if (!asset)
            {
                Engine.Register(this);
            }
        }

        public Transform transform { get; private set; }

        public GameObject gameObject => this;

        /// <summary>
        /// Any int is kept here, while Unity accepts only layers 0 to 31 and logs an error for any
        /// other value.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted here and by CompareTag and the tag searches below, while Unity
        /// throws or logs an error for a tag not defined in the tag manager.
        /// </summary>
        public string tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (IsDestroyed || IsAsset || !_activeSelf)
                {
                    return false;
                }

                var parent = transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public bool CompareTag(string value)
        {
            return _tag == value;
        }

        public void SetActive(bool value)
        {
            // A destroyed object is silently ignored here, while in Unity a call on a destroyed
            // object throws MissingReferenceException.
            if (_activeSelf == value || IsDestroyed)
            {
                return;
            }

            var wasActive = activeInHierarchy;
            _activeSelf = value;
            var isActive = activeInHierarchy;
            if (!wasActive && isActive)
            {
                Engine.Activate(this);
            }
            else if (wasActive && !isActive)
            {
                Engine.Deactivate(this);
            }
        }

        internal void SetActiveQuiet(bool value)
        {
            _activeSelf = value;
        }

        internal void ReplaceTransform(RectTransform rect)
        {
            var old = transform;
            rect.Attach(this);
            rect.CopyFrom(old);
            Components[Components.IndexOf(old)] = rect;
            transform = rect;
            old.IsDestroyed = true;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
            {
                if (!(transform is RectTransform))
                {
                    ReplaceTransform(new RectTransform());
                }

                return transform;
            }

            if (componentType == typeof(Transform))
            {
                return transform;
            }

            var component = (Component)Activator.CreateInstance(componentType, true);
            component.Attach(this);
            Components.Add(component);
            Engine.AddRequiredComponents(this, componentType);
            if (activeInHierarchy)
            {
                Engine.Awaken(component);
            }

            return component;
        }

        public T GetComponent<T>()
        {
            return Components.OfType<T>().FirstOrDefault(c => !((Component)(object)c).IsDestroyed);
        }

        public Component GetComponent(Type type)
        {
            return Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.IsDestroyed);
        }

        public T[] GetComponents<T>()
        {
            return Components.Where(c => !c.IsDestroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go._activeSelf)
            {
                return;
            }

            found.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.Children.ToArray())
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }

        /// <summary>
        /// Inactive objects are searched too in this stub, while Unity's GetComponentInParent
        /// without includeInactive skips inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var component = t.gameObject.GetComponent<T>();
                if (component != null)
                {
                    return component;
                }
            }

            return default;
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.LiveObjects().Where(go => go.activeInHierarchy && go.CompareTag(tag)).ToArray();
        }
    }
}
