// Stand-in for the Unity engine's scene and frame loop, which these machines lack (see README):
// objects, components, prefabs, scenes by name, and the calls of Start, OnMouseDrag and Update.
// It draws nothing; the host reads the scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject clone = original.Clone();
            clone.name = original.name + "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone;
        }

        public static void Destroy(GameObject obj)
        {
            // Destroy takes the object out of the scene at once, so later calls in the same frame
            // no longer reach it, unlike Unity, which destroys it only after the current frame's
            // updates.
            obj?.Detach();
        }
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.roots.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent != null ? transform.parent.gameObject.activeInHierarchy : Engine.roots.Contains(this));

        public static GameObject Find(string name) => Engine.Objects().FirstOrDefault(go => go.name == name);

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T[] GetComponentsInChildren<T>() => Engine.Active(this).SelectMany(go => go.GetComponents<T>()).ToArray();

        public void SetActive(bool value)
        {
            // Only the flag is set here; Unity also calls OnEnable or OnDisable on the object's
            // scripts.
            activeSelf = value;
        }

        internal void Detach()
        {
            if (transform.parent != null)
                transform.parent.children.Remove(transform);
            else
                Engine.roots.Remove(this);
            transform.parent = null;
        }

        internal GameObject Clone()
        {
            GameObject clone = new GameObject(name) { activeSelf = activeSelf };
            clone.transform.position = transform.position;
            clone.transform.rotation = transform.rotation;
            foreach (Component component in components.Skip(1))
            {
                Component copy = component.Copy();
                copy.gameObject = clone;
                clone.components.Add(copy);
            }
            foreach (Transform child in transform.children)
                child.gameObject.Clone().transform.SetParent(clone.transform);
            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        /// <summary>
        /// A shallow copy: reference fields, including references to objects inside the prefab,
        /// still point at the original's objects, unlike Unity's Instantiate, which points them at
        /// the matching parts of the clone.
        /// </summary>
        internal Component Copy() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 position;
        public Quaternion rotation;

        public Transform parent { get; internal set; }

        public void Rotate(Vector3 eulers)
        {
            rotation = Quaternion.Euler(rotation.eulerAngles + eulers);
        }

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent)
        {
            gameObject.Detach();
            parent = newParent;
            newParent.children.Add(this);
        }
    }

    /// <summary>The host's side of the engine: scenes by name, prefabs and the frame loop.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string sceneToLoad;

        public static void AddScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>Drops the open scene's objects and builds the named one at once.</summary>
        public static void Load(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' is not in the build");
                return;
            }
            roots.Clear();
            build();
        }

        /// <summary>Takes an object out of the scene, to be cloned by Instantiate.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.Detach();
            return go;
        }

        /// <summary>The active objects of the open scene, each before its children.</summary>
        public static IEnumerable<GameObject> Objects() => roots.ToList().SelectMany(Active);

        internal static IEnumerable<GameObject> Active(GameObject go) =>
            go.activeSelf ? go.transform.children.SelectMany(child => Active(child.gameObject)).Prepend(go) : Enumerable.Empty<GameObject>();

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Input.TakeEdges();
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            // Every enabled behaviour gets OnMouseDrag while the pointer is held past its first
            // frame, unlike Unity, which sends it only to the object whose collider was pressed.
            if (Input.Dragging)
                foreach (MonoBehaviour behaviour in Behaviours())
                    Call(behaviour, "OnMouseDrag");
            foreach (MonoBehaviour behaviour in Behaviours())
                Call(behaviour, "Update");
            if (sceneToLoad != null)
            {
                string name = sceneToLoad;
                sceneToLoad = null;
                Load(name);
            }
        }

        static List<MonoBehaviour> Behaviours() => Objects().SelectMany(go => go.GetComponents<MonoBehaviour>()).Where(b => b.enabled).ToList();

        static void Call(MonoBehaviour behaviour, string method)
        {
            MethodInfo info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info == null || !behaviour.started || !behaviour.enabled || !behaviour.gameObject.activeInHierarchy)
                return;
            try
            {
                info.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.sceneToLoad = sceneName;
        }
    }
}
