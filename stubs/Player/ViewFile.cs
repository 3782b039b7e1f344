// Host stand-in (not part of the game): reader of the plain "view files" that stand in for Unity prefab contents.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace PlayerHost
{
    // View files: Resources/Views/<prefab path>.txt (or <prefab path up to the first '_' of its last
    // segment>.txt, so Prefab/Avatar/AvatarUI_Coat may use Prefab/Avatar/AvatarUI.txt) describe what a prefab
    // holds beyond the blank default that Prefabs builds. One item a line; '#' starts a comment line.
    //
    //   <indent><name> [: Type Type ...] [pos=x,y[,z]] [size=w,h] [scale=s|x,y[,z]] [off] ["text"]
    //       An object. The first one is the prefab root; deeper indentation nests an object under the
    //       last shallower one. Types are component classes (game, UnityEngine, UnityEngine.UI, plug-ins;
    //       short or full names). On the root line the first project MonoBehaviour is the root component;
    //       a lone "-" there means no root component (prefabs whose callers AddComponent a subclass).
    //       pos/scale: local position/scale; size: BoxCollider2D size and RectTransform sizeDelta;
    //       off: starts inactive; "text": contents of its Text or TextMesh (\n = new line).
    //   <indent>.set <field> = <path> [<path> ...]     or     .set <field> = <literal>
    //       Sets a field of a component of the object above. Object fields (components, GameObject, lists
    //       and arrays of them) take paths relative to that object: "." itself, "a/b" children, ".." its
    //       parent, "@<prefab path>" another prefab; "null" keeps the field empty (no automatic wiring).
    //       Other fields take a literal: number, true/false, enum name, x,y[,z], text.
    //   <indent>.state <name> <seconds> [loop] [<path>=on|off ...] [<Method>@<time>[:<arg>] ...]
    //       An Animator state of the object above (an Animator is added) with its length, the objects
    //       (paths from it) it shows or hides as it starts, and its animation events: Method is sent to
    //       the object's behaviours at that time into the state.
    //   <indent>.default <state>
    //       The state the Animator enters when it first runs.
    //   <indent>.transition <from|*> <to> [<parameter>[=true|false]] [exit]
    //       Animator transition, taken when the trigger/bool parameter holds and/or ("exit") when the
    //       from-state has run its length; "*" = from any state.
    // A property line (starting with '.') belongs to the last object line with less indentation.
    // A button's click call set in the prefab: the ClickCall type plus .set clickTarget / clickMethod (ClickCall.cs).

    public class ViewNode
    {
        public string Name;
        public List<string> Types = new List<string>();
        public bool NoRootComponent;
        public float[] Pos, Size, Scale;
        public bool Off;
        public string Text;
        public List<ViewNode> Children = new List<ViewNode>();
        public List<KeyValuePair<string, string[]>> Sets = new List<KeyValuePair<string, string[]>>();
        public List<ViewState> States = new List<ViewState>();
        public string DefaultState;
        public List<ViewTransition> Transitions = new List<ViewTransition>();
        internal int Indent;
    }

    public class ViewState
    {
        public string Name;
        public float Length;
        public bool Loop;
        public List<ViewEvent> Events = new List<ViewEvent>();
        public List<KeyValuePair<string, bool>> Actives = new List<KeyValuePair<string, bool>>();
    }

    public class ViewTransition
    {
        public string From, To, Parameter;
        public bool Value = true, Exit;
    }

    public class ViewEvent
    {
        public string Method;
        public float Time;
        public string Arg;
    }

    public static class ViewFile
    {
        static readonly Dictionary<string, ViewNode> cache = new Dictionary<string, ViewNode>();

        public static string Root => Path.Combine(AppContext.BaseDirectory, "Resources", "Views");

        /// <summary>The view of a prefab path, or of its base name before '_' (Avatar_Coat -> Avatar); null if none.</summary>
        public static ViewNode ForPrefab(string prefabPath)
        {
            if (cache.TryGetValue(prefabPath, out var node)) return node;
            string file = Path.Combine(Root, prefabPath + ".txt");
            if (!File.Exists(file))
            {
                int slash = prefabPath.LastIndexOf('/'), us = prefabPath.IndexOf('_', slash + 1);
                if (us > 0) file = Path.Combine(Root, prefabPath.Substring(0, us) + ".txt");
            }
            node = File.Exists(file) ? Parse(File.ReadAllLines(file), file) : null;
            cache[prefabPath] = node;
            return node;
        }

        public static ViewNode Parse(string[] lines, string source)
        {
            ViewNode root = null;
            var stack = new List<ViewNode>();
            for (int n = 0; n < lines.Length; n++)
            {
                string raw = lines[n].TrimEnd();
                string line = raw.TrimStart();
                if (line.Length == 0 || line[0] == '#') continue;
                int indent = raw.Length - line.Length;
                while (stack.Count > 0 && stack[stack.Count - 1].Indent >= indent) stack.RemoveAt(stack.Count - 1);
                var tokens = Tokenize(line);
                try
                {
                    if (line[0] == '.')
                    {
                        if (stack.Count == 0) throw new FormatException("property before any object");
                        Property(stack[stack.Count - 1], tokens);
                        continue;
                    }
                    var node = Object(tokens);
                    node.Indent = indent;
                    if (stack.Count == 0)
                    {
                        if (root != null) throw new FormatException("second root object");
                        root = node;
                    }
                    else stack[stack.Count - 1].Children.Add(node);
                    stack.Add(node);
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
                {
                    throw new FormatException(source + ":" + (n + 1) + ": " + e.Message + " in: " + line);
                }
            }
            return root;
        }

        static ViewNode Object(List<string> t)
        {
            var node = new ViewNode();
            string name = t[0];
            int i = 1;
            bool types = false;
            if (name.EndsWith(":")) { name = name.Substring(0, name.Length - 1); types = true; }
            else if (i < t.Count && t[i] == ":") { types = true; i++; }
            node.Name = name;
            for (; i < t.Count; i++)
            {
                string s = t[i];
                if (s.StartsWith("\"")) { node.Text = s.Substring(1, s.Length - 2).Replace("\\n", "\n"); types = false; }
                else if (s == "off") { node.Off = true; types = false; }
                else if (s.StartsWith("pos=")) { node.Pos = Floats(s.Substring(4)); types = false; }
                else if (s.StartsWith("size=")) { node.Size = Floats(s.Substring(5)); types = false; }
                else if (s.StartsWith("scale=")) { node.Scale = Floats(s.Substring(6)); types = false; }
                else if (types && s == "-") node.NoRootComponent = true;
                else if (types) node.Types.Add(s);
                else throw new FormatException("unknown item '" + s + "'");
            }
            return node;
        }

        static void Property(ViewNode node, List<string> t)
        {
            switch (t[0])
            {
                case ".set":
                    if (t.Count < 4 || t[2] != "=") throw new FormatException(".set needs: .set field = value");
                    var values = t.GetRange(3, t.Count - 3).ConvertAll(v => v.StartsWith("\"") ? v.Substring(1, v.Length - 2) : v);
                    node.Sets.Add(new KeyValuePair<string, string[]>(t[1], values.ToArray()));
                    break;
                case ".state":
                    var st = new ViewState { Name = t[1], Length = Float(t[2]) };
                    for (int i = 3; i < t.Count; i++)
                    {
                        if (t[i] == "loop") { st.Loop = true; continue; }
                        int at = t[i].IndexOf('@'), eq = t[i].IndexOf('=');
                        if (at < 0 && eq > 0) { st.Actives.Add(new KeyValuePair<string, bool>(t[i].Substring(0, eq), t[i].Substring(eq + 1) == "on")); continue; }
                        if (at <= 0) throw new FormatException("event needs Method@time");
                        string rest = t[i].Substring(at + 1);
                        int colon = rest.IndexOf(':');
                        st.Events.Add(new ViewEvent
                        {
                            Method = t[i].Substring(0, at),
                            Time = Float(colon < 0 ? rest : rest.Substring(0, colon)),
                            Arg = colon < 0 ? null : rest.Substring(colon + 1),
                        });
                    }
                    node.States.Add(st);
                    break;
                case ".transition":
                    var tr = new ViewTransition { From = t[1] == "*" ? null : t[1], To = t[2] };
                    for (int i = 3; i < t.Count; i++)
                    {
                        if (t[i] == "exit") { tr.Exit = true; continue; }
                        int eq = t[i].IndexOf('=');
                        tr.Parameter = eq < 0 ? t[i] : t[i].Substring(0, eq);
                        if (eq >= 0) tr.Value = bool.Parse(t[i].Substring(eq + 1));
                    }
                    node.Transitions.Add(tr);
                    break;
                case ".default":
                    node.DefaultState = t[1];
                    break;
                default:
                    throw new FormatException("unknown property " + t[0]);
            }
        }

        public static float Float(string s) => float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);

        public static float[] Floats(string s) => Array.ConvertAll(s.Split(','), Float);

        /// <summary>Splits on blanks; a "double-quoted" run stays one token, quotes kept.</summary>
        static List<string> Tokenize(string line)
        {
            var list = new List<string>();
            int i = 0;
            while (i < line.Length)
            {
                if (char.IsWhiteSpace(line[i])) { i++; continue; }
                int start = i;
                if (line[i] == '"')
                {
                    int end = line.IndexOf('"', i + 1);
                    if (end < 0) throw new FormatException("unclosed quote");
                    i = end + 1;
                }
                else while (i < line.Length && !char.IsWhiteSpace(line[i])) i++;
                list.Add(line.Substring(start, i - start));
            }
            return list;
        }
    }
}
