// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Object, GameObject, Component and their subclasses keep a tree of transforms and a component
    /// list per object, sending Awake, OnEnable and OnDisable as components are added, objects
    /// activated or deactivated, parents changed and components removed, with Transform reduced to
    /// a 2D position, scale and one z angle.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        public string name;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o == null ? destroyed : ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            // Neither path sends OnDestroy, which Unity gives to each awoken MonoBehaviour it
            // destroys, and a Transform is silently left alone where Unity refuses with an error.
            if (obj is GameObject go) go.Destroy();
            else if (obj is Component c && !(c is Transform)) c.gameObject.RemoveComponent(c);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.persistent = true;
        }

        /// <summary>The first active and enabled behaviour of type T in the loaded scenes, or null.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            // Only MonoBehaviours are searched, so a type such as Transform or Collider2D is never
            // found here, while Unity's search covers every loaded component type.
            foreach (MonoBehaviour mb in Engine.behaviours)
                if (mb is T found && !mb.destroyed && mb.isActiveAndEnabled) return found;
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class SerializeField : Attribute { }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool persistent;
        bool active = true;
        public string tag = "Untagged";
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = Array.IndexOf(types, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            transform.Attach(this);
            components.Add(transform);
            Engine.Created(this);
            foreach (Type t in types)
                if (t != typeof(RectTransform)) AddComponent(t);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new() => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.Attach(this);
            components.Add(c);
            if (c is MonoBehaviour mb) Engine.behaviours.Add(mb);
            if (c is Collider2D col) Engine.colliders.Add(col);
            if (!Engine.Deferring && activeInHierarchy) c.Wake();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t && !c.destroyed) return t;
            return default;
        }

        /// <summary>Every component of type T in this object and its children (the host's lookups).</summary>
        public List<T> GetComponentsInChildren<T>()
        {
            // Objects inactive in the hierarchy are included here, whereas Unity's form without
            // includeInactive leaves them out, and the result is a List rather than Unity's array.
            var list = new List<T>();
            foreach (Component c in components)
                if (c is T t && !c.destroyed) list.Add(t);
            foreach (Transform child in transform.children)
                list.AddRange(child.gameObject.GetComponentsInChildren<T>());
            return list;
        }

        public void SetActive(bool value)
        {
            // Unity raises MissingReferenceException for a destroyed object; this stub throws
            // InvalidOperationException instead.
            if (destroyed) throw new InvalidOperationException("The GameObject '" + name + "' has been destroyed but you are still trying to access it.");
            if (value == active) return;
            bool before = activeInHierarchy;
            active = value;
            if (Engine.Deferring || before == activeInHierarchy) return;
            if (value) Activate(); else Deactivate();
        }

        /// <summary>Awake (once) and OnEnable for every component that has just become active.</summary>
        internal void Activate()
        {
            foreach (Component c in components.ToArray())
                if (!destroyed && active) c.Wake();
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.active) child.gameObject.Activate();
        }

        internal void Deactivate()
        {
            foreach (Component c in components.ToArray())
                c.Sleep();
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.active) child.gameObject.Deactivate();
        }

        internal void RemoveComponent(Component c)
        {
            if (activeInHierarchy) c.Sleep();
            c.destroyed = true;
            components.Remove(c);
        }

        internal void Destroy()
        {
            if (activeInHierarchy) Deactivate();
            MarkDestroyed();
            transform.SetParent(null, true);
            Engine.roots.Remove(this);
        }

        void MarkDestroyed()
        {
            destroyed = true;
            foreach (Component c in components) c.destroyed = true;
            foreach (Transform child in transform.children) child.gameObject.MarkDestroyed();
        }

        public override string ToString() => name;
    }

    public class Component : Object
    {
        GameObject owner;
        internal bool awoken;
        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public string tag => owner.tag;

        internal void Attach(GameObject go) { owner = go; name = go.name; }
        public T GetComponent<T>() => owner.GetComponent<T>();

        internal virtual void Wake() { awoken = true; }
        internal virtual void Sleep() { }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (value == isEnabled) return;
                isEnabled = value;
                if (!awoken || !gameObject.activeInHierarchy) return;
                if (value) OnEnabled(); else OnDisabled();
            }
        }
        public bool isActiveAndEnabled => isEnabled && !destroyed && gameObject.activeInHierarchy;
        internal override void Wake()
        {
            bool first = !awoken;
            base.Wake();
            if (first && this is MonoBehaviour mb) Engine.Send(mb, "Awake");
            if (isEnabled && !destroyed && gameObject.activeInHierarchy) OnEnabled();
        }
        internal override void Sleep() { if (awoken && isEnabled) OnDisabled(); }
        internal virtual void OnEnabled() { }
        internal virtual void OnDisabled() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal override void OnEnabled() { Engine.Send(this, "OnEnable"); }
        internal override void OnDisabled() { Engine.Send(this, "OnDisable"); }
        internal override void Sleep()
        {
            base.Sleep();
            Engine.StopCoroutines(this);
        }
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stopped = true; }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentT;
        Vector3 localPos;
        Vector3 localScl = Vector3.one;
        float localAngle;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public Transform root => parentT == null ? this : parentT.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.GetEnumerator();

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 pos = position, scale = lossyScale;
            float angle = worldAngle;
            if (parentT != null) parentT.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            bool wasActive = gameObject.activeInHierarchy;
            parentT = p;
            if (p != null) p.children.Add(this);
            else if (!gameObject.destroyed) Engine.roots.Add(gameObject);
            if (worldPositionStays)
            {
                localAngle = angle - (p == null ? 0 : p.worldAngle);
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
                position = pos;
            }
            if (Engine.Deferring || gameObject.destroyed || wasActive == gameObject.activeInHierarchy) return;
            if (wasActive) gameObject.Deactivate(); else gameObject.Activate();
        }

        public int GetSiblingIndex() => parentT == null ? Engine.roots.IndexOf(gameObject) : parentT.children.IndexOf(this);
        /// <summary>
        /// On a root object both calls do nothing, whereas Unity also reorders roots within the
        /// scene.
        /// </summary>
        public void SetAsFirstSibling() { if (parentT != null) { parentT.children.Remove(this); parentT.children.Insert(0, this); } }
        public void SetAsLastSibling() { if (parentT != null) { parentT.children.Remove(this); parentT.children.Add(this); } }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        static Vector3 Rotate(Vector3 v, float deg)
        {
            float r = deg * Mathf.Deg2Rad, c = MathF.Cos(r), s = MathF.Sin(r);
            return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
        }

        internal float worldAngle => localAngle + (parentT == null ? 0 : parentT.worldAngle);
        public Vector3 lossyScale
        {
            get
            {
                if (parentT == null) return localScl;
                Vector3 p = parentT.lossyScale;
                return new Vector3(p.x * localScl.x, p.y * localScl.y, p.z * localScl.z);
            }
        }

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 position
        {
            get
            {
                if (parentT == null) return localPos;
                Vector3 s = parentT.lossyScale;
                return parentT.position + Rotate(new Vector3(localPos.x * s.x, localPos.y * s.y, localPos.z * s.z), parentT.worldAngle);
            }
            set
            {
                if (parentT == null) { localPos = value; return; }
                Vector3 v = Rotate(value - parentT.position, -parentT.worldAngle), s = parentT.lossyScale;
                localPos = new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
            }
        }
        public Quaternion rotation
        {
            get => new Quaternion { z = worldAngle };
            set => localAngle = value.z - (parentT == null ? 0 : parentT.worldAngle);
        }
        public Quaternion localRotation { get => new Quaternion { z = localAngle }; set => localAngle = value.z; }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = new Quaternion { z = value.z }; }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localAngle = value.z; }
        public Vector3 up
        {
            get => Rotate(Vector3.up, worldAngle);
            set => rotation = new Quaternion { z = MathF.Atan2(-value.x, value.y) * Mathf.Rad2Deg };
        }
        /// <summary>
        /// Only zAngle is applied; Unity would also turn about x and y.
        /// </summary>
        public void Rotate(float xAngle, float yAngle, float zAngle) { localAngle += zAngle; }
    }

    public class RectTransform : Transform { }
}
