// Stand-in for Unity's player loop: runs the runtime-initialize methods around the first scene load and steps frames (Start, FixedUpdate, Update, coroutines, LateUpdate, OnGUI, destruction).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cysharp.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<(Object target, float at)> s_Destroy = new List<(Object, float)>();
        private static readonly List<Action> s_EndOfFrame = new List<Action>();
        private static float s_FixedAccumulator;

        /// <summary>Seconds a frame lasts.</summary>
        public static float FrameTime = 1f / 60f;
        public static bool QuitRequested { get; private set; }

        /// <summary>Lines of input that the stand-ins for input devices take; a handler returns true when the line was its own.</summary>
        public static readonly List<Func<string, bool>> InputHandlers = new List<Func<string, bool>>();

        /// <summary>Steps the engine parts that run each frame (physics, input devices), by phase.</summary>
        public static event Action BeforeFrame;
        public static event Action AfterFixedUpdate;
        public static event Action AfterFrame;

        internal static void Register(Behaviour b) { if (!s_Behaviours.Contains(b)) s_Behaviours.Add(b); }
        internal static void Unregister(Behaviour b) => s_Behaviours.Remove(b);
        internal static void Register(Coroutine c) => s_Coroutines.Add(c);
        internal static void Unregister(Coroutine c) => s_Coroutines.Remove(c);
        internal static void ScheduleDestroy(Object o, float at) => s_Destroy.Add((o, at));
        internal static void AtEndOfFrame(Action a) => s_EndOfFrame.Add(a);
        internal static void RequestQuit() => QuitRequested = true;

        /// <summary>Creates an object that belongs to no scene, as a prefab asset: it gets no calls until instantiated.</summary>
        public static GameObject CreatePrefab(string name)
        {
            var go = new GameObject(name, Array.Empty<Type>(), activate: false);
            go.m_Scene = SceneManager.PrefabScene;
            return go;
        }

        /// <summary>Starts the game as the player does: runtime-initialize methods around the first scene load.</summary>
        public static void Boot(string sceneName, params Assembly[] gameAssemblies)
        {
            Application.isPlaying = true;
            QuitRequested = false;
            var methods = gameAssemblies.SelectMany(SafeTypes)
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Select(m => (m, a: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()))
                .Where(x => x.a != null).ToList();
            void Run(RuntimeInitializeLoadType type)
            {
                foreach (var (m, a) in methods)
                    if (a.loadType == type) m.Invoke(null, null);
            }
            Run(RuntimeInitializeLoadType.SubsystemRegistration);
            Run(RuntimeInitializeLoadType.AfterAssembliesLoaded);
            Run(RuntimeInitializeLoadType.BeforeSplashScreen);
            void Before(Scene _) => Run(RuntimeInitializeLoadType.BeforeSceneLoad);
            SceneManager.sceneBuilt += Before;
            try { SceneManager.LoadScene(sceneName); }
            finally { SceneManager.sceneBuilt -= Before; }
            Run(RuntimeInitializeLoadType.AfterSceneLoad);
        }

        private static IEnumerable<Type> SafeTypes(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        /// <summary>Passes one input line to the input stand-ins; false when none took it.</summary>
        public static bool Input(string line) => InputHandlers.Any(h => h(line));

        private static IEnumerable<Behaviour> Live() => s_Behaviours.ToArray().Where(b => b.m_Running && !b.m_Destroyed);

        /// <summary>Runs one frame in Unity's order.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            // Each frame advances time by the fixed FrameTime, unlike Unity, where deltaTime is
            // measured from real elapsed time.
            Time.unscaledDeltaTime = FrameTime;
            Time.unscaledTime += FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            BeforeFrame?.Invoke();

            foreach (var b in Live())
                if (!b.m_Started && b.m_Running)
                {
                    b.m_Started = true;
                    Messages.Send(b, "Start");
                }

            s_FixedAccumulator += Time.deltaTime;
            var frameDelta = Time.deltaTime;
            // No cap limits how many fixed steps one frame may catch up on, unlike Unity, which
            // clamps the frame's time by Time.maximumDeltaTime.
            while (s_FixedAccumulator >= Time.fixedDeltaTime - 1e-6f && Time.timeScale > 0f)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (var b in Live()) if (b.m_Started) Messages.Send(b, "FixedUpdate");
                AfterFixedUpdate?.Invoke();
                foreach (var c in s_Coroutines.ToArray()) c.Tick(true, false);
            }
            Time.deltaTime = frameDelta;

            foreach (var b in Live()) if (b.m_Started) Messages.Send(b, "Update");
            PlayerLoopHelper.Run(PlayerLoopTiming.Update);
            foreach (var c in s_Coroutines.ToArray()) c.Tick(false, false);
            foreach (var b in Live()) if (b.m_Started) Messages.Send(b, "LateUpdate");
            PlayerLoopHelper.Run(PlayerLoopTiming.PostLateUpdate);
            foreach (var b in Live()) if (b.m_Started) Messages.Send(b, "OnGUI");
            foreach (var c in s_Coroutines.ToArray()) c.Tick(false, true);
            FlushDestroy();
            PlayerLoopHelper.Run(PlayerLoopTiming.LastPostLateUpdate);
            foreach (var a in s_EndOfFrame.ToArray())
            {
                s_EndOfFrame.Remove(a);
                a();
            }
            AfterFrame?.Invoke();
        }

        private static void FlushDestroy()
        {
            foreach (var d in s_Destroy.ToArray())
            {
                if (d.at > Time.time) continue;
                s_Destroy.Remove(d);
                Object.DestroyNow(d.target);
            }
        }
    }
}
