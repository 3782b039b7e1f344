// Part of the headless Unity engine stand-in: GameObject, Transform and RectTransform (hierarchy, activation, components).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Headless;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> m_Components = new List<Component>();
        [NonSerialized] internal RectTransform m_Transform;
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal bool m_IsAsset;
        /// <summary>
        /// Any string is accepted as a tag here, and CompareTag below is plain string equality.
        /// Unity throws a UnityException when you assign a tag that is not defined in the tag
        /// manager.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { Engine.AddRoot(this); }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_IsAsset = asset;
            // Every GameObject here gets a RectTransform as its transform, so
            // GetComponent<RectTransform>() finds one on any live object. In Unity, a plain
            // GameObject has an ordinary Transform instead.
            m_Transform = new RectTransform { m_GameObject = this };
            m_Components.Add(m_Transform);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (GameObject g = this; ;)
                {
                    if (!g.m_ActiveSelf || g.m_Destroyed) return false;
                    Transform p = g.m_Transform.m_Parent;
                    if ((object)p == null) return !g.m_IsAsset;
                    g = p.m_GameObject;
                }
            }
        }
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            Engine.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType);

        public T GetComponent<T>()
        {
            foreach (var c in m_Components) if (!c.m_Destroyed && c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() { var l = new List<T>(); GetComponents(l); return l.ToArray(); }
        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in m_Components) if (!c.m_Destroyed && c is T t) results.Add(t);
        }
        public Component[] GetComponents(Type type)
        {
            var l = new List<Component>();
            foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) l.Add(c);
            return l.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var l = new List<T>();
            Collect(this, includeInactive, activeInHierarchy, l, true);
            return l.Count > 0 ? l[0] : default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var l = new List<T>();
            Collect(this, includeInactive, activeInHierarchy, l, false);
            return l.ToArray();
        }
        static bool Collect<T>(GameObject g, bool inc, bool active, List<T> l, bool first)
        {
            if (!inc && !active) return false;
            foreach (var c in g.m_Components)
                if (!c.m_Destroyed && c is T t) { l.Add(t); if (first) return true; }
            foreach (var ch in g.m_Transform.m_Children.ToArray())
                if (Collect(ch.m_GameObject, inc, active && ch.m_GameObject.m_ActiveSelf, l, first) && first) return true;
            return false;
        }
        /// <summary>
        /// Inactive objects are searched as well. Unity's overload without includeInactive returns
        /// only components found on active GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
            {
                T r = t.m_GameObject.GetComponent<T>();
                if (r != null) return r;
            }
            return default;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Engine.SendMessageTo(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            foreach (var t in GetComponentsInChildren<Transform>(false)) any |= Engine.SendMessageTo(t.m_GameObject, methodName, parameter);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
    }

    public class Transform : Component
    {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Vector3 m_LocalEuler;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public virtual Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 localEulerAngles { get => m_LocalEuler; set { m_LocalEuler = value; m_LocalRotation = Quaternion.Euler(value); } }
        public Quaternion localRotation { get => m_LocalRotation; set { m_LocalRotation = value; m_LocalEuler = value.eulerAngles; } }

        public Vector3 position
        {
            get => (object)m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition);
            set => localPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => localRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }
        public Vector3 eulerAngles
        {
            get => (object)m_Parent == null ? m_LocalEuler : rotation.eulerAngles;
            set { if ((object)m_Parent == null) localEulerAngles = value; else rotation = Quaternion.Euler(value); }
        }
        public Vector3 lossyScale => (object)m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        static bool IsIdentity(Quaternion q) => q.x == 0f && q.y == 0f && q.z == 0f;
        public Vector3 TransformPoint(Vector3 p)
        {
            for (Transform t = this; (object)t != null; t = t.m_Parent)
            {
                p = Vector3.Scale(t.m_LocalScale, p);
                if (!IsIdentity(t.m_LocalRotation)) p = t.m_LocalRotation * p;
                p += t.localPosition;
            }
            return p;
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if ((object)m_Parent != null) p = m_Parent.InverseTransformPoint(p);
            p -= localPosition;
            if (!IsIdentity(m_LocalRotation)) p = Quaternion.Inverse(m_LocalRotation) * p;
            return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;
        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);
        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while ((object)t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount => m_Children.Count;
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }
        public Transform Find(string n)
        {
            if (n == null) return null;
            Transform cur = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var c in cur.m_Children) if (!c.m_Destroyed && c.name == part) { next = c; break; }
                if ((object)next == null) return null;
                cur = next;
            }
            return cur;
        }
        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; (object)t != null; t = t.m_Parent) if (ReferenceEquals(t, p)) return true;
            return false;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p is not null && p.m_Destroyed) p = null;
            if (ReferenceEquals(m_Parent, p)) return;
            if (p is not null && p.IsChildOf(this)) { Debug.LogError("Cannot parent a transform to its own child"); return; }
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            bool wasActive = m_GameObject.activeInHierarchy;
            if ((object)m_Parent != null) m_Parent.m_Children.Remove(this); else Engine.RemoveRoot(m_GameObject);
            m_Parent = p;
            if ((object)p != null) p.m_Children.Add(this); else Engine.AddRoot(m_GameObject);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                if ((object)p != null) { Vector3 ps = p.lossyScale; m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z)); }
                else m_LocalScale = ws;
            }
            Engine.ActiveChanged(m_GameObject, wasActive);
        }

        public int GetSiblingIndex() => (object)m_Parent != null ? m_Parent.m_Children.IndexOf(this) : Engine.RootIndex(m_GameObject);
        public void SetSiblingIndex(int index)
        {
            if ((object)m_Parent == null) { Engine.SetRootIndex(m_GameObject, index); return; }
            var l = m_Parent.m_Children;
            l.Remove(this);
            l.Insert(Math.Max(0, Math.Min(index, l.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    }

    public sealed class RectTransform : Transform
    {
        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchoredPosition, m_SizeDelta = new Vector2(100f, 100f), m_Pivot = new Vector2(0.5f, 0.5f);

        // Unity's rule: localPosition.xy = anchor reference point in the parent rect + anchoredPosition.
        Vector2 AnchorReference()
        {
            if (!(m_Parent is RectTransform pr)) return Vector2.zero;
            Rect r = pr.rect;
            Vector2 a = new Vector2(m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x, m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y);
            return r.position + Vector2.Scale(r.size, a);
        }
        public override Vector3 localPosition
        {
            get { Vector2 p = AnchorReference() + m_AnchoredPosition; return new Vector3(p.x, p.y, m_LocalPosition.z); }
            set { m_AnchoredPosition = (Vector2)value - AnchorReference(); m_LocalPosition = new Vector3(0, 0, value.z); }
        }
        public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }
        public Vector3 anchoredPosition3D
        {
            get => new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z);
            set { m_AnchoredPosition = value; m_LocalPosition.z = value.z; }
        }
        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
        public Rect rect
        {
            get
            {
                Vector2 size = m_SizeDelta;
                if (m_Parent is RectTransform pr && (m_AnchorMin != m_AnchorMax)) size += Vector2.Scale(pr.rect.size, m_AnchorMax - m_AnchorMin);
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }
        public Vector2 offsetMin
        {
            get => m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set
            {
                Vector2 off = value - offsetMin;
                m_SizeDelta -= off;
                m_AnchoredPosition += Vector2.Scale(off, Vector2.one - m_Pivot);
            }
        }
        public Vector2 offsetMax
        {
            get => m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set
            {
                Vector2 off = value - offsetMax;
                m_SizeDelta += off;
                m_AnchoredPosition += Vector2.Scale(off, m_Pivot);
            }
        }
        public void GetLocalCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0);
            corners[1] = new Vector3(r.xMin, r.yMax, 0);
            corners[2] = new Vector3(r.xMax, r.yMax, 0);
            corners[3] = new Vector3(r.xMax, r.yMin, 0);
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }
    }
}
