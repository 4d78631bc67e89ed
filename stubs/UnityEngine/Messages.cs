// Stand-in for the Unity engine (UnityEngine): finding and calling Unity's messages on scripts by name, private ones included.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();

        /// <summary>The methods of that name on the type or its bases (below MonoBehaviour), most derived first.</summary>
        private static MethodInfo[] Find(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            MethodInfo[] found;
            lock (cache)
            {
                if (cache.TryGetValue(key, out found)) return found;
            }
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Flags))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
            found = list.ToArray();
            lock (cache) cache[key] = found;
            return found;
        }

        /// <summary>The method to call for a message with this argument (or none).</summary>
        private static MethodInfo Pick(Type type, string name, object arg, bool hasArg)
        {
            MethodInfo[] ms = Find(type, name);
            if (ms.Length == 0) return null;
            if (hasArg)
            {
                foreach (MethodInfo m in ms)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null : ps[0].ParameterType.IsInstanceOfType(arg))) return m;
                }
            }
            foreach (MethodInfo m in ms)
                if (m.GetParameters().Length == 0) return m;
            return hasArg ? null : ms[0];
        }

        internal static bool Has(Type type, string name) { return Find(type, name).Length > 0; }

        /// <summary>Calls the method; a returned IEnumerator is started as a coroutine; an exception is logged.</summary>
        private static void Call(MonoBehaviour target, MethodInfo m, object arg)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try
            {
                object result = m.Invoke(target, args);
                var routine = result as IEnumerator;
                if (routine != null && target.m_GameObject != null && target.m_GameObject.IsLive)
                    Coroutines.Start(target, routine, m.Name);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
            }
        }

        private static readonly Dictionary<KeyValuePair<Type, string>, Func<MonoBehaviour, object>> compiled = new Dictionary<KeyValuePair<Type, string>, Func<MonoBehaviour, object>>();

        /// <summary>A compiled call of the parameterless method of that name (null when there is none): messages sent every frame stay cheap.</summary>
        private static Func<MonoBehaviour, object> Compiled(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            Func<MonoBehaviour, object> f;
            lock (compiled)
            {
                if (compiled.TryGetValue(key, out f)) return f;
            }
            MethodInfo m = null;
            foreach (MethodInfo c in Find(type, name))
                if (c.GetParameters().Length == 0 && !c.ContainsGenericParameters) { m = c; break; }
            if (m != null)
            {
                ParameterExpression p = Expression.Parameter(typeof(MonoBehaviour), "target");
                Expression call = Expression.Call(Expression.Convert(p, m.DeclaringType), m);
                Expression body = m.ReturnType == typeof(void)
                    ? (Expression)Expression.Block(call, Expression.Constant(null, typeof(object)))
                    : Expression.Convert(call, typeof(object));
                f = Expression.Lambda<Func<MonoBehaviour, object>>(body, p).Compile();
            }
            lock (compiled) compiled[key] = f;
            return f;
        }

        /// <summary>Sends one of Unity's messages (Awake, Update, ...) to a script if it has that method.</summary>
        internal static void Message(MonoBehaviour target, string name)
        {
            Func<MonoBehaviour, object> f = Compiled(target.GetType(), name);
            if (f == null) return;
            object result;
            try
            {
                result = f(target);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target);
                return;
            }
            var routine = result as IEnumerator;
            if (routine != null && target.m_GameObject != null && target.m_GameObject.IsLive)
                Coroutines.Start(target, routine, name);
        }

        internal static void Message(MonoBehaviour target, string name, object arg)
        {
            MethodInfo m = Pick(target.GetType(), name, arg, true);
            if (m != null) Call(target, m, arg);
        }

        /// <summary>SendMessage: every script on the object that has the method gets the call. True when one did.</summary>
        internal static bool Send(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed) continue;
                MethodInfo m = Pick(mb.GetType(), name, value, value != null);
                if (m == null) continue;
                received = true;
                Call(mb, m, value);
            }
            return received;
        }

        /// <summary>SendMessage with an argument given as text, turned into the type the receiving method takes.</summary>
        internal static bool SendText(GameObject go, string name, string text)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed) continue;
                MethodInfo chosen = null;
                object arg = null;
                foreach (MethodInfo m in Find(mb.GetType(), name))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (text == null && ps.Length == 0) { chosen = m; break; }
                    if (text != null && ps.Length == 1 && TryConvert(text, ps[0].ParameterType, out arg)) { chosen = m; break; }
                }
                if (chosen == null && text != null)
                    foreach (MethodInfo m in Find(mb.GetType(), name))
                        if (m.GetParameters().Length == 0) { chosen = m; break; }
                if (chosen == null) continue;
                received = true;
                Call(mb, chosen, arg);
            }
            return received;
        }

        private static bool TryConvert(string text, Type t, out object value)
        {
            value = null;
            try
            {
                if (t == typeof(string) || t == typeof(object)) { value = text; return true; }
                if (t.IsEnum) { value = Enum.Parse(t, text, true); return true; }
                if (t == typeof(bool)) { value = bool.Parse(text); return true; }
                if (t.IsPrimitive || t == typeof(decimal))
                {
                    value = Convert.ChangeType(text, t, System.Globalization.CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>Invoke: calls a parameterless method by name.</summary>
        internal static void Invoke(MonoBehaviour target, string name)
        {
            MethodInfo m = Pick(target.GetType(), name, null, false);
            if (m == null || m.GetParameters().Length != 0)
            {
                Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            Call(target, m, null);
        }

        /// <summary>StartCoroutine(string): calls the method for the IEnumerator it returns (one returning none is just called).</summary>
        internal static IEnumerator CallForEnumerator(MonoBehaviour target, string name, object value)
        {
            MethodInfo m = Pick(target.GetType(), name, value, value != null);
            if (m == null) return null;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try
            {
                // A method that yields nothing is called once, as Unity does, and its coroutine ends at once.
                if (!typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) { m.Invoke(target, args); return new object[0].GetEnumerator(); }
                return (IEnumerator)m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
                return null;
            }
        }
    }
}
