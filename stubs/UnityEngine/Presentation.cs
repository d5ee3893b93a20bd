// Stand-in for the Unity engine, written for this project (not Unity's code): cameras, the GUI,
// renderers, lights, particles, audio and animation. Nothing is drawn or heard: what would be is
// recorded (Engine.Drawn), and particles, sounds and clips keep their time from the frame step.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public static Camera main
        {
            get
            {
                foreach (GameObject g in GameObject.scene)
                    if (g.tag == "MainCamera" && g.activeInHierarchy && g.GetComponent<Camera>() is Camera c && c.enabled)
                        return c;
                return null;
            }
        }

        float TanHalf => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
        float Aspect => (float)Screen.width / Screen.height;

        // A perspective projection: x and y from 0 to 1 across the view, z the depth along it.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(0.5f + v.x / (v.z * TanHalf * Aspect) / 2f, 0.5f + v.y / (v.z * TanHalf) / 2f, v.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        // The world direction of the ray through a screen point.
        internal Vector3 ScreenRay(Vector3 screen)
        {
            Vector3 local = new Vector3((screen.x / Screen.width * 2f - 1f) * TanHalf * Aspect, (screen.y / Screen.height * 2f - 1f) * TanHalf, 1f);
            return (transform.rotation * local).normalized;
        }
    }

    /// <summary>
    /// Only MiddleCenter exists in this stub, while Unity's TextAnchor has nine anchors, from
    /// UpperLeft to LowerRight.
    /// </summary>
    public enum TextAnchor { MiddleCenter }

    /// <summary>
    /// Only Left exists in this stub, while Unity's TextAlignment also has Center and Right.
    /// </summary>
    public enum TextAlignment { Left }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState onNormal = new GUIStyleState();

        public GUIStyle() { }

        // A copy: changing it leaves the other style as it was.
        public GUIStyle(GUIStyle other)
        {
            alignment = other.alignment;
            fontSize = other.fontSize;
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
            onNormal = new GUIStyleState { textColor = other.onNormal.textColor, background = other.onNormal.background };
        }
    }

    public enum EventType { Repaint }

    // The GUI event being handled: the frame step calls OnGUI once a frame, as the repaint.
    public class Event
    {
        public static Event current { get; } = new Event();
        /// <summary>
        /// The type is fixed at Repaint here, unlike Unity, where OnGUI is also called for Layout,
        /// mouse and key events.
        /// </summary>
        public EventType type => EventType.Repaint;
    }

    public class GUISkin
    {
        readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

        public GUIStyle GetStyle(string styleName)
        {
            if (!styles.TryGetValue(styleName, out GUIStyle style))
                styles[styleName] = style = new GUIStyle();
            return style;
        }
    }

    public static class GUI
    {
        public static Color color;
        public static Color backgroundColor;
        public static Matrix4x4 matrix;
        public static int depth;
        public static GUISkin skin = new GUISkin();

        // Each OnGUI starts from the plain state.
        internal static void Reset()
        {
            color = backgroundColor = Color.white;
            matrix = Matrix4x4.identity;
            depth = 0;
        }

        public static void Label(Rect position, string text, GUIStyle style) =>
            Record("Label", text, position, style.normal.textColor * color, style.fontSize);

        public static void Box(Rect position, string text, GUIStyle style) =>
            Record("Box", text, position, backgroundColor * color, style.fontSize);

        public static void DrawTexture(Rect position, Texture image) =>
            Record("Texture", image?.name, position, color, 0);

        internal static void Record(string kind, string text, Rect position, Color tint, int fontSize)
        {
            Vector3 a = matrix.MultiplyPoint3x4(new Vector3(position.x, position.y, 0));
            Vector3 b = matrix.MultiplyPoint3x4(new Vector3(position.x + position.width, position.y + position.height, 0));
            Engine.Drawn.Add(new Drawing { Kind = kind, Text = text, Rect = new Rect(a.x, a.y, b.x - a.x, b.y - a.y), Color = tint, FontSize = fontSize });
        }
    }

    public class GUIText : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize;
        public TextAlignment alignment;

        // Drawn at its transform's viewport position.
        internal void Draw()
        {
            Vector3 p = transform.position;
            GUI.Record("GUIText", text, new Rect(p.x * Screen.width, (1f - p.y) * Screen.height, 0, 0), color, fontSize);
        }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        internal Texture2D(string name) { this.name = name; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>
        /// An unknown name makes and keeps a new shader here, unlike Unity, where Shader.Find
        /// returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out Shader shader))
                shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Shader shader = Shader.Find("Diffuse");
        public Color color = Color.white;
        public Texture mainTexture;

        internal Material() { }

        internal Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            properties = new Dictionary<string, object>(source.properties);
        }

        public void SetColor(string propertyName, Color value) { properties[propertyName] = value; }
        public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }
        public float GetFloat(string propertyName) => properties.TryGetValue(propertyName, out object v) ? (float)v : 0f;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        // Shared by copies until each asks for its material, which then becomes its own.
        [SerializeField] Material shared;
        bool own;

        public Material material
        {
            get
            {
                if (!own)
                {
                    shared = shared == null ? new Material() : new Material(shared);
                    own = true;
                }
                return shared;
            }
            set
            {
                shared = value;
                own = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[0];
        internal float startWidth, endWidth;
        internal Color startColor = Color.white, endColor = Color.white;

        public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class ParticleSystem : Component
    {
        public bool loop = true;
        public float duration = 5f;
        public float startLifetime = 5f;
        public bool enableEmission = true;

        bool playing = true;
        float time;
        readonly List<float> ages = new List<float>();

        public bool isPlaying => playing;
        public int particleCount => ages.Count;

        public void Play()
        {
            if (!playing)
            {
                playing = true;
                time = 0f;
            }
        }

        public void Stop() { playing = false; }

        // Emits one particle a frame while it plays and emits; each lives startLifetime seconds.
        internal void Advance(float deltaTime)
        {
            for (int i = 0; i < ages.Count; i++)
                ages[i] += deltaTime;
            ages.RemoveAll(age => age >= startLifetime);
            if (!playing)
                return;
            time += deltaTime;
            if (enableEmission && (loop || time <= duration))
                ages.Add(0f);
            else if (ages.Count == 0)
                playing = false;
        }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        float left;

        public bool isPlaying => left > 0f;

        // Plays the clip for its length.
        public void Play() { left = clip == null ? 0f : clip.length; }
        public void Stop() { left = 0f; }

        // A one-shot mixes in over the playing clip; nothing is heard here.
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        internal void Advance(float deltaTime) { left = Math.Max(0f, left - deltaTime); }
    }

    public class AnimationClip : Object
    {
        public float length;
        internal bool loop;
    }

    public class AnimationState
    {
        internal AnimationClip clip;
        internal float time;
        public float speed = 1f;
        public float length => clip.length;

        internal AnimationState Clone() => new AnimationState { clip = clip, speed = speed };
    }

    public class Animation : Behaviour
    {
        [SerializeField] List<AnimationState> states = new List<AnimationState>();
        AnimationState current;

        // Clips come from the host.
        public void AddClip(string clipName, float length, bool loop = false)
        {
            states.Add(new AnimationState { clip = new AnimationClip { name = clipName, length = length, loop = loop } });
        }

        public AnimationState this[string clipName] => states.Find(s => s.clip.name == clipName);

        public AnimationClip GetClip(string clipName) => this[clipName]?.clip;

        public void Play(string clipName)
        {
            AnimationState state = this[clipName];
            if (state == null)
                Debug.LogError("No animation clip " + clipName + " on " + name);
            else if (state != current || !IsPlaying(clipName))
            {
                current = state;
                state.time = 0f;
            }
        }

        public bool IsPlaying(string clipName) =>
            current != null && current.clip.name == clipName && (current.clip.loop || current.time < current.length);

        internal void Advance(float deltaTime)
        {
            if (current != null)
                current.time += deltaTime * current.speed;
        }

        internal override void Copied() { states = states.ConvertAll(s => s.Clone()); }
    }

    public struct AnimatorStateInfo
    {
        public int nameHash;
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        // How long each state lasts, from the host; a trigger switches to the state of its name.
        [SerializeField] Dictionary<string, float> lengths = new Dictionary<string, float>();
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        string state = "Idle";
        float time;

        public void AddState(string stateName, float length) { lengths[stateName] = length; }

        public void SetFloat(string parameterName, float value) { parameters[parameterName] = value; }
        /// <summary>
        /// Here dampTime and deltaTime are ignored and the value is set at once, unlike Unity,
        /// which moves the parameter toward the value over dampTime.
        /// </summary>
        public void SetFloat(string parameterName, float value, float dampTime, float deltaTime) { parameters[parameterName] = value; }
        public void SetBool(string parameterName, bool value) { parameters[parameterName] = value; }

        /// <summary>
        /// The trigger's name becomes the state straight away and its time restarts, while in Unity
        /// a trigger only sets a parameter that the controller's transitions consume.
        /// </summary>
        public void SetTrigger(string parameterName)
        {
            state = parameterName;
            time = 0f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { nameHash = StringToHash("Base Layer." + state) };

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name)
                    hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        internal void Advance(float deltaTime)
        {
            if (state == "Idle")
                return;
            time += deltaTime * speed;
            if (time >= (lengths.TryGetValue(state, out float length) ? length : 0f))
                state = "Idle";
        }
    }
}
