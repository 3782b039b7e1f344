// Host stand-in (not part of the game): builds the scene the game expects and drives its frames.
using System;
using System.Collections.Generic;
using cn.sharesdk.unity3d;
using cn.SMSSDK.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Headless;

namespace PlayerHost
{
    /// <summary>
    /// The game host. Boot() resets the engine, installs the prefab builder (Prefabs) and the Android side
    /// (AndroidSide), and builds the scene roots; the first Frame() runs
    /// GameController.Start, which starts the game. Frame(dt) runs one engine frame; Step(s) advances game
    /// time in 1/60 s frames without sleeping (Paced: at wall-clock speed, for HTTP); StepUntil(done, s)
    /// stops early when done() holds; Run(line) runs a typed command (Commands) and Execute(line) also lets
    /// a "wait s" pass. Events (sounds the game asked for, game state changes) are kept in Events and passed
    /// to OnEvent. Boot again resets the engine's scene, not the game's own static fields.
    /// </summary>
    public sealed partial class Host
    {
        public const float FrameSeconds = 1f / 60f;
        public static Host Current { get; private set; }

        /// <summary>Set by the quit command or Application.Quit().</summary>
        public bool QuitRequested { get; private set; }
        /// <summary>"sound &lt;clip&gt;" and "state &lt;GameState&gt;" lines, oldest first (the caller may clear it).</summary>
        public readonly List<string> Events = new List<string>();
        public Action<string> OnEvent;

        readonly Dictionary<AudioSource, AudioClip> playing = new Dictionary<AudioSource, AudioClip>(ReferenceEqualityComparer.Instance);
        string lastState;

        static Host()
        {
            Engine.QuitRequested += () => { if (Current != null) Current.QuitRequested = true; };
        }

        public void Boot()
        {
            Current = this;
            QuitRequested = false;
            Events.Clear();
            playing.Clear();
            lastState = null;
            Engine.Reset();
            Engine.SetScreenSize(1280, 720);
            Engine.PrefabFactory = Prefabs.Build;
            Engine.InstantiateHook = Instantiate;
            AndroidSide.Install();
            // The game's clock base (GameTime: DateTime.Now at startup, realtimeSinceStartup 0) as an app start has it.
            ValsaNor.GameTime.SetSyncDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fffffff"));
            BuildScene();
        }

        /// <summary>Engine.DefaultInstantiate, keeping the original's name (no "(Clone)"), which tree paths read better.</summary>
        static UnityEngine.Object Instantiate(UnityEngine.Object original, Transform parent, bool worldPositionStays)
        {
            var copy = Engine.DefaultInstantiate(original, parent, worldPositionStays);
            GameObject go = copy as GameObject ?? (copy as Component)?.gameObject;
            if (go != null && go.name.EndsWith("(Clone)")) go.name = go.name.Substring(0, go.name.Length - 7);
            return copy;
        }

        static GameObject SceneObject(string name, Action<GameObject> setup)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            setup(go);
            go.SetActive(true);
            return go;
        }

        static Transform Layer(GameObject parent, string name)
        {
            var go = new GameObject(name);
            var rt = (RectTransform)go.transform;
            rt.SetParent(parent.transform, false);
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.sizeDelta = Vector2.zero;
            rt.anchoredPosition = Vector2.zero;
            return rt;
        }

        static void BuildScene()
        {
            SceneObject("MainCanvas", go =>
            {
                var canvas = go.AddComponent<Canvas>();
                canvas.renderMode = RenderMode.ScreenSpaceOverlay;
                var mc = go.AddComponent<MainCanvas>();
                mc.canvas = canvas;
                mc.bottom = Layer(go, "bottom");
                mc.middle = Layer(go, "middle");
                mc.top = Layer(go, "top");
                mc.screen = (RectTransform)Layer(go, "screen");
                // The screen rect is screen-sized by its size, not stretched (DressShowPanel reads its sizeDelta.x as the width).
                mc.screen.anchorMin = mc.screen.anchorMax = new Vector2(0.5f, 0.5f);
                mc.screen.sizeDelta = new Vector2(Screen.width, Screen.height);
            });
            SceneObject("GameContainer", go => go.AddComponent<GameContainer>());
            SceneObject("MainCamera", go =>
            {
                go.tag = "MainCamera";
                go.transform.position = new Vector3(0, 0, -10);
                var cam = go.AddComponent<Camera>();
                cam.orthographic = true;
                cam.orthographicSize = 5f;
                go.AddComponent<MainCamera>().gameCamera = cam;
            });
            SceneObject("EventSystem", go => go.AddComponent<EventSystem>());
            SceneObject("ShareManager", go =>
            {
                var sdk = go.AddComponent<ShareSDK>();
                go.AddComponent<ShareManager>().ssdk = sdk;
            });
            SceneObject("SMSManager", go =>
            {
                var sdk = go.AddComponent<SMSSDK>();
                go.AddComponent<SMSManager>().smssdk = sdk;
            });
            SceneObject("GameConfig", go => go.AddComponent<GameConfig>());
            SceneObject("GameController", go => go.AddComponent<GameController>());
        }

        /// <summary>One engine frame of dt seconds, then the sound/state events it caused.</summary>
        public void Frame(float dt = FrameSeconds)
        {
            Engine.Tick(dt);
            Poll();
        }

        /// <summary>When true, Step keeps frames in step with the wall clock (sleeping between them), so work
        /// done outside the frame loop (HTTP requests, the server) has its real time.</summary>
        public bool Paced;

        /// <summary>Advances the game by `seconds` of simulated time in 1/60 s frames (at least one); without
        /// sleeping unless Paced.</summary>
        public void Step(float seconds) => StepUntil(null, seconds);

        /// <summary>Steps frames until done() holds or `seconds` of game time have passed; returns done().</summary>
        public bool StepUntil(Func<bool> done, float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameSeconds));
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                if (done != null && done()) return true;
                Frame();
                double ahead = (i + 1) * FrameSeconds - clock.Elapsed.TotalSeconds;
                if (Paced && ahead > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
            return done == null || done();
        }

        /// <summary>Runs one command; "wait s" advances s seconds of simulated time. Returns the output.</summary>
        public string Execute(string line)
        {
            var r = Run(line);
            if (r.Wait > 0) Step(r.Wait);
            return r.Output;
        }

        void Emit(string e)
        {
            Events.Add(e);
            OnEvent?.Invoke(e);
        }

        void Poll()
        {
            string state = GameController.instance != null ? GameController.instance.GetState().ToString() : null;
            if (state != null && state != lastState) Emit("state " + state);
            lastState = state;
            var now = new HashSet<AudioSource>(ReferenceEqualityComparer.Instance);
            foreach (var root in Engine.GetRootGameObjects())
                foreach (var src in root.GetComponentsInChildren<AudioSource>())
                {
                    if (!src.isPlaying) continue;
                    now.Add(src);
                    if (!playing.TryGetValue(src, out var clip) || clip != src.clip)
                        Emit("sound " + (src.clip != null ? src.clip.name : "(none)"));
                    playing[src] = src.clip;
                }
            foreach (var src in new List<AudioSource>(playing.Keys)) if (!now.Contains(src)) playing.Remove(src);
        }
    }
}
