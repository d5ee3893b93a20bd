// Stand-in for the Unity engine, written for this project (not Unity's code): game objects, their
// components, lookups by name, tag and type, and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        // The objects of the scene, in creation order.
        internal static readonly List<GameObject> scene = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public string tag = "Untagged";
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            if (inScene)
                scene.Add(this);
        }

        public bool activeSelf => active;

        internal bool activeInHierarchy =>
            active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only sets the flag, unlike Unity, whose SetActive also calls OnEnable or OnDisable on
        /// the object's behaviours.
        /// </summary>
        public void SetActive(bool value) { active = value; }

        internal void Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            // This method calls no Awake or OnEnable on the new component, unlike Unity, which
            // calls them during AddComponent.
            Component component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            // Unity's serializer leaves an empty list or array in a behaviour's public field.
            if (component is MonoBehaviour)
                foreach (var field in type.GetFields())
                    if (field.GetValue(component) == null && field.FieldType.IsArray)
                        field.SetValue(component, Array.CreateInstance(field.FieldType.GetElementType(), 0));
                    else if (field.GetValue(component) == null && typeof(IList).IsAssignableFrom(field.FieldType))
                        field.SetValue(component, Activator.CreateInstance(field.FieldType));
            return component;
        }

        internal Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c));

        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);

        public T[] GetComponents<T>() where T : Component => components.OfType<T>().ToArray();

        public T GetComponentInParent<T>() where T : Component
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.GetComponent<T>() is T found)
                    return found;
            return null;
        }

        public T GetComponentInChildren<T>() where T : Component => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>
        /// Includes components on inactive objects, unlike Unity, whose GetComponentsInChildren and
        /// GetComponentInChildren skip inactive ones by default.
        /// </summary>
        public T[] GetComponentsInChildren<T>() where T : Component =>
            Hierarchy().SelectMany(g => g.components.OfType<T>()).ToArray();

        // This object and all below it, depth first.
        internal IEnumerable<GameObject> Hierarchy()
        {
            yield return this;
            foreach (Transform child in transform)
                foreach (GameObject g in child.gameObject.Hierarchy())
                    yield return g;
        }

        public Renderer renderer => GetComponent<Renderer>();
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Collider collider => GetComponent<Collider>();
        public AudioSource audio => GetComponent<AudioSource>();
        public Animation animation => GetComponent<Animation>();
        public ParticleSystem particleSystem => GetComponent<ParticleSystem>();
        public Light light => GetComponent<Light>();
        public GUIText guiText => GetComponent<GUIText>();

        public void SendMessage(string methodName) => SendMessage(methodName, Messages.None);

        public void SendMessage(string methodName, object value)
        {
            if (!Messages.Send(this, methodName, value))
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }

        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, Messages.None);

        public void BroadcastMessage(string methodName, object value)
        {
            bool received = false;
            foreach (GameObject g in Hierarchy().ToList())
                received |= Messages.Send(g, methodName, value);
            if (!received)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver on " + name);
        }

        static IEnumerable<GameObject> Active() => scene.Where(g => g.activeInHierarchy);

        /// <summary>
        /// Matches the whole name only, unlike Unity, which treats a name containing '/' as a path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Active().FirstOrDefault(g => g.name == name);

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag) => Active().FirstOrDefault(g => g.tag == tag);

        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);

        public static GameObject[] FindGameObjectsWithTag(string tag) => Active().Where(g => g.tag == tag).ToArray();
    }
}
