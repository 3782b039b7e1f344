// Part of the headless Unity engine stand-in: assets (Resources, AssetBundle, TextAsset, Sprite, Texture, Material...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.Headless;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_Bytes;
        internal TextAsset(byte[] bytes, string name) { m_Bytes = bytes ?? new byte[0]; this.name = name; }
        public byte[] bytes => m_Bytes;
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
        public override string ToString() => text;
    }

    public class Texture : Object
    {
        internal int m_Width = 100, m_Height = 100;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
        /// <summary>
        /// The format and mipChain arguments are ignored. Unity allocates the texture with that
        /// pixel format and with or without mipmaps.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        /// <summary>
        /// ReadPixels and Apply do nothing here. In Unity, ReadPixels copies pixels from the active
        /// render target, and Apply uploads pixel changes to the GPU.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        // A 1x1 transparent PNG: no pixels exist headless.
        static readonly byte[] s_Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
        /// <summary>
        /// Every texture encodes to that same image, whatever its size. Unity encodes the texture's
        /// own pixels.
        /// </summary>
        public byte[] EncodeToPNG() => (byte[])s_Png.Clone();
        /// <summary>
        /// Only a PNG header is read here, to take the width and height. No pixels are decoded, and
        /// JPG data gives false. Unity decodes both PNG and JPG images into the texture.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (!Assets.PngSize(data, out int w, out int h)) return false;
            m_Width = w; m_Height = h;
            return true;
        }
    }

    public sealed class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;
        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        public Vector2 pivot => m_Pivot;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        /// <summary>
        /// The pixelsPerUnit argument is ignored here. Unity uses it to set the sprite's size in
        /// world units.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = Vector2.Scale(pivot, rect.size), name = texture != null ? texture.name : "" };
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader here. Unity's Shader.Find returns null when no shader has
        /// that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            mainTexture = source.mainTexture;
            color = source.color;
            foreach (var kv in source.m_Floats) m_Floats[kv.Key] = kv.Value;
        }
        internal Material() { shader = new Shader { name = "UI/Default" }; }
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;
        public void SetFloat(string name, float value) => m_Floats[name] = value;
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out var v) ? v : 0f;
    }

    public class Mesh : Object { }
    public struct CombineInstance { public Mesh mesh; public int subMeshIndex; }
    /// <summary>
    /// The length is fixed at one second. Unity reports the clip's real length in seconds.
    /// </summary>
    public sealed class AudioClip : Object { public float length => 1f; }
    public sealed class Flare : Object { }
    public class RuntimeAnimatorController : Object { }

    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance) => Engine.ResourceLoader(path, systemTypeInstance ?? typeof(Object));
    }

    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();
        internal byte[] m_Bytes;
        readonly Dictionary<(string, Type), Object> m_Cache = new Dictionary<(string, Type), Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
            return Register(new AssetBundle { m_Bytes = File.ReadAllBytes(path), name = Path.GetFileName(path) });
        }
        public static AssetBundle LoadFromMemory(byte[] binary) => binary == null ? null : Register(new AssetBundle { m_Bytes = binary, name = "memory" });
        static AssetBundle Register(AssetBundle b) { lock (s_Loaded) s_Loaded.Add(b); return b; }

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name, Type type)
        {
            if (m_Destroyed) return null;
            var key = (name ?? "", type);
            if (!m_Cache.TryGetValue(key, out var o) || o == null) m_Cache[key] = o = Engine.BundleLoader(this, name ?? "", type);
            return o;
        }
        public Object[] LoadAllAssets() => LoadAllAssets(typeof(Object));
        public T[] LoadAllAssets<T>() where T : Object => LoadAllAssets(typeof(T)).OfType<T>().ToArray();
        /// <summary>
        /// At most one asset comes back here: the whole bundle as a single TextAsset, and only for
        /// Object or TextAsset requests. Unity returns every asset in the bundle of the requested
        /// type.
        /// </summary>
        public Object[] LoadAllAssets(Type type)
        {
            if (m_Destroyed || !(type == typeof(Object) || type == typeof(TextAsset))) return new Object[0];
            return new[] { LoadAsset(name, typeof(TextAsset)) };
        }
        public string[] GetAllAssetNames() => new[] { name };
        /// <summary>
        /// The unloadAllLoadedObjects flag is ignored. In Unity, passing true also destroys the
        /// objects already loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            m_Destroyed = true;
            lock (s_Loaded) s_Loaded.Remove(this);
        }
        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            AssetBundle[] all;
            lock (s_Loaded) all = s_Loaded.ToArray();
            foreach (var b in all) b.Unload(unloadAllObjects);
        }
    }
}

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object { }
    public sealed class VideoPlayer : Behaviour
    {
        public VideoClip clip { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Play only sets the flag, so isPlaying turns true at once and nothing is decoded. Unity
        /// prepares the clip and then plays it.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.Headless
{
    internal static class Assets
    {
        internal static bool PngSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24 || d[0] != 0x89 || d[1] != (byte)'P' || d[2] != (byte)'N' || d[3] != (byte)'G') return false;
            w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
            h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
            return true;
        }
    }

    public static partial class Engine
    {
        static string s_ResourcesRoot;
        static readonly Dictionary<(string, Type), Object> s_ResourceCache = new Dictionary<(string, Type), Object>();
        static Dictionary<string, Type> s_ScriptTypes;
        static int s_ScriptTypesAssemblyCount;

        /// <summary>Folder Resources.Load reads (default: &lt;app base&gt;/Resources).</summary>
        public static string ResourcesRoot
        {
            get => s_ResourcesRoot ?? Path.Combine(AppContext.BaseDirectory, "Resources");
            set => s_ResourcesRoot = value;
        }
        /// <summary>Replaceable Resources.Load(path, type) (called once per path and type; results are cached until Reset).</summary>
        public static Func<string, Type, Object> ResourceLoader = CachedLoad;
        /// <summary>Builds the prefab asset for a Resources path (called once per path). Default: DefaultPrefab.</summary>
        public static Func<string, GameObject> PrefabFactory = DefaultPrefab;
        /// <summary>Loads asset `name` of `type` from a bundle. Default: DefaultBundleLoad.</summary>
        public static Func<AssetBundle, string, Type, Object> BundleLoader = DefaultBundleLoad;

        static Object CachedLoad(string path, Type type)
        {
            var key = (path ?? "", type);
            if (s_ResourceCache.TryGetValue(key, out var o) && o != null) return o;
            o = DefaultLoad(path ?? "", type);
            if (o != null) s_ResourceCache[key] = o;
            return o;
        }

        /// <summary>Unity's Resources rule: path without extension under ResourcesRoot. TextAsset from a file (null when
        /// missing); GameObject (and components) from PrefabFactory; any other type a named blank placeholder.</summary>
        public static Object DefaultLoad(string path, Type type)
        {
            string file = FindResourceFile(path);
            string leaf = path.Replace('\\', '/').Split('/').Last();
            if (type == typeof(TextAsset) || (type == typeof(Object) && file != null && !file.EndsWith(".png", StringComparison.OrdinalIgnoreCase)))
                return file == null ? null : new TextAsset(File.ReadAllBytes(file), leaf);
            // A GameObject is built even when no prefab exists at the path. For a component type,
            // it is taken from that built object. Unity's Resources.Load gives null when nothing
            // is stored at the path.
            if (type == typeof(GameObject)) return PrefabFactory(path);
            if (type == typeof(Object)) return CachedLoad(path, typeof(GameObject));
            if (typeof(Component).IsAssignableFrom(type)) return (CachedLoad(path, typeof(GameObject)) as GameObject)?.GetComponent(type);
            byte[] png = file != null && file.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? File.ReadAllBytes(file) : null;
            // A missing file still yields a blank named asset here for types such as Sprite,
            // Texture2D, Material and Shader. Unity gives null for a path with no asset.
            return Placeholder(type, leaf, png);
        }

        /// <summary>A blank asset of the given type named `name` (Sprite/Texture sizes from PNG bytes when given).</summary>
        public static Object Placeholder(Type type, string name, byte[] png = null)
        {
            int w = 100, h = 100;
            if (png != null) Assets.PngSize(png, out w, out h);
            if (type == typeof(Sprite))
            {
                var tex = new Texture2D(w, h) { name = name };
                var s = Sprite.Create(tex, new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f));
                s.name = name;
                return s;
            }
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(w, h) { name = name };
            if (type == typeof(Material)) return new Material { name = name };
            if (type == typeof(Shader)) return new Shader { name = name };
            if (type == typeof(TextAsset)) return null;
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type)) return null;
            var o = (Object)CreateInstance(type);
            o.name = name;
            return o;
        }

        static string FindResourceFile(string path)
        {
            string full = Path.Combine(ResourcesRoot, path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full), leaf = Path.GetFileName(full);
            if (string.IsNullOrEmpty(leaf) || !Directory.Exists(dir)) return null;
            var files = Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta", StringComparison.Ordinal)).OrderBy(f => f, StringComparer.Ordinal).ToArray();
            return files.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == leaf)
                ?? files.FirstOrDefault(f => Path.GetFileName(f) == leaf)
                ?? files.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), leaf, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Default prefab: an asset GameObject named after the last path segment carrying the MonoBehaviour
        /// of the same name when one exists.</summary>
        public static GameObject DefaultPrefab(string path)
        {
            string leaf = path.Replace('\\', '/').Split('/').Last();
            var go = NewAsset(leaf);
            Type t = FindScriptType(leaf);
            if (t != null) go.AddComponent(t);
            return go;
        }

        /// <summary>The MonoBehaviour type with this simple name in the loaded assemblies, or null.</summary>
        public static Type FindScriptType(string name)
        {
            var asms = AppDomain.CurrentDomain.GetAssemblies();
            if (s_ScriptTypes == null || s_ScriptTypesAssemblyCount != asms.Length)
            {
                var d = new Dictionary<string, Type>();
                foreach (var a in asms)
                {
                    Type[] ts;
                    try { ts = a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { ts = e.Types.Where(x => x != null).ToArray(); }
                    foreach (var t in ts)
                        if (typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition && !d.ContainsKey(t.Name)) d[t.Name] = t;
                }
                s_ScriptTypes = d;
                s_ScriptTypesAssemblyCount = asms.Length;
            }
            return s_ScriptTypes.TryGetValue(name ?? "", out var r) ? r : null;
        }

        /// <summary>Bundle rule of the plan: the bundle bytes are its one text asset; other types are blank placeholders.</summary>
        public static Object DefaultBundleLoad(AssetBundle bundle, string name, Type type)
        {
            if (type == typeof(TextAsset) || type == typeof(Object)) return new TextAsset(bundle.m_Bytes, name);
            if (type == typeof(GameObject)) return NewAsset(name);
            return Placeholder(type, name, type == typeof(Sprite) || type == typeof(Texture2D) ? bundle.m_Bytes : null);
        }

        static void ResetAssets()
        {
            foreach (var o in s_ResourceCache.Values) if (o is GameObject g) DestroyNow(g);
            s_ResourceCache.Clear();
            AssetBundle.UnloadAllAssetBundles(true);
        }
    }
}
