// Part of the headless Unity engine stand-in: the frame loop driver, scene registry, lifecycle, destroy and instantiate (host API).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace UnityEngine.Headless
{
    /// <summary>Host-side driver of the headless engine: frame loop, scene roots, hooks and settings.</summary>
    public static partial class Engine
    {
        static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float due)> s_Pending = new List<(Object, float)>();
        static readonly ConcurrentQueue<(string go, string method, object arg)> s_Messages = new ConcurrentQueue<(string, string, object)>();
        static readonly ConcurrentQueue<(SendOrPostCallback d, object state)> s_Posted = new ConcurrentQueue<(SendOrPostCallback, object)>();
        internal static readonly List<Graphic> s_DirtyGraphics = new List<Graphic>();
        static float s_FixedAccumulator;

        /// <summary>Replaceable Instantiate implementation: (original, parent, worldPositionStays) -> clone.</summary>
        public static Func<Object, Transform, bool, Object> InstantiateHook = DefaultInstantiate;
        /// <summary>Raised by Application.Quit().</summary>
        public static event Action QuitRequested;
        internal static void RaiseQuit() => QuitRequested?.Invoke();

        // ---------------------------------------------------------------- frame loop

        /// <summary>Runs one frame: queued messages, Start, FixedUpdate steps, pointer events, Update, coroutines,
        /// animators, LateUpdate, UI rebuild, then pending destroys.</summary>
        public static void Tick(float deltaTime)
        {
            Time.BeginFrame(deltaTime);
            HeadlessInput.BeginFrame();
            DeliverMessages();
            DeliverPosted();
            Canvas.UpdateRootCanvases();
            RunStarts();
            s_FixedAccumulator += Time.deltaTime;
            float fdt = Math.Max(Time.fixedDeltaTime, 0.0001f);
            int steps = 0;
            while (s_FixedAccumulator >= fdt)
            {
                s_FixedAccumulator -= fdt;
                if (steps * fdt >= Time.maximumDeltaTime) { s_FixedAccumulator = 0; break; }
                steps++;
                Time.BeginFixed();
                try { RunPhase(2); } finally { Time.EndFixed(); }
                RunStarts();
            }
            RunStarts();
            EventSystem.ProcessPointer();
            RunPhase(1);
            RunCoroutines();
            foreach (var b in s_Behaviours.ToArray())
                if (b is Animator a && a.isActiveAndEnabled) a.Advance(Time.deltaTime);
            RunPhase(3);
            RebuildGraphics();
            RenderCameras();
            // Pending destroys run only after the OnPostRender pass above. Unity finishes Destroy
            // calls from the frame before rendering.
            ProcessDestroys();
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            s_Coroutines.RemoveAll(c => c.m_Done);
            HeadlessInput.EndFrame();
        }

        static void RunStarts()
        {
            for (int i = 0; i < s_Behaviours.Count; i++)
            {
                var b = s_Behaviours[i];
                if (b.m_Started || !b.m_Awoken || !b.isActiveAndEnabled) continue;
                b.m_Started = true;
                if (b is MonoBehaviour) Call(b, MsgsOf(b).Start);
            }
        }

        static void RunPhase(int phase)
        {
            int n = s_Behaviours.Count;
            for (int i = 0; i < n && i < s_Behaviours.Count; i++)
            {
                var b = s_Behaviours[i];
                if (!b.m_Started || !(b is MonoBehaviour) || !b.isActiveAndEnabled) continue;
                var m = MsgsOf(b);
                Call(b, phase == 1 ? m.Update : phase == 2 ? m.FixedUpdate : m.LateUpdate);
            }
        }

        static void RebuildGraphics()
        {
            if (s_DirtyGraphics.Count == 0) return;
            var list = s_DirtyGraphics.ToArray();
            s_DirtyGraphics.Clear();
            foreach (var g in list)
            {
                g.m_InDirtyList = false;
                if (!g.isActiveAndEnabled) continue;
                try { g.Rebuild(CanvasUpdate.PreRender); } catch (Exception e) { Debug.LogException(e, g); }
            }
        }

        /// <summary>Drawing stand-in: each enabled camera has drawn the frame, so OnPostRender runs on its object's behaviours.</summary>
        static void RenderCameras()
        {
            foreach (var cam in Camera.s_Cameras.ToArray())
                if (cam.isActiveAndEnabled)
                    foreach (var b in cam.gameObject.GetComponents<MonoBehaviour>())
                        if (b.isActiveAndEnabled) Call(b, MsgsOf(b).OnPostRender);
        }

        /// <summary>Destroys every scene object (OnDisable/OnDestroy run), clears caches, queues, input and time.</summary>
        public static void Reset()
        {
            foreach (var go in s_Roots.ToArray()) DestroyNow(go);
            s_Roots.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Pending.Clear();
            while (s_Messages.TryDequeue(out _)) { }
            while (s_Posted.TryDequeue(out _)) { }
            s_DirtyGraphics.Clear();
            s_FixedAccumulator = 0;
            ResetAssets();
            Time.Reset();
            HeadlessInput.Reset();
            EventSystem.current = null;
            Camera.s_Cameras.Clear();
            Canvas.s_Canvases.Clear();
            PlayerPrefs.Unload();
        }

        // ---------------------------------------------------------------- scene roots

        /// <summary>The scene's root GameObjects in sibling order (asset/prefab objects are not part of the scene).</summary>
        public static GameObject[] GetRootGameObjects() => s_Roots.FindAll(g => !g.m_Destroyed).ToArray();

        internal static void AddRoot(GameObject go) { if (!go.m_IsAsset && !s_Roots.Contains(go)) s_Roots.Add(go); }
        internal static void RemoveRoot(GameObject go) => s_Roots.Remove(go);
        internal static int RootIndex(GameObject go) => s_Roots.IndexOf(go);
        internal static void SetRootIndex(GameObject go, int index)
        {
            if (!s_Roots.Remove(go)) return;
            s_Roots.Insert(Math.Max(0, Math.Min(index, s_Roots.Count)), go);
        }

        /// <summary>Creates a GameObject that is an asset (prefab): not in the scene, no messages run on it or its
        /// children; Instantiate gives live copies. Parent children under it before adding their components.</summary>
        public static GameObject NewAsset(string name) => new GameObject(name, true);
        public static bool IsAsset(GameObject go) => go != null && go.transform.root.gameObject.m_IsAsset;

        internal static IEnumerable<Component> AllSceneComponents(bool includeInactive)
        {
            var stack = new Stack<GameObject>();
            for (int i = s_Roots.Count - 1; i >= 0; i--) stack.Push(s_Roots[i]);
            while (stack.Count > 0)
            {
                var g = stack.Pop();
                if (g.m_Destroyed || (!includeInactive && !g.m_ActiveSelf)) continue;
                foreach (var c in g.m_Components.ToArray()) if (!c.m_Destroyed) yield return c;
                var ch = g.m_Transform.m_Children;
                for (int i = ch.Count - 1; i >= 0; i--) stack.Push(ch[i].m_GameObject);
            }
        }

        // ---------------------------------------------------------------- messages

        internal sealed class Msgs { public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy, OnPostRender; }
        static readonly Dictionary<Type, Msgs> s_Msgs = new Dictionary<Type, Msgs>();
        static readonly Dictionary<(Type, string, Type), MethodInfo> s_SendCache = new Dictionary<(Type, string, Type), MethodInfo>();

        internal static Msgs MsgsOf(Behaviour b)
        {
            if (b.m_Msgs != null) return b.m_Msgs;
            Type t = b.GetType();
            if (!s_Msgs.TryGetValue(t, out var m))
            {
                m = new Msgs
                {
                    Awake = FindMsg(t, "Awake"), OnEnable = FindMsg(t, "OnEnable"), Start = FindMsg(t, "Start"),
                    Update = FindMsg(t, "Update"), FixedUpdate = FindMsg(t, "FixedUpdate"), LateUpdate = FindMsg(t, "LateUpdate"),
                    OnDisable = FindMsg(t, "OnDisable"), OnDestroy = FindMsg(t, "OnDestroy"), OnPostRender = FindMsg(t, "OnPostRender"),
                };
                s_Msgs[t] = m;
            }
            return b.m_Msgs = m;
        }

        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static MethodInfo FindMsg(Type t, string name)
        {
            if (!typeof(MonoBehaviour).IsAssignableFrom(t)) return null;
            for (Type k = t; k != null && k != typeof(MonoBehaviour); k = k.BaseType)
            {
                var m = k.GetMethod(name, Declared, null, Type.EmptyTypes, null);
                if (m != null && !m.IsAbstract && !m.ContainsGenericParameters) return m;
            }
            return null;
        }

        internal static void Call(Component c, MethodInfo m, object[] args = null)
        {
            if (m == null) return;
            try
            {
                object r = m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
                // Any message method here that returns an IEnumerator is started as a coroutine,
                // Update and LateUpdate included. Unity lets only some messages, Start among them,
                // be coroutines.
                if (r is IEnumerator e && c is MonoBehaviour mb && mb.gameObject.activeInHierarchy) StartCoroutine(mb, e);
            }
            catch (Exception e) { Debug.LogException(e, c); }
        }

        static MethodInfo FindSendTarget(Type t, string name, object value)
        {
            var key = (t, name, value?.GetType());
            if (s_SendCache.TryGetValue(key, out var found)) return found;
            MethodInfo zero = null, one = null;
            for (Type k = t; k != null && k != typeof(Object) && zero == null && one == null; k = k.BaseType)
            {
                foreach (var m in k.GetMethods(Declared))
                {
                    if (m.Name != name || m.ContainsGenericParameters) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0) zero ??= m;
                    else if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) one ??= m;
                }
            }
            var r = value != null ? (one ?? zero) : (zero ?? one);
            s_SendCache[key] = r;
            return r;
        }

        internal static bool SendMessageTo(GameObject go, string method, object value)
        {
            if (go == null || !go.activeInHierarchy) return false;
            bool found = false;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
                var m = FindSendTarget(c.GetType(), method, value);
                if (m == null) continue;
                found = true;
                Call(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            return found;
        }

        /// <summary>Queues GameObject.SendMessage(method, arg) on the scene object named gameObjectName; delivered at
        /// the start of the next Tick (like UnitySendMessage from Java). Thread-safe.</summary>
        public static void SendMessageLater(string gameObjectName, string method, object arg = null) => s_Messages.Enqueue((gameObjectName, method, arg));

        static void DeliverMessages()
        {
            int n = s_Messages.Count;
            while (n-- > 0 && s_Messages.TryDequeue(out var m))
            {
                GameObject target = FindSceneObject(m.go);
                if (target == null) { Debug.LogWarning("SendMessage: object " + m.go + " not found!"); continue; }
                target.SendMessage(m.method, m.arg, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>The main thread's SynchronizationContext, as Unity has one: work posted to it (an async operation's
        /// completion event) runs at the start of the next Tick. The host makes it current while it runs a command.</summary>
        public static readonly SynchronizationContext MainThreadContext = new FrameSynchronizationContext();

        sealed class FrameSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => s_Posted.Enqueue((d, state));
            public override SynchronizationContext CreateCopy() => this;
        }

        static void DeliverPosted()
        {
            int n = s_Posted.Count;
            while (n-- > 0 && s_Posted.TryDequeue(out var p))
            {
                try { p.d(p.state); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        /// <summary>Finds an active scene GameObject by name (roots first, then depth-first).</summary>
        public static GameObject FindSceneObject(string name)
        {
            foreach (var g in s_Roots) if (!g.m_Destroyed && g.m_ActiveSelf && g.name == name) return g;
            foreach (var c in AllSceneComponents(false)) if (c is Transform t && t.name == name) return t.gameObject;
            return null;
        }

        /// <summary>Calls the named message on every active behaviour of the scene (e.g. "OnApplicationPause", true).</summary>
        public static void SendToAll(string method, object arg = null)
        {
            foreach (var root in s_Roots.ToArray())
                if (root.activeInHierarchy) root.BroadcastMessage(method, arg, SendMessageOptions.DontRequireReceiver);
        }

        // ---------------------------------------------------------------- components and activation

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type)) return go.m_Transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (rt != null && go.GetComponent(rt) == null) AddComponent(go, rt);
            var c = (Component)CreateInstance(type);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (c is Behaviour b) s_Behaviours.Add(b);
            AwakeAndEnable(c);
            return c;
        }

        static object CreateInstance(Type t)
        {
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return RuntimeHelpers.GetUninitializedObject(t);
            try { return Activator.CreateInstance(t, true); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
        }

        internal static void AwakeAndEnable(Component c)
        {
            if (c.m_Destroyed || (object)c.m_GameObject == null || !c.m_GameObject.activeInHierarchy) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                c.EngineAwake();
                if (c is MonoBehaviour mb) Call(mb, MsgsOf(mb).Awake);
            }
            if (c is Behaviour b && b.enabled && !b.m_EnableCalled && !b.m_Destroyed && b.m_GameObject.activeInHierarchy)
            {
                b.m_EnableCalled = true;
                b.EngineEnable();
                if (b is MonoBehaviour) Call(b, MsgsOf(b).OnEnable);
            }
        }

        internal static void DisableBehaviour(Behaviour b)
        {
            if (!b.m_EnableCalled) return;
            b.m_EnableCalled = false;
            b.EngineDisable();
            if (b is MonoBehaviour) Call(b, MsgsOf(b).OnDisable);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now) Activate(go); else Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                AwakeAndEnable(c);
            }
            foreach (var ch in go.m_Transform.m_Children.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (ch.m_GameObject.m_ActiveSelf && !ch.m_Destroyed) Activate(ch.m_GameObject);
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is Behaviour b) DisableBehaviour(b);
                if (c is MonoBehaviour mb) StopCoroutines(mb, null, null);
            }
            foreach (var ch in go.m_Transform.m_Children.ToArray())
                if (ch.m_GameObject.m_ActiveSelf) Deactivate(ch.m_GameObject);
        }

        // ---------------------------------------------------------------- destroy

        internal static void ScheduleDestroy(Object o, float t)
        {
            if (o.m_Destroyed) return;
            s_Pending.Add((o, t > 0 ? Time.time + t : float.NegativeInfinity));
        }

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 64; guard++)
            {
                var due = s_Pending.FindAll(p => p.due <= Time.time);
                if (due.Count == 0) return;
                s_Pending.RemoveAll(p => p.due <= Time.time);
                foreach (var p in due) DestroyNow(p.obj);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if ((object)o == null || o.m_Destroyed) return;
            switch (o)
            {
                case GameObject go:
                    if (go.activeInHierarchy) Deactivate(go);
                    CallOnDestroy(go);
                    MarkDestroyed(go);
                    if ((object)go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
                    else RemoveRoot(go);
                    break;
                case Transform t:
                    Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    break;
                case Component c:
                    if (c is Behaviour b) DisableBehaviour(b);
                    if (c is MonoBehaviour mb) StopCoroutines(mb, null, null);
                    if (c.m_Awoken) { c.EngineDestroy(); if (c is MonoBehaviour) Call(c, MsgsOf((Behaviour)c).OnDestroy); }
                    c.m_Destroyed = true;
                    c.m_GameObject?.m_Components.Remove(c);
                    break;
                default:
                    o.m_Destroyed = true;
                    break;
            }
        }

        static void CallOnDestroy(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed || !c.m_Awoken) continue;
                if (c is MonoBehaviour mb) StopCoroutines(mb, null, null);
                c.EngineDestroy();
                if (c is MonoBehaviour) Call(c, MsgsOf((Behaviour)c).OnDestroy);
            }
            foreach (var ch in go.m_Transform.m_Children.ToArray()) if (!ch.m_Destroyed) CallOnDestroy(ch.m_GameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (var c in go.m_Components) c.m_Destroyed = true;
            foreach (var ch in go.m_Transform.m_Children) MarkDestroyed(ch.m_GameObject);
            go.m_Destroyed = true;
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_Owner = owner, m_Routine = routine };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.m_LastStepFrame = Time.frameCount;
            c.m_WaitFor = null;
            c.m_WaitUntil = -1f;
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, c.m_Owner); c.m_Done = true; return; }
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) c.m_Done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
                if (y is Coroutine other) { if (!other.m_Done) { c.m_WaitFor = other; return; } continue; }
                if (y is WaitForSeconds w) { c.m_WaitUntil = Time.time + w.m_Seconds; return; }
                // Any other yielded value only waits until the next frame's coroutine pass. Unity
                // resumes after a WaitForEndOfFrame at the end of the frame, and after a
                // WaitForFixedUpdate following the next fixed step.
                return;
            }
        }

        static void RunCoroutines()
        {
            int n = s_Coroutines.Count;
            for (int i = 0; i < n && i < s_Coroutines.Count; i++)
            {
                var c = s_Coroutines[i];
                if (c.m_Done || c.m_LastStepFrame == Time.frameCount) continue;
                if (c.m_Owner == null) { c.m_Done = true; continue; }
                if (c.m_WaitFor != null && !c.m_WaitFor.m_Done) continue;
                if (c.m_WaitUntil >= 0 && Time.time < c.m_WaitUntil) continue;
                Step(c);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine, Coroutine co)
        {
            foreach (var c in s_Coroutines)
                if (ReferenceEquals(c.m_Owner, owner) && (routine == null || ReferenceEquals(c.m_Routine, routine)) && (co == null || ReferenceEquals(c, co)))
                    c.m_Done = true;
        }

        // ---------------------------------------------------------------- instantiate

        internal static Object DoInstantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            return InstantiateHook(original, parent, worldPositionStays);
        }

        /// <summary>Built-in Instantiate: clones GameObject hierarchies (serialized fields copied, references inside
        /// the hierarchy remapped, Awake/OnEnable run); other objects are shallow-copied.</summary>
        public static Object DefaultInstantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (original is GameObject go) return CloneGameObject(go, parent, worldPositionStays, null);
            if (original is Component comp)
            {
                var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
                CloneGameObject(comp.gameObject, parent, worldPositionStays, map);
                return (Object)map[comp];
            }
            var o = original.CloneShallow();
            o.name = original.name + "(Clone)";
            return o;
        }

        static GameObject CloneGameObject(GameObject src, Transform parent, bool worldPositionStays, Dictionary<Object, Object> map)
        {
            map ??= new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject root = CloneStructure(src, map, pairs);
            root.name = src.name + "(Clone)";
            foreach (var (s, d) in pairs) CopyFields(s, d, map, 0);
            Transform rt = root.m_Transform, st = src.m_Transform;
            if ((object)parent != null && !parent.m_Destroyed)
            {
                rt.m_Parent = parent;
                parent.m_Children.Add(rt);
                if (worldPositionStays) { rt.position = st.position; rt.rotation = st.rotation; }
            }
            else
            {
                AddRoot(root);
                if ((object)st.m_Parent != null) { rt.position = st.position; rt.rotation = st.rotation; rt.localScale = st.lossyScale; }
            }
            if (root.activeInHierarchy) Activate(root);
            return root;
        }

        static GameObject CloneStructure(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name, false) { tag = src.tag };
            dst.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = dst;
            map[src.m_Transform] = dst.m_Transform;
            pairs.Add((src.m_Transform, dst.m_Transform));
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = (Component)CreateInstance(c.GetType());
                nc.m_GameObject = dst;
                dst.m_Components.Add(nc);
                if (nc is Behaviour b) s_Behaviours.Add(b);
                map[c] = nc;
                pairs.Add((c, nc));
            }
            foreach (var ch in src.m_Transform.m_Children)
            {
                if (ch.m_Destroyed) continue;
                var cc = CloneStructure(ch.m_GameObject, map, pairs);
                cc.m_Transform.m_Parent = dst.m_Transform;
                dst.m_Transform.m_Children.Add(cc.m_Transform);
            }
            return dst;
        }

        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;

        static FieldInfo[] SerializedFields(Type t)
        {
            if (s_Fields.TryGetValue(t, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (Type k = t; k != null && k != typeof(Object) && k != typeof(object); k = k.BaseType)
                foreach (var f in k.GetFields(Declared))
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsLiteral || f.IsInitOnly) continue;
                    if (f.IsPublic || k.Assembly == s_EngineAssembly || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
                }
            return s_Fields[t] = list.ToArray();
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                // The source's event and its persistent listeners are never copied. The clone
                // keeps the event its own construction made, or gets a new empty one. Unity's
                // Instantiate carries persistent listeners over to the copy.
                if (typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType))
                {
                    if (f.GetValue(dst) == null && !f.FieldType.IsAbstract) f.SetValue(dst, CreateInstance(f.FieldType));
                    continue;
                }
                if (CloneValue(f.GetValue(src), f.FieldType, map, depth, out object v)) f.SetValue(dst, v);
            }
        }

        static bool CloneValue(object v, Type type, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (v != null && map.TryGetValue((Object)v, out var m)) result = m;
                return true;
            }
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)) return true;
            if (type.IsValueType) return type.Assembly == s_EngineAssembly || type.IsDefined(typeof(SerializableAttribute), false);
            // A null array or List<T> stays null in the clone. Unity's serializer turns a null
            // serialized array or list into an empty one.
            if (v == null) return type.IsArray || IsList(type);
            // Past this depth CloneValue returns false, so CopyFields leaves the clone's field at
            // the value its new instance started with. Unity's serialization depth limit is 10
            // levels.
            if (depth > 7) return false;
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                var et = type.GetElementType();
                var src = (Array)v;
                var arr = Array.CreateInstance(et, src.Length);
                for (int i = 0; i < src.Length; i++) { if (!CloneValue(src.GetValue(i), et, map, depth + 1, out var e)) return false; arr.SetValue(e, i); }
                result = arr;
                return true;
            }
            if (IsList(type))
            {
                var et = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v) { if (!CloneValue(item, et, map, depth + 1, out var e)) return false; list.Add(e); }
                result = list;
                return true;
            }
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly
                && !typeof(Delegate).IsAssignableFrom(type) && v.GetType() == type)
            {
                var copy = CreateInstance(type);
                CopyFields(v, copy, map, depth + 1);
                result = copy;
                return true;
            }
            return false;
        }
        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
    }
}
