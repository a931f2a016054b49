// Stand-in for Unity's object model: objects, components, transforms and messages.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => ReferenceEquals(Alive(a), Alive(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        static Object Alive(Object o) => o is null || o.destroyed ? null : o;

        public static void Destroy(Object obj) => Engine.doomed.Add(obj);

        public static T Instantiate<T>(T original) where T : Object =>
            Engine.Clone(original, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            Engine.Clone(original, parent, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Engine.Clone(original, null, (position, rotation));
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Engine.Clone(original, parent, (position, rotation));
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, asset;

        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = Array.IndexOf(types, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(transform);
            Engine.objects.Add(this);
            foreach (Type t in types)
                if (t != typeof(RectTransform)) AddComponent(t);
        }

        internal GameObject(GameObject original)
        {
            name = original.name;
            active = original.active;
            Engine.objects.Add(this);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            if (c is Transform t) transform = t;
            components.Add(c);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        internal bool IsAsset => asset || (transform.parent is not null && transform.parent.gameObject.IsAsset);
        internal bool Live => !destroyed && !IsAsset && activeInHierarchy;

        /// <summary>
        /// Unlike Unity, which calls OnEnable and OnDisable when an object is activated or
        /// deactivated, this stub has no OnEnable or OnDisable, so turning an object on can only
        /// lead to Awake; setting Behaviour.enabled sends no message either.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
            Engine.AwakeTree(this);
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return null;
        }

        public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            Attach(c);
            if (!Engine.loading && Live) Engine.Awake(c);
            return c;
        }

        public void SendMessage(string methodName) => Engine.Send(this, methodName, false, null);
        public void SendMessage(string methodName, object value) => Engine.Send(this, methodName, true, value);

        public static GameObject Find(string name) => Engine.objects.Find(o => o.name == name && o.Live);
    }

    public class Component : Object
    {
        internal bool awoken, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);

        internal virtual Component CloneFor(GameObject go)
        {
            // Unlike Unity, this is a shallow copy of every field, private and unserialized ones
            // included, and references into the original tree still point at the originals; Unity
            // copies only serialized fields and points references within the cloned hierarchy at
            // the copies.
            var c = (Component)MemberwiseClone();
            c.awoken = c.started = false;
            go.Attach(c);
            return c;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentT;
        List<Transform> children = new List<Transform>();
        Quaternion localRot = Quaternion.identity;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get => localRot; set => localRot = value.normalized; }

        public Transform parent => parentT;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
        }

        public Vector3 position
        {
            get => parentT is null ? localPosition : parentT.TransformPoint(localPosition);
            set => localPosition = parentT is null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT is null ? localRot : parentT.rotation * localRot;
            set => localRotation = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 l = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
        }

        public Vector3 lossyScale => parentT is null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

        public void Translate(Vector3 translation) => position += rotation * translation;
        public void Rotate(Vector3 eulers) => localRotation = localRot * Quaternion.Euler(eulers);
        public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position, Vector3.up);

        internal override Component CloneFor(GameObject go)
        {
            var t = (Transform)base.CloneFor(go);
            t.parentT = null;
            t.children = new List<Transform>();
            return t;
        }
    }

    public class RectTransform : Transform
    {
        public enum Edge { Left, Right, Top, Bottom }

        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        /// <summary>
        /// Unlike Unity, the size here is sizeDelta alone and the pivot is fixed at the centre; in
        /// Unity the rect also grows by the anchor span times the parent's size and follows the
        /// pivot, so the two agree only for a centred pivot with both anchors on one point.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);

        /// <summary>Anchors the rectangle to one edge of its parent, inset from it, with the given size (pivot in the centre).</summary>
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            Vector2 p = anchoredPosition, s = sizeDelta;
            float at = inset + size / 2;
            if (edge == Edge.Left || edge == Edge.Right)
            {
                p.x = edge == Edge.Left ? at : -at;
                s.x = size;
            }
            else
            {
                p.y = edge == Edge.Bottom ? at : -at;
                s.y = size;
            }
            anchoredPosition = p;
            sizeDelta = s;
        }
    }
}
