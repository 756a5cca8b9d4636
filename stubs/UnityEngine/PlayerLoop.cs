// Stand-in for the Unity engine (UnityEngine.dll): the player loop, game time, input, the application and its files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // Runs the scene as Unity's player does: Awake and Start once, then each frame Update, coroutines,
    // LateUpdate, the playing audio and the microphone, with game time advancing by a fixed step.
    public static class PlayerLoop
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public float resumeAt;
        }

        public static float step = 0.02f;
        public static bool quit;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // Unloads the scene, as loading a new one does; game time goes on.
        public static void Clear()
        {
            objects.Clear();
            routines.Clear();
            Microphone.recording = null;
            quit = false;
        }

        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
        }

        public static void Run(float seconds)
        {
            for (int frames = (int)Math.Ceiling(seconds / step - 0.001f); frames > 0 && !quit; frames--)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            Time.deltaTime = step;
            Time.time += step;
            List<MonoBehaviour> behaviours = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components)
                .OfType<MonoBehaviour>().Where(b => b.enabled).ToList();
            // Only enabled behaviours reach Awake here, unlike Unity, which also calls Awake on a
            // disabled script whose object is active.
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.awoken))
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            behaviours.ForEach(b => Call(b, "Update"));
            // Only a destroyed owner ends its coroutines, unlike Unity, which also stops them when
            // the owner's object is deactivated.
            routines.RemoveAll(r => !r.owner.alive);
            foreach (Routine routine in routines.Where(r => Time.time > r.resumeAt).ToList())
            {
                Resume(routine);
            }
            behaviours.ForEach(b => Call(b, "LateUpdate"));
            foreach (AudioSource source in objects.SelectMany(o => o.components).OfType<AudioSource>().ToList())
            {
                source.Advance(step);
            }
            Microphone.Advance();
            keysDown.Clear();
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps)
        {
            Routine routine = new Routine { owner = owner, steps = steps };
            routines.Add(routine);
            Resume(routine);
        }

        // Runs a coroutine to its next yield: null or a WWW waits a frame, WaitForSeconds its seconds of game time.
        static void Resume(Routine routine)
        {
            bool more = false;
            Invoke(() => more = routine.steps.MoveNext());
            WaitForSeconds wait = routine.steps.Current as WaitForSeconds;
            routine.resumeAt = Time.time + (wait != null ? wait.seconds : 0);
            if (!more)
            {
                routines.Remove(routine);
            }
        }

        internal static void Call(MonoBehaviour behaviour, string name)
        {
            (Type, string) key = (behaviour.GetType(), name);
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                methods[key] = method = key.Item1.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            }
            if (method != null && behaviour.alive)
            {
                Invoke(() => method.Invoke(behaviour, null));
            }
        }

        // As in Unity, a script's exception is logged and the player goes on.
        static void Invoke(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.Log("Exception: " + ((e as TargetInvocationException)?.InnerException ?? e));
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return PlayerLoop.keysDown.Contains(key);
        }
    }

    public static class Application
    {
        // Where the app keeps its own files: RAP_DATA_PATH, or persistentData beside the program.
        public static string persistentDataPath
        {
            get { return Environment.GetEnvironmentVariable("RAP_DATA_PATH") ?? Path.Combine(AppContext.BaseDirectory, "persistentData"); }
        }

        public static void Quit()
        {
            PlayerLoop.quit = true;
        }

        public static void OpenURL(string url)
        {
            // Prints the address instead of opening it.
            Console.WriteLine("OpenURL: " + url);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720, unlike Unity's actual window size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Resources
    {
        // Reads Resources/<path>.txt beside the program.
        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            // Only text files load, as TextAsset; unlike Unity, any other asset type gives null.
            return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) : null;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }

        public TextAsset(string text)
        {
            this.text = text;
        }

        public override string ToString()
        {
            return text;
        }
    }
}
