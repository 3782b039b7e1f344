// Host stand-in (not part of the game): typed commands that take the place of the touch screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Headless;
using UnityEngine.UI;

namespace PlayerHost
{
    /// <summary>Output of one command; Wait &gt; 0 asks the caller to let that many seconds of game time pass.</summary>
    public struct CommandResult
    {
        public string Output;
        public float Wait;
    }

    public sealed partial class Host
    {
        public const string Help =
            "commands:\n" +
            "  tree [path]          active objects of the canvas and GameContainer (bare world anchors left out),\n" +
            "                       or all below path: name, <project behaviours>, \"text\", [button]\n" +
            "                       [toggle on|off] [input \"text\"] [slider v] [sprite name]\n" +
            "                       [anim state] (the animator state it shows)\n" +
            "  find <text>          paths of active objects whose name or text contains <text>\n" +
            "  click <path>         press a button/toggle, or send pointer down/up/click to the object's handler\n" +
            "  type <path> <text>   set an input field's text (onValueChanged, onEndEdit)\n" +
            "  type <slider> <n>    move a slider to n (onValueChanged)\n" +
            "  swipe left|right     drag across the middle of the screen (left = towards the next garden page)\n" +
            "  wait <seconds>       let game time pass before the next command\n" +
            "  esc                  Escape key down for one frame\n" +
            "  quit                 stop\n" +
            "paths: names from a root joined by '/', Name#2 = second active sibling of that name; a unique\n" +
            "ending of a path (e.g. LoadingPanel/loadingTxt, where a name stands for any of its #k) also works.";

        /// <summary>Runs one command line without advancing time (see Execute for the stepping form).</summary>
        public CommandResult Run(string line)
        {
            line = (line ?? "").Trim();
            if (line.Length == 0 || line.StartsWith("#")) return default;
            int sp = line.IndexOf(' ');
            string cmd = sp < 0 ? line : line.Substring(0, sp);
            string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            var outer = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(Engine.MainThreadContext);
            try
            {
                switch (cmd)
                {
                    case "tree": return Out(Tree(rest));
                    case "find": return Out(Find(rest));
                    case "click": return Out(Click(rest));
                    case "type": return Out(Type(rest));
                    case "wait":
                        if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float s) || s < 0) return Out("usage: wait <seconds>");
                        return new CommandResult { Wait = s };
                    case "swipe":
                        if (rest != "left" && rest != "right") return Out("usage: swipe left|right");
                        HeadlessInput.Drag(new Vector2(Screen.width / 2f, Screen.height / 2f),
                            new Vector2(Screen.width / 2f + (rest == "left" ? -400 : 400), Screen.height / 2f), SwipeFrames);
                        return new CommandResult { Output = "swipe " + rest, Wait = (SwipeFrames + 3) * FrameSeconds };
                    case "esc":
                        HeadlessInput.PressKey(KeyCode.Escape);
                        return Out("escape");
                    case "quit":
                        QuitRequested = true;
                        return Out("bye");
                    case "help": return Out(Help);
                    default: return Out("unknown command '" + cmd + "' (try help)");
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return Out("error: " + e.GetType().Name + ": " + e.Message);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(outer);
            }
        }

        const int SwipeFrames = 20;

        static CommandResult Out(string s) => new CommandResult { Output = s };

        // ------------------------------------------------------------------ hierarchy and paths

        static List<GameObject> ActiveChildren(GameObject go)
        {
            var list = new List<GameObject>();
            if (go == null)
            {
                foreach (var r in Engine.GetRootGameObjects()) if (r.activeSelf) list.Add(r);
                return list;
            }
            var t = go.transform;
            for (int i = 0; i < t.childCount; i++)
            {
                var c = t.GetChild(i).gameObject;
                if (c.activeSelf && c) list.Add(c);
            }
            return list;
        }

        static string Segment(GameObject go, List<GameObject> siblings)
        {
            int k = 0;
            foreach (var s in siblings)
            {
                if (s.name == go.name) k++;
                if (ReferenceEquals(s, go)) break;
            }
            return k <= 1 ? go.name : go.name + "#" + k;
        }

        public static string PathOf(GameObject go)
        {
            var parts = new List<string>();
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                Transform p = t.parent;
                parts.Insert(0, Segment(t.gameObject, ActiveChildren(p != null ? p.gameObject : null)));
            }
            return string.Join("/", parts);
        }

        /// <summary>All active objects below `from` (the scene when null), depth first, with their paths.</summary>
        static IEnumerable<(GameObject go, string path, int depth)> Walk(GameObject from, string prefix, int depth)
        {
            var kids = ActiveChildren(from);
            foreach (var c in kids)
            {
                string p = prefix.Length == 0 ? Segment(c, kids) : prefix + "/" + Segment(c, kids);
                yield return (c, p, depth);
                foreach (var x in Walk(c, p, depth + 1)) yield return x;
            }
        }

        /// <summary>The active object at a path, or at the unique path ending with it.</summary>
        public static GameObject Resolve(string path, out string error)
        {
            error = null;
            path = path.Trim().Trim('/');
            if (path.Length == 0) { error = "no path given"; return null; }
            GameObject cur = null;
            foreach (string seg in path.Split('/'))
            {
                string name = seg;
                int k = 1, hash = seg.LastIndexOf('#');
                if (hash > 0 && int.TryParse(seg.Substring(hash + 1), out int n)) { name = seg.Substring(0, hash); k = n; }
                var match = ActiveChildren(cur).Where(c => c.name == name).Skip(k - 1).FirstOrDefault();
                if (match == null) { cur = null; break; }
                cur = match;
            }
            if (cur != null) return cur;
            var all = Walk(null, "", 0).ToList();
            var hits = all.Where(x => EndsWith(x.path, path, false)).ToList();
            if (hits.Count == 0) hits = all.Where(x => EndsWith(x.path, path, true)).ToList();
            if (hits.Count == 1) return hits[0].go;
            error = hits.Count == 0 ? "no active object at " + path
                : "ambiguous path " + path + ":\n  " + string.Join("\n  ", hits.Select(h => h.path));
            return null;
        }

        /// <summary>Whether a full path ends with the given segments; when loose, a segment without "#k" matches any
        /// sibling of that name.</summary>
        static bool EndsWith(string full, string tail, bool loose)
        {
            string[] f = full.Split('/'), t = tail.Split('/');
            if (t.Length >= f.Length) return false;
            for (int i = 1; i <= t.Length; i++)
            {
                string a = f[f.Length - i], b = t[t.Length - i];
                int hash = a.LastIndexOf('#');
                if (a != b && (!loose || b.Contains('#') || hash <= 0 || a.Substring(0, hash) != b)) return false;
            }
            return true;
        }

        static string Quote(string s) => "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";

        /// <summary>One line describing an object: its project behaviours, text, and what it is to click or type.</summary>
        public static string Describe(GameObject go)
        {
            var sb = new StringBuilder();
            var kinds = go.GetComponents<MonoBehaviour>()
                .Where(m => m.GetType().Assembly == typeof(GameController).Assembly && m.GetType().Name != "GameObjectPoolInfo" && m.GetType().Name != go.name)
                .Select(m => m.GetType().Name).Distinct().ToList();
            if (kinds.Count > 0) sb.Append(" <").Append(string.Join(",", kinds)).Append('>');
            var image = go.GetComponent<Image>();
            var sr = go.GetComponent<SpriteRenderer>();
            Sprite sprite = image != null && image.enabled ? image.sprite : sr != null && sr.enabled ? sr.sprite : null;
            if (sprite != null && !string.IsNullOrEmpty(sprite.name)) sb.Append(" [sprite ").Append(sprite.name).Append(']');
            var anim = go.GetComponent<Animator>();
            if (anim != null && anim.isInitialized && anim.runtimeAnimatorController is AnimatorDefinition def)
            {
                var info = anim.GetCurrentAnimatorStateInfo(0);
                var state = def.states.FirstOrDefault(st => info.IsName(st.name));
                if (state != null) sb.Append(" [anim ").Append(state.name).Append(']');
            }
            var text = go.GetComponent<Text>();
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) sb.Append(' ').Append(Quote(text.text));
            var mesh = go.GetComponent<TextMesh>();
            if (mesh != null && !string.IsNullOrEmpty(mesh.text)) sb.Append(' ').Append(Quote(mesh.text));
            var button = go.GetComponent<Button>();
            if (button != null && button.enabled) sb.Append(button.IsInteractable() ? " [button]" : " [button, disabled]");
            var toggle = go.GetComponent<Toggle>();
            if (toggle != null && toggle.enabled) sb.Append(toggle.isOn ? " [toggle on" : " [toggle off").Append(toggle.IsInteractable() ? "]" : ", disabled]");
            var input = go.GetComponent<InputField>();
            if (input != null && input.enabled) sb.Append(" [input ").Append(Quote(input.text)).Append(input.IsInteractable() ? "]" : ", disabled]");
            var slider = go.GetComponent<Slider>();
            if (slider != null && slider.enabled) sb.Append(" [slider ").Append(slider.value.ToString("0.##", CultureInfo.InvariantCulture)).Append(']');
            return sb.ToString();
        }

        static string Tree(string path)
        {
            var sb = new StringBuilder();
            if (path.Length > 0)
            {
                var go = Resolve(path, out string err);
                if (go == null) return err;
                sb.Append(go.name).Append(Describe(go)).Append('\n');
                foreach (var x in Walk(go, "x", 1)) sb.Append(' ', 2 * x.depth).Append(Last(x.path)).Append(Describe(x.go)).Append('\n');
                return sb.ToString().TrimEnd('\n');
            }
            foreach (var x in Walk(null, "", 0))
            {
                string root = x.path.Split('/')[0];
                if (root != "MainCanvas" && root != "GameContainer") continue;
                if (root == "GameContainer" && x.depth > 0 && IsBareLeaf(x.go)) continue;
                sb.Append(' ', 2 * x.depth).Append(Last(x.path)).Append(Describe(x.go)).Append('\n');
            }
            return sb.ToString().TrimEnd('\n');
        }

        /// <summary>A world object with nothing to show: no child and no component but its transform (anchors, borders).</summary>
        static bool IsBareLeaf(GameObject go) => ActiveChildren(go).Count == 0 && go.GetComponents<Component>().Length == 1;

        static string Last(string path) => path.Substring(path.LastIndexOf('/') + 1);

        static string Find(string text)
        {
            if (text.Length == 0) return "usage: find <text>";
            var lines = new List<string>();
            foreach (var x in Walk(null, "", 0))
            {
                var t = x.go.GetComponent<Text>();
                var m = x.go.GetComponent<TextMesh>();
                bool hit = x.go.name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0
                    || (t != null && t.text != null && t.text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                    || (m != null && m.text != null && m.text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
                if (hit) lines.Add(x.path + Describe(x.go));
            }
            return lines.Count == 0 ? "nothing found for " + text : string.Join("\n", lines);
        }

        // ------------------------------------------------------------------ input

        /// <summary>Screen point over an object: canvas (overlay) objects are placed in pixels; world objects go
        /// through Camera.main (at their BoxCollider2D's centre when they have one).</summary>
        public static Vector2 ScreenPoint(GameObject go)
        {
            var canvas = go.GetComponentInParent<Canvas>();
            if (canvas != null && canvas.rootCanvas.renderMode == RenderMode.ScreenSpaceOverlay) return go.transform.position;
            var box = go.GetComponent<BoxCollider2D>();
            Vector3 world = box != null ? go.transform.TransformPoint(box.offset) : go.transform.position;
            var cam = canvas != null && canvas.rootCanvas.worldCamera != null ? canvas.rootCanvas.worldCamera : Camera.main;
            return cam != null ? (Vector2)cam.WorldToScreenPoint(world) : (Vector2)world;
        }

        static string Click(string path)
        {
            if (path.StartsWith("\"")) path = Unquote(path, out _);
            var go = Resolve(path, out string err);
            if (go == null) return err;
            Vector2 pos = ScreenPoint(go);
            if (pos.x < 0 || pos.y < 0 || pos.x > Screen.width || pos.y > Screen.height)
                return PathOf(go) + " is off screen (" + pos.x.ToString("0", CultureInfo.InvariantCulture) + "," + pos.y.ToString("0", CultureInfo.InvariantCulture) + ")";
            HeadlessInput.SetMousePosition(pos.x, pos.y);
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                var target = t.gameObject;
                var button = target.GetComponent<Button>();
                if (button != null && button.isActiveAndEnabled)
                {
                    if (!button.IsInteractable()) return PathOf(target) + " is not interactable";
                    // A real tap in Unity reaches a button only through the EventSystem's raycast
                    // to the topmost raycast target. Here the listeners are called directly once
                    // the checks above pass, so a panel drawn over the button does not block the
                    // click.
                    button.onClick.Invoke();
                    return "clicked " + PathOf(target);
                }
                var toggle = target.GetComponent<Toggle>();
                if (toggle != null && toggle.isActiveAndEnabled)
                {
                    if (!toggle.IsInteractable()) return PathOf(target) + " is not interactable";
                    if (!(toggle.isOn && toggle.group != null && !toggle.group.allowSwitchOff)) toggle.isOn = !toggle.isOn;
                    return "toggled " + PathOf(target) + (toggle.isOn ? " on" : " off");
                }
                var downs = Handlers<IPointerDownHandler>(target);
                var ups = Handlers<IPointerUpHandler>(target);
                var clicks = Handlers<IPointerClickHandler>(target);
                if (downs.Count + ups.Count + clicks.Count == 0) continue;
                var ev = new PointerEventData(EventSystem.current)
                {
                    position = pos, pressPosition = pos, button = PointerEventData.InputButton.Left,
                    clickCount = 1, pointerPress = target, rawPointerPress = go,
                };
                // Down, up and click are sent in this one call, straight to the handlers of this
                // object. Unity's EventSystem instead sees a press and its release in separate
                // frames and picks the receiver by raycast.
                foreach (var h in downs) h.OnPointerDown(ev);
                foreach (var h in ups) h.OnPointerUp(ev);
                foreach (var h in clicks) h.OnPointerClick(ev);
                return "tapped " + PathOf(target) + (target == go ? "" : " at " + PathOf(go));
            }
            HeadlessInput.Click(pos.x, pos.y);
            return "tapped the screen at " + pos.x.ToString("0", CultureInfo.InvariantCulture) + "," + pos.y.ToString("0", CultureInfo.InvariantCulture);
        }

        static List<T> Handlers<T>(GameObject go) where T : class
        {
            var list = new List<T>();
            foreach (var c in go.GetComponents<MonoBehaviour>())
                if (c is T h && c.isActiveAndEnabled) list.Add(h);
            return list;
        }

        static string Type(string args)
        {
            string path = Unquote(args, out string text);
            if (path.Length == 0) return "usage: type <path> <text>";
            var go = Resolve(path, out string err);
            if (go == null) return err;
            var input = go.GetComponentInParent<InputField>() ?? go.GetComponentInChildren<InputField>();
            var slider = go.GetComponent<Slider>();
            if (input == null && slider != null && slider.isActiveAndEnabled)
            {
                if (!slider.IsInteractable()) return PathOf(go) + " is not interactable";
                if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float v)) return "usage: type <slider path> <number>";
                slider.value = v;
                return "slid " + PathOf(go) + " to " + slider.value.ToString("0.##", CultureInfo.InvariantCulture);
            }
            if (input == null || !input.isActiveAndEnabled) return PathOf(go) + " is not an input field";
            if (!input.IsInteractable()) return PathOf(input.gameObject) + " is not interactable";
            // The whole string goes in with one assignment, and onEndEdit is then invoked by hand.
            // Typing on a device enters characters one at a time, and onEndEdit comes only when
            // the player ends editing.
            input.text = text;
            input.onEndEdit.Invoke(input.text);
            return "typed " + Quote(input.text) + " into " + PathOf(input.gameObject);
        }

        /// <summary>Splits off the first argument ("quoted" when it has spaces); `rest` gets what follows.</summary>
        static string Unquote(string args, out string rest)
        {
            args = args.TrimStart();
            if (args.StartsWith("\""))
            {
                int end = args.IndexOf('"', 1);
                if (end > 0) { rest = args.Substring(end + 1).TrimStart(); return args.Substring(1, end - 1); }
            }
            int sp = args.IndexOf(' ');
            rest = sp < 0 ? "" : args.Substring(sp + 1).TrimStart();
            return sp < 0 ? args : args.Substring(0, sp);
        }
    }
}
