// Stand-in for the Unity engine, written for this project (not Unity's code): time, input, the
// screen, the application's level loads and quit, and the log. The host (Engine) sets their values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime = 0.02f;
        public static float time { get; internal set; }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly HashSet<string> down = new HashSet<string>();

        // Off the screen until the host moves it.
        internal static Vector3 mousePosition { get; set; } = new Vector3(-1, -1, 0);

        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);
        public static bool GetButtonDown(string buttonName) => down.Contains(buttonName);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key.ToString());
    }

    public static class Screen
    {
        public static int width = 1024;
        public static int height = 768;
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";

        // The level is loaded at the end of the frame.
        public static void LoadLevel(string name) { Engine.levelToLoad = name; }
        public static void LoadLevel(int index) { LoadLevel(Engine.LevelNames[index]); }
        public static void Quit() { Engine.QuitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        internal static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    public static class RenderSettings
    {
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f);
    }
}
