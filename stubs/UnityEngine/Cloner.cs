// Stand-in for Object.Instantiate: clones a GameObject hierarchy (a prefab) with its components, copying the serialized fields
// as Unity does (public or [SerializeField], not static, const, readonly or [NonSerialized]); references to the original's own
// objects point to the clone's, other references (assets, scene objects) stay. A ScriptableObject is cloned field by field.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    internal static class UnitySerialization
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The fields Unity serializes on a type, its bases included.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var f)) return f;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsLiteral || field.IsNotSerialized) continue;
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType)) continue;
                    bool marked = field.IsDefined(typeof(SerializeField), true) || field.IsDefined(typeof(SerializeReference), true);
                    if (!field.IsPublic && !marked) continue;
                    list.Add(field);
                }
            }
            return s_Fields[type] = list.ToArray();
        }

        /// <summary>As Unity's serializer does for a new object: serialized strings, arrays, lists and [Serializable] class
        /// fields that are null get an empty value, so none of them is ever null.</summary>
        internal static void FillDefaults(object target, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                Type t = f.FieldType;
                object value = null;
                if (t == typeof(string)) value = "";
                else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
                else if (t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                         && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                         && !f.IsDefined(typeof(SerializeReference), true))
                {
                    value = Activator.CreateInstance(t, true);
                    FillDefaults(value, depth + 1);
                }
                if (value != null) f.SetValue(target, value);
            }
        }

        internal static bool IsPlainSerializable(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal);
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject || original is Component)
            {
                GameObject srcGo = original as GameObject ?? ((Component)original).gameObject;
                Runtime.BeginBuild();
                try
                {
                    var map = new Dictionary<Object, Object>();
                    GameObject clone = CloneHierarchy(srcGo, map);
                    clone.name = srcGo.name + "(Clone)";
                    Transform t = clone.transform;
                    if (parent != null)
                    {
                        if (position.HasValue)
                        {
                            t.SetParent(parent, true);
                            t.position = position.Value;
                            t.rotation = rotation.Value;
                        }
                        else
                        {
                            Vector3 lp = t.m_LocalPosition;
                            Quaternion lr = t.m_LocalRotation;
                            Vector3 ls = t.m_LocalScale;
                            t.SetParent(parent, false);
                            if (worldSpace)
                            {
                                t.position = lp;
                                t.rotation = lr;
                            }
                            else
                            {
                                t.localPosition = lp;
                                t.localRotation = lr;
                                t.localScale = ls;
                            }
                        }
                    }
                    else if (position.HasValue)
                    {
                        t.position = position.Value;
                        t.rotation = rotation.Value;
                    }
                    return original is GameObject ? clone : map[original];
                }
                finally
                {
                    Runtime.EndBuild();
                }
            }
            var copy = (Object)CreateInstance(original.GetType());
            copy.name = original.name + "(Clone)";
            CopyFields(original, copy, new Dictionary<Object, Object>(), new Dictionary<object, object>(), 0);
            if (copy is ScriptableObject so)
            {
                Messages.Call(so, "Awake");
                Messages.Call(so, "OnEnable");
            }
            return copy;
        }

        static object CreateInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return FormatterServices.GetUninitializedObject(t); }
        }

        static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map)
        {
            var pairs = new List<(GameObject src, GameObject dst)>();
            GameObject root = CloneObjects(src, null, map, pairs);
            var refs = new Dictionary<object, object>();
            foreach (var (s, d) in pairs)
                for (int i = 0; i < s.m_Components.Count; i++)
                {
                    var sc = s.m_Components[i];
                    if (sc.m_Destroyed || !map.TryGetValue(sc, out var dc)) continue;
                    CopyFields(sc, dc, map, refs, 0);
                }
            return root;
        }

        static GameObject CloneObjects(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(GameObject, GameObject)> pairs)
        {
            var dst = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : null);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.isStatic = src.isStatic;
            map[src] = dst;
            map[src.transform] = dst.transform;
            if (parent != null)
            {
                Runtime.RemoveRoot(dst);
                dst.transform.m_Parent = parent;
                parent.m_Children.Add(dst.transform);
                dst.m_Scene = parent.m_GameObject.m_Scene;
            }
            pairs.Add((src, dst));
            foreach (var c in src.m_Components)
            {
                if (c.m_Destroyed || c is Transform) continue;
                var nc = (Component)CreateInstance(c.GetType());
                nc.m_GameObject = dst;
                dst.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in src.transform.m_Children)
                if (!child.m_Destroyed) CloneObjects(child.m_GameObject, dst.transform, map, pairs);
            foreach (var nc in dst.m_Components)
                if (!(nc is Transform)) Runtime.OnComponentAdded(nc);
            return dst;
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, Dictionary<object, object> refs, int depth)
        {
            foreach (var f in UnitySerialization.SerializedFields(src.GetType()))
            {
                if (f.DeclaringType == typeof(Transform) && f.Name == "m_Parent") continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, refs, depth + 1));
            }
        }

        static object CopyValue(object value, Type declared, Dictionary<Object, Object> map, Dictionary<object, object> refs, int depth)
        {
            if (value == null) return null;
            Type t = value.GetType();
            if (value is Object uo)
                return map.TryGetValue(uo, out var mapped) ? mapped : uo;
            if (UnitySerialization.IsPlainSerializable(t)) return value;
            if (depth > 10) return null;
            if (t.IsArray)
            {
                var arr = (Array)value;
                var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), t.GetElementType(), map, refs, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)value;
                var copy = (IList)Activator.CreateInstance(t);
                Type et = t.GetGenericArguments()[0];
                foreach (var item in list) copy.Add(CopyValue(item, et, map, refs, depth + 1));
                return copy;
            }
            if (typeof(Delegate).IsAssignableFrom(t)) return null;
            if (t.IsValueType)
            {
                if (UnitySerialization.SerializedFields(t).Length == 0) return value;
                object boxed = CreateInstance(t);
                CopyFields(value, boxed, map, refs, depth);
                return boxed;
            }
            // A source object reached twice through plain [Serializable] class fields maps to one
            // copy, and refs is shared by every component of the hierarchy, so the clone keeps
            // such shared references; Unity writes these classes inline and gives each field its
            // own copy, so in Unity such fields of a clone no longer share one object unless they
            // are marked [SerializeReference].
            if (refs.TryGetValue(value, out var done)) return done;
            // An instance of a type that is not serializable is handed to the clone as the same
            // object; Unity does not serialize fields of such types, so its clone keeps whatever
            // its constructor and field initializers set.
            if (!t.IsSerializable && !t.IsDefined(typeof(SerializableAttribute), false)) return value;
            object obj = CreateInstance(t);
            refs[value] = obj;
            CopyFields(value, obj, map, refs, depth);
            return obj;
        }
    }
}
