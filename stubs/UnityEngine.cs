// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement, UnityEngine.AddressableAssets
// and TMPro): objects, components and their lifetime, frames, scenes, the asset bundle and the game's
// addressable prefabs, as far as the plugin and the example use them. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Every object made with the public GameObject constructor joins a static list until it is
    /// destroyed. Scenes, object searches and Engine.Frame all work from that list, and Frame calls
    /// Start and Update by reflection. Bundles and addressable prefabs are built from text lines
    /// naming component types and stay outside that list.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        public string name;

        // As in the engine, a destroyed object compares equal to null and is false in a bool test.
        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>
        /// Components are copied with MemberwiseClone, started flag included, and no Awake runs on
        /// the copy; Unity calls Awake on an instantiated active object.
        /// </summary>
        public static GameObject Instantiate(GameObject original) => original.Clone(null);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = original.Clone(null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        /// <summary>
        /// Destruction takes effect at once here, whereas Unity delays it until after the current
        /// Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj) obj.DestroyNow();
        }

        internal virtual void DestroyNow() => destroyed = true;

        /// <summary>
        /// Only a GameObject is accepted here, and a component throws; Unity also accepts a
        /// component and keeps its whole object.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

        public static T[] FindObjectsOfType<T>() where T : Object => GameObject.all.SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        // The live objects of the scenes, children and those kept from scene to scene included.
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        public Transform transform { get; }

        public GameObject(string name) : this(name, new Transform()) => all.Add(this);

        // Assets and the settings page are made here: they are in no scene.
        internal GameObject(string name, Transform transform)
        {
            this.name = name;
            this.transform = transform;
            transform.gameObject = this;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType);
            c.gameObject = this;
            components.Add(c);
            Engine.Run(c, "Awake");
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => components.OfType<T>().Concat(transform.children.SelectMany(t => t.gameObject.GetComponentsInChildren<T>())).ToArray();

        internal GameObject Child(string childName)
        {
            var child = transform.children.Select(t => t.gameObject).FirstOrDefault(g => g.name == childName);
            if (child == null)
            {
                child = new GameObject(childName, new Transform());
                child.transform.parent = transform;
                transform.children.Add(child.transform);
            }
            return child;
        }

        internal GameObject Clone(Transform parent)
        {
            var copy = new GameObject(parent == null ? name + "(Clone)" : name);
            copy.transform.position = transform.position;
            copy.transform.rotation = transform.rotation;
            copy.transform.localScale = transform.localScale;
            if (parent != null)
            {
                copy.transform.parent = parent;
                parent.children.Add(copy.transform);
            }
            foreach (var c in components)
            {
                copy.components.Add(c.CopyTo(copy));
            }
            foreach (var child in transform.children)
            {
                child.gameObject.Clone(copy.transform);
            }
            return copy;
        }

        internal override void DestroyNow()
        {
            base.DestroyNow();
            all.Remove(this);
            components.ForEach(c => c.DestroyNow());
            transform.children.ForEach(t => t.gameObject.DestroyNow());
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        /// <summary>
        /// Each component holds its own tag here; in Unity the tag belongs to the GameObject, and
        /// setting an undefined tag throws.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component CopyTo(GameObject owner)
        {
            var c = (Component)MemberwiseClone();
            c.gameObject = owner;
            return c;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
    }

    public class Transform : Component
    {
        /// <summary>
        /// Position is a plain field, so moving a parent leaves its children where they are, unlike
        /// with a Unity Transform.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal Transform parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform GetChild(int index) => children[index];
    }

    public class RectTransform : Transform { }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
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

        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => "(" + x + ", " + y + ", " + z + ")";
    }

    public struct Quaternion { }

    public static class Mathf
    {
        public static float Round(float f) => (float)Math.Round(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("[Info] " + message);
        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);
        public static void LogError(object message) => Console.WriteLine("[Error] " + message);
    }

    /// <summary>
    /// What the engine does by itself: the host calls Frame once for each frame.
    /// </summary>
    public static class Engine
    {
        public static void Frame()
        {
            var behaviours = GameObject.all.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            // Start also runs on disabled behaviours here; Unity calls it only once the script is
            // enabled.
            foreach (var b in behaviours.Where(b => !b.started))
            {
                b.started = true;
                Run(b, "Start");
            }
            foreach (var b in behaviours.Where(b => b && b.enabled))
            {
                Run(b, "Update");
            }
        }

        // An exception in Awake, Start or Update is logged and the rest goes on.
        internal static void Run(Component c, string message)
        {
            try
            {
                c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }

    public class AssetBundle : Object
    {
        readonly Dictionary<string, GameObject> assets;

        AssetBundle(string path)
        {
            name = Path.GetFileName(path);
            assets = Prefabs.Read(File.ReadAllLines(path));
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return new AssetBundle(path);
        }

        public string[] GetAllAssetNames() => assets.Keys.ToArray();

        public T LoadAsset<T>(string name) where T : Object => assets.TryGetValue(name, out var asset) ? asset as T : null;
    }

    internal static class Prefabs
    {
        /// <summary>
        /// One asset a line: "asset name = part part ...", a part being a component type name put on the
        /// asset's root object, or "Child/Grandchild:TypeName" put on a child; children are made in the
        /// order first named.
        /// </summary>
        internal static Dictionary<string, GameObject> Read(IEnumerable<string> lines)
        {
            var assets = new Dictionary<string, GameObject>();
            foreach (var halves in lines.Where(l => l.Contains("=")).Select(l => l.Split('=')))
            {
                var key = halves[0].Trim();
                var root = new GameObject(Path.GetFileNameWithoutExtension(key), new Transform());
                foreach (var part in halves[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var bits = part.Split(':');
                    var target = root;
                    if (bits.Length > 1)
                    {
                        foreach (var childName in bits[0].Split('/'))
                        {
                            target = target.Child(childName);
                        }
                    }
                    target.AddComponent(typeof(Prefabs).Assembly.GetTypes().First(t => t.Name == bits[bits.Length - 1]));
                }
                assets[key] = root;
            }
            return assets;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }

        /// <summary>
        /// This returns the non-kept roots whatever scene it is called on; Unity returns only the
        /// roots of that scene.
        /// </summary>
        public GameObject[] GetRootGameObjects() => GameObject.all.Where(g => !g.kept && g.transform.parent == null).ToArray();
    }

    public static class SceneManager
    {
        static Scene active = new Scene { name = "" };

        public static event Action<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => active;

        /// <summary>
        /// Every object not kept with DontDestroyOnLoad goes; the new scene becomes the active one.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            foreach (var g in active.GetRootGameObjects())
            {
                Object.Destroy(g);
            }
            var before = active;
            active = new Scene { name = sceneName };
            activeSceneChanged?.Invoke(before, active);
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public class AssetReference
    {
        public readonly string RuntimeKey;

        public AssetReference(string guid) => RuntimeKey = guid;
    }

    public struct AsyncOperationHandle<T>
    {
        readonly T result;

        public AsyncOperationHandle(T result) => this.result = result;

        public T WaitForCompletion() => result;
    }

    public static class Addressables
    {
        // The game's own prefabs that the plugin asks for.
        static readonly Dictionary<string, GameObject> prefabs = Prefabs.Read(new[]
        {
            "Assets/Prefabs/Enemies/Drone.prefab = EnemyIdentifier Drone",
            "Assets/Prefabs/Enemies/DroneSkull Variant.prefab = EnemyIdentifier Drone",
            "Assets/Prefabs/Enemies/Virtue.prefab = EnemyIdentifier Drone",
            "Assets/Prefabs/Enemies/Gabriel.prefab = EnemyIdentifier Machine AudioSource",
            "Assets/Prefabs/Enemies/Gabriel 2nd Variant.prefab = EnemyIdentifier Machine AudioSource",
        });

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) => new AsyncOperationHandle<T>((T)(object)prefabs[(string)key]);
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}
