// Stand-in for the Unity engine, written for this project (not Unity's code): the base object with
// Instantiate and Destroy, components, behaviours, and the mark of a field that copies keep.
using System;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static Object Instantiate(Object original) => Copier.Copy(original, null, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Copier.Copy(original, position, rotation);

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        // Takes effect after the Updates of the frame in which t seconds have passed.
        public static void Destroy(Object obj, float t)
        {
            if (obj)
                Engine.destroys.Add(new Engine.PendingDestroy { target = obj, due = Engine.clock + t });
        }

        static bool IsNull(Object o) => (object)o == null || o.destroyed;

        public static implicit operator bool(Object o) => !IsNull(o);

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
                return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Compares references only, so a destroyed object does not equal null here, unlike Unity,
        /// whose Equals treats a destroyed object as null.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Returns just the name, unlike Unity's ToString, which adds the type name in brackets.
        /// </summary>
        public override string ToString() => name;
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        public Renderer renderer => owner.renderer;
        public Rigidbody rigidbody => owner.rigidbody;
        public Collider collider => owner.collider;
        public AudioSource audio => owner.audio;
        public Animation animation => owner.animation;
        public ParticleSystem particleSystem => owner.particleSystem;
        public Light light => owner.light;
        public GUIText guiText => owner.guiText;

        public T GetComponent<T>() where T : Component => owner.GetComponent<T>();
        public T[] GetComponents<T>() where T : Component => owner.GetComponents<T>();
        public T GetComponentInParent<T>() where T : Component => owner.GetComponentInParent<T>();
        public T[] GetComponentsInChildren<T>() where T : Component => owner.GetComponentsInChildren<T>();

        public void SendMessage(string methodName) => owner.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => owner.SendMessage(methodName, value);

        // Called on a copy made by Instantiate once its fields are copied.
        internal virtual void Copied() { }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field, so setting it calls no OnEnable or OnDisable here, unlike Unity's enabled
        /// property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
    }

    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class SerializeField : Attribute
    {
    }
}
