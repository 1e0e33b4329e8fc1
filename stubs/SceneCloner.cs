// Stand-in for the Unity engine: Instantiate's copy of a GameObject tree. As Unity does, it copies the serialized
// fields (public or [SerializeField]) of every component, deep-copies arrays, lists and [Serializable] classes,
// and points references into the copied tree at their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SceneCloner
    {
        /// <summary>
        /// Readonly fields also pass this test, so a public readonly field is copied. Unity's
        /// serializer skips readonly fields.
        /// </summary>
        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        /// <summary>The serialized fields of a component or [Serializable] class, its own and inherited.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }

        /// <summary>As Unity's serializer leaves them: no serialized array, list or [Serializable] class is null.</summary>
        internal static void InitSerialized(object target)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                Type ft = f.FieldType;
                if (f.GetValue(target) != null || typeof(Object).IsAssignableFrom(ft) || ft == typeof(string)) continue;
                if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
                else if (ft.IsClass && ft.IsSerializable && !typeof(Delegate).IsAssignableFrom(ft))
                {
                    object value = Activator.CreateInstance(ft, true);
                    f.SetValue(target, value);
                    InitSerialized(value);
                }
            }
        }

        internal static GameObject Clone(GameObject source, Transform parent, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            GameObject root = CloneObjects(source, map, pairs);
            root.name = source.name + "(Clone)";
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            root.transform.SetParent(parent, false);
            if (source.activeSelf) root.SetActive(true);
            return root;
        }

        static GameObject CloneObjects(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var copy = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            copy.SetActive(false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            // Only the local position, the local scale and, for a RectTransform, the sizeDelta are
            // copied. A Unity copy also keeps the rotation and every other transform and layout
            // value.
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform rt) ((RectTransform)copy.transform).sizeDelta = rt.sizeDelta;

            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.gameObject = copy;
                copy.components.Add(clone);
                if (c is Behaviour b) ((Behaviour)clone).enabled = b.enabled;
                map[c] = clone;
                pairs.Add((c, clone));
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneObjects(child.gameObject, map, pairs);
                childCopy.transform.SetParent(copy.transform, false);
                if (child.gameObject.activeSelf) childCopy.SetActive(true);
            }
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType())) f.SetValue(to, CloneValue(f.GetValue(from), map));
        }

        static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object copy) ? copy : o;
                case string _: return value;
                case Array array:
                    Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CloneValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(CloneValue(item, map));
                    return newList;
            }
            Type type = value.GetType();
            if (type.IsValueType || !type.IsSerializable || value is Delegate) return value;
            object instance = Activator.CreateInstance(type, true);
            CopyFields(value, instance, map);
            return instance;
        }
    }
}
