// Stand-in for UnityEngine's runtime classes: Time, Input, Screen, Application, Debug, PlayerPrefs, Camera, renderers, colliders.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Fixed at one sixtieth of a second on every frame, whereas Unity reports the measured
        /// length of the last frame.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static int mouseUpFrame = -1;

        public static bool multiTouchEnabled { get; set; } = true;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        /// <summary>
        /// Only button 0 is ever reported here; Unity also reports the right and middle buttons for
        /// 1 and 2.
        /// </summary>
        public static bool GetMouseButtonUp(int button) => button == 0 && Time.frameCount == mouseUpFrame;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static int targetFrameRate { get; set; }
        public static string persistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "persistent");
        public static bool quitRequested { get; private set; }

        public static void Quit()
        {
            quitRequested = true;
        }

        internal static void Log(string message, string stackTrace, LogType type)
        {
            Console.WriteLine(message);
            logMessageReceived?.Invoke(message, stackTrace, type);
        }
    }

    public enum LogType
    {
        Error,
        Warning = 2,
        Log,
        Exception
    }

    public static class Debug
    {
        /// <summary>
        /// These pass an empty stack trace to logMessageReceived listeners, where Unity supplies
        /// the caller's trace.
        /// </summary>
        public static void Log(object message) => Application.Log(message?.ToString(), "", LogType.Log);
        public static void LogError(object message) => Application.Log(message?.ToString(), "", LogType.Error);
        public static void LogException(Exception e) => Application.Log(e.ToString(), e.StackTrace, LogType.Exception);
    }

    // 存在 persistentDataPath 下的一个文件里，每次写入即保存
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string file;

        static Dictionary<string, string> Prefs
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (file != path)
                {
                    file = path;
                    prefs = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
                }
                return prefs;
            }
        }

        static string Get(string key, string kind)
        {
            return Prefs.TryGetValue(key, out string v) && v.StartsWith(kind) ? v.Substring(kind.Length) : null;
        }

        static void Set(string key, string value)
        {
            Prefs[key] = value;
            Save();
        }

        static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(file, JsonSerializer.Serialize(prefs));
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string v = Get(key, "i:");
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string v = Get(key, "f:");
            return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, "s:") ?? defaultValue;
        }

        public static void SetInt(string key, int value) => Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, "s:" + value);

        public static void DeleteAll()
        {
            Prefs.Clear();
            Save();
        }
    }

    // 正交相机：由位置、orthographicSize 与 Screen 尺寸换算
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main => Host.Running<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float h = orthographicSize * 2f;
            float w = h * Screen.width / Screen.height;
            return new Vector3((p.x - c.x) / w * Screen.width + Screen.width / 2f, (p.y - c.y) / h * Screen.height + Screen.height / 2f, p.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Vector3 c = transform.position;
            float h = orthographicSize * 2f;
            float w = h * Screen.width / Screen.height;
            return new Vector3(c.x + (s.x - Screen.width / 2f) / Screen.width * w, c.y + (s.y - Screen.height / 2f) / Screen.height * h, c.z + s.z);
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public string sortingLayerName = "Default";
        public int sortingOrder;

        // 排序层名末尾的数字即层的先后
        internal int LayerNumber => int.TryParse(new string(sortingLayerName.Reverse().TakeWhile(char.IsDigit).Reverse().ToArray()), out int n) ? n : 0;
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
        public Vector2 offset;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Sprite overrideSprite;
        public bool preserveAspect;
    }
}
