// Stand-in for Unity's engine (UnityEngine): Object (null semantics, Instantiate, Destroy, Find),
// ScriptableObject, the serializer's rules for new objects and copies, and JsonUtility (JSON by the same rules).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal readonly int id = ++nextId;
        internal bool destroyed;
        string m_Name = "";

        public virtual string name { get => m_Name; set => m_Name = value; }

        /// <summary>A destroyed object compares equal to null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && destroyed);
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, true, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Cloner.Clone(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Cloner.Clone(original, parent, false, position, rotation);

        /// <summary>Done at the end of the current frame.</summary>
        public static void Destroy(Object obj) => Engine.Destroy(obj);

        /// <summary>The first live component of type T on an active object.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var c in Engine.components)
            {
                if (c is T t && !c.destroyed && c.gameObject.activeInHierarchy)
                {
                    return t;
                }
            }
            return null;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serializer.Fill(so, 0);
            // Only Awake is sent here; Unity's CreateInstance also calls OnEnable on the new
            // object.
            Engine.Send(so, "Awake");
            return so;
        }
    }

    /// <summary>
    /// Unity's serializer rules. Serialized fields: public or [SerializeField], not static, readonly or
    /// [NonSerialized], of a type Unity serializes (primitives, enums, strings, Objects, [Serializable]
    /// classes and structs, Lists and arrays of those, UnityEvents).
    /// </summary>
    internal static class Serializer
    {
        const int MaxDepth = 10;
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Fields(Type type)
        {
            if (!fields.TryGetValue(type, out var result))
            {
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsNotSerialized && IsSerializable(f.FieldType))
                        {
                            list.Add(f);
                        }
                    }
                }
                fields[type] = result = list.ToArray();
            }
            return result;
        }

        static bool IsSerializable(Type t)
        {
            // Nested collections pass this check, for example List<List<int>> or int[][], because
            // the element check recurses into the inner list or array and finds it serializable.
            // Unity's serializer skips such nested container fields.
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            }
            if (IsList(t))
            {
                return IsSerializable(t.GetGenericArguments()[0]);
            }
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsPlain(t);
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        /// <summary>A [Serializable] class or struct of the game's (not a delegate, not a System type).</summary>
        static bool IsPlain(Type t) =>
            (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && !t.IsInterface
            && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");

        internal static object New(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);

        /// <summary>Null serialized strings, lists, arrays, UnityEvents and [Serializable] classes become empty ones.</summary>
        internal static void Fill(object obj, int depth)
        {
            if (depth > MaxDepth)
            {
                return;
            }
            foreach (var f in Fields(obj.GetType()))
            {
                var t = f.FieldType;
                if (t.IsValueType || typeof(Object).IsAssignableFrom(t))
                {
                    continue;
                }
                var value = f.GetValue(obj);
                if (value == null)
                {
                    value = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : New(t);
                    f.SetValue(obj, value);
                }
                if (value is IList list && !(value is UnityEventBase))
                {
                    foreach (var item in list)
                    {
                        if (item != null && !item.GetType().IsValueType && IsPlain(item.GetType()))
                        {
                            Fill(item, depth + 1);
                        }
                    }
                }
                else if (IsPlain(t) && !(value is UnityEventBase))
                {
                    Fill(value, depth + 1);
                }
            }
        }

        /// <summary>Copies src's serialized fields into dst; Objects found in map are replaced by their copies.</summary>
        internal static void Copy(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(src.GetType()))
            {
                f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
            }
        }

        static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var copy) ? copy : o;
                case string _:
                    return value;
                case UnityEventBase e:
                    return e.CloneFor(map);
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        array.SetValue(CloneValue(a.GetValue(i), map, depth), i);
                    }
                    return array;
            }
            var t = value.GetType();
            if (IsList(t))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)value)
                {
                    list.Add(CloneValue(item, map, depth));
                }
                return list;
            }
            if (t.IsValueType || depth > MaxDepth)
            {
                return value;
            }
            var result = New(t);
            Copy(value, result, map, depth + 1);
            return result;
        }
    }

    /// <summary>Instantiate: Unity's copy of an object or of a GameObject's whole hierarchy.</summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<Object, Object>();
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                map[so] = copy;
                Serializer.Copy(so, copy, map, 0);
                Serializer.Fill(copy, 0);
                copy.name = so.name + "(Clone)";
                Engine.Send(copy, "Awake");
                return copy;
            }
            var source = original is Component c ? c.gameObject : (GameObject)original;
            var pairs = new List<(Component, Component)>();
            var root = CloneTree(source, map, pairs);
            foreach (var (from, to) in pairs)
            {
                Serializer.Copy(from, to, map, 0);
                Serializer.Fill(to, 0);
            }
            root.name = source.name + "(Clone)";
            var t = root.transform;
            if (parent != null)
            {
                t.Attach(parent);
            }
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent == null || worldPositionStays)
            {
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
            }
            Engine.Refresh(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(source.name, source.transform.GetType());
            go.m_Active = source.m_Active;
            go.layer = source.layer;
            go.tag = source.tag;
            map[source] = go;
            Engine.objects.Add(go);
            foreach (var c in source.components)
            {
                var copy = c is Transform ? go.transform : go.NewComponent(c.GetType());
                map[c] = copy;
                pairs.Add((c, copy));
                Engine.components.Add(copy);
            }
            foreach (var child in source.transform.children)
            {
                CloneTree(child.gameObject, map, pairs).transform.Attach(go.transform);
            }
            return go;
        }
    }

    /// <summary>
    /// JSON of an object's serialized fields, by the serializer's rules: null fields are left out, and a
    /// loaded object starts with the serializer's empty values before the JSON is read in.
    /// </summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UseSerializedFields } }
        };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);

        static void UseSerializedFields(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }
            info.Properties.Clear();
            info.CreateObject = () =>
            {
                var obj = Serializer.New(info.Type);
                Serializer.Fill(obj, 0);
                return obj;
            };
            // A field holding an Object is written here as a JSON object made of that Object's own
            // serialized fields. On reading, a new instance is created through CreateObject.
            // Unity's JsonUtility instead writes such a field as a reference by instance ID.
            foreach (var f in Serializer.Fields(info.Type))
            {
                var property = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                property.Get = f.GetValue;
                property.Set = f.SetValue;
                property.ShouldSerialize = (obj, value) => value != null;
                info.Properties.Add(property);
            }
        }
    }
}
