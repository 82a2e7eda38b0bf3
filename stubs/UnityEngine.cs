// Stand-in for the Unity engine (UnityEngine), the host that loads the game's scripts; it can't run
// here. Only the members that src/, example/ and tests/ call, and the engine's loop (EngineLoop),
// which example/ and tests/ drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        private static int NextId;
        private readonly int id = ++NextId;
        internal bool destroyed;

        public virtual string name { get; set; }

        public int GetInstanceID() => id;

        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) =>
            ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => id;

        /// <summary>
        /// Copies the object with its children and components. Fields that point inside the original
        /// point at the copies; [Serializable] classes, lists and arrays are copied, as the
        /// serializer gives each instance its own.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copies = new Dictionary<object, object>();
            GameObject copy = CopyTree(original, null, copies);
            foreach (var pair in copies.ToList())
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, copies);
                }
            }
            copy.transform.position = position;
            // Awake goes to every copied behaviour here, even one on an inactive object, unlike
            // Unity, which sends Awake only once the object is active.
            foreach (var behaviour in copies.Values.OfType<MonoBehaviour>().ToList())
            {
                behaviour.Send("Awake");
            }
            return copy;
        }

        private static GameObject CopyTree(GameObject original, Transform parent, Dictionary<object, object> copies)
        {
            var copy = new GameObject(original.name + (parent == null ? "(Clone)" : ""));
            copy.SetActive(original.activeSelf);
            copy.transform.SetParent(parent);
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (Component component in original.Components.Skip(1))
            {
                copies[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType()), false);
            }
            for (int i = 0; i < original.transform.childCount; i++)
            {
                CopyTree(original.transform.GetChild(i).gameObject, copy.transform, copies);
            }
            return copy;
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> copies)
        {
            foreach (FieldInfo field in from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                field.SetValue(to, CopyValue(field.GetValue(from), copies));
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> copies)
        {
            if (value is null)
            {
                return null;
            }
            if (copies.TryGetValue(value, out object copy))
            {
                return copy;
            }
            Type type = value.GetType();
            if (value is IList list && (type.IsArray || type.IsGenericType))
            {
                IList items = type.IsArray ? Array.CreateInstance(type.GetElementType(), list.Count) : (IList)Activator.CreateInstance(type);
                copies[value] = items;
                for (int i = 0; i < list.Count; i++)
                {
                    object item = CopyValue(list[i], copies);
                    if (type.IsArray) items[i] = item; else items.Add(item);
                }
                return items;
            }
            if (type.IsClass && !(value is Object) && type.IsDefined(typeof(SerializableAttribute), false))
            {
                copy = RuntimeHelpers.GetUninitializedObject(type);
                copies[value] = copy;
                CopyFields(value, copy, copies);
                return copy;
            }
            return value;
        }

        /// <summary>
        /// No OnDestroy message is sent in this stub, unlike Unity, which calls OnDestroy on the
        /// behaviours being destroyed.
        /// </summary>
        public static void DestroyImmediate(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                gameObject.transform.SetParent(null);
                gameObject.Destroy();
            }
            else if (obj is Component component)
            {
                component.destroyed = true;
                component.gameObject.Components.Remove(component);
            }
        }

        /// <summary>
        /// Passing a Component throws InvalidCastException in this stub, unlike Unity, which keeps
        /// that component's GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).persistent = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return GameObject.Scene.Where(g => g.activeInHierarchy).SelectMany(g => g.Components).OfType<T>().FirstOrDefault();
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> Scene = new List<GameObject>();
        internal readonly List<Component> Components = new List<Component>();
        internal bool persistent;
        private bool active = true;

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            // Every GameObject here gets a RectTransform, so casts of transform to RectTransform
            // always succeed. In Unity a new GameObject has a plain Transform, and that cast
            // throws.
            transform = (Transform)Attach(new RectTransform(), false);
            if (inScene)
            {
                Scene.Add(this);
            }
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only flips the flag in this stub; Unity also sends OnEnable or OnDisable, and Awake on a
        /// first activation.
        /// </summary>
        public void SetActive(bool value) => active = value;

        /// <summary>
        /// Awake is sent even when the object is inactive, unlike Unity, which delays Awake until
        /// the object becomes active.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T(), true);

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

        internal Component Attach(Component component, bool awake)
        {
            component.gameObject = this;
            Components.Add(component);
            if (awake && component is MonoBehaviour behaviour)
            {
                behaviour.Send("Awake");
            }
            return component;
        }

        internal void Destroy()
        {
            destroyed = true;
            Scene.Remove(this);
            Components.ForEach(c => c.destroyed = true);
            transform.Children.ToList().ForEach(child => child.gameObject.Destroy());
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();
        public Vector3 position;

        public Transform parent { get; private set; }
        public int childCount => Children.Count;

        public Transform GetChild(int index) => Children[index];

        public void SetParent(Transform parent)
        {
            this.parent?.Children.Remove(this);
            this.parent = parent;
            parent?.Children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 offsetMin;
        public Vector2 offsetMax;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void Invoke(string methodName, float time)
        {
            EngineLoop.Invokes.Add((this, EngineLoop.time + time, methodName));
        }

        /// <summary>
        /// Runs to the first yield now, then on in the loop's frames.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                EngineLoop.Coroutines.Add((this, routine));
            }
        }

        internal void Send(string message, params object[] args)
        {
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    /// <summary>
    /// The engine's loop, driven by the example and the tests. Each frame is an eighth of a second
    /// of game time.
    /// </summary>
    public static class EngineLoop
    {
        public const float FrameTime = 0.125f;
        internal static readonly List<(MonoBehaviour Owner, float Due, string Method)> Invokes = new List<(MonoBehaviour, float, string)>();
        internal static readonly List<(MonoBehaviour Owner, IEnumerator Routine)> Coroutines = new List<(MonoBehaviour, IEnumerator)>();
        internal static readonly List<AsyncOperation> Loads = new List<AsyncOperation>();

        internal static float time { get; private set; }

        private static List<MonoBehaviour> Running() => GameObject.Scene.Where(g => g.activeInHierarchy)
            .SelectMany(g => g.Components).OfType<MonoBehaviour>().Where(b => b.enabled).ToList();

        public static void Frame()
        {
            time += FrameTime;
            foreach (MonoBehaviour behaviour in Running().Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            foreach (MonoBehaviour behaviour in Running().Where(b => b.started))
            {
                behaviour.Send("Update");
            }
            foreach (var call in Invokes.Where(i => i.Due <= time).ToList())
            {
                Invokes.Remove(call);
                if (!call.Owner.destroyed)
                {
                    call.Owner.Send(call.Method);
                }
            }
            foreach (var coroutine in Coroutines.ToList())
            {
                if (coroutine.Routine.Current is AsyncOperation { isDone: false } && !coroutine.Owner.destroyed)
                {
                    continue;
                }
                if (coroutine.Owner.destroyed || !coroutine.Routine.MoveNext())
                {
                    Coroutines.Remove(coroutine);
                }
            }
            Loads.ToList().ForEach(load => load.Step());
        }

        public static void Run(float seconds)
        {
            for (int frames = (int)(seconds / FrameTime); frames > 0; frames--)
            {
                Frame();
            }
        }

        /// <summary>
        /// The app goes to the background (true) or comes back (false): OnApplicationPause on every
        /// running behaviour.
        /// </summary>
        public static void Pause(bool pauseState)
        {
            Running().ForEach(b => b.Send("OnApplicationPause", pauseState));
        }
    }

    /// <summary>
    /// A scene load: progress rises a quarter a frame to 0.9, where the engine holds it, and the
    /// next frame the scene is loaded and the operation done.
    /// </summary>
    public class AsyncOperation
    {
        private readonly string scene;

        internal AsyncOperation(string scene) => this.scene = scene;

        public float progress { get; private set; }
        public bool isDone { get; private set; }

        internal void Step()
        {
            if (progress < 0.9f)
            {
                progress = Math.Min(0.9f, progress + 0.25f);
                return;
            }
            SceneManager.Load(scene);
            progress = 1;
            isDone = true;
            EngineLoop.Loads.Remove(this);
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString() => $"({x}, {y}, {z})";
    }

    public struct Quaternion
    {
        public static Quaternion identity => default;
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public override string ToString() => $"Center: {center}, Size: {size}";
    }

    /// <summary>
    /// Can be made with new in this stub; Unity's Sprite has no public constructor and comes from
    /// Sprite.Create or an imported asset.
    /// </summary>
    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Collider : Component { }

    public class Renderer : Component
    {
        public Bounds bounds;
    }

    /// <summary>
    /// Loads from the Resources folder that ships beside the game's code: one asset per path, null
    /// where no file is there.
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            if (!Loaded.TryGetValue(path, out Object asset))
            {
                string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
                string name = Path.GetFileName(path);
                string file = Directory.Exists(folder) ? Directory.GetFiles(folder, name + ".*").FirstOrDefault() : null;
                if (file == null)
                {
                    return null;
                }
                // A prefab loaded here is an empty GameObject with only its name, outside the
                // scene, unlike Unity, which loads the prefab with its components and children.
                asset = typeof(T) == typeof(GameObject) ? new GameObject(name, false) : (Object)Activator.CreateInstance(typeof(T));
                asset.name = name;
                if (asset is TextAsset text)
                {
                    text.text = File.ReadAllText(file);
                }
                Loaded[path] = asset;
            }
            return asset as T;
        }
    }

    public static class Application
    {
        private static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity3d", "placement");

        /// <summary>
        /// A folder on this machine; tests point it at a temporary one.
        /// </summary>
        public static string persistentDataPath
        {
            get => Directory.CreateDirectory(path).FullName;
            // The setter exists only in this stub; Unity's persistentDataPath is read-only.
            set => path = value;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspectorAttribute : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The scene now loaded: its name, or its build index for a load by index.
        /// </summary>
        public static string ActiveScene { get; private set; }

        /// <summary>
        /// Loads during the call in this stub, unlike Unity, where LoadScene completes in the next
        /// frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => Load(sceneBuildIndex.ToString());

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var load = new AsyncOperation(sceneName);
            EngineLoop.Loads.Add(load);
            return load;
        }

        /// <summary>
        /// Removes every object that DontDestroyOnLoad does not keep.
        /// </summary>
        internal static void Load(string scene)
        {
            GameObject.Scene.Where(g => g.transform.parent == null && !g.persistent).ToList().ForEach(Object.DestroyImmediate);
            ActiveScene = scene;
        }
    }
}
