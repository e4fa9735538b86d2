// Stand-in for the Unity engine's serializer, as Instantiate and new components use it:
// serialized fields are public or [SerializeField], not [NonSerialized], of a serializable type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static IEnumerable<FieldInfo> serializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly && serializable(f.FieldType))
                        yield return f;
                }
            }
        }

        private static bool serializable(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t))
                return false;
            // An array of arrays or a multidimensional array passes this check through its element
            // type, as do lists of arrays or of lists, though Unity serializes none of them.
            if (t.IsArray)
                return serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsSerializable && !t.IsGenericType && !typeof(IEnumerable).IsAssignableFrom(t));
        }

        // Unity's serializer leaves no serialized list, array, string or [Serializable] class null.
        internal static void initSerialized(object target)
        {
            foreach (FieldInfo f in serializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null)
                    continue;
                Type t = f.FieldType;
                if (t == typeof(string))
                    f.SetValue(target, "");
                else if (t.IsArray)
                    f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsClass && !typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                    f.SetValue(target, Activator.CreateInstance(t));
            }
        }

        internal static Object instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (original is GameObject go)
                return cloneObject(go, parent, worldPositionStays);
            if (original is Component c)
                return cloneObject(c.go, parent, worldPositionStays).GetComponent(c.GetType());
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            copyFields(original, copy, new Dictionary<object, object>());
            copy.name = original.name + "(Clone)";
            return copy;
        }

        internal static T copyOf<T>(T source) where T : class
        {
            return (T)copy(source, new Dictionary<object, object>());
        }

        private static GameObject cloneObject(GameObject original, Transform parent, bool worldPositionStays)
        {
            Dictionary<object, object> map = new Dictionary<object, object>();
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = shell(original, map, pairs);
            foreach (KeyValuePair<Component, Component> pair in pairs)
                copyFields(pair.Key, pair.Value, map);
            clone.name = original.name + "(Clone)";
            clone.tr.attach(parent);
            if (worldPositionStays)
                clone.tr.position = original.tr.position;
            foreach (KeyValuePair<Component, Component> pair in pairs)
                Engine.register(pair.Value);
            Engine.refresh(clone);
            return clone;
        }

        private static GameObject shell(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            Transform tr = source.tr is RectTransform rect ? new RectTransform { size = rect.size } : new Transform();
            tr.localPos = source.tr.localPos;
            tr.localScl = source.tr.localScl;
            GameObject clone = new GameObject(source.name, tr);
            clone.selfActive = source.selfActive;
            map[source] = clone;
            map[source.tr] = tr;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                    continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = clone;
                clone.components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in source.tr.children)
            {
                GameObject childClone = shell(child.go, map, pairs);
                childClone.tr.parentT = tr;
                tr.children.Add(childClone.tr);
            }
            return clone;
        }

        private static void copyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in serializedFields(source.GetType()))
                f.SetValue(target, copy(f.GetValue(source), map));
        }

        private static object copy(object value, Dictionary<object, object> map)
        {
            if (value == null)
                return null;
            if (value is Object o)
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string)
                return value;
            if (value is Array array)
            {
                Array result = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    result.SetValue(copy(array.GetValue(i), map), i);
                return result;
            }
            if (value is IList list)
            {
                IList result = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                    result.Add(copy(item, map));
                return result;
            }
            object clone = t.IsValueType ? value : (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t));
            // A serializable class that refers back to itself recurses here with no limit, where
            // Unity stops at a fixed depth limit for nested classes.
            copyFields(value, clone, map);
            return clone;
        }
    }
}
