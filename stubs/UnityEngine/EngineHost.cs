// Stands in for the Unity engine's own loop (UnityEngine): scene wiring, life cycle messages, frames,
// coroutines, Invoke, Destroy and Instantiate. Stand-in only: Unity has no such class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Object> doomed = new List<Object>();
        static List<GameObject> sceneObjects;
        static int hold, sceneToLoad = -1;
        internal static double now; // Time.time, kept in double so waits end on the frame they are due
        const double Slack = 1e-4;  // float steps summed may fall a hair short of a due time

        public static Action<int> SceneLoader;
        public static Action<string> Print = Console.WriteLine;
        public static bool QuitRequested;

        /// <summary>Every GameObject not destroyed, in creation order (filter by activeInHierarchy for the running ones).</summary>
        public static IEnumerable<GameObject> AllObjects => objects.Where(o => !o.destroyed).ToList();

        internal sealed class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double at;
            public float rate;
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            sceneObjects?.Add(go);
        }

        public static void BeginScene() => sceneObjects = new List<GameObject>();

        public static void EndScene()
        {
            var made = sceneObjects;
            foreach (var go in made.ToArray())
                foreach (var c in go.components.ToArray())
                    if (!(c is Transform)) FillFields(c, go, 0);
            sceneObjects = null;
            foreach (var go in made) RefreshComponents(go);
        }

        public static void MakePrefab(GameObject go)
        {
            go.prefab = true;
            Refresh(go);
        }

        internal static void LoadScene(int index) => sceneToLoad = index;

        public static void Frame(float deltaTime)
        {
            Time.frameCount++;
            Time.unscaledTime += deltaTime;
            Time.deltaTime = deltaTime;
            now += deltaTime;
            Time.time = (float)now;
            Input.BeginFrame();

            var live = Running();
            foreach (var mb in live)
                if (mb.running && !mb.started)
                {
                    mb.started = true;
                    if (Send(mb, "Start") is IEnumerator e) mb.StartCoroutine(e);
                }
            foreach (var mb in live) if (mb.running && mb.started) Send(mb, "Update");
            foreach (var inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv)) continue;
                if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
                if (now + Slack < inv.at) continue;
                if (inv.rate > 0f) inv.at += inv.rate; else invokes.Remove(inv);
                Send(inv.owner, inv.method);
            }
            RunCoroutines();
            foreach (var mb in live) if (mb.running && mb.started) Send(mb, "LateUpdate");

            while (doomed.Count > 0)
            {
                var list = doomed.ToArray();
                doomed.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            if (sceneToLoad >= 0)
            {
                int i = sceneToLoad;
                sceneToLoad = -1;
                foreach (var go in objects.ToArray())
                    if (!go.destroyed && go.transform.parent == null && !go.keep) DestroyNow(go);
                SceneLoader?.Invoke(i);
            }
            Input.EndFrame();
        }

        // enabled behaviours of running objects, in creation order
        static List<MonoBehaviour> Running()
        {
            var l = new List<MonoBehaviour>();
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (c is MonoBehaviour mb && mb.running) l.Add(mb);
            return l;
        }

        // ---- life cycle ----

        // brings the behaviours of go and its children in line with their active/enabled state
        internal static void Refresh(GameObject go)
        {
            if (sceneObjects != null || hold > 0) return;
            RefreshComponents(go);
            foreach (var ch in go.transform.children.ToArray()) Refresh(ch.gameObject);
        }

        static void RefreshComponents(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb) RefreshOne(mb);
        }

        internal static void RefreshOne(MonoBehaviour mb)
        {
            if (sceneObjects != null || hold > 0 || mb.destroyed || mb.gameObject == null) return;
            if (mb.gameObject.activeInHierarchy && !mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            bool live = mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy;
            bool run = live && mb.enabled;
            if (run != mb.running)
            {
                mb.running = run;
                Send(mb, run ? "OnEnable" : "OnDisable");
            }
            if (!live) mb.StopAllCoroutines();
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static object Send(MonoBehaviour mb, string name, params object[] args)
        {
            var key = (mb.GetType(), name);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = mb.GetType(); m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                methods[key] = m;
            }
            if (m == null) return null;
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            // Between BeginScene and EndScene a coroutine starts even on an inactive object, where
            // Unity logs this error and starts none.
            if (!owner.gameObject.activeInHierarchy && sceneObjects == null)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.stepFrame = Time.frameCount;
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more || co.done)
            {
                co.done = true;
                // a routine waiting on this one goes on at once
                foreach (var parent in coroutines.ToArray()) if (!parent.done && parent.wait == co) Step(parent);
                return;
            }
            co.wait = co.routine.Current;
            if (co.wait is IEnumerator inner) co.wait = co.owner.StartCoroutine(inner);
            if (co.wait is WaitForSeconds w) co.resumeAt = now + w.seconds;
        }

        static bool Ready(Coroutine co)
        {
            if (co.wait is Coroutine inner) return inner.done;
            if (co.stepFrame >= Time.frameCount) return false;
            if (co.wait is WaitForSeconds) return now + Slack >= co.resumeAt;
            // This blocks the frame until the request completes; in Unity, a yielded WWW lets
            // frames go on until it is done.
            if (co.wait is WWW www) www.Wait();
            return true;
        }

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (Ready(co)) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- destroy ----

        internal static void DestroyLater(Object obj)
        {
            if (obj) doomed.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                foreach (var ch in go.transform.children.ToArray()) DestroyNow(ch.gameObject);
                foreach (var c in go.components.ToArray()) Kill(c);
                go.destroyed = true;
                go.transform.parentT?.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                Kill(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Kill(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.running) { mb.running = false; Send(mb, "OnDisable"); }
                mb.StopAllCoroutines();
                invokes.RemoveAll(i => i.owner == mb);
                if (mb.awoken) Send(mb, "OnDestroy");
            }
            c.destroyed = true;
        }

        // ---- Instantiate ----

        internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
        {
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // A copy of an object outside any GameObject is shallow, so its arrays, lists and
                // other reference fields stay shared with the original; Unity's Instantiate copies
                // such an asset's serialized fields.
                var o = (T)CloneMethod.Invoke(original, null);
                o.name = original.name + "(Clone)";
                return o;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            hold++;
            GameObject copy;
            try
            {
                copy = CopyTree(src, map, pairs);
                // Every instance field is copied, private and non-serialized ones included;
                // Unity's Instantiate copies only serialized fields and leaves the rest at the
                // values the constructor gives.
                foreach (var (from, to) in pairs) CopyFields(from, to, map);
                copy.name = src.name + "(Clone)";
                copy.transform.localPos = position ?? src.transform.position;
                copy.transform.localRot = rotation ?? src.transform.rotation;
            }
            finally { hold--; }
            Refresh(copy);
            return (T)map[original];
        }

        static readonly MethodInfo CloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name) { active = src.active };
            map[src] = go;
            var st = src.transform;
            var t = st is RectTransform ? go.AddComponent<RectTransform>() : go.transform;
            t.localPos = st.localPos; t.localRot = st.localRot; t.localScl = st.localScl;
            map[st] = t;
            pairs.Add((st, t));
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var ch in st.children)
                CopyTree(ch.gameObject, map, pairs).transform.SetParent(t, false);
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // instance fields below the engine's own base classes
        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var f)) return f;
            var l = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Transform) && t != typeof(MonoBehaviour); t = t.BaseType)
                l.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return fieldCache[type] = l.ToArray();
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in Fields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        // a [Serializable] class or struct of the game or the stand-ins (Unity copies and fills those)
        internal static bool IsPlainSerializable(Type t) =>
            !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
            && t.IsDefined(typeof(SerializableAttribute), false) && !IsSystem(t.Assembly);

        static bool IsSystem(Assembly a)
        {
            var n = a.GetName().Name;
            return n.StartsWith("System") || n == "mscorlib" || n == "netstandard";
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (map.TryGetValue(v, out var done)) return done;
            var type = v.GetType();
            if (v is Array a)
            {
                var na = Array.CreateInstance(type.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(type);
                map[v] = nl;
                foreach (var e in (IList)v) nl.Add(CopyValue(e, map));
                return nl;
            }
            if (IsPlainSerializable(type))
            {
                var n = CloneMethod.Invoke(v, null);
                map[v] = n;
                CopyFields(v, n, map);
                return n;
            }
            // Other reference types, such as a Dictionary, stay shared between the original and
            // the copy; Unity does not serialize those, so its copy keeps the field's initial
            // value.
            return v;
        }

        // ---- unset inspector references of scene objects ----

        static void FillFields(object target, GameObject owner, int depth)
        {
            foreach (var f in Fields(target.GetType()))
            {
                if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                if (f.GetValue(target) != null) continue;
                var t = f.FieldType;
                object v = null;
                if (t == typeof(string)) v = "";
                else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
                else if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && t.Assembly == typeof(Component).Assembly && !t.IsAbstract)
                {
                    // Unity leaves an unset object reference null, but here an empty GameObject,
                    // Transform or engine-component field gets a new child object named after the
                    // field; fields typed as the game's own scripts stay null.
                    var child = new GameObject(f.Name);
                    child.transform.SetParent(owner.transform, false);
                    v = t == typeof(GameObject) ? child : t == typeof(Transform) ? child.transform : (object)child.AddComponent(t);
                }
                else if (IsPlainSerializable(t) && depth < 5 && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    v = Activator.CreateInstance(t, true);
                    FillFields(v, owner, depth + 1);
                }
                if (v != null) f.SetValue(target, v);
            }
        }
    }
}
