// Part of the headless Unity engine stand-in: built-in components (Camera, Animator, audio, renderers, physics, canvas).
using System;
using System.Collections.Generic;
using UnityEngine.Headless;

namespace UnityEngine
{

    public sealed class Camera : Behaviour
    {
        internal static readonly List<Camera> s_Cameras = new List<Camera>();
        /// <summary>The first enabled camera tagged "MainCamera", else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var c in s_Cameras)
                {
                    if (!c.isActiveAndEnabled) continue;
                    if (c.CompareTag("MainCamera")) return c;
                    first ??= c;
                }
                // With no enabled camera tagged MainCamera, this stub falls back to the first
                // enabled camera, unlike Unity, where Camera.main is then null.
                return first;
            }
        }
        /// <summary>
        /// A new camera here starts orthographic, unlike Unity, where a new Camera is perspective
        /// by default.
        /// </summary>
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;

        // Orthographic mapping, camera looking along +z: screen centre = camera position, world units per pixel = 2*size/height.
        float UnitsPerPixel => 2f * orthographicSize / Screen.height;
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            // The mapping here is always orthographic and ignores the camera's rotation and the
            // orthographic flag, unlike Unity, which projects through the camera's full transform
            // and its perspective or orthographic projection.
            Vector3 c = transform.position; float u = UnitsPerPixel;
            return new Vector3((p.x - c.x) / u + Screen.width / 2f, (p.y - c.y) / u + Screen.height / 2f, p.z - c.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Vector3 c = transform.position; float u = UnitsPerPixel;
            return new Vector3(c.x + (s.x - Screen.width / 2f) * u, c.y + (s.y - Screen.height / 2f) * u, c.z + s.z);
        }
        /// <summary>
        /// The ray here always points along world +z from the near plane and ignores the camera's
        /// rotation, unlike Unity, which casts it through the camera's own projection and view
        /// direction.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 s) => new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)), Vector3.forward);
        internal override void EngineEnable() { if (!s_Cameras.Contains(this)) s_Cameras.Add(this); }
        internal override void EngineDisable() => s_Cameras.Remove(this);
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        internal float m_NormalizedTime;
        public bool IsName(string name) => m_Name != null && (name == m_Name || name == "Base Layer." + m_Name);
        public float normalizedTime => m_NormalizedTime;
    }

    /// <summary>Keeps parameters; plays states declared by a Headless.AnimatorDefinition set as runtimeAnimatorController
    /// (none declared: HasState is false and Play does nothing).</summary>
    public class Animator : Behaviour
    {
        RuntimeAnimatorController m_Controller;
        [NonSerialized] AnimState m_State;
        [NonSerialized] float m_Time;
        [NonSerialized] bool m_Fresh;
        [NonSerialized] Dictionary<string, object> m_Params = new Dictionary<string, object>();
        [NonSerialized] HashSet<string> m_Triggers = new HashSet<string>();

        public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set { m_Controller = value; m_State = null; } }
        AnimatorDefinition Def => m_Controller as AnimatorDefinition;
        public bool isInitialized => Def != null && isActiveAndEnabled;

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return (int)~crc;
        }

        public bool HasState(int layerIndex, int stateID) => Def?.Find(stateID) != null;
        public void Play(string stateName) => Play(StringToHash(stateName), -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(StringToHash(stateName), layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var def = Def;
            if (def == null) return;
            var s = def.Find(stateNameHash);
            if (s == null) { Debug.LogWarning("Animator.GotoState: State could not be found"); return; }
            if (float.IsNegativeInfinity(normalizedTime) && s == m_State) return;
            Enter(s, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        }
        void Enter(AnimState s, float normalizedTime)
        {
            m_State = s; m_Time = normalizedTime * s.length; m_Fresh = true;
            foreach (var a in s.actives) transform.Find(a.Key)?.gameObject.SetActive(a.Value);
        }

        public void SetTrigger(string name) => m_Triggers.Add(name);
        public void SetBool(string name, bool value) => m_Params[name] = value;
        public bool GetBool(string name) => m_Params.TryGetValue(name, out var v) && v is bool b && b;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (m_State == null) return default;
            return new AnimatorStateInfo { m_Name = m_State.name, m_NormalizedTime = m_State.length > 0 ? m_Time / m_State.length : 1f };
        }

        // Like Unity, the controller state and parameters reset when the animator is disabled/enabled.
        internal override void EngineEnable() => EngineDisable();
        internal override void EngineDisable() { m_State = null; m_Params.Clear(); m_Triggers.Clear(); }

        internal void Advance(float dt)
        {
            var def = Def;
            if (def == null) return;
            if (m_State == null)
            {
                var d = def.defaultState != null ? def.Find(StringToHash(def.defaultState)) : null;
                if (d == null) return;
                Enter(d, 0f);
            }
            Transition(def, false);
            var s = m_State;
            float from = m_Time;
            m_Time += dt;
            bool fresh = m_Fresh;
            m_Fresh = false;
            FireEvents(s, from, m_Time, fresh);
            if (m_State == s && isActiveAndEnabled) Transition(def, true);
        }

        void Transition(AnimatorDefinition def, bool exitPhase)
        {
            foreach (var t in def.transitions)
            {
                if (t.from != null ? t.from != m_State.name : m_State.name == t.to) continue;
                if (t.exitTime != exitPhase) continue;
                if (exitPhase && (m_State.length > 0 ? m_Time / m_State.length : 1f) < 1f) continue;
                if (t.parameter != null && !(m_Triggers.Remove(t.parameter) || (m_Params.TryGetValue(t.parameter, out var v) && v is bool b && b == t.value))) continue;
                if (t.parameter == null && !t.exitTime) continue;
                var to = def.Find(StringToHash(t.to));
                if (to == null) continue;
                Enter(to, 0f);
                return;
            }
        }

        void FireEvents(AnimState s, float from, float to, bool inclusiveStart)
        {
            if (s.events.Count == 0) return;
            float len = s.length;
            int k0 = 0, k1 = 0;
            if (len > 0 && s.loop) { k0 = (int)Math.Floor(from / len); k1 = (int)Math.Floor(to / len); if (k1 - k0 > 100) k0 = k1 - 100; }
            for (int k = k0; k <= k1; k++)
                foreach (var e in s.events.ToArray())
                {
                    float t = k * len + e.time;
                    bool hit = len <= 0 ? inclusiveStart : ((t > from || (inclusiveStart && t >= from)) && t <= to);
                    if (!hit) continue;
                    gameObject.SendMessage(e.function, e.parameter, SendMessageOptions.RequireReceiver);
                    if (m_State != s || !isActiveAndEnabled) return;
                }
        }
    }

    public class AudioSource : Behaviour
    {
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_StartTime;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float spatialBlend { get; set; }
        public float time { get; set; }
        public bool isPlaying => m_Playing && isActiveAndEnabled && (loop || clip == null || Time.time - m_StartTime < clip.length);
        public void Play() { m_Playing = true; m_StartTime = Time.time; }
        public void Stop() => m_Playing = false;
    }

    public class Renderer : Component
    {
        Material m_Material;
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Reading material with none set creates a new material named Sprites-Default in this
        /// stub, unlike Unity, which returns an instance copied from the renderer's shared
        /// material.
        /// </summary>
        public Material material { get => m_Material ??= new Material { name = "Sprites-Default" }; set => m_Material = value; }
        public int sortingOrder { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class ParticleSystem : Component
    {
        [NonSerialized] bool m_Playing;
        public struct Particle
        {
            public Vector3 position { get; set; }
            public float rotation { get; set; }
            public Color32 GetCurrentColor(ParticleSystem system) => new Color32(255, 255, 255, 255);
        }
        /// <summary>
        /// No particles are ever simulated in this stub: particleCount and GetParticles always give
        /// 0, GetParticles fills nothing, Clear does nothing, GetCurrentColor is fixed white and
        /// Play only sets the flag read by isPlaying, unlike Unity, which emits and updates
        /// particles.
        /// </summary>
        public int particleCount => 0;
        public bool isPlaying => m_Playing;
        public int GetParticles(Particle[] particles) => 0;
        public void Play() => m_Playing = true;
        public void Stop() => m_Playing = false;
        public void Clear() { }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        /// <summary>
        /// Returning false here makes any 2D collider other than BoxCollider2D invisible to the
        /// Physics2D queries below, unlike Unity, where every enabled 2D collider shape can be hit.
        /// </summary>
        internal virtual bool WorldBox(out Vector2 min, out Vector2 max) { min = max = Vector2.zero; return false; }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override bool WorldBox(out Vector2 min, out Vector2 max)
        {
            Vector3 c = transform.TransformPoint(offset), s = transform.lossyScale;
            Vector2 half = new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)) / 2f;
            min = (Vector2)c - half; max = (Vector2)c + half;
            return true;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public float fraction { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics2D
    {
        // Active, enabled 2D box colliders of the scene (rotation ignored).
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            var hits = new List<RaycastHit2D>();
            bool point = direction.sqrMagnitude < 1e-12f;
            Vector2 d = direction.normalized;
            foreach (var c in Engine.AllSceneComponents(false))
            {
                if (!(c is Collider2D col) || !col.isActiveAndEnabled || !col.WorldBox(out var min, out var max)) continue;
                float t;
                if (point) { if (origin.x < min.x || origin.x > max.x || origin.y < min.y || origin.y > max.y) continue; t = 0f; }
                else if (!Slab(origin.x, d.x, min.x, max.x, origin.y, d.y, min.y, max.y, out t) || t > distance) continue;
                // The normal is never set here, so every hit's normal is zero, unlike Unity, which
                // gives the collider's surface normal at the hit point.
                hits.Add(new RaycastHit2D { collider = col, point = origin + d * t, distance = t, fraction = float.IsInfinity(distance) ? 0f : t / Math.Max(distance, 1e-6f) });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            var all = RaycastAll(origin, direction, distance);
            return all.Length > 0 ? all[0] : default;
        }
        public static Collider2D OverlapPoint(Vector2 point) => Raycast(point, Vector2.zero).collider;

        internal static bool Slab(float ox, float dx, float minX, float maxX, float oy, float dy, float minY, float maxY, out float t)
        {
            float tmin = 0f, tmax = float.PositiveInfinity;
            t = 0f;
            if (!Axis(ox, dx, minX, maxX, ref tmin, ref tmax) || !Axis(oy, dy, minY, maxY, ref tmin, ref tmax)) return false;
            t = tmin;
            return true;
        }
        internal static bool Axis(float o, float d, float min, float max, ref float tmin, ref float tmax)
        {
            if (Math.Abs(d) < 1e-9f) return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            if (t1 > t2) (t1, t2) = (t2, t1);
            tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
            return tmin <= tmax;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity);
        // Active, enabled 3D box colliders of the scene (rotation ignored).
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            float best = float.PositiveInfinity;
            foreach (var c in Engine.AllSceneComponents(false))
            {
                if (!(c is BoxCollider box) || !box.enabled) continue;
                Vector3 ctr = box.transform.TransformPoint(box.center), s = box.transform.lossyScale;
                Vector3 half = new Vector3(Math.Abs(box.size.x * s.x), Math.Abs(box.size.y * s.y), Math.Abs(box.size.z * s.z)) / 2f;
                Vector3 o = ray.origin, d = ray.direction, min = ctr - half, max = ctr + half;
                float tmin = 0f, tmax = float.PositiveInfinity;
                // A ray that starts inside a box hits it here at distance 0, unlike Unity, where
                // Physics.Raycast does not report colliders the ray starts inside.
                if (!Physics2D.Axis(o.x, d.x, min.x, max.x, ref tmin, ref tmax) || !Physics2D.Axis(o.y, d.y, min.y, max.y, ref tmin, ref tmax)
                    || !Physics2D.Axis(o.z, d.z, min.z, max.z, ref tmin, ref tmax) || tmin > maxDistance || tmin >= best) continue;
                best = tmin;
                // The normal here is always the reversed ray direction, unlike Unity, which gives
                // the normal of the box face that was hit.
                hitInfo = new RaycastHit { collider = box, distance = tmin, point = ray.GetPoint(tmin), normal = -d };
            }
            return hitInfo.collider != null;
        }
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        internal static readonly List<Canvas> s_Canvases = new List<Canvas>();
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float planeDistance { get; set; } = 100f;
        public int sortingOrder { get; set; }
        public bool isRootCanvas { get { var p = transform.parent; return p == null || p.GetComponentInParent<Canvas>() == null; } }
        public Canvas rootCanvas { get { Canvas r = this; for (var t = transform.parent; t != null; t = t.parent) { var c = t.GetComponent<Canvas>(); if (c != null) r = c; } return r; } }

        internal override void EngineEnable() { if (!s_Canvases.Contains(this)) s_Canvases.Add(this); Drive(); }
        internal override void EngineDisable() => s_Canvases.Remove(this);
        internal static void UpdateRootCanvases() { foreach (var c in s_Canvases.ToArray()) if (c.isActiveAndEnabled) c.Drive(); }

        // Unity drives a root canvas' RectTransform: it covers the screen (overlay: in pixels; camera mode: in front of the camera).
        void Drive()
        {
            if (renderMode == RenderMode.WorldSpace || !isRootCanvas) return;
            var rt = (RectTransform)transform;
            float sf = scaleFactor <= 0 ? 1f : scaleFactor;
            rt.sizeDelta = new Vector2(Screen.width, Screen.height) / sf;
            rt.pivot = new Vector2(0.5f, 0.5f);
            var cam = worldCamera;
            if (renderMode == RenderMode.ScreenSpaceCamera && cam != null)
            {
                rt.localScale = Vector3.one * (2f * cam.orthographicSize / Screen.height * sf);
                rt.position = cam.transform.position + new Vector3(0, 0, planeDistance);
            }
            else
            {
                rt.localScale = Vector3.one * sf;
                rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            }
        }
        // Screen position of a world point on this canvas.
        internal Vector2 WorldToScreen(Vector3 p)
        {
            var root = rootCanvas;
            if (root.renderMode == RenderMode.ScreenSpaceOverlay || (root.renderMode == RenderMode.ScreenSpaceCamera && root.worldCamera == null)) return p;
            var cam = root.renderMode == RenderMode.ScreenSpaceCamera ? root.worldCamera : Camera.main;
            return cam != null ? (Vector2)cam.WorldToScreenPoint(p) : (Vector2)p;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
        [NonSerialized] Mesh m_Mesh;
        public bool cull { get; set; }
        public void SetMesh(Mesh mesh) => m_Mesh = mesh;
        public void Clear() => m_Mesh = null;
    }

    public sealed class LensFlare : Behaviour
    {
        public Flare flare { get; set; }
    }

    public sealed class Skybox : Behaviour
    {
        public Material material { get; set; }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
    }
}

namespace UnityEngine.Headless
{
    /// <summary>Animator states for the headless Animator: set an instance as Animator.runtimeAnimatorController
    /// (shared by Instantiate clones). defaultState (may be null) is entered when the animator first runs.</summary>
    public class AnimatorDefinition : RuntimeAnimatorController
    {
        public string defaultState;
        public readonly List<AnimState> states = new List<AnimState>();
        public readonly List<AnimTransition> transitions = new List<AnimTransition>();

        public AnimState AddState(string stateName, float length, bool loop = false)
        {
            var s = new AnimState { name = stateName, length = length, loop = loop };
            states.Add(s);
            return s;
        }
        /// <summary>from == null: from any state. parameter: a trigger or bool parameter that must equal `value`.
        /// exitTime: taken when the state reaches normalizedTime 1 (and the parameter condition, if any, holds).</summary>
        public AnimatorDefinition AddTransition(string from, string to, string parameter = null, bool value = true, bool exitTime = false)
        {
            transitions.Add(new AnimTransition { from = from, to = to, parameter = parameter, value = value, exitTime = exitTime });
            return this;
        }
        internal AnimState Find(int hash)
        {
            foreach (var s in states)
                if (Animator.StringToHash(s.name) == hash || Animator.StringToHash("Base Layer." + s.name) == hash) return s;
            return null;
        }
    }

    public class AnimState
    {
        public string name;
        public float length;
        public bool loop;
        public readonly List<AnimEvent> events = new List<AnimEvent>();
        /// <summary>Objects (paths from the animator's GameObject) the state's clip shows (true) or hides as it starts.</summary>
        public readonly List<KeyValuePair<string, bool>> actives = new List<KeyValuePair<string, bool>>();
        /// <summary>At `time` seconds into the state, SendMessage(function, parameter) on the animator's GameObject.</summary>
        public AnimState AddEvent(float time, string function, object parameter = null)
        {
            events.Add(new AnimEvent { time = time, function = function, parameter = parameter });
            return this;
        }
    }

    public class AnimEvent { public float time; public string function; public object parameter; }
    public class AnimTransition { public string from, to, parameter; public bool value, exitTime; }
}
