// Stand-in for UnityEngine's object model: Object (with Unity's "destroyed equals null"),
// GameObject, Component, Behaviour, MonoBehaviour (Invoke, coroutines), Transform with parent
// composition, RectTransform and SerializeField. The frame loop that drives them is PlayerLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        internal bool destroyed;
        string _name = "";

        public virtual string name { get => _name; set => _name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => o is Object u ? this == u : o is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Prefabs.Clone(original, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Prefabs.Clone(original, position, rotation);

        /// <summary>Removes the object at the end of the frame; from then on it equals null.</summary>
        public static void Destroy(Object obj)
        {
            if (!(obj is null)) PlayerLoop.destroyQueue.Add(obj);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true, isPrefab;

        public int layer;
        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => selfActive;
        public bool activeInHierarchy => selfActive && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new RectTransform();
            Attach(transform);
            PlayerLoop.roots.Add(this);
        }

        internal GameObject(string name, bool inScene) : this(name)
        {
            if (!inScene) PlayerLoop.roots.Remove(this);
        }

        void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            if (typeof(T) == typeof(RectTransform) || typeof(T) == typeof(Transform)) return transform as T;
            T c = new T();
            Attach(c);
            PlayerLoop.Awaken(c);
            return c;
        }

        internal Component AddComponent(Type t)
        {
            Component c = (Component)Activator.CreateInstance(t);
            Attach(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed) return t;
            }
            return default;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; !(t is null); t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            selfActive = value;
            if (value) PlayerLoop.AwakenTree(this);
        }

        /// <summary>True while its root stands in the loaded scene (not a prefab, not destroyed).</summary>
        internal bool InScene
        {
            get
            {
                Transform t = transform;
                while (!(t.parent is null)) t = t.parent;
                return !t.gameObject.destroyed && !t.gameObject.isPrefab && PlayerLoop.roots.Contains(t.gameObject);
            }
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal double resumeAt;
        internal int yieldFrame;
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);

        /// <summary>Calls the named method of this script after time seconds of engine time.</summary>
        public void Invoke(string methodName, float time)
        {
            MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null) throw new MissingMethodException(GetType().Name, methodName);
            PlayerLoop.invokes.Add(new PlayerLoop.Pending { owner = this, method = m, due = PlayerLoop.time + time });
        }

        public void CancelInvoke(string methodName) => PlayerLoop.invokes.RemoveAll(p => p.owner == this && p.method.Name == methodName);

        /// <summary>Runs the routine up to its first yield now; the frame loop resumes it.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { routine = routine, owner = this };
            PlayerLoop.Step(c);
            return c;
        }
    }

    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => _parent is null || _parent.destroyed ? null : _parent;
            set => SetParent(value);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            get => parent is null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent is null ? value : parent.InverseTransformPoint(value);
        }

        internal Quaternion rotation
        {
            get => parent is null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 lossyScale => parent is null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, d = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool wasInScene = gameObject.InScene;
            if (!(_parent is null)) _parent.children.Remove(this);
            else PlayerLoop.roots.Remove(gameObject);
            _parent = p;
            if (!(p is null)) p.children.Add(this);
            else if (!gameObject.isPrefab) PlayerLoop.roots.Add(gameObject);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p is null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
            }
            if (!wasInScene) PlayerLoop.AwakenTree(gameObject);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
    }
}
