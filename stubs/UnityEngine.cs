// Stand-in for the Unity engine: only the members that the scripts call, and the engine's part that
// they rely on (frame loop, coroutines, key input, scenes, PlayerPrefs). Engine is the host's side,
// which the start (example/Program.cs) and the tests drive. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum KeyCode { Escape }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
    public enum RuntimePlatform { OSXEditor, LinuxPlayer }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Vector3(a.x * (1 - t) + b.x * t, a.y * (1 - t) + b.y * t, a.z * (1 - t) + b.z * t);
        }

        /// <summary>
        /// Prints up to two decimals with trailing zeros dropped, as in (0, 1000, 0), unlike
        /// Unity's Vector3, which prints a fixed number of decimals.
        /// </summary>
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public class GameObject
    {
        public string name;
        public Transform transform;
        bool active = true;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only sets the flag: Awake for the scripts of an object shown for the first time runs at
        /// the next Engine.Frame, while Unity calls it inside SetActive.
        /// </summary>
        public void SetActive(bool value) => active = value;
        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string name => gameObject.name;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        Transform parentTransform;
        List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get => parentTransform;
            set
            {
                // A null parent throws here, and the old parent keeps this transform in its child
                // list, unlike Unity, where null detaches the transform and reparenting removes it
                // from the old parent.
                parentTransform = value;
                value.children.Add(this);
            }
        }

        public Transform GetChild(int index) => children[index];
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Only prints the object's name; Unity would play the source's clip.
        /// </summary>
        public void Play() => Console.WriteLine("sound: " + name);
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public static void print(object message) => Console.WriteLine(message);
        public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Call(methodName));
        public void StartCoroutine(IEnumerator routine) => Engine.Run(routine);

        // The engine calls Awake, Start, Update and named coroutines whether or not they are public.
        internal object Call(string method)
        {
            MethodInfo found = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return found?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static int loadedLevel;
        public static string loadedLevelName;

        // The build holds StartScene at index 0 and Level1 to Level30 at 1 to 30.
        public static void LoadLevel(int index) => LoadLevel(index == 0 ? "StartScene" : "Level" + index);
        public static void LoadLevel(string name) => LoadLevelAsync(name);

        public static AsyncOperation LoadLevelAsync(string name)
        {
            Engine.pendingScene = name;
            return Engine.pendingLoad = new AsyncOperation();
        }

        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            Engine.quit = true;
        }
    }

    // Keeps every value as text in PlayerPrefs.txt in the working folder, so it outlasts a restart.
    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.txt";
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values => values ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(line => line.Split('=', 2)).ToDictionary(pair => pair[0], pair => pair[1])
            : new Dictionary<string, string>();

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key) => HasKey(key) ? int.Parse(values[key]) : 0;
        public static string GetString(string key) => HasKey(key) ? values[key] : "";
        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            File.WriteAllLines(file, values.Select(pair => pair.Key + "=" + pair.Value));
        }

        public static void DeleteAll()
        {
            Values.Clear();
            File.Delete(file);
        }
    }

    public static class Input
    {
        internal static KeyCode? next, down, up;

        public static bool GetKeyDown(KeyCode key) => down == key;
        public static bool GetKeyUp(KeyCode key) => up == key;
    }

    public static class Time
    {
        public static float deltaTime;
        public static float timeScale = 1;
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        /// <summary>
        /// NextDouble is below 1, so max is never returned, unlike Unity's float Random.Range,
        /// which includes both ends.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    /// <summary>
    /// The host's side: frames of 1/60 s, keys and scene loads, as the engine runs a player.
    /// </summary>
    public static class Engine
    {
        public static bool quit;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static string pendingScene;
        internal static AsyncOperation pendingLoad;
        static Action buildStartScene;
        static List<(IEnumerator body, int frame)> routines = new List<(IEnumerator, int)>();
        static HashSet<MonoBehaviour> awoken = new HashSet<MonoBehaviour>();
        static int frame;

        // Starts a player: StartScene is built by the given builder now and whenever it is loaded.
        public static void Start(Action builder)
        {
            buildStartScene = builder;
            quit = false;
            Time.timeScale = 1;
            Input.next = null;
            Application.LoadLevel(0);
            Load();
        }

        // The key is down for the next frame and up the one after.
        public static void Press(KeyCode key) => Input.next = key;

        // input, such as a click, runs after Start and before Update, as the engine handles input.
        public static void Frame(Action input = null)
        {
            frame++;
            Input.down = Input.next;
            Input.next = null;
            Time.deltaTime = Time.timeScale / 60;
            Awake();
            foreach (MonoBehaviour script in Scripts().Where(s => s.enabled && !s.started && s.gameObject.activeInHierarchy))
            {
                script.started = true;
                script.Call("Start");
            }
            input?.Invoke();
            foreach (MonoBehaviour script in Scripts().Where(s => s.enabled && s.gameObject.activeInHierarchy))
            {
                script.Call("Update");
            }
            foreach (var routine in routines.ToList())
            {
                Step(routine);
            }
            Input.up = Input.down;
            if (pendingScene != null && !quit)
            {
                Load();
            }
        }

        internal static List<MonoBehaviour> Scripts() => objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        internal static void Run(IEnumerator body)
        {
            if (body.MoveNext())
            {
                routines.Add((body, frame));
            }
        }

        // Awake runs once for each script of an active object, on load or on its first activation.
        static void Awake()
        {
            foreach (MonoBehaviour script in Scripts().Where(s => s.gameObject.activeInHierarchy && awoken.Add(s)))
            {
                script.Call("Awake");
            }
        }

        static void Step((IEnumerator body, int frame) routine)
        {
            object wait = routine.body.Current;
            if (routine.frame == frame || wait is AsyncOperation load && !load.isDone
                || wait is WaitForSeconds delay && (delay.seconds -= Time.deltaTime) > 0)
            {
                return;
            }
            if (!routine.body.MoveNext())
            {
                routines.Remove(routine);
            }
        }

        // StartScene is built afresh in place of every object; a level keeps the objects there.
        static void Load()
        {
            Application.loadedLevelName = pendingScene;
            Application.loadedLevel = pendingScene == "StartScene" ? 0 : int.Parse(pendingScene.Substring(5));
            pendingScene = null;
            pendingLoad.isDone = true;
            if (Application.loadedLevel == 0)
            {
                objects.Clear();
                routines.Clear();
                awoken.Clear();
                buildStartScene();
                Awake();
            }
        }
    }
}
