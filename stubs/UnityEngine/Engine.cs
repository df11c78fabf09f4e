// Stand-in for the Unity engine: the frame step that runs the scripts, time, input, logging and
// scene loads. The host builds scenes, sets the input and calls Engine.Step; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<(GameObject obj, float at)> destroying = new List<(GameObject, float)>();
        internal static string sceneToLoad;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Builds the scene of the given name; set by the host.
        /// </summary>
        public static Action<string> sceneLoader;
        public static string scene;
        public static bool quitRequested;

        internal static IEnumerable<GameObject> Live() => objects.Where(g => !g.destroyed && g.activeInHierarchy);

        /// <summary>
        /// Takes an object and its children out of the scene: they get no messages and no search
        /// finds them; Instantiate makes live copies.
        /// </summary>
        public static GameObject Prefab(GameObject obj)
        {
            objects.Remove(obj);
            foreach (Transform child in obj.transform.children) Prefab(child.gameObject);
            return obj;
        }

        /// <summary>
        /// Destroys every object of the scene and builds the named one.
        /// </summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject obj in objects.ToList()) DestroyNow(obj);
            objects.Clear();
            destroying.Clear();
            sceneToLoad = null;
            scene = name;
            sceneLoader(name);
        }

        /// <summary>
        /// One frame: Start on scripts that have not started, OnMouseOver on the object under the
        /// mouse, falling bodies, Update, then the destroys that are due, a scene load and the end
        /// of one-frame input.
        /// </summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (Component script in Scripts().Where(s => !s.started))
            {
                script.started = true;
                Call(script, "Start");
            }
            Camera camera = Camera.main;
            if (camera != null && Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, float.MaxValue))
            {
                Send(hit.collider.gameObject, "OnMouseOver");
            }
            foreach (Rigidbody body in Live().Select(g => g.GetComponent<Rigidbody>()).Where(b => b != null).ToList())
            {
                body.Fall(deltaTime);
            }
            foreach (Component script in Scripts())
            {
                if (script.started && !script.gameObject.destroyed && script.gameObject.activeInHierarchy) Call(script, "Update");
            }
            List<(GameObject obj, float at)> due;
            while ((due = destroying.Where(d => d.at <= Time.time).ToList()).Count > 0)
            {
                destroying.RemoveAll(due.Contains);
                foreach (var d in due) DestroyNow(d.obj);
            }
            if (sceneToLoad != null)
            {
                string name = sceneToLoad;
                sceneToLoad = null;
                LoadScene(name);
            }
            Input.EndFrame();
        }

        static List<Component> Scripts() => Live().SelectMany(g => g.components).Where(c => c is MonoBehaviour).ToList();

        static void DestroyNow(GameObject obj)
        {
            if (obj.destroyed) return;
            foreach (Transform child in obj.transform.children.ToList()) DestroyNow(child.gameObject);
            Send(obj, "OnDestroy");
            obj.destroyed = true;
            obj.components.ForEach(c => c.destroyed = true);
            objects.Remove(obj);
        }

        /// <summary>
        /// Calls the message on every script of the object, whatever the method's access.
        /// </summary>
        internal static void Send(GameObject obj, string message, params object[] args)
        {
            foreach (Component script in obj.components.Where(c => c is MonoBehaviour).ToList()) Call(script, message, args);
        }

        static void Call(Component script, string message, params object[] args)
        {
            var key = (script.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                messages[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            try
            {
                method?.Invoke(script, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                // As the engine does, an exception in a script is logged and the frame goes on.
                Console.Error.WriteLine($"{script.GetType().Name}.{message}: {e.InnerException}");
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<int> buttonsDown = new HashSet<int>();

        /// <summary>
        /// Set by the host, in screen pixels.
        /// </summary>
        public static Vector3 mousePosition;

        /// <summary>
        /// The key is down and held for the next frame.
        /// </summary>
        public static void PressKey(KeyCode key) => keysDown.Add(key);

        public static void Click(int button = 0) => buttonsDown.Add(button);

        public static bool GetKey(KeyCode key) => keysDown.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetMouseButtonDown(int button) => buttonsDown.Contains(button);

        internal static void EndFrame()
        {
            keysDown.Clear();
            buttonsDown.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static void Quit() => Engine.quitRequested = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The scene is swapped at the end of the frame.
        /// </summary>
        public static void LoadScene(string name) => Engine.sceneToLoad = name;
    }
}
