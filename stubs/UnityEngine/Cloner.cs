// Stand-in for the Unity engine (UnityEngine): Unity's serialization rules, new components' field defaults and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private const int MaxDepth = 7;

        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // ---- What Unity serializes ----

        private static bool IsFrameworkType(Type t)
        {
            string asm = t.Assembly.GetName().Name;
            return asm == "mscorlib" || asm == "netstandard" || asm.StartsWith("System", StringComparison.Ordinal);
        }

        /// <summary>A [Serializable] class or struct of the game or a stand-in (not an engine object).</summary>
        internal static bool IsCustomSerializable(Type t)
        {
            return !t.IsPrimitive && !t.IsEnum && !t.IsAbstract && !t.IsInterface && !t.IsGenericTypeDefinition
                && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && t.IsSerializable && !IsFrameworkType(t);
        }

        private static bool IsElementType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType && t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal)) return true;
            return IsCustomSerializable(t);
        }

        /// <summary>Whether a field of this type is kept by Unity's serializer.</summary>
        internal static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType()) && !t.GetElementType().IsArray;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type e = t.GetGenericArguments()[0];
                return IsElementType(e) && !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>));
            }
            return IsElementType(t);
        }

        /// <summary>Public or [SerializeField] instance fields, not [NonSerialized], readonly or const, of a serializable type.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] result;
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out result)) return result;
            }
            var list = new List<FieldInfo>();
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (!IsSerializableType(f.FieldType)) continue;
                    list.Add(f);
                }
            result = list.ToArray();
            lock (fieldCache) fieldCache[type] = result;
            return result;
        }

        // ---- New objects ----

        internal static object CreateInstance(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        /// <summary>A new component, its serialized fields as Unity leaves them: arrays and lists empty, strings "", classes made.</summary>
        internal static Component NewComponent(Type t)
        {
            var c = (Component)CreateInstance(t);
            FillDefaults(c, 0);
            return c;
        }

        internal static void FillDefaults(object obj, int depth)
        {
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                if (f.FieldType.IsValueType) continue;
                object v = f.GetValue(obj);
                if (v != null)
                {
                    if (IsCustomSerializable(f.FieldType) && depth < MaxDepth) FillDefaults(v, depth + 1);
                    continue;
                }
                f.SetValue(obj, DefaultFor(f.FieldType, depth));
            }
        }

        private static object DefaultFor(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (IsCustomSerializable(t) && depth < MaxDepth)
            {
                object o = CreateInstance(t);
                FillDefaults(o, depth + 1);
                return o;
            }
            return null;
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            GameObject sourceRoot = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (sourceRoot == null)
            {
                Object copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            var gos = new List<GameObject>(sourceRoot.SelfAndDescendants(true));

            // Objects and components, no messages yet.
            foreach (GameObject src in gos)
            {
                var dst = new GameObject(src.name, true);
                dst.m_ActiveSelf = src.m_ActiveSelf;
                dst.layer = src.layer;
                dst.tag = src.tag;
                dst.isStatic = src.isStatic;
                dst.hideFlags = src.hideFlags;
                map[src] = dst;
                map[src.transform] = dst.transform;
                Transform st = src.transform, dt = dst.transform;
                dt.m_LocalPosition = st.m_LocalPosition;
                dt.m_LocalRotation = st.m_LocalRotation;
                dt.m_LocalScale = st.m_LocalScale;
                if (st.m_Parent != null && src != sourceRoot)
                {
                    var p = (Transform)map[st.m_Parent];
                    dt.m_Parent = p;
                    p.m_Children.Add(dt);
                }
                foreach (Component c in src.m_Components)
                {
                    if (c is Transform || c.m_Destroyed) continue;
                    var nc = (Component)CreateInstance(c.GetType());
                    nc.m_GameObject = dst;
                    dst.m_Components.Add(nc);
                    map[c] = nc;
                }
            }

            // Serialized fields, references into the copy pointed at the copy.
            foreach (GameObject src in gos)
                foreach (Component c in src.m_Components)
                {
                    if (c is Transform || c.m_Destroyed) continue;
                    CopyFields(c, map[c], map, 0);
                }

            var root = (GameObject)map[sourceRoot];
            root.name = sourceRoot.name + "(Clone)";
            Transform rt = root.transform;
            if (parent != null)
            {
                rt.m_Parent = parent;
                parent.m_Children.Add(rt);
                EngineCore.SetAsset(root, parent.gameObject.m_IsAsset);
                if (worldSpace && !position.HasValue)
                {
                    // Keep the original's world placement under the new parent.
                    Transform st = sourceRoot.transform;
                    rt.m_LocalPosition = parent.InverseTransformPoint(st.position);
                    rt.m_LocalRotation = Quaternion.Inverse(parent.rotation) * st.rotation;
                }
            }
            else
            {
                EngineCore.SetAsset(root, false);
                EngineCore.AddRoot(root);
                if (!position.HasValue && sourceRoot.transform.m_Parent != null)
                {
                    // A copy at the root stands where the original stands in the world.
                    rt.m_LocalPosition = sourceRoot.transform.position;
                    rt.m_LocalRotation = sourceRoot.transform.rotation;
                }
            }
            if (position.HasValue) rt.position = position.Value;
            if (rotation.HasValue) rt.rotation = rotation.Value;

            if (root.IsLive) EngineCore.Activate(root);
            return original is Component ? map[original] : root;
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
        }

        private static object CopyValue(object v, Type declared, Dictionary<Object, Object> map, int depth)
        {
            // Only a null string becomes "". A null array, list or [Serializable] class field
            // stays null in the copy, where Unity's serializer would give an empty array or list
            // or a new instance.
            if (v == null)
                return declared == typeof(string) ? "" : null;
            var uo = v as Object;
            if (uo != null)
            {
                Object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : v;
            }
            // Copies by the value's own runtime type, so a subclass held in a field declared as a
            // base [Serializable] class stays that subclass. Unity's serializer goes by the
            // declared type and keeps only the base part.
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return v;
            var arr = v as Array;
            if (arr != null)
            {
                Type et = t.GetElementType();
                Array copy = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), et, map, depth), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) list.Add(CopyValue(e, et, map, depth));
                return list;
            }
            if (t.IsValueType && !IsCustomSerializable(t)) return v;
            if (IsCustomSerializable(t))
            {
                if (depth >= MaxDepth) return t.IsValueType ? v : null;
                object copy = t.IsValueType ? v : CreateInstance(t);
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            return v;
        }
    }
}
