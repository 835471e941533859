// Stand-in for the Unity engine's player loop: frames of game time, engine messages, coroutines, scenes,
// and the static services the game calls (Time, Input, Screen, Application, Debug, SceneManager).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>What the engine does between frames; the host drives it.</summary>
    public static class Engine
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<GameObject> deferred = new List<GameObject>();
        static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int deferDepth;

        /// <summary>Where Debug.Log and the plug-ins' lines go.</summary>
        public static Action<string> Output = Console.WriteLine;
        /// <summary>Exceptions thrown by game code during a frame; the frame goes on, as in the engine.</summary>
        public static readonly List<string> Errors = new List<string>();
        public static bool QuitRequested { get; set; }
        public static int ActiveSceneIndex { get; private set; } = -1;
        public static string ActiveScene => scenes.TryGetValue(ActiveSceneIndex, out var s) ? s.name : "";
        public static IReadOnlyList<GameObject> Roots => roots;

        internal static bool Deferring => deferDepth > 0;

        internal static void Created(GameObject go)
        {
            roots.Add(go);
            if (Deferring) deferred.Add(go);
        }

        /// <summary>Builds objects without engine messages; on dispose, the active ones get Awake and OnEnable,
        /// as a scene's objects do when it loads.</summary>
        public static IDisposable Defer()
        {
            deferDepth++;
            return new Scope();
        }

        sealed class Scope : IDisposable
        {
            bool done;
            public void Dispose()
            {
                if (done) return;
                done = true;
                if (--deferDepth > 0) return;
                GameObject[] list = deferred.ToArray();
                deferred.Clear();
                foreach (GameObject go in list)
                    if (go.activeInHierarchy)
                        foreach (Component c in go.components.ToArray())
                            if (!c.awoken && !c.destroyed && go.activeInHierarchy) c.Wake();
            }
        }

        public static void RegisterScene(int index, string name, Action build) { scenes[index] = (name, build); }

        /// <summary>Drops every object, coroutine and tween: a fresh start of the program.</summary>
        public static void Reset()
        {
            foreach (GameObject go in roots.ToArray()) go.Destroy();
            roots.Clear(); behaviours.Clear(); colliders.Clear(); coroutines.Clear(); loads.Clear(); deferred.Clear();
            scenes.Clear(); Errors.Clear(); Physics2D.Clear(); DG.Tweening.DOTween.Clear();
            deferDepth = 0; ActiveSceneIndex = -1; QuitRequested = false;
            Time.Reset(); Input.EndFrame();
        }

        /// <summary>Replaces every root object not kept by DontDestroyOnLoad with the scene's objects.</summary>
        public static void LoadScene(int index)
        {
            if (!scenes.TryGetValue(index, out var scene)) { Error("Scene " + index + " is not in the build"); return; }
            foreach (GameObject go in roots.ToArray())
                if (!go.persistent) go.Destroy();
            ActiveSceneIndex = index;
            using (Defer()) scene.build();
        }

        internal static AsyncOperation RequestLoad(int index)
        {
            var op = new AsyncOperation { sceneIndex = index };
            loads.Add(op);
            return op;
        }

        internal static int SceneIndex(string name)
        {
            foreach (var s in scenes) if (s.Value.name == name) return s.Key;
            Error("Scene '" + name + "' is not in the build");
            return -1;
        }

        /// <summary>One frame of game time: Start, FixedUpdate, triggers, Update, coroutines, animation events,
        /// tweens, then any scene load that is due.</summary>
        public static void Step()
        {
            Time.Advance();
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (Ready(mb) && !mb.started)
                {
                    mb.started = true;
                    if (Send(mb, "Start") is IEnumerator e) StartCoroutine(mb, e);
                }
            // FixedUpdate runs exactly once per frame here while timeScale is positive, unlike
            // Unity, which runs it zero or more times per frame at its own step.
            if (Time.timeScale > 0)
                foreach (MonoBehaviour mb in behaviours.ToArray())
                    if (Ready(mb) && mb.started) Send(mb, "FixedUpdate");
            Physics2D.Step();
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (Ready(mb) && mb.started) Send(mb, "Update");
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.Ready()) Advance(c);
            coroutines.RemoveAll(c => c.done);
            DG.Tweening.DOTween.Step(Time.deltaTime, Time.unscaledDeltaTime);
            Input.EndFrame();
            // A requested load with activation allowed completes at the end of the same frame,
            // unlike Unity, where an asynchronous load takes at least one later frame.
            foreach (AsyncOperation op in loads.ToArray())
                if (op.allowSceneActivation)
                {
                    loads.Remove(op);
                    LoadScene(op.sceneIndex);
                    op.isDone = true;
                }
            behaviours.RemoveAll(b => b.destroyed);
            colliders.RemoveAll(c => c.destroyed);
        }

        /// <summary>Runs frames for the given seconds of unscaled game time.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.FrameLength);
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        static bool Ready(MonoBehaviour mb) => !mb.destroyed && mb.awoken && mb.isActiveAndEnabled;

        /// <summary>Calls an engine message (a method of that name, public or not) if the component has one.</summary>
        public static object Send(Component target, string message, object arg = null)
        {
            MethodInfo m = Find(target.GetType(), message);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Error(target.GetType().Name + "." + message + ": " + e.InnerException);
                return null;
            }
        }

        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
            return methods[(type, name)] = found;
        }

        internal static void Error(string message)
        {
            Errors.Add(message);
            Output("ERROR " + message);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Error("Coroutine couldn't be started because " + owner.name + " is inactive");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines) if (c.owner == (object)owner) c.stopped = true;
        }

        static void Advance(Coroutine c)
        {
            c.wait = null;
            c.resumeFrame = 0;
            c.resumeAt = 0;
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Error(c.owner.GetType().Name + " coroutine: " + e);
                    c.stopped = true;
                    return;
                }
                if (c.stopped) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.stopped = true;
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested: c.stack.Push(nested); continue;
                    case WaitForSeconds w: c.resumeAt = Time.time + w.seconds; c.realtime = false; return;
                    case WaitForSecondsRealtime r: c.resumeAt = Time.unscaledTime + r.seconds; c.realtime = true; return;
                    case Coroutine other: c.wait = () => other.done; return;
                    case AsyncOperation op: c.wait = () => op.isDone; return;
                    default: c.resumeFrame = Time.frameCount + 1; return;
                }
            }
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool stopped, realtime;
        internal Func<bool> wait;
        internal int resumeFrame;
        internal float resumeAt;
        internal bool done => stopped || owner.destroyed;
        internal bool Ready() =>
            Time.frameCount >= resumeFrame && (wait == null || wait()) &&
            (realtime ? Time.unscaledTime : Time.time) >= resumeAt - 1e-4f;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public class AsyncOperation
    {
        internal int sceneIndex;
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts exactly 1/60 s of game time, unlike Unity, where deltaTime follows the
        /// real frame time.
        /// </summary>
        internal const float FrameLength = 1f / 60f;
        static double scaled, unscaled;
        public static float timeScale { get; set; } = 1f;
        public static float time => (float)scaled;
        public static float unscaledTime => (float)unscaled;
        public static float deltaTime => FrameLength * timeScale;
        public static float unscaledDeltaTime => FrameLength;
        /// <summary>
        /// This is fixed at the frame length and can't be set, unlike Unity, where it is settable
        /// and defaults to 0.02 s.
        /// </summary>
        public static float fixedDeltaTime => FrameLength;
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            scaled += FrameLength * timeScale;
            unscaled += FrameLength;
        }

        internal static void Reset() { scaled = unscaled = 0; frameCount = 0; timeScale = 1f; }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static bool mouseDown;
        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled { get; set; }
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        /// <summary>
        /// Only button 0 is ever down here, unlike Unity, which also reports the right and middle
        /// buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;

        /// <summary>The host's typed input: a key pressed in the next frame.</summary>
        public static void PressKey(KeyCode key) { keysDown.Add(key); }
        /// <summary>The host's typed input: a mouse click at a screen point in the next frame.</summary>
        public static void Click(Vector2 screenPosition)
        {
            mousePosition = screenPosition;
            mouseDown = true;
        }
        internal static void EndFrame()
        {
            keysDown.Clear();
            mouseDown = false;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size and dpi are fixed here, unlike Unity, which reports the real window and
        /// device.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
        public static float dpi => 320f;
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Application
    {
        /// <summary>
        /// Only stored, with no effect on frame length, unlike Unity, where it limits the frame
        /// rate.
        /// </summary>
        public static int targetFrameRate { get; set; }
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            // Only sets the flag that stops Engine.Run, unlike Unity, where a built player closes.
            Engine.QuitRequested = true;
        }
        /// <summary>
        /// Only prints the address, unlike Unity, which opens it in a browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
        public static void LoadLevel(string name)
        {
            int index = Engine.SceneIndex(name);
            if (index >= 0) Engine.RequestLoad(index);
        }
        public static AsyncOperation LoadLevelAsync(string name)
        {
            int index = Engine.SceneIndex(name);
            return index >= 0 ? Engine.RequestLoad(index) : new AsyncOperation { isDone = true };
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Gives the machine name, unlike Unity, which gives a per-device identifier.
        /// </summary>
        public static string deviceUniqueIdentifier => Environment.MachineName;
    }

    public static class Debug
    {
        /// <summary>
        /// Always false here, unlike Unity, where it is true in the editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild => false;
        public static void Log(object message) { Engine.Output(message?.ToString()); }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Engine.RequestLoad(sceneBuildIndex);
    }
}
