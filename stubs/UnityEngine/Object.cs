// Stand-in for Unity's scene objects (UnityEngine.Object, GameObject, Component, Transform,
// MonoBehaviour): one global scene in this process, with only the members that CoreKit calls and
// that a host needs. It is not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null) && !obj.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (!a || !b) return !a && !b;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Only a GameObject can be instantiated here, and anything else throws ArgumentException.
        /// Unity also clones a component together with its GameObject and returns the copy's
        /// component.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (!(original is GameObject source))
            {
                throw new ArgumentException("The Object you want to instantiate is null or not a GameObject.");
            }
            var copy = Clone(source);
            copy.name = source.name + "(Clone)";
            Publish(copy);
            copy.transform.parent = parent;
            copy.Awaken();
            return copy as T;
        }

        static GameObject Clone(GameObject source)
        {
            var copy = new GameObject(source.name, true) { activeSelf = source.activeSelf };
            copy.transform.CopyFrom(source.transform);
            foreach (var component in source.components.Where(c => !(c is Transform)))
            {
                copy.AddComponent(component.GetType()).CopyFrom(component);
            }
            foreach (var child in source.transform.children)
            {
                Clone(child.gameObject).transform.parent = copy.transform;
            }
            return copy;
        }

        static void Publish(GameObject gameObject)
        {
            gameObject.template = false;
            GameObject.live.Add(gameObject);
            gameObject.transform.children.ForEach(child => Publish(child.gameObject));
        }

        /// <summary>Destroyed at the end of the current frame, as in Unity.</summary>
        public static void Destroy(Object obj)
        {
            if (obj) EngineHost.pendingDestroys.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            // Only OnDestroy is sent here; Unity calls OnDisable first on each enabled behaviour.
            if (!obj) return;
            if (obj is GameObject gameObject)
            {
                foreach (var child in gameObject.transform.children.ToArray())
                {
                    DestroyImmediate(child.gameObject);
                }
                gameObject.transform.parent = null;
                GameObject.live.Remove(gameObject);
                foreach (var component in gameObject.components.ToArray())
                {
                    DestroyComponent(component);
                }
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                DestroyComponent(component);
            }
            obj.destroyed = true;
        }

        static void DestroyComponent(Component component)
        {
            if (component is MonoBehaviour behaviour && behaviour.awoken)
            {
                EngineHost.SendMessage(behaviour, "OnDestroy");
            }
            component.destroyed = true;
        }

        /// <summary>
        /// This is empty here. Unity moves the object to a scene kept across scene loads, while
        /// this stub has only one scene.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return GameObject.live.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool template;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
            live.Add(this);
        }

        /// <summary>A template is a loaded prefab: outside the scene, and its components never wake.</summary>
        internal GameObject(string name, bool template)
        {
            this.name = name;
            this.template = template;
            transform = new Transform { gameObject = this };
            components.Add(transform);
        }

        public Transform transform { get; }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
            Awaken();
        }

        /// <summary>Runs the pending Awake of every component that is now active in the hierarchy.</summary>
        internal void Awaken()
        {
            if (template || destroyed || !activeInHierarchy) return;
            foreach (var behaviour in components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToArray())
            {
                behaviour.awoken = true;
                EngineHost.SendMessage(behaviour, "Awake");
            }
            foreach (var child in transform.children.ToArray())
            {
                child.gameObject.Awaken();
            }
        }

        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour && !template && activeInHierarchy)
            {
                behaviour.awoken = true;
                EngineHost.SendMessage(behaviour, "Awake");
            }
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var child in transform.children)
            {
                var found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>A name, or a path such as "AgentHub/BaseNativeAgent_0" that starts at an object of that name.</summary>
        public static GameObject Find(string name)
        {
            var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (var gameObject in live.Where(g => g.activeInHierarchy && g.name == parts[0]).ToArray())
            {
                var found = parts.Length > 1 ? gameObject.transform.Find(parts[1]) : gameObject.transform;
                if (found && found.gameObject.activeInHierarchy) return found.gameObject;
            }
            return null;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, Array.Empty<object>());

        public void SendMessage(string methodName, object value) => SendMessage(methodName, new[] { value });

        /// <summary>Calls the named method, of any visibility, on each component that has it.</summary>
        void SendMessage(string methodName, object[] args)
        {
            var received = false;
            foreach (var component in components.ToArray())
            {
                received |= EngineHost.SendMessage(component, methodName, args);
            }
            if (!received)
            {
                Debug.LogError($"SendMessage {methodName} has no receiver!");
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        /// <summary>What Instantiate copies from the original's component of the same type.</summary>
        internal virtual void CopyFrom(Component source)
        {
        }
    }

    public class Transform : Component
    {
        private Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => _parent;
            set
            {
                _parent?.children.Remove(this);
                _parent = value;
                _parent?.children.Add(this);
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public Transform Find(string path)
        {
            var current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }

        internal override void CopyFrom(Component source)
        {
            localScale = ((Transform)source).localScale;
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        /// <summary>Runs the routine up to its first yield now, then a step each frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            if (coroutine.Step())
            {
                EngineHost.coroutines.Add(coroutine);
            }
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            EngineHost.coroutines.Remove(routine);
        }

        public void Invoke(string methodName, float time)
        {
            EngineHost.invokes.Add((this, methodName, EngineHost.Now + time));
        }

        public bool IsInvoking(string methodName)
        {
            return EngineHost.invokes.Any(i => i.target == this && i.method == methodName);
        }
    }

    public class ScriptableObject : Object
    {
    }

    public sealed class Coroutine
    {
        private readonly MonoBehaviour owner;
        private readonly IEnumerator routine;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        /// <summary>False once the routine has ended, thrown or lost its owner.</summary>
        internal bool Step()
        {
            // Here a coroutine stops only when its owner is destroyed; Unity also stops it when
            // the owner's GameObject is deactivated.
            if (!owner) return false;
            // Only WaitForSecondsRealtime holds a step back here, so any other yielded value, a
            // Coroutine included, resumes on the next frame. Unity waits for a yielded Coroutine
            // to finish.
            if (routine.Current is WaitForSecondsRealtime wait && EngineHost.Now < wait.until) return true;
            try
            {
                return routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float until;

        public WaitForSecondsRealtime(float time)
        {
            until = EngineHost.Now + time;
        }
    }
}
