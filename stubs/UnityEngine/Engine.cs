// Stand-in for the Unity engine, written for this project (not Unity's code). Engine is the host's
// side: it runs one frame at a time as the player loop would, clears and loads levels, takes input
// and keeps what the last frame drew. Copier and Messages do Instantiate's copy and SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Engine
    {
        internal struct PendingDestroy
        {
            public Object target;
            public double due;
        }

        internal static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
        internal static double clock;
        internal static string levelToLoad;

        // Composes the named level in the cleared scene; Application.LoadLevel ends up here.
        public static Action<string> LevelLoader;

        // The level names that Application.LoadLevel(int) indexes.
        public static string[] LevelNames = new string[0];

        public static bool QuitRequested;

        // What the last frame drew, in drawing order.
        public static readonly List<Drawing> Drawn = new List<Drawing>();

        public static void SetAxis(string axisName, float value) { Input.axes[axisName] = value; }

        // A button or key, down for the next frame only.
        public static void Press(string buttonName) { Input.down.Add(buttonName); }

        public static void SetMouse(float x, float y) { Input.mousePosition = new Vector3(x, y, 0); }

        public static void Clear()
        {
            foreach (GameObject g in GameObject.scene.ToList())
                DestroyNow(g);
            GameObject.scene.Clear();
            destroys.Clear();
            Physics.contacts.Clear();
            Drawn.Clear();
            levelToLoad = null;
        }

        public static void Load(string levelName)
        {
            Clear();
            Application.loadedLevelName = levelName;
            LevelLoader?.Invoke(levelName);
        }

        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            clock += deltaTime;
            Time.time = (float)clock;

            bool startedAny = true;
            while (startedAny)
            {
                startedAny = false;
                foreach (MonoBehaviour b in Behaviours().Where(b => !b.started).ToList())
                {
                    b.started = true;
                    startedAny = true;
                    Call(b, "Start");
                }
            }

            Physics.Step(deltaTime);
            MouseOver();

            foreach (MonoBehaviour b in Behaviours().ToList())
                if (b.started && Live(b))
                    Call(b, "Update");

            foreach (PendingDestroy d in destroys.Where(d => d.due <= clock + 1e-6).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.target);
            }

            Render(deltaTime);

            Drawn.Clear();
            foreach (GUIText text in Components<GUIText>().Where(t => t.enabled))
                text.Draw();
            foreach (MonoBehaviour b in Behaviours().ToList())
                if (b.started && Live(b))
                {
                    GUI.Reset();
                    // OnGUI runs once a frame here, after GUI.Reset. Unity calls it at least twice
                    // a frame, for the layout and repaint events, plus once more for each input
                    // event.
                    Call(b, "OnGUI");
                }

            if (levelToLoad != null)
                Load(levelToLoad);
            Input.down.Clear();
        }

        static IEnumerable<T> Components<T>() where T : Component =>
            GameObject.scene.ToList().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>().ToList());

        static IEnumerable<MonoBehaviour> Behaviours() => Components<MonoBehaviour>().Where(b => b.enabled);

        static bool Live(Behaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        static void Render(float deltaTime)
        {
            foreach (Camera camera in Components<Camera>().Where(c => c.enabled).ToList())
            {
                foreach (MonoBehaviour b in camera.gameObject.GetComponents<MonoBehaviour>())
                    Call(b, "OnPreRender");
                foreach (MonoBehaviour b in camera.gameObject.GetComponents<MonoBehaviour>())
                    Call(b, "OnPostRender");
            }
            foreach (Animation a in Components<Animation>()) a.Advance(deltaTime);
            foreach (Animator a in Components<Animator>()) a.Advance(deltaTime);
            foreach (AudioSource a in Components<AudioSource>()) a.Advance(deltaTime);
            foreach (ParticleSystem p in Components<ParticleSystem>()) p.Advance(deltaTime);
        }

        // OnMouseOver goes to the nearest solid collider that the ray through the mouse meets; trigger
        // areas let the ray through.
        static void MouseOver()
        {
            Camera camera = Camera.main;
            Vector3 mouse = Input.mousePosition;
            if (camera == null || mouse.x < 0 || mouse.y < 0 || mouse.x > Screen.width || mouse.y > Screen.height)
                return;
            Vector3 direction = camera.ScreenRay(mouse);
            Collider nearest = null;
            float nearestDistance = float.MaxValue;
            foreach (Collider c in Components<Collider>().Where(c => c.enabled && !c.isTrigger))
            {
                float distance = c.bounds.Raycast(camera.transform.position, direction);
                if (distance >= 0 && distance < nearestDistance)
                {
                    nearest = c;
                    nearestDistance = distance;
                }
            }
            if (nearest != null)
                Messages.Send(nearest.gameObject, "OnMouseOver", Messages.None);
        }

        // As in Unity, an exception in one script is logged and the frame goes on.
        static void Call(MonoBehaviour b, string method)
        {
            try
            {
                Messages.Call(b, method);
            }
            catch (Exception e)
            {
                Debug.LogError(b.GetType().Name + "." + method + ": " + e);
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (target is GameObject g)
            {
                foreach (GameObject part in g.Hierarchy().ToList())
                {
                    part.destroyed = true;
                    foreach (Component c in part.components)
                        c.destroyed = true;
                    GameObject.scene.Remove(part);
                }
                g.transform.SetParentKeepingLocal(null);
            }
            else if (target is Component c && !(c is Transform))
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else if (!(target is Component))
                target.destroyed = true;
        }
    }

    public class Drawing
    {
        public string Kind;
        public string Text;
        public Rect Rect;
        public Color Color;
        public int FontSize;
    }

    internal static class Copier
    {
        // Copies the whole hierarchy of a GameObject, or of a component's GameObject, to the root of
        // the scene, and returns the copy of the original.
        internal static Object Copy(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject root = Clone(source, null, map);
            root.name = source.name + "(Clone)";
            root.transform.position = position ?? source.transform.position;
            root.transform.rotation = rotation ?? source.transform.rotation;
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, (Component)pair.Value, map);
            foreach (Object copy in map.Values.ToList())
                (copy as Component)?.Copied();
            return map[original];
        }

        static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag };
            copy.SetActive(source.activeSelf);
            copy.transform.SetParentKeepingLocal(parent);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform)
                Clone(child.gameObject, copy.transform, map);
            return copy;
        }

        // Public and [SerializeField] fields are copied; lists and arrays into new ones, and
        // references into the copied hierarchy point at the copies.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly)
                        f.SetValue(to, Map(f.GetValue(from), map));
        }

        static object Map(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out Object copy))
                return copy;
            if (value is Array array)
            {
                Array result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    result.SetValue(Map(array.GetValue(i), map), i);
                return result;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList result = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    result.Add(Map(item, map));
                return result;
            }
            return value;
        }
    }

    internal static class Messages
    {
        // Stands for "no argument" in a message.
        internal static readonly object None = new object();

        static readonly Dictionary<(Type, string), List<MethodInfo>> methods = new Dictionary<(Type, string), List<MethodInfo>>();

        static List<MethodInfo> Methods(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out List<MethodInfo> found))
            {
                found = new List<MethodInfo>();
                for (Type t = type; t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                    found.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1));
                methods[(type, name)] = found;
            }
            return found;
        }

        // The overload whose parameter takes the value, else one without parameters.
        static MethodInfo Pick(List<MethodInfo> candidates, object value)
        {
            if (value != None)
                foreach (MethodInfo m in candidates)
                {
                    Type p = m.GetParameters().FirstOrDefault()?.ParameterType;
                    if (p != null && (value == null ? !p.IsValueType : p.IsInstanceOfType(value)))
                        return m;
                }
            return candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
        }

        static bool Invoke(MonoBehaviour target, string name, object value)
        {
            MethodInfo m = Pick(Methods(target.GetType(), name), value);
            if (m == null)
                return false;
            try
            {
                m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return true;
        }

        internal static void Call(MonoBehaviour target, string name) => Invoke(target, name, None);

        // Calls the method on each behaviour of the object; tells whether any had it.
        internal static bool Send(GameObject target, string name, object value)
        {
            bool received = false;
            foreach (MonoBehaviour b in target.components.OfType<MonoBehaviour>().ToList())
                if (!b.destroyed)
                    received |= Invoke(b, name, value);
            return received;
        }
    }
}
