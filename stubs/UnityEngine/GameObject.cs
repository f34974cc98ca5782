// Stands in for Unity's engine API (UnityEngine): GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, prefab, keep;
        public Transform transform { get; internal set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            EngineHost.Register(this);
            foreach (var t in components) AddComponent(t);
        }

        public GameObject gameObject => this;
        public bool activeSelf => active;
        // the active flags up the hierarchy, prefab or not
        internal bool ActiveChain => active && (transform.parent == null || transform.parent.gameObject.ActiveChain);
        internal bool IsPrefab => prefab || transform.parent != null && transform.parent.gameObject.IsPrefab;
        public bool activeInHierarchy => !destroyed && ActiveChain && !IsPrefab;

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            EngineHost.Refresh(this);
        }

        internal void Attach(Component c) { c.gameObject = this; components.Add(c); }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            if (type == typeof(RectTransform)) return transform as RectTransform ?? ((RectTransform)(transform = transform.ToRect()));
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb) EngineHost.RefreshOne(mb);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        /// <summary>
        /// Inactive GameObjects are searched too in this stub, unlike Unity, where
        /// GetComponentInParent without includeInactive returns components only from active
        /// GameObjects.
        /// </summary>
        public Component GetComponentInParent(Type type)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        // this object and its descendants, depth first; inactive ones only when asked
        IEnumerable<GameObject> Tree(bool includeInactive)
        {
            if (!includeInactive && !ActiveChain) yield break;
            yield return this;
            foreach (var ch in transform.children.ToArray())
                foreach (var g in ch.gameObject.Tree(includeInactive)) yield return g;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;
        public bool enabled
        {
            get => enabledFlag;
            set { if (enabledFlag == value) return; enabledFlag = value; if (this is MonoBehaviour mb) EngineHost.RefreshOne(mb); }
        }
        public bool isActiveAndEnabled => enabledFlag && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        // life cycle state kept by EngineHost
        internal bool awoken, running, started;
        public bool useGUILayout = true;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
        internal void StopAllCoroutines() { foreach (var c in EngineHost.coroutines) if (c.owner == this) c.done = true; }

        public void Invoke(string methodName, float time) => EngineHost.invokes.Add(new EngineHost.Invocation { owner = this, method = methodName, at = EngineHost.now + time, rate = -1f });
        public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineHost.invokes.Add(new EngineHost.Invocation { owner = this, method = methodName, at = EngineHost.now + time, rate = repeatRate });
        public void CancelInvoke(string methodName) => EngineHost.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
    }
}
