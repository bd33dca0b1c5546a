// Stand-in for Unity, written from the scripts' use (not Unity's code): the frame loop, the lifecycle messages,
// Instantiate, Destroy, scenes, and the engine's settings. Engine is the host's handle on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>(); // the running world, in creation order
        internal static readonly List<MonoBehaviour> starts = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, double time)> invokes = new List<(MonoBehaviour, string, double)>();
        static readonly List<GameObject> doomed = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();
        internal static bool loading; // a scene's builder is running

        internal static List<T> Live<T>() => objects.SelectMany(o => o.components.OfType<T>()).ToList();

        internal static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out var method))
            {
                method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                methods[(type, name)] = method;
            }
            return method;
        }

        // One frame: pending Starts, FixedUpdate, the physics step, Update, animation, coroutines and Invokes, end of frame.
        public static void Frame()
        {
            Time.frameCount++;
            for (int i = 0; i < starts.Count; i++)
            {
                MonoBehaviour behaviour = starts[i];
                if (!behaviour.started && !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
            }
            starts.Clear();
            // FixedUpdate and the physics step run exactly once per frame here, whatever
            // fixedDeltaTime is. Unity runs them as many times as fixed steps fit into the elapsed
            // time, which can be zero or several.
            Each("FixedUpdate");
            Physics2D.Step();
            // No LateUpdate is ever sent, unlike Unity, which calls it on enabled behaviours after
            // every Update.
            Each("Update");
            foreach (var animator in Live<Animator>()) if (animator.enabled && animator.gameObject.activeInHierarchy) animator.Tick();
            foreach (var coroutine in routines.ToList())
            {
                if (coroutine.owner.destroyed) coroutine.done = true;
                if (!coroutine.done && Time.frameCount >= coroutine.frame && Time.timeAsDouble >= coroutine.time - 1e-6) coroutine.Step();
            }
            routines.RemoveAll(c => c.done);
            foreach (var invoke in invokes.Where(i => i.time <= Time.timeAsDouble + 1e-6).ToList())
            {
                invokes.Remove(invoke);
                if (!invoke.owner.destroyed) invoke.owner.Send(invoke.method);
            }
            FlushDestroys();
            if (SceneManager.pending >= 0) LoadScene();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        static void Each(string message)
        {
            foreach (var behaviour in Live<MonoBehaviour>())
                if (behaviour.started && !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy) behaviour.Send(message);
        }

        // Every object not kept by DontDestroyOnLoad goes; then the builder runs and its objects wake.
        static void LoadScene()
        {
            foreach (var go in objects.Where(o => o.transform.parent == null && !o.kept).ToList()) Destroy(go);
            FlushDestroys();
            int first = objects.Count;
            SceneManager.Build();
            foreach (var go in objects.Skip(first).Where(o => o.transform.parent == null && o.active).ToList()) Activate(go);
            FlushDestroys();
        }

        // Ends the running world and all the engine's state, for a new start.
        public static void Reset()
        {
            foreach (var go in objects.Where(o => o.transform.parent == null).ToList()) Destroy(go);
            FlushDestroys();
            objects.Clear();
            starts.Clear();
            routines.Clear();
            invokes.Clear();
            Physics2D.touching.Clear();
            SceneManager.Reset();
            Time.frameCount = 0;
            Screen.width = 1920;
            Screen.height = 1080;
            UnityEngine.InputSystem.InputSystem.Reset();
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            QualitySettings.vSyncCount = 1;
            Application.targetFrameRate = -1;
            Application.quitRequested = false;
        }

        internal static void Activate(GameObject go)
        {
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (!behaviour.awoken)
                {
                    behaviour.awoken = true;
                    behaviour.Send("Awake");
                }
                if (behaviour.enabled && !behaviour.onEnabled && go.activeInHierarchy)
                {
                    behaviour.onEnabled = true;
                    behaviour.Send("OnEnable");
                }
                if (!behaviour.started) starts.Add(behaviour);
            }
            foreach (var child in go.transform.children.ToList()) if (child.gameObject.active) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var child in go.transform.children.ToList()) if (child.gameObject.active) Deactivate(child.gameObject);
            foreach (var behaviour in go.components.OfType<MonoBehaviour>())
            {
                if (behaviour.onEnabled)
                {
                    behaviour.onEnabled = false;
                    behaviour.Send("OnDisable");
                }
                foreach (var coroutine in routines) if (coroutine.owner == behaviour) coroutine.done = true;
            }
        }

        internal static void Destroy(GameObject go)
        {
            if (go.asset || go.doomed || go.destroyed) return;
            go.doomed = true;
            doomed.Add(go);
        }

        static void FlushDestroys()
        {
            while (doomed.Count > 0)
            {
                GameObject go = doomed[0];
                doomed.RemoveAt(0);
                if (go.destroyed) continue;
                if (go.activeInHierarchy) Deactivate(go);
                go.transform.parentTransform?.children.Remove(go.transform);
                Erase(go);
            }
        }

        static void Erase(GameObject go)
        {
            foreach (var child in go.transform.children.ToList()) Erase(child.gameObject);
            foreach (var behaviour in go.components.OfType<MonoBehaviour>()) if (behaviour.awoken) behaviour.Send("OnDestroy");
            go.destroyed = true;
            foreach (var component in go.components) component.destroyed = true;
            objects.Remove(go);
        }

        // Copies the tree as Unity does: serialized fields copied, references inside the tree pointed at the copies.
        internal static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = Clone(original, map);
            copy.name = original.name + "(Clone)";
            copy.transform.localPosition = position;
            copy.transform.angle = rotation.angle;
            foreach (var pair in map) if (pair.Key is Component component && !(component is Transform)) CopyFields(component, pair.Value, map);
            if (copy.active) Activate(copy);
            return copy;
        }

        static GameObject Clone(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name, false) { tag = original.tag, active = original.active };
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.angle = original.transform.angle;
            foreach (var component in original.components.Where(c => !(c is Transform)))
            {
                var made = (Component)Activator.CreateInstance(component.GetType());
                copy.Attach(made);
                map[component] = made;
            }
            foreach (var child in original.transform.children)
            {
                GameObject childCopy = Clone(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            Type type = from.GetType();
            if (!serialized.TryGetValue(type, out var fields))
            {
                var found = new List<FieldInfo>();
                for (Type t = type; t != typeof(Component) && t != typeof(object); t = t.BaseType)
                    found.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))));
                serialized[type] = fields = found.ToArray();
            }
            foreach (var field in fields) field.SetValue(to, Copy(field.GetValue(from), map));
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object reference:
                    return map.TryGetValue(reference, out var copy) ? copy : reference;
                case Array array:
                    var newArray = (Array)array.Clone();
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(Copy(array.GetValue(i), map), i);
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list) newList.Add(Copy(item, map));
                    return newList;
            }
            Type type = value.GetType();
            if (type.IsValueType || type.Assembly == typeof(object).Assembly || !type.IsDefined(typeof(SerializableAttribute), false)) return value;
            object made = Activator.CreateInstance(type);
            CopyFields(value, made, map);
            return made;
        }
    }

    public static class Time
    {
        /// <summary>
        /// deltaTime stays at 1/60 every frame, and timeAsDouble is just frameCount times it. In
        /// Unity, both come from the real clock.
        /// </summary>
        public static float deltaTime = 1 / 60f;
        public static float fixedDeltaTime = 1 / 60f;
        public static int frameCount;
        public static double timeAsDouble => frameCount * (double)deltaTime;
    }

    public static class Random
    {
        static System.Random generator = new System.Random();
        public static void InitState(int seed) => generator = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) =>
            minInclusive >= maxExclusive ? minInclusive : generator.Next(minInclusive, maxExclusive);
        /// <summary>
        /// Never returns maxInclusive, since NextDouble stays below 1. Unity's float Range can
        /// return either end.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive);
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState;
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static bool quitRequested; // read by the host
        /// <summary>
        /// Only raises the flag, and frames go on running. Unity's Quit ends the player outside the
        /// editor.
        /// </summary>
        public static void Quit() => quitRequested = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static int active = -1;
        internal static int pending = -1;

        // The host's build settings: scenes in build order, each with the code that builds it.
        public static void AddScene(string name, Action build) => scenes.Add((name, build));
        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;
        public static void LoadScene(string sceneName) => pending = scenes.FindIndex(s => s.name == sceneName);
        public static Scene GetActiveScene() => new Scene { name = active < 0 ? null : scenes[active].name, buildIndex = active };
        /// <summary>
        /// Ignores the scene argument and only clears the keep flag, so the object goes at the next
        /// load. Unity moves it into the given scene at once.
        /// </summary>
        public static void MoveGameObjectToScene(GameObject go, Scene scene) => go.kept = false;

        internal static void Build()
        {
            active = pending;
            pending = -1;
            Engine.loading = true;
            try { scenes[active].build(); }
            finally { Engine.loading = false; }
        }

        internal static void Reset()
        {
            scenes.Clear();
            active = pending = -1;
        }
    }
}
