// Engine stand-in: Object.Instantiate. Clones a GameObject with its children and components; the clone's serialized
// fields (public, or [SerializeField]) get the original's values, and references into the original point into the clone.
// As Unity serializes the original into the copy, OnBeforeSerialize is called on the original's components and
// OnAfterDeserialize on the copy's (ISerializationCallbackReceiver), before the copy wakes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies an object tree in two passes. CloneTree builds matching objects and fills a map from
    /// each original object, transform and component to its copy. CopyFields then fills each copied
    /// non-Transform component's serialized fields, turning references found in the map into
    /// references into the copy. Only after that is the clone registered and, when active, woken.
    /// </summary>
    internal static class Cloner
    {
        private const int MaxDepth = 10;

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }

            var sourceObject = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceObject == null)
            {
                // Any other object is copied member by member, so its arrays and lists stay shared
                // with the original, unlike Unity, which copies an asset through serialization.
                var asset = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                asset.name = original.name + "(Clone)";
                return asset;
            }

            foreach (var receiver in sourceObject.GetComponentsInChildren<ISerializationCallbackReceiver>(true))
            {
                Engine.Call(receiver.OnBeforeSerialize);
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var clone = CloneTree(sourceObject, map);
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component source && !(source is Transform))
                {
                    CopyFields(source, (Component)pair.Value, map);
                }
            }

            foreach (var receiver in clone.GetComponentsInChildren<ISerializationCallbackReceiver>(true))
            {
                Engine.Call(receiver.OnAfterDeserialize);
            }

            clone.name = sourceObject.name + "(Clone)";
            MakeLive(clone);
            if (parent != null)
            {
                clone.transform.SetParent(parent, worldPositionStays);
            }

            if (position.HasValue)
            {
                clone.transform.position = position.Value;
                clone.transform.rotation = rotation.Value;
            }

            if (clone.activeInHierarchy)
            {
                Engine.Activate(clone);
            }

            return original is Component component ? (Object)map[component] : clone;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var clone = new GameObject(source.name, source.transform is RectTransform, true);
            clone.SetActiveQuiet(source.activeSelf);
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localRotation = source.transform.localRotation;
            clone.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform sourceRect && clone.transform is RectTransform cloneRect)
            {
                cloneRect.CopyRect(sourceRect);
            }

            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (var component in source.Components.Where(c => !(c is Transform) && !c.IsDestroyed))
            {
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(clone);
                clone.Components.Add(copy);
                if (component is Behaviour behaviour)
                {
                    ((Behaviour)copy).SetEnabledQuiet(behaviour.enabled);
                }

                map[component] = copy;
            }

            foreach (var child in source.transform.Children)
            {
                var childClone = CloneTree(child.gameObject, map);
                childClone.transform.SetParentQuiet(clone.transform);
            }

            return clone;
        }

        private static void MakeLive(GameObject go)
        {
            go.IsAsset = false;
            Engine.Register(go);
            foreach (var child in go.transform.Children)
            {
                MakeLive(child.gameObject);
            }
        }

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, const or [NonSerialized].</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Backing fields of auto-properties are skipped even when marked [field:
                    // SerializeField], which Unity serializes.
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute)) || field.IsDefined(typeof(CompilerGeneratedAttribute)))
                    {
                        continue;
                    }

                    if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                    {
                        yield return field;
                    }
                }
            }
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map, int depth = 0)
        {
            foreach (var field in SerializedFields(source.GetType()))
            {
                if (IsSerializable(field.FieldType))
                {
                    field.SetValue(target, Copy(field.GetValue(source), map, depth + 1));
                }
            }

            if (source is Component && !(source is MonoBehaviour) || source.GetType().Assembly == typeof(Object).Assembly)
            {
                CopyStandInState(source, target, map, depth);
            }
        }

        /// <summary>The stand-in's own components (UI, renderers) keep their state in properties: copy those too.</summary>
        private static void CopyStandInState(object source, object target, Dictionary<object, object> map, int depth)
        {
            for (var t = source.GetType(); t != null && t.Assembly == typeof(Object).Assembly && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsDefined(typeof(NonSerializedAttribute)) && IsSerializable(field.FieldType))
                    {
                        field.SetValue(target, Copy(field.GetValue(source), map, depth + 1));
                    }
                }
            }
        }

        private static bool IsSerializable(Type type)
        {
            // decimal counts as serializable here, though Unity does not serialize it.
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || type == typeof(decimal))
            {
                return true;
            }

            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
            }

            // A list of lists passes here; Unity does not serialize nested lists.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(type.GetGenericArguments()[0]);
            }

            return !type.IsInterface && !type.IsAbstract && !type.IsGenericTypeDefinition
                && (type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == typeof(Object).Assembly && type.IsValueType)
                && !typeof(Delegate).IsAssignableFrom(type);
        }

        private static object Copy(object value, Dictionary<object, object> map, int depth)
        {
            // A null stays null in the copy, where Unity gives an empty string, list or array, or
            // a new instance of a serializable class.
            if (value == null)
            {
                return null;
            }

            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal || type.IsValueType && type.Assembly == typeof(Object).Assembly)
            {
                return value;
            }

            if (value is Object obj)
            {
                return map.TryGetValue(obj, out var mapped) ? mapped : obj;
            }

            if (depth > MaxDepth)
            {
                return null;
            }

            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
                }

                return copy;
            }

            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list)
                {
                    copy.Add(Copy(item, map, depth + 1));
                }

                return copy;
            }

            if (!IsSerializable(type))
            {
                return null;
            }

            var instance = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, instance, map, depth);
            return instance;
        }
    }
}
