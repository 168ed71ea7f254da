// Stand-in for UnityEngine.Resources: reads the game's Resources/ folder; prefabs are in this stand-in's own text format.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;

namespace UnityEngine
{
    // 预制体格式：每行一个物体，缩进两个空格表示子物体；
    // "名字 x y [z] [s=sx,sy] | 组件类型 字段=值 ... | ..."，或 "@其它预制体路径 x y" 引用另一个预制体文件
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(Sprite))
            {
                // Any path yields a new named Sprite, even one with no file behind it, where Unity
                // returns null for a missing asset.
                return new Sprite { name = path } as T;
            }
            if (typeof(T) == typeof(TextAsset))
            {
                // Any file with a matching name counts, whatever its extension, so a .prefab of
                // the same name can be read as text; Unity only hands back text assets here.
                string file = Find(path, null);
                return file == null ? null : new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) } as T;
            }
            GameObject go = LoadPrefab(path);
            if (go == null || typeof(T) == typeof(GameObject))
            {
                return go as T;
            }
            return go.GetComponent<T>();
        }

        static string Find(string path, string extension)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            if (!Directory.Exists(dir))
            {
                return null;
            }
            return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)
                && (extension == null || Path.GetExtension(f) == extension));
        }

        static GameObject LoadPrefab(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject cached))
            {
                return cached;
            }
            string file = Find(path, ".prefab");
            if (file == null)
            {
                return null;
            }
            var stack = new List<Transform>();
            GameObject root = null;
            foreach (string line in File.ReadAllLines(file).Where(l => l.Trim().Length > 0 && !l.TrimStart().StartsWith("#")))
            {
                int depth = (line.Length - line.TrimStart().Length) / 2;
                string[] parts = line.Trim().Split(" | ");
                string[] head = parts[0].Split(' ');
                // "@" 路径可以含空格（如 "Prefabs/Level 1/level5"）：到第一个数字或 "键=值" 为止
                int n = head[0].StartsWith("@") ? 1 + head.Skip(1).TakeWhile(t => !t.Contains('=') && !float.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out _)).Count() : 1;
                head = head.Skip(n).Prepend(string.Join(" ", head.Take(n))).ToArray();
                GameObject go = head[0].StartsWith("@") ? LoadPrefab(head[0].Substring(1)).Clone() : new GameObject(head[0], false);
                float[] pos = head.Skip(1).TakeWhile(t => !t.Contains('=')).Select(Number).ToArray();
                go.transform.localPosition = new Vector3(pos.ElementAtOrDefault(0), pos.ElementAtOrDefault(1), pos.ElementAtOrDefault(2));
                foreach (string[] kv in head.Skip(1).Where(t => t.Contains('=')).Select(t => t.Split('=')))
                {
                    if (kv[0] == "s")
                    {
                        go.transform.localScale = (Vector3)Parse(typeof(Vector3), kv[1]);
                    }
                }
                foreach (string[] spec in parts.Skip(1).Select(p => p.Split(' ')))
                {
                    Component c = go.AddComponent(FindType(spec[0]));
                    foreach (string[] kv in spec.Skip(1).Select(t => t.Split('=')))
                    {
                        FieldInfo f = c.GetType().GetField(kv[0]);
                        f.SetValue(c, Parse(f.FieldType, kv[1]));
                    }
                }
                stack.RemoveRange(depth, stack.Count - depth);
                if (depth > 0)
                {
                    go.transform.SetParent(stack[depth - 1], false);
                }
                root = root ?? go;
                stack.Add(go.transform);
            }
            prefabs[path] = root;
            return root;
        }

        static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        static object Parse(Type type, string value)
        {
            if (type != typeof(Vector2) && type != typeof(Vector3))
            {
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            float[] v = value.Split(',').Select(Number).ToArray();
            if (type == typeof(Vector2))
            {
                return new Vector2(v[0], v[1]);
            }
            return new Vector3(v[0], v[1], v.Length < 3 ? 1f : v[2]);
        }

        // 组件类型按名字在同一加载上下文的程序集里查找
        static Type FindType(string name)
        {
            return AssemblyLoadContext.GetLoadContext(typeof(Resources).Assembly).Assemblies
                .Select(a => a.GetTypes().FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t)))
                .First(t => t != null);
        }
    }
}
