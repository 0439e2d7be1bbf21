// A stand-in for the Unity engine: not Unity. Here: logging, JSON, saved settings, the pointer and
// the components that only hold their values (there is no renderer, animator or UI drawn).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object _message)
        {
            Console.WriteLine(_message);
        }

        /// <summary>
        /// Draws nothing: there is no renderer.
        /// </summary>
        public static void DrawRay(Vector3 _start, Vector3 _direction, Color _color)
        {
        }
    }

    /// <summary>
    /// Reads and writes public fields, through System.Text.Json.
    /// </summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object _object) => JsonSerializer.Serialize(_object, _object.GetType(), options);

        public static T FromJson<T>(string _json) => JsonSerializer.Deserialize<T>(_json, options);
    }

    /// <summary>
    /// Read from PlayerPrefs.txt in the working folder on first use, a line a key as key=value, and
    /// written back there on each change.
    /// </summary>
    public static class PlayerPrefs
    {
        const string path = "PlayerPrefs.txt";
        static Dictionary<string, string> prefs;

        static Dictionary<string, string> Load()
        {
            if (prefs == null)
            {
                prefs = new Dictionary<string, string>();
                foreach (string[] pair in (File.Exists(path) ? File.ReadAllLines(path) : new string[0]).Select(l => l.Split('=', 2)).Where(p => p.Length == 2))
                {
                    prefs[pair[0].Trim()] = pair[1].Trim();
                }
            }
            return prefs;
        }

        static void Save(string _key, object _value)
        {
            Load()[_key] = _value.ToString();
            File.WriteAllLines(path, prefs.Select(p => p.Key + "=" + p.Value));
        }

        public static void DeleteAll()
        {
            prefs = new Dictionary<string, string>();
            File.Delete(path);
        }

        public static string GetString(string _key, string _default = "") => Load().TryGetValue(_key, out string value) ? value : _default;

        public static void SetString(string _key, string _value) => Save(_key, _value);

        public static int GetInt(string _key, int _default = 0) => int.TryParse(GetString(_key, null), out int value) ? value : _default;

        public static void SetInt(string _key, int _value) => Save(_key, _value);
    }

    /// <summary>
    /// The host (the example, a test) sets where the pointer is and whether its button is held.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseHeld;
        internal static bool heldLastFrame;

        public static bool GetMouseButton(int _button) => _button == 0 && mouseHeld;

        public static bool GetMouseButtonDown(int _button) => GetMouseButton(_button) && !heldLastFrame;
    }

    public static class Screen
    {
        public static int height = 1080;
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string _header)
        {
        }
    }

    public class SpaceAttribute : Attribute
    {
    }

    public class Animator : Component
    {
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetBool(string _name, bool _value) => parameters[_name] = _value;

        public void SetFloat(string _name, float _value) => parameters[_name] = _value;
    }

    public class Material : Object
    {
        public Color color;
    }

    public class Renderer : Component
    {
        public Material[] materials;
    }

    public class TrailRenderer : Component
    {
        public float time;
    }

    public class ParticleSystem : Component
    {
    }

    public class Light : Component
    {
        public float intensity;
    }

    public class Sprite : Object
    {
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Image : Component
    {
        public Color color;
        public Sprite sprite;
    }

    public class Button : Component
    {
    }
}
