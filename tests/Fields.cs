using System;
using System.Reflection;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// What the inspector does for a scene object: fills its serialized fields. And what a test reads back.
    /// </summary>
    internal static class Fields
    {
        /// <summary>
        /// NonPublic is needed because serialized fields are usually private. Static lets GetStatic
        /// use the same lookup.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static T Set<T>(T target, string name, object value)
        {
            // Throws MissingFieldException if no class in the hierarchy has the field. Returns the
            // target so calls can be chained.
            Field(target.GetType(), name).SetValue(target, value);
            return target;
        }

        /// <summary>A field, or else a property (a module's protected State).</summary>
        public static TValue Get<TValue>(object target, string name)
        {
            // Fields are looked up before properties, so a field wins over a property of the same
            // name.
            var field = FindField(target.GetType(), name);
            if (field != null)
            {
                return (TValue)field.GetValue(target);
            }

            // Private members declared on a base class are not returned by GetProperty on a
            // derived type, so each base type is asked in turn.
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var property = t.GetProperty(name, Any);
                if (property != null)
                {
                    return (TValue)property.GetValue(target);
                }
            }

            throw new MissingMemberException(target.GetType().Name, name);
        }

        public static TValue GetStatic<TValue>(Type type, string name)
        {
            return (TValue)Field(type, name).GetValue(null);
        }

        /// <summary>A component added to a new inactive object, filled, then woken as a scene object is.</summary>
        public static T Add<T>(string name, params object[] fieldsAndValues) where T : Component
        {
            var gameObject = new GameObject(name);
            // Unity wakes a component added to an inactive object only when the object is
            // activated. This lets the fields be set before Awake and OnEnable run.
            gameObject.SetActive(false);
            var component = gameObject.AddComponent<T>();
            // The arguments are name/value pairs, so the array must have an even length.
            for (var i = 0; i < fieldsAndValues.Length; i += 2)
            {
                Set(component, (string)fieldsAndValues[i], fieldsAndValues[i + 1]);
            }

            gameObject.SetActive(true);
            return component;
        }

        /// <summary>A new object holding a component of type T: a root is made inactive, for the caller to fill and
        /// activate; a child is active.</summary>
        public static T Component<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            if (parent == null)
            {
                go.SetActive(false);
            }
            else
            {
                // worldPositionStays is false, so the child keeps a zero local position. The child
                // stays active, but it wakes only once its root is active.
                go.transform.SetParent(parent, false);
            }

            return go.AddComponent<T>();
        }

        /// <summary>The component T of the child object of that name.</summary>
        public static T Child<T>(Component parent, string name) where T : Component
        {
            // Inactive children are searched too, and so is the parent itself. The first object
            // with a matching name wins.
            foreach (var component in parent.GetComponentsInChildren<T>(true))
            {
                if (component.gameObject.name == name)
                {
                    return component;
                }
            }

            throw new ArgumentException(parent.name + " has no child " + name + " with " + typeof(T).Name);
        }

        private static FieldInfo Field(Type type, string name)
        {
            return FindField(type, name) ?? throw new MissingFieldException(type.Name, name);
        }

        private static FieldInfo FindField(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var field = t.GetField(name, Any);
                if (field != null)
                {
                    return field;
                }
            }

            return null;
        }
    }
}
