// Stand-in for FairyGUI's UIPackage, UIConfig, fonts, sound and tweens; the package is read from the stand-in's own text format.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace FairyGUI
{
    // 包文件格式："image 名字" 声明图片；"component 名字" 下缩进的每行是一个子对象或控制器、动效：
    // "类型 名字 键=值 ..."，类型为 com button image text group graph loader list progress，
    // 键有 x y w h text visible touchable group gear(控制器:页) ctrl(点击切到 控制器:页) com(按钮的组件) item(列表条目组件)；
    // "controller 名字 页数"，"transition 名字 秒数"
    public class UIPackage
    {
        static readonly Dictionary<string, UIPackage> packages = new Dictionary<string, UIPackage>();
        readonly Dictionary<string, List<string[]>> components = new Dictionary<string, List<string[]>>();
        readonly HashSet<string> images = new HashSet<string>();
        public string name;

        /// <summary>
        /// This stub reads a text description from the TextAsset at assetPath plus "_fui", in the
        /// format given above; FairyGUI loads a binary package description from that path and then
        /// its textures and sounds.
        /// </summary>
        public static UIPackage AddPackage(string assetPath)
        {
            UIPackage pkg = new UIPackage { name = Path.GetFileName(assetPath) };
            List<string[]> current = null;
            foreach (string line in Resources.Load<TextAsset>(assetPath + "_fui").text.Split('\n').Where(l => l.Trim().Length > 0))
            {
                string[] t = line.Trim().Split(' ');
                if (line.StartsWith(" "))
                {
                    current.Add(t);
                }
                else if (t[0] == "image")
                {
                    pkg.images.Add(t[1]);
                }
                else
                {
                    pkg.components[t[1]] = current = new List<string[]>();
                }
            }
            packages[pkg.name] = pkg;
            return pkg;
        }

        /// <summary>
        /// An unknown name is silently ignored in this stub and nothing is unloaded, whereas
        /// FairyGUI throws for a name or id it doesn't know and disposes the package's loaded
        /// assets.
        /// </summary>
        public static void RemovePackage(string packageIdOrName)
        {
            packages.Remove(packageIdOrName);
        }

        /// <summary>
        /// This stub builds the URL from the package and resource names, whereas FairyGUI's item
        /// URLs are made of the package id and item id, so the two strings differ.
        /// </summary>
        public static string GetItemURL(string pkgName, string resName)
        {
            return packages.TryGetValue(pkgName, out UIPackage p) && (p.images.Contains(resName) || p.components.ContainsKey(resName))
                ? "ui://" + pkgName + "/" + resName : null;
        }

        /// <summary>
        /// In this stub an unknown package name throws KeyNotFoundException, and Build throws for
        /// an unknown component, whereas FairyGUI's CreateObject returns null in either case.
        /// </summary>
        public static GObject CreateObject(string pkgName, string resName)
        {
            UIPackage pkg = packages[pkgName];
            if (pkg.images.Contains(resName))
            {
                return new GImage { name = resName };
            }
            return pkg.Build(new GComponent { name = resName }, resName);
        }

        GComponent Build(GComponent com, string resName)
        {
            var groups = new List<(GObject, string)>();
            foreach (string[] t in components[resName])
            {
                var kv = t.Skip(2).Where(s => s.Contains('=')).Select(s => s.Split('=')).ToDictionary(s => s[0], s => s[1]);
                if (t[0] == "controller")
                {
                    com.Controllers.Add(new Controller { name = t[1], pageCount = int.Parse(t[2]) });
                    continue;
                }
                if (t[0] == "transition")
                {
                    com.Transitions.Add(new Transition { name = t[1], duration = Number(t[2]) });
                    continue;
                }
                GObject obj = Create(t[0]);
                obj.name = t[1];
                obj.x = kv.TryGetValue("x", out string v) ? Number(v) : 0f;
                obj.y = kv.TryGetValue("y", out v) ? Number(v) : 0f;
                obj.width = kv.TryGetValue("w", out v) ? Number(v) : 100f;
                obj.height = kv.TryGetValue("h", out v) ? Number(v) : 100f;
                obj.text = kv.TryGetValue("text", out v) ? v : null;
                obj.visible = !kv.ContainsKey("visible");
                obj.touchable = !kv.ContainsKey("touchable");
                obj.gear = kv.TryGetValue("gear", out v) ? v : null;
                if (obj is GButton b)
                {
                    b.changeState = kv.TryGetValue("ctrl", out v) ? v : null;
                }
                if (obj is GList list)
                {
                    list.itemPackage = name;
                    list.itemName = kv["item"];
                }
                if (kv.TryGetValue("com", out v))
                {
                    Build((GComponent)obj, v);
                }
                if (kv.TryGetValue("group", out v))
                {
                    groups.Add((obj, v));
                }
                com.AddChild(obj);
            }
            foreach (var (obj, g) in groups)
            {
                obj.group = com.GetChild(g).asGroup;
            }
            return com;
        }

        static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        static GObject Create(string kind)
        {
            switch (kind)
            {
                case "com": return new GComponent();
                case "button": return new GButton();
                case "image": return new GImage();
                case "text": return new GTextField();
                case "group": return new GGroup();
                case "graph": return new GGraph();
                case "loader": return new GLoader();
                case "list": return new GList();
                case "progress": return new GProgressBar();
            }
            throw new ArgumentException("unknown object type " + kind);
        }
    }

    public static class UIConfig
    {
        public static NAudioClip buttonSound;
        public static string defaultFont = "";
    }

    public class NAudioClip
    {
        public AudioClip nativeClip;

        public NAudioClip(AudioClip audioClip)
        {
            nativeClip = audioClip;
        }
    }

    public class BaseFont
    {
        public string name;
    }

    public static class FontManager
    {
        static readonly Dictionary<string, BaseFont> fonts = new Dictionary<string, BaseFont>();

        public static BaseFont GetFont(string name)
        {
            return fonts.TryGetValue(name, out BaseFont f) ? f : new BaseFont { name = name };
        }

        public static void RegisterFont(BaseFont font, string alias = null)
        {
            fonts[alias ?? font.name] = font;
        }
    }

    public enum EaseType
    {
        Linear,
        QuadOut,
        BackIn,
        BackOut
    }

    public delegate void GTweenCallback();

    public class GTweener
    {
        internal float duration, delay, elapsed;
        internal EaseType ease = EaseType.QuadOut;
        internal Action startup;
        internal Action<float> apply;
        bool started;
        GTweenCallback onComplete;

        public GTweener SetEase(EaseType value)
        {
            ease = value;
            return this;
        }

        public GTweener SetDelay(float value)
        {
            delay = value;
            return this;
        }

        public GTweener OnComplete(GTweenCallback callback)
        {
            onComplete = callback;
            return this;
        }

        // 延迟结束时取起始值，之后按缓动插值，到时长调用回调
        internal bool Step(float dt)
        {
            elapsed += dt;
            if (elapsed < delay)
            {
                return false;
            }
            if (!started)
            {
                started = true;
                startup();
            }
            float p = duration <= 0f ? 1f : Math.Min(1f, (elapsed - delay) / duration);
            float s = 1.70158f;
            switch (ease)
            {
                case EaseType.Linear:
                    apply(p);
                    break;
                case EaseType.BackIn:
                    apply(p * p * ((s + 1f) * p - s));
                    break;
                case EaseType.BackOut:
                    apply(1f + (p - 1f) * (p - 1f) * ((s + 1f) * (p - 1f) + s));
                    break;
                default:
                    apply(1f - (1f - p) * (1f - p));
                    break;
            }
            if (p >= 1f)
            {
                onComplete?.Invoke();
                return true;
            }
            return false;
        }
    }

    public static class GTween
    {
        internal static GTweener To(float duration, Action startup, Action<float> apply)
        {
            GTweener t = new GTweener { duration = duration, startup = startup, apply = apply };
            Stage.Add(t.Step);
            return t;
        }
    }

    // 舞台：隐藏的 MonoBehaviour 每帧推进补间与动效
    class Stage : MonoBehaviour
    {
        static readonly List<Func<float, bool>> updaters = new List<Func<float, bool>>();
        static GameObject stage;

        internal static void Add(Func<float, bool> updater)
        {
            if (stage == null)
            {
                stage = new GameObject("Stage");
                stage.AddComponent<Stage>();
            }
            updaters.Add(updater);
        }

        void Update()
        {
            foreach (Func<float, bool> u in updaters.ToArray())
            {
                try
                {
                    if (u(Time.deltaTime))
                    {
                        updaters.Remove(u);
                    }
                }
                catch (Exception e)
                {
                    updaters.Remove(u);
                    Debug.LogException(e);
                }
            }
        }
    }
}
