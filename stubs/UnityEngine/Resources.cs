// Stand-in for the Unity engine, written for this project (not Unity's code): Resources.Load reads
// Resources/<name>.prefab beside the build output (one component a line: the type, then
// field=value pairs) or finds Resources/<name>.png, a blank texture. Loaded objects stay out of
// the scene, and the same name gives the same object.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out Object found))
                return found;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            // Only .prefab text files and .png names are found here, so other kinds such as an
            // audio clip give null, while Unity's Resources.Load finds any asset kind in a
            // Resources folder.
            if (File.Exists(file + ".prefab"))
                found = ReadPrefab(path, File.ReadAllLines(file + ".prefab"));
            else if (File.Exists(file + ".png"))
                found = new Texture2D(path);
            return loaded[path] = found;
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object found = Load(path);
            if (found is GameObject g && typeof(Component).IsAssignableFrom(systemTypeInstance))
                return g.GetComponent(systemTypeInstance);
            return systemTypeInstance.IsInstanceOfType(found) ? found : null;
        }

        static GameObject ReadPrefab(string name, string[] lines)
        {
            var prefab = new GameObject(name, false);
            foreach (string line in lines.Where(l => l.Trim().Length > 0))
            {
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                Type type = AppDomain.CurrentDomain.GetAssemblies()
                    .Select(a => a.GetType(words[0]) ?? a.GetType("UnityEngine." + words[0]))
                    .First(t => t != null);
                Component component = prefab.AddComponent(type);
                foreach (string pair in words.Skip(1))
                {
                    string[] parts = pair.Split('=');
                    FieldInfo field = FindField(type, parts[0]);
                    field.SetValue(component, Parse(parts[1], field.FieldType));
                }
            }
            return prefab;
        }

        static FieldInfo FindField(Type type, string fieldName)
        {
            for (Type t = type; t != null; t = t.BaseType)
                if (t.GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) is FieldInfo f)
                    return f;
            throw new MissingFieldException(type.Name, fieldName);
        }

        static object Parse(string text, Type type)
        {
            if (type == typeof(Vector3))
            {
                float[] v = text.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return new Vector3(v[0], v[1], v[2]);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
