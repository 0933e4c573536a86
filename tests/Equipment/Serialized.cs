using System;
using System.Reflection;
using UnityEngine;

namespace Tests.Equipment
{
    /// <summary>What a scene file holds: objects with their serialized fields set, for the views no prefab holds.</summary>
    internal static class Serialized
    {
        public static T Set<T>(T target, string field, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return target;
                }
            }

            throw new MissingFieldException(target.GetType().Name, field);
        }

        public static T Get<T>(object target, string field)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    return (T)info.GetValue(target);
                }
            }

            throw new MissingFieldException(target.GetType().Name, field);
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
                go.transform.SetParent(parent, false);
            }

            return go.AddComponent<T>();
        }
    }
}
