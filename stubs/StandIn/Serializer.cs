// Stand-in for Unity's serializer: which fields are serialized, their never-null defaults, and Instantiate's deep clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal static class Serializer
    {
        /// <summary>
        /// Nested serializable classes are filled and copied only down to this depth, which is
        /// shallower than Unity's serializer, whose nesting limit is ten levels.
        /// </summary>
        const int MaxDepth = 7;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Public fields and [SerializeField] ones, not static, readonly or [NonSerialized], of a serializable type.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fields))
                return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object) && !IsSystem(t); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized)
                        continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                        continue;
                    if (IsSerializable(f.FieldType))
                        list.Add(f);
                }
            }
            return fieldCache[type] = list.ToArray();
        }

        static bool IsSystem(Type t) => t.Assembly == typeof(object).Assembly || t.Namespace?.StartsWith("System") == true;

        static Type ElementType(Type t) =>
            t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        internal static bool IsSerializable(Type t)
        {
            var e = ElementType(t);
            if (e != null)
                return ElementType(e) == null && IsSerializable(e);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (typeof(UnityEventBase).IsAssignableFrom(t))
                return true;
            if (t.IsValueType)
                return t.Namespace == "UnityEngine" || t.IsSerializable;
            return t.IsSerializable && !t.IsAbstract && !IsSystem(t) && !t.IsGenericTypeDefinition && !typeof(Delegate).IsAssignableFrom(t);
        }

        static bool IsPlainValue(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType && t.Namespace == "UnityEngine";

        internal static object New(Type t)
        {
            if (t == typeof(string))
                return "";
            if (t.IsArray)
                return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsValueType)
                return Activator.CreateInstance(t);
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try
            {
                return ctor != null ? ctor.Invoke(null) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            }
            catch (TargetInvocationException)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        /// <summary>Puts an empty value into every serialized field left null, as the deserializer never leaves them.</summary>
        internal static void FillDefaults(object target) => Fill(target, 0);

        static object Fill(object target, int depth)
        {
            if (target == null || depth > MaxDepth)
                return target;
            foreach (var f in Fields(target.GetType()))
            {
                var t = f.FieldType;
                if (IsPlainValue(t) && t != typeof(string) || typeof(Object).IsAssignableFrom(t))
                    continue;
                var value = f.GetValue(target);
                if (value == null)
                {
                    value = New(t);
                    f.SetValue(target, value);
                }
                if (value is IList list && ElementType(t) is Type e && !IsPlainValue(e) && !typeof(Object).IsAssignableFrom(e))
                {
                    for (int i = 0; i < list.Count; i++)
                        list[i] = Fill(list[i] ?? New(e), depth + 1);
                }
                else if (!(value is string) && !(value is UnityEventBase))
                {
                    var filled = Fill(value, depth + 1);
                    if (t.IsValueType)
                        f.SetValue(target, filled);
                }
            }
            return target;
        }

        /// <summary>Copies serialized state from one object to another of the same type, remapping Unity objects.</summary>
        internal static void CopyFields(object from, object to, IDictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in Fields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth));
        }

        static object CopyValue(object value, Type t, IDictionary<Object, Object> map, int depth)
        {
            if (value is Object o)
                return map != null && map.TryGetValue(o, out var mapped) ? mapped : o;
            if (value == null)
                return depth > MaxDepth || typeof(Object).IsAssignableFrom(t) ? null : New(t);
            if (IsPlainValue(t))
                return value;
            if (ElementType(t) is Type e)
            {
                var source = (IList)value;
                IList copy = t.IsArray ? Array.CreateInstance(e, source.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < source.Count; i++)
                {
                    var item = CopyValue(source[i], e, map, depth + 1);
                    if (t.IsArray)
                        copy[i] = item;
                    else
                        copy.Add(item);
                }
                return copy;
            }
            if (depth > MaxDepth)
                return null;
            (value as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            var clone = New(value.GetType());
            if (value is UnityEventBase ev)
            {
                ((UnityEventBase)clone).CopyPersistentFrom(ev, map);
                return clone;
            }
            CopyFields(value, clone, map, depth + 1);
            (clone as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return clone;
        }
    }

    /// <summary>Instantiate: deep clone of a hierarchy with references inside the clone remapped.</summary>
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.Alive(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Serializer.New(so.GetType());
                Serializer.CopyFields(so, copy, null);
                copy.name = so.name + "(Clone)";
                return copy;
            }
            var sourceGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = null;
            Lifecycle.Build(() =>
            {
                clone = CloneTree(sourceGo.transform, map);
                clone.name = sourceGo.name + "(Clone)";
                foreach (var pair in map.ToArray())
                {
                    if (pair.Key is Component from)
                    {
                        (from as ISerializationCallbackReceiver)?.OnBeforeSerialize();
                        Serializer.CopyFields(from, pair.Value, map);
                        (pair.Value as ISerializationCallbackReceiver)?.OnAfterDeserialize();
                    }
                }
                var t = clone.transform;
                if (parent != null)
                    t.SetParent(parent, worldPositionStays);
                if (position.HasValue)
                {
                    t.position = position.Value;
                    t.rotation = rotation.Value;
                }
            });
            return original is GameObject ? clone : map[original];
        }

        static GameObject CloneTree(Transform source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.gameObject.name);
            var src = source.gameObject;
            go.tag = src.tag;
            go.layer = src.layer;
            go.activeSelfValue = src.activeSelfValue;
            if (source is RectTransform)
                go.AttachTransform(new RectTransform());
            map[src] = go;
            map[source] = go.transform;
            foreach (var c in src.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObjectValue = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.children.ToArray())
            {
                var childGo = CloneTree(child, map);
                childGo.transform.parentValue = go.transform;
                go.transform.children.Add(childGo.transform);
            }
            return go;
        }
    }
}
