// Part of the headless Unity engine stand-in: UnityEvents, the event system (pointer raycasts and clicks) and uGUI components.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Headless;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] readonly List<Delegate> m_Calls = new List<Delegate>();
        internal void Add(Delegate d) { if (d != null) m_Calls.Add(d); }
        /// <summary>
        /// Every listener equal to d is removed, so a listener added twice is dropped entirely.
        /// </summary>
        internal void Remove(Delegate d) => m_Calls.RemoveAll(x => x.Equals(d));
        internal Delegate[] Calls => m_Calls.ToArray();
        public void RemoveAllListeners() => m_Calls.Clear();
        // Like Unity's BaseInvokableCall.AllowInvoke: a listener whose target object was destroyed is skipped.
        internal static bool Allow(Delegate d) => !(d.Target is Object o) || o != null;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (UnityAction a in Calls) if (Allow(a)) a(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Calls) if (Allow(a)) a(arg0); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in Calls) if (Allow(a)) a(arg0, arg1); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
        public bool IsDestroyed() => m_Destroyed;
    }

    public class BaseEventData
    {
        /// <summary>
        /// The eventSystem argument is ignored and not stored, unlike Unity, where BaseEventData
        /// keeps it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
        public int pointerId { get; set; } = -1;
        public int clickCount { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
        public int index;
        public int depth;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector2 screenPosition;
        public bool isValid => gameObject != null;
    }

    /// <summary>Set as current when enabled. Raycasts hit UI graphics (raycastTarget, on a canvas, topmost first) and then
    /// active 2D colliders under Camera.main. Each Tick it turns mouse button 0 down/up into pointer down/up/click events.</summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        protected override void OnEnable() { if (current == null) current = this; }
        protected override void OnDisable() { if (ReferenceEquals(current, this)) current = null; }

        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);
        /// <summary>
        /// The pointerId is ignored. This method raycasts at the current mouse position, so 2D
        /// colliders count as well. Unity's input module instead checks what that pointer last
        /// entered.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            var l = new List<RaycastResult>();
            Raycast(Input.mousePosition, l);
            return l.Count > 0;
        }
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            Raycast(eventData.position, raycastResults);
        }

        internal static void Raycast(Vector2 screen, List<RaycastResult> results)
        {
            var ui = new List<(int order, int idx, UI.Graphic g)>();
            int idx = 0;
            var corners = new Vector3[4];
            foreach (var c in Engine.AllSceneComponents(false))
            {
                idx++;
                if (!(c is UI.Graphic g) || !g.raycastTarget || !g.isActiveAndEnabled) continue;
                var canvas = g.canvas;
                if (canvas == null || !canvas.isActiveAndEnabled || Blocked(g.transform)) continue;
                g.rectTransform.GetWorldCorners(corners);
                Vector2 a = canvas.WorldToScreen(corners[0]), b = canvas.WorldToScreen(corners[2]);
                if (screen.x < Math.Min(a.x, b.x) || screen.x > Math.Max(a.x, b.x) || screen.y < Math.Min(a.y, b.y) || screen.y > Math.Max(a.y, b.y)) continue;
                ui.Add((canvas.rootCanvas.sortingOrder, idx, g));
            }
            ui.Sort((x, y) => x.order != y.order ? y.order.CompareTo(x.order) : y.idx.CompareTo(x.idx));
            foreach (var u in ui)
                results.Add(new RaycastResult { gameObject = u.g.gameObject, index = results.Count, depth = u.idx, sortingOrder = u.order, screenPosition = screen, worldPosition = u.g.transform.position });
            var cam = Camera.main;
            if (cam == null) return;
            Vector3 w = cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0));
            var hits = new List<RaycastHit2D>(Physics2D.RaycastAll(w, Vector2.zero));
            int Order(RaycastHit2D h) => h.collider.GetComponent<Renderer>()?.sortingOrder ?? 0;
            hits.Sort((x, y) => Order(x) != Order(y) ? Order(y).CompareTo(Order(x)) : x.transform.position.z.CompareTo(y.transform.position.z));
            foreach (var h in hits)
                results.Add(new RaycastResult { gameObject = h.collider.gameObject, index = results.Count, screenPosition = screen, worldPosition = h.point, distance = h.transform.position.z - cam.transform.position.z });
        }

        static bool Blocked(Transform t)
        {
            for (; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.blocksRaycasts) return true;
                    if (g.ignoreParentGroups) return false;
                }
            return false;
        }

        static GameObject s_Press, s_ClickTarget;
        // Unity's drag threshold: a press that went on to drag a ScrollRect's content clicks nothing.
        internal static bool s_Dragged;
        static PointerEventData s_PressData;

        internal static GameObject HandlerOf<T>(GameObject go)
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
                foreach (var c in t.GetComponents<T>())
                    if (!(c is Behaviour b) || b.isActiveAndEnabled) return t.gameObject;
            return null;
        }
        internal static bool Execute<T>(GameObject go, Action<T> call)
        {
            if (go == null) return false;
            bool any = false;
            foreach (var c in go.GetComponents<T>())
            {
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                any = true;
                try { call(c); } catch (Exception e) { Debug.LogException(e, go); }
            }
            return any;
        }

        /// <summary>
        /// Only mouse button 0 is handled. There are no enter/exit, drag, scroll or select events,
        /// and clickCount stays 1. Unity's standalone input module sends all of those.
        /// </summary>
        internal static void ProcessPointer()
        {
            var es = current;
            if (es == null || !es.isActiveAndEnabled) { s_Press = s_ClickTarget = null; s_PressData = null; return; }
            Vector2 pos = Input.mousePosition;
            var hits = new List<RaycastResult>();
            if (Input.GetMouseButtonDown(0))
            {
                Raycast(pos, hits);
                var hit = hits.Count > 0 ? hits[0] : default;
                var ev = new PointerEventData(es) { position = pos, pressPosition = pos, pointerCurrentRaycast = hit, pointerPressRaycast = hit, rawPointerPress = hit.gameObject, clickCount = 1 };
                GameObject down = HandlerOf<IPointerDownHandler>(hit.gameObject);
                Execute<IPointerDownHandler>(down, h => h.OnPointerDown(ev));
                s_ClickTarget = HandlerOf<IPointerClickHandler>(hit.gameObject);
                s_Press = down ?? s_ClickTarget;
                s_Dragged = false;
                ev.pointerPress = s_Press;
                s_PressData = ev;
            }
            if (Input.GetMouseButtonUp(0) && s_PressData != null)
            {
                var ev = s_PressData;
                ev.position = pos;
                hits.Clear();
                Raycast(pos, hits);
                var over = hits.Count > 0 ? hits[0] : default;
                ev.pointerCurrentRaycast = over;
                var press = s_Press;
                Execute<IPointerUpHandler>(press, h => h.OnPointerUp(ev));
                // A click fires only when the release lands under the same click handler that was
                // pressed and no ScrollRect moved its content in between.
                if (press != null && !s_Dragged && press == HandlerOf<IPointerClickHandler>(over.gameObject))
                    Execute<IPointerClickHandler>(press, h => h.OnPointerClick(ev));
                s_Press = s_ClickTarget = null;
                s_PressData = null;
            }
        }
    }
}

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }


    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Color32 color;
        public Vector2 uv0;
        public Vector2 uv1;
    }

    public struct TextGenerationSettings
    {
        public int fontSize;
        public float scaleFactor;
        public Vector2 generationExtents;
    }

    /// <summary>Text measurement estimate: latin glyphs 0.55 em wide, CJK 1 em, lines 1.15 em, wrapped at the extents width.</summary>
    public sealed class TextGenerator
    {
        static float Width(string s, int size)
        {
            float w = 0;
            foreach (char c in s) w += c >= 0x2E80 ? size : size * 0.55f;
            return w;
        }
        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            float m = 0;
            foreach (var line in (str ?? "").Split('\n')) m = Math.Max(m, Width(line, settings.fontSize));
            return m * Scale(settings);
        }
        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            float sc = Scale(settings), maxW = settings.generationExtents.x * sc;
            int lines = 0;
            foreach (var line in (str ?? "").Split('\n'))
                lines += maxW > 0 ? Math.Max(1, (int)Math.Ceiling(Width(line, settings.fontSize) * sc / maxW)) : 1;
            return lines * settings.fontSize * 1.15f * sc;
        }
        static float Scale(TextGenerationSettings s) => s.scaleFactor > 0 ? s.scaleFactor : 1f;
    }
}

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

    public interface ICanvasElement
    {
        void Rebuild(CanvasUpdate executing);
        Transform transform { get; }
    }

    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();
        public void Clear() { m_Verts.Clear(); m_Indices.Clear(); }
        public void AddVert(UIVertex v) => m_Verts.Add(v);
        public void AddTriangle(int a, int b, int c) { m_Indices.Add(a); m_Indices.Add(b); m_Indices.Add(c); }
        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = m_Verts.Count;
            for (int i = 0; i < 4; i++) m_Verts.Add(verts[i]);
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }
        public void Dispose() => Clear();
    }

    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour, ICanvasElement
    {
        static Material s_DefaultMaterial;
        [NonSerialized] static readonly VertexHelper s_VertexHelper = new VertexHelper();
        Color m_Color = Color.white;
        Material m_Material;
        bool m_RaycastTarget = true;
        [NonSerialized] internal bool m_InDirtyList;
        [NonSerialized] bool m_VertsDirty = true;

        public static Material defaultGraphicMaterial => s_DefaultMaterial ??= new Material { name = "Default UI Material" };
        public virtual Material defaultMaterial => defaultGraphicMaterial;
        public virtual Color color { get => m_Color; set { if (m_Color.Equals(value)) return; m_Color = value; SetVerticesDirty(); } }
        public virtual Material material { get => m_Material ?? defaultMaterial; set { if (ReferenceEquals(m_Material, value)) return; m_Material = value; SetMaterialDirty(); } }
        public virtual Texture mainTexture => material?.mainTexture;
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => (RectTransform)transform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
        /// <summary>
        /// depth is always -1, as Unity reports for a graphic that is not drawn, because nothing
        /// here is ever drawn.
        /// </summary>
        public int depth => -1;

        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        /// <summary>
        /// This does nothing, whereas Unity queues a layout rebuild. A text change therefore never
        /// relayouts a parent.
        /// </summary>
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { m_VertsDirty = true; QueueRebuild(); }
        public virtual void SetMaterialDirty() => QueueRebuild();
        void QueueRebuild()
        {
            if (m_InDirtyList || !isActiveAndEnabled) return;
            m_InDirtyList = true;
            Engine.s_DirtyGraphics.Add(this);
        }
        /// <summary>
        /// Rebuild only runs OnPopulateMesh into a shared VertexHelper. The mesh is never handed to
        /// the CanvasRenderer, so nothing is rendered.
        /// </summary>
        public virtual void Rebuild(CanvasUpdate update)
        {
            if (update != CanvasUpdate.PreRender || !m_VertsDirty) return;
            m_VertsDirty = false;
            s_VertexHelper.Clear();
            OnPopulateMesh(s_VertexHelper);
        }
        protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();
        protected override void OnEnable() { base.OnEnable(); SetAllDirty(); }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        Sprite m_Sprite;
        float m_FillAmount = 1f;
        public Sprite sprite { get => m_Sprite; set { if (ReferenceEquals(m_Sprite, value)) return; m_Sprite = value; SetAllDirty(); } }
        /// <summary>
        /// fillAmount is stored but drives no fill. Image here has no fill method or fill origin.
        /// </summary>
        public float fillAmount { get => m_FillAmount; set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
        public override Texture mainTexture => m_Sprite != null ? m_Sprite.texture : base.mainTexture;
    }

    public class Text : MaskableGraphic
    {
        string m_Text = "";
        int m_FontSize = 14;
        [NonSerialized] TextGenerator m_Generator;
        public virtual string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_Text == value) return;
                m_Text = value;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }
        public int fontSize { get => m_FontSize; set { if (m_FontSize == value) return; m_FontSize = value; SetVerticesDirty(); } }
        public TextAnchor alignment { get; set; }
        /// <summary>
        /// alignment and resizeTextForBestFit are only stored, and no font is used. Sizes come from
        /// the TextGenerator estimate with scaleFactor fixed at 1, not from the canvas scale.
        /// </summary>
        public bool resizeTextForBestFit { get; set; }
        public TextGenerator cachedTextGenerator => m_Generator ??= new TextGenerator();
        public TextGenerationSettings GetGenerationSettings(Vector2 extents) => new TextGenerationSettings { fontSize = m_FontSize, scaleFactor = 1f, generationExtents = extents };
        public virtual float preferredWidth => cachedTextGenerator.GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero));
        public virtual float preferredHeight => cachedTextGenerator.GetPreferredHeight(m_Text, GetGenerationSettings(new Vector2(rectTransform.rect.size.x, 0)));
    }

    public class Selectable : UIBehaviour
    {
        bool m_Interactable = true;
        Graphic m_TargetGraphic;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        /// <summary>
        /// targetGraphic is only stored. There are no colour or sprite transitions, so pressing or
        /// disabling a button changes nothing visible.
        /// </summary>
        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }
        /// <summary>interactable and not blocked by a non-interactable CanvasGroup above (Unity's rule).</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public enum ToggleTransition { None = 0, Fade = 1 }
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleTransition toggleTransition = ToggleTransition.Fade;
        /// <summary>
        /// graphic is never shown or hidden when isOn changes, so toggleTransition has no effect.
        /// </summary>
        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();
        ToggleGroup m_Group;
        bool m_IsOn;

        public ToggleGroup group { get => m_Group; set => SetToggleGroup(value, true); }
        public bool isOn { get => m_IsOn; set => Set(value, true); }

        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            ToggleGroup old = m_Group;
            if (m_Group != null) m_Group.UnregisterToggle(this);
            if (setMemberValue) m_Group = newGroup;
            if (newGroup != null && IsActive()) newGroup.RegisterToggle(this);
            if (newGroup != null && newGroup != old && isOn && IsActive()) newGroup.NotifyToggleOn(this);
        }

        protected override void OnEnable() { base.OnEnable(); SetToggleGroup(m_Group, false); }
        protected override void OnDisable() { SetToggleGroup(null, false); base.OnDisable(); }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [NonSerialized] readonly List<Toggle> m_Toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }
        public void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) => m_Toggles.Remove(toggle);
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            // sendCallback is ignored: the other toggles are always switched off through isOn, so
            // their onValueChanged fires. Unity switches them off silently when sendCallback is
            // false.
            foreach (var t in m_Toggles.ToArray()) if (!ReferenceEquals(t, toggle)) t.isOn = false;
        }
        internal bool AnyTogglesOn() => m_Toggles.Exists(t => t.isOn);
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        float m_Value;
        SliderEvent m_OnValueChanged = new SliderEvent();
        RectTransform m_HandleRect;

        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        /// <summary>
        /// The slider never reacts to pointer input. value changes only when code sets it, and
        /// there is no fill rect or direction setting.
        /// </summary>
        public RectTransform handleRect { get => m_HandleRect; set { m_HandleRect = value; UpdateVisuals(); } }
        // The range a prefab gives (view files: .set m_MinValue / m_MaxValue / m_WholeNumbers).
        [SerializeField] float m_MinValue, m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        /// <summary>
        /// Setting minValue or maxValue here leaves the current value unclamped and the handle
        /// where it was. Unity re-clamps value and updates visuals. For example, with value 0.8,
        /// setting maxValue to 0.5 still leaves 0.8 until value is set again.
        /// </summary>
        public float minValue { get => m_MinValue; set => m_MinValue = value; }
        public float maxValue { get => m_MaxValue; set => m_MaxValue = value; }
        public bool wholeNumbers { get => m_WholeNumbers; set => m_WholeNumbers = value; }
        /// <summary>Clamped to minValue..maxValue (0..1 by default), rounded when wholeNumbers; onValueChanged when it changes.</summary>
        public virtual float value
        {
            get => m_Value;
            set
            {
                float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (m_WholeNumbers) v = Mathf.Round(v);
                if (m_Value == v) return;
                m_Value = v;
                UpdateVisuals();
                m_OnValueChanged.Invoke(v);
            }
        }
        // Unity moves the handle by its anchors along the slider (left to right).
        void UpdateVisuals()
        {
            float n = m_MaxValue > m_MinValue ? (m_Value - m_MinValue) / (m_MaxValue - m_MinValue) : 0f;
            if (m_HandleRect != null) { m_HandleRect.anchorMin = new Vector2(n, m_HandleRect.anchorMin.y); m_HandleRect.anchorMax = new Vector2(n, m_HandleRect.anchorMax.y); }
        }
    }

    public class InputField : Selectable
    {
        /// <summary>
        /// The text can only be set from code, since there is no focus or typing, and onEndEdit is
        /// never invoked by this class.
        /// </summary>
        public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        string m_Text = "";
        OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        SubmitEvent m_OnEndEdit = new SubmitEvent();

        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public ContentType contentType { get; set; }
        public int characterLimit { get; set; }
        public Graphic placeholder { get; set; }

        /// <summary>Setting text applies the single-line, content-type and character-limit rules, updates the label and
        /// sends onValueChanged when the text changed (Unity's behaviour).</summary>
        public string text
        {
            get => m_Text;
            set
            {
                string v = (value ?? "").Replace("\0", "");
                // Line breaks and tabs are stripped for every field, since there is no multi-line
                // setting. Only IntegerNumber, Pin and DecimalNumber filter characters. For
                // example, "-1a.2.3" becomes "-12.3" as a decimal and "-123" as an integer.
                v = v.Replace("\n", "").Replace("\r", "").Replace("\t", "");
                if (contentType == ContentType.IntegerNumber || contentType == ContentType.Pin) v = Filter(v, false);
                else if (contentType == ContentType.DecimalNumber) v = Filter(v, true);
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (m_Text == v) return;
                m_Text = v;
                UpdateLabel();
                m_OnValueChanged.Invoke(m_Text);
            }
        }
        static string Filter(string s, bool allowDot)
        {
            var sb = new System.Text.StringBuilder();
            foreach (char c in s)
                if (char.IsDigit(c) || (c == '-' && sb.Length == 0) || (allowDot && c == '.' && !sb.ToString().Contains('.'))) sb.Append(c);
            return sb.ToString();
        }
        void UpdateLabel()
        {
            // There is no text component, so the typed text shows nowhere. Only the placeholder is
            // switched on when the text is empty and off otherwise.
            if (placeholder != null) placeholder.enabled = m_Text.Length == 0;
        }
    }

    /// <summary>With a content (view files: .set m_Content = ...), dragging the mouse (the host's swipe) that starts over
    /// the view moves the content; past an end it follows the drag and is put back in range on release (elastic).
    /// The content sits at the view's top left; horizontalNormalizedPosition is its offset over the range (0..1).</summary>
    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        [SerializeField] RectTransform m_Content, m_Viewport;
        [SerializeField] bool m_Horizontal = true, m_Vertical = true;
        float m_Horizontal01;
        bool m_Dragging;
        Vector3 m_DragFrom;
        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public float horizontalNormalizedPosition
        {
            get { Vector2 r = Range(); return r.x > 0 ? -m_Content.anchoredPosition.x / r.x : m_Horizontal01; }
            // Unlike Unity, setting the position from code raises no onValueChanged. When the
            // content is no larger than the view, the value is only remembered and returned by the
            // getter.
            set { m_Horizontal01 = value; Vector2 r = Range(); if (r.x > 0) m_Content.anchoredPosition = new Vector2(-value * r.x, m_Content.anchoredPosition.y); }
        }
        /// <summary>
        /// verticalNormalizedPosition is a plain stored value, unrelated to where the content sits.
        /// Unity derives it from the content's position.
        /// </summary>
        public float verticalNormalizedPosition { get; set; } = 1f;
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        RectTransform View => m_Viewport != null ? m_Viewport : (RectTransform)transform;
        // How far the content can move: its size beyond the view's (never below 0).
        Vector2 Range() => m_Content == null ? Vector2.zero
            : new Vector2(Math.Max(0, m_Content.rect.width - View.rect.width), Math.Max(0, m_Content.rect.height - View.rect.height));

        void Update()
        {
            if (m_Content == null) return;
            Vector3 m = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                var c = new Vector3[4];
                View.GetWorldCorners(c); // screen-space overlay canvas: world = screen pixels
                m_Dragging = m.x >= c[0].x && m.x <= c[2].x && m.y >= c[0].y && m.y <= c[2].y;
                m_DragFrom = m;
            }
            else if (m_Dragging && Input.GetMouseButton(0))
            {
                Vector3 d = m - m_DragFrom;
                m_DragFrom = m;
                if (d.x == 0 && d.y == 0) return;
                m_Content.anchoredPosition += new Vector2(m_Horizontal ? d.x : 0, m_Vertical ? d.y : 0);
                // Any movement at all marks the press as a drag and cancels its click. Unity waits
                // for the drag threshold first.
                EventSystem.s_Dragged = true;
                m_OnValueChanged.Invoke(new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition));
            }
            else if (m_Dragging)
            {
                m_Dragging = false;
                Vector2 r = Range(), p = m_Content.anchoredPosition;
                // The content snaps straight back into range on the release frame. There is no
                // elastic easing or inertia over later frames as in Unity.
                m_Content.anchoredPosition = new Vector2(Mathf.Clamp(p.x, -r.x, 0), Mathf.Clamp(p.y, 0, r.y));
            }
        }
    }

    /// <summary>
    /// The fitter does nothing by itself. It only serves as the marker HorizontalLayoutGroup checks
    /// before setting its own width.
    /// </summary>
    public class ContentSizeFitter : UIBehaviour
    {
    }

    /// <summary>Lays its active children out left to right from its left edge, each as wide as its rect and `spacing`
    /// apart (their y kept); with a ContentSizeFitter on the same object its width becomes theirs in total.</summary>
    public class HorizontalLayoutGroup : UIBehaviour
    {
        [SerializeField] float m_Spacing;
        public float spacing { get => m_Spacing; set => m_Spacing = value; }

        /// <summary>
        /// There is no padding, child alignment, or control of child sizes. The layout is redone
        /// every LateUpdate rather than when marked dirty.
        /// </summary>
        void LateUpdate()
        {
            var rt = (RectTransform)transform;
            var kids = new List<RectTransform>();
            float total = 0;
            for (int i = 0; i < rt.childCount; i++)
                if (rt.GetChild(i) is RectTransform c && c.gameObject.activeSelf) { kids.Add(c); total += c.rect.width; }
            total += Math.Max(0, kids.Count - 1) * m_Spacing;
            if (GetComponent<ContentSizeFitter>() != null) rt.sizeDelta = new Vector2(total, rt.sizeDelta.y);
            float x = rt.rect.xMin;
            foreach (var c in kids)
            {
                Vector3 p = c.localPosition;
                c.localPosition = new Vector3(x + c.rect.width * c.pivot.x, p.y, p.z);
                x += c.rect.width + m_Spacing;
            }
        }
    }

    public class LayoutElement : UIBehaviour
    {
        /// <summary>
        /// The values are only stored. HorizontalLayoutGroup here sizes by each child's rect width
        /// and never reads them.
        /// </summary>
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// This is an empty body. Unity recalculates the layout under layoutRoot at once; here
        /// nothing changes until HorizontalLayoutGroup's next LateUpdate.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
