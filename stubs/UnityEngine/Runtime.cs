// Stand-in for the Unity engine (UnityEngine), written for this build: the player loop that
// wakes, enables, starts, updates and destroys scripts, runs Invoke calls and coroutines,
// clones prefabs and prints the console screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    internal static class Runtime
    {
        internal class InvokeCall
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Next;
            public float Rate;
        }

        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Live = new List<MonoBehaviour>();
        internal static readonly List<InvokeCall> Invokes = new List<InvokeCall>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<Object> PendingDestroy = new List<Object>();
        internal static readonly Queue<Action> Posted = new Queue<Action>();
        internal static readonly Dictionary<string, Object> Resources = new Dictionary<string, Object>();
        internal static readonly List<string> Output = new List<string>();
        internal static readonly Dictionary<Text, string> Shown = new Dictionary<Text, string>();
        internal static bool Loading;
        internal static bool Echo = true;
        internal static bool QuitRequested;
        internal static bool QuitSent;

        private static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
        private const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static void Print(string line)
        {
            lock (Output)
            {
                Output.Add(line);
                if (Echo)
                    Console.WriteLine(line);
            }
        }

        #region Hierarchy

        internal static IEnumerable<GameObject> SceneObjects()
        {
            var result = new List<GameObject>();
            foreach (var root in Roots.ToList())
                Collect(root, result);
            return result;
        }

        private static void Collect(GameObject g, List<GameObject> result)
        {
            if (g.m_destroyed)
                return;
            result.Add(g);
            foreach (var child in g.transform.m_children.ToList())
                Collect(child.gameObject, result);
        }

        internal static string PathOf(GameObject g)
        {
            var p = g.transform.parent;
            return p == null ? g.name : PathOf(p.gameObject) + "/" + g.name;
        }

        internal static bool Matches(GameObject g, string name)
        {
            var path = PathOf(g);
            return path == name || path.EndsWith("/" + name);
        }

        internal static bool IsAncestor(GameObject ancestor, GameObject g)
        {
            for (var t = g.transform.parent; t != null; t = t.parent)
                if (t.gameObject == ancestor)
                    return true;
            return false;
        }

        #endregion

        #region Lifecycle

        internal static MethodInfo FindMethod(Type type, string name, params Type[] args)
        {
            var key = type.FullName + ":" + name + ":" + args.Length;
            MethodInfo m;
            lock (s_methods)
            {
                if (s_methods.TryGetValue(key, out m))
                    return m;
                for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                    m = t.GetMethod(name, AllInstance, null, args, null);
                s_methods[key] = m;
            }
            return m;
        }

        internal static void Call(MonoBehaviour b, string name, params object[] args)
        {
            var m = FindMethod(b.GetType(), name, args.Select(a => a.GetType()).ToArray());
            if (m == null)
                return;
            try
            {
                var result = m.Invoke(b, args);
                if (result is IEnumerator routine)
                    StartCoroutine(b, routine, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Refresh(GameObject g)
        {
            var components = new List<Component>();
            CollectComponents(g, components);
            foreach (var c in components)
                Refresh(c);
        }

        private static void CollectComponents(GameObject g, List<Component> result)
        {
            result.AddRange(g.m_components);
            foreach (var child in g.transform.m_children.ToList())
                CollectComponents(child.gameObject, result);
        }

        /// <summary>Brings a script in line with its object: Awake once when first active, then OnEnable/OnDisable.</summary>
        internal static void Refresh(Component c)
        {
            var b = c as MonoBehaviour;
            if (b == null || b.m_destroyed || Loading)
                return;
            var g = b.gameObject;
            if (!b.m_awoken && g.activeInHierarchy && !g.IsAsset)
            {
                b.m_awoken = true;
                Live.Add(b);
                Call(b, "Awake");
            }
            var on = b.m_awoken && !b.m_destroyed && g.activeInHierarchy && !g.IsAsset && b.enabled;
            if (on && !b.m_onEnabled)
            {
                b.m_onEnabled = true;
                Call(b, "OnEnable");
            }
            else if (!on && b.m_onEnabled)
            {
                b.m_onEnabled = false;
                Call(b, "OnDisable");
            }
            if (!g.activeInHierarchy)
                StopCoroutines(b, co => true);
        }

        /// <summary>Wakes the scene built while loading: scripts of the given types first, in that order, then the rest in hierarchy order.</summary>
        internal static void WakeScene(Type[] order)
        {
            Loading = false;
            var all = new List<Component>();
            foreach (var root in Roots.ToList())
                CollectComponents(root, all);
            Func<Component, int> rank = c =>
            {
                var i = Array.FindIndex(order, t => t.IsInstanceOfType(c));
                return i < 0 ? order.Length : i;
            };
            foreach (var c in all.OrderBy(rank).ToList())
                Refresh(c);
        }

        internal static void SendToAll(string message, params object[] args)
        {
            foreach (var b in Live.ToList())
                if (b.m_onEnabled && !b.m_destroyed)
                    Call(b, message, args);
        }

        #endregion

        #region Frame

        internal static void Frame(float dt)
        {
            Time.Advance(dt);
            while (true)
            {
                Action a;
                lock (Posted)
                {
                    if (Posted.Count == 0)
                        break;
                    a = Posted.Dequeue();
                }
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            List<MonoBehaviour> pending;
            while ((pending = Live.Where(b => b.m_onEnabled && !b.m_started && !b.m_destroyed).ToList()).Count > 0)
            {
                foreach (var b in pending)
                {
                    if (b.m_started || !b.m_onEnabled || b.m_destroyed)
                        continue;
                    b.m_started = true;
                    Call(b, "Start");
                }
            }

            foreach (var call in Invokes.ToList())
            {
                while (Invokes.Contains(call) && call.Next <= Time.time)
                {
                    if (call.Owner.m_destroyed)
                    {
                        Invokes.Remove(call);
                        break;
                    }
                    if (call.Rate > 0)
                        call.Next += call.Rate;
                    else
                        Invokes.Remove(call);
                    Call(call.Owner, call.Method);
                }
            }

            foreach (var b in Live.ToList())
                if (b.m_onEnabled && b.m_started && !b.m_destroyed)
                    Call(b, "Update");

            foreach (var co in Coroutines.ToList())
            {
                if (co.m_done || co.m_lastFrame == Time.frameCount)
                    continue;
                var ready = co.m_wait == null || (co.m_wait is Coroutine other ? other.m_done : Time.time >= co.m_resumeAt);
                if (ready)
                    Step(co);
            }
            Coroutines.RemoveAll(co => co.m_done);

            foreach (var o in PendingDestroy.ToList())
                DestroyNow(o);
            PendingDestroy.Clear();

            if (QuitRequested && !QuitSent)
            {
                QuitSent = true;
                SendToAll("OnApplicationQuit");
            }

            PrintScreen();
        }

        private static void PrintScreen()
        {
            var visible = new HashSet<Text>();
            foreach (var g in SceneObjects())
            {
                if (!g.activeInHierarchy)
                    continue;
                foreach (var t in g.m_components.OfType<Text>())
                {
                    if (!t.enabled || t.m_destroyed)
                        continue;
                    visible.Add(t);
                    string before;
                    var seen = Shown.TryGetValue(t, out before);
                    if ((!seen && t.text != "") || (seen && before != t.text))
                        Print("[" + PathOf(g) + "] " + t.text.Replace("\n", " | "));
                    Shown[t] = t.text;
                }
            }
            foreach (var t in Shown.Keys.Where(k => !visible.Contains(k)).ToList())
                Shown.Remove(t);
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (owner.m_destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_owner = owner, m_routine = routine, m_name = name };
            Coroutines.Add(co);
            Step(co);
            return co;
        }

        private static void Step(Coroutine co)
        {
            co.m_lastFrame = Time.frameCount;
            try
            {
                if (!co.m_routine.MoveNext())
                {
                    co.m_done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                co.m_done = true;
                return;
            }
            var current = co.m_routine.Current;
            // Any other yielded value, including an IEnumerator, only makes the coroutine resume
            // on the next frame. Unity runs a yielded IEnumerator as a nested coroutine and waits
            // for it to finish.
            co.m_wait = current is YieldInstruction || current is WaitForSecondsRealtime ? current : null;
            if (current is WaitForSeconds ws)
                co.m_resumeAt = Time.time + ws.m_seconds;
            if (current is WaitForSecondsRealtime wr)
                co.m_resumeAt = Time.time + wr.m_seconds;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in Coroutines)
                if (co.m_owner == (object)owner && which(co))
                    co.m_done = true;
        }

        #endregion

        #region Destroy

        internal static void DestroyLater(Object o)
        {
            if (o && !PendingDestroy.Contains(o))
                PendingDestroy.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (!o)
                return;
            var g = o as GameObject;
            if (g != null)
            {
                var components = new List<Component>();
                CollectComponents(g, components);
                Retire(components);
                if (g.transform.parent != null)
                    g.transform.parent.m_children.Remove(g.transform);
                else
                    Roots.Remove(g);
                foreach (var c in components)
                    c.gameObject.m_destroyed = true;
            }
            else if (o is Component c && !(o is Transform))
            {
                Retire(new List<Component> { c });
                c.gameObject.m_components.Remove(c);
            }
            else
            {
                // A Transform is only flagged as destroyed, while its game object and other
                // components stay in place; the same applies to any object that is neither a game
                // object nor a component. Unity refuses to destroy a Transform and logs an error
                // instead.
                o.m_destroyed = true;
            }
        }

        private static void Retire(List<Component> components)
        {
            foreach (var b in components.OfType<MonoBehaviour>().Where(b => b.m_onEnabled))
            {
                b.m_onEnabled = false;
                Call(b, "OnDisable");
            }
            foreach (var b in components.OfType<MonoBehaviour>().Where(b => b.m_awoken && !b.m_destroyed))
                Call(b, "OnDestroy");
            foreach (var c in components)
            {
                c.m_destroyed = true;
                var b = c as MonoBehaviour;
                if (b == null)
                    continue;
                Live.Remove(b);
                StopCoroutines(b, co => true);
                Invokes.RemoveAll(i => i.Owner == (object)b);
            }
        }

        #endregion

        #region Prefabs and serialization

        private static bool IsBuiltIn(Type t)
        {
            return t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && !IsBuiltIn(t) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(AllInstance))
                    if (!f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
                        yield return f;
        }

        private static bool IsSerializable(Type t)
        {
            if (t.IsArray)
                return IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializable(t.GetGenericArguments()[0]);
            // Every value type passes, and arrays and lists pass whenever their element type does.
            // As a result, nested arrays or lists and structs without the Serializable attribute
            // count as serialized here, while Unity's serializer skips both.
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsClass && t.IsSerializable && !t.IsAbstract && !t.IsGenericType);
        }

        /// <summary>Null serialized fields get what Unity's serializer gives them.</summary>
        internal static void SetSerializedDefaults(object o, int depth = 0)
        {
            // Defaults stop five levels of nesting down, whereas Unity's serializer goes to a
            // depth of ten.
            if (depth > 5)
                return;
            foreach (var f in SerializedFields(o.GetType()))
            {
                if (f.GetValue(o) != null)
                    continue;
                var t = f.FieldType;
                if (t == typeof(string))
                    f.SetValue(o, "");
                else if (t.IsArray)
                    f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType)
                    f.SetValue(o, Activator.CreateInstance(t));
                else if (!typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    var value = Activator.CreateInstance(t);
                    SetSerializedDefaults(value, depth + 1);
                    f.SetValue(o, value);
                }
            }
        }

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            var sourceRoot = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(sourceRoot, map);
            copy.name = sourceRoot.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, (Component)pair.Value, map);
            if (parent != null)
                copy.transform.SetParent(parent, worldPositionStays);
            else
                Refresh(copy);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            copy.m_activeSelf = source.m_activeSelf;
            map[source] = copy;
            var t = (RectTransform)copy.transform;
            var st = (RectTransform)source.transform;
            t.localPosition = st.localPosition;
            t.localScale = st.localScale;
            t.sizeDelta = st.sizeDelta;
            t.offsetMin = st.offsetMin;
            t.offsetMax = st.offsetMax;
            map[st] = t;
            foreach (var c in source.m_components.Skip(1))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType());
                cc.m_gameObject = copy;
                copy.m_components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in source.transform.m_children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                Roots.Remove(childCopy);
                childCopy.transform.m_parent = t;
                t.m_children.Add(childCopy.transform);
            }
            return copy;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (!IsBuiltIn(from.GetType()))
            {
                foreach (var f in SerializedFields(from.GetType()))
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
            }
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                if (!IsBuiltIn(t) || t == typeof(MonoBehaviour))
                    continue;
                foreach (var f in t.GetFields(AllInstance))
                {
                    // UnityEvent fields of built-in components keep whatever the new instance was
                    // constructed with, so persistent listeners set on the source are not carried
                    // to the clone. Unity's Instantiate copies them.
                    if (f.IsInitOnly || typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType))
                        continue;
                    var v = f.GetValue(from);
                    f.SetValue(to, v is Object o && map.ContainsKey(o) ? map[o] : v);
                }
            }
        }

        private static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType)
                return v;
            if (v is Object o)
                return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (var i = 0; i < a.Length; i++)
                    copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var item in list)
                    copy.Add(CopyValue(item, map));
                return copy;
            }
            var clone = Activator.CreateInstance(v.GetType());
            foreach (var f in SerializedFields(v.GetType()))
                f.SetValue(clone, CopyValue(f.GetValue(v), map));
            return clone;
        }

        #endregion
    }
}
