// Part of the stand-in for the Unity engine: Resources.Load, TextAsset and ScriptableObject.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; } = string.Empty;
    }

    /// <summary>
    /// Looks in order for: a prefab the host registered under the path, a file under the Resources
    /// folder beside the built assembly (TextAsset, or a ScriptableObject filled from JSON), a blank
    /// placeholder for missing art.
    /// </summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, null); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            path = path.Replace('\\', '/');
            if (type == null || type == typeof(Object))
            {
                // Unity's untyped Load returns whatever asset is at the path; this stub instead
                // picks the type from a folder name, so "Prefabs/X" is treated as a GameObject and
                // "Images/X" as a Texture2D.
                type = GuessType(path);
            }
            if ((type == null || type == typeof(GameObject)) && EngineHost.TryGetPrefab(path, out GameObject prefab))
            {
                return prefab;
            }
            if (type == typeof(TextAsset) || type == null || typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return LoadFile(path, type ?? typeof(TextAsset));
            }
            // When an art type has no file, this stub makes a blank object named after the path
            // and caches it per type and path, so repeated loads return the same object; Unity
            // returns null for a missing asset.
            string key = type.FullName + ":" + path;
            if (!placeholders.TryGetValue(key, out Object blank))
            {
                blank = type == typeof(GameObject) ? EngineHost.BuildAsset(() => new GameObject(Path.GetFileName(path))) : (Object)Activator.CreateInstance(type, true);
                blank.name = Path.GetFileName(path);
                placeholders[key] = blank;
            }
            return blank;
        }

        static Type GuessType(string path)
        {
            foreach (string folder in path.Split('/'))
            {
                switch (folder)
                {
                    case "Sounds": return typeof(AudioClip);
                    case "Materials": return typeof(Material);
                    case "Prefabs": return typeof(GameObject);
                    case "Images":
                    case "Comics": return typeof(Texture2D);
                }
            }
            return null;
        }

        static Object LoadFile(string path, Type type)
        {
            string basePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", path);
            foreach (string ext in new[] { ".json", ".txt", ".bytes" })
            {
                if (!File.Exists(basePath + ext))
                {
                    continue;
                }
                string text = File.ReadAllText(basePath + ext);
                Object loaded;
                if (type == typeof(TextAsset))
                {
                    loaded = new TextAsset { text = text };
                }
                else
                {
                    loaded = ScriptableObject.CreateInstance(type);
                    JsonConvert.PopulateObject(text, loaded, new JsonSerializerSettings { Converters = { new StringEnumConverter() } });
                }
                loaded.name = Path.GetFileName(path);
                return loaded;
            }
            return null;
        }
    }
}
