// Stand-in for the Unity player loop: the frame loop, messages, 2D triggers and pointer that the host drives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Each Frame advances the clock, completes due destroys and starts new scripts. It then sends
    /// trigger, pointer and Update messages before stepping coroutines and clearing pressed keys.
    /// Messages reach scripts by reflection on the method name and argument count, with the lookups
    /// cached per type.
    /// </summary>
    public static class Host
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<(MonoBehaviour owner, Coroutine c)> coroutines = new List<(MonoBehaviour, Coroutine)>();
        static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static Dictionary<(int, int), (Collider2D, Collider2D)> contacts = new Dictionary<(int, int), (Collider2D, Collider2D)>();
        static Vector2? tap;
        static Collider2D hovered;

        internal static void AddRoot(Transform t)
        {
            if (!roots.Contains(t))
            {
                roots.Add(t);
            }
            t.gameObject.inScene = true;
        }

        // 一帧：到期的销毁（与 Unity 一样在下一帧之前完成）、Start、触发器、输入、Update、协程
        public static void Frame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            foreach (var d in destroys.Where(d => d.due <= Time.time).ToArray())
            {
                destroys.Remove(d);
                DestroyNow(d.obj);
            }
            foreach (MonoBehaviour mb in Running<MonoBehaviour>().Where(m => !m.started && m.enabled))
            {
                mb.started = true;
                Send(mb, "Start");
            }
            Triggers();
            Pointer();
            foreach (MonoBehaviour mb in Running<MonoBehaviour>().Where(m => m.started))
            {
                if (mb.enabled && mb.gameObject.activeInHierarchy && !mb.destroyed)
                {
                    Send(mb, "Update");
                }
            }
            foreach (var (owner, c) in coroutines.ToArray())
            {
                // Each routine moves one step per frame whatever it yields, so WaitForSeconds
                // costs only one frame here. A routine stops only when its owner is destroyed,
                // while Unity also stops coroutines on deactivation.
                if (owner == null || !c.routine.MoveNext())
                {
                    coroutines.Remove((owner, c));
                }
            }
            Input.keys.Clear();
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++)
            {
                Frame();
            }
        }

        public static void Tap(Vector2 screenPoint)
        {
            tap = screenPoint;
        }

        public static void PressKey(KeyCode key)
        {
            Input.keys.Add(key);
        }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in Running<MonoBehaviour>())
            {
                Send(mb, "OnApplicationPause", paused);
            }
        }

        internal static List<T> Running<T>()
        {
            return roots.ToArray().SelectMany(r => r.gameObject.Tree()).Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<T>()).ToList();
        }

        internal static void Destroy(Object obj, float t)
        {
            destroys.Add((obj, Time.time + t));
        }

        static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (GameObject g in go.Tree().ToList())
                {
                    foreach (Component c in g.components)
                    {
                        DestroyComponent(c);
                    }
                    g.destroyed = true;
                }
                go.transform.parent?.children.Remove(go.transform);
                roots.Remove(go.transform);
            }
            else
            {
                DestroyComponent((Component)obj);
                ((Component)obj).gameObject.components.Remove((Component)obj);
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb && mb.awoken)
            {
                Send(mb, "OnDestroy");
            }
            c.destroyed = true;
        }

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (!methods.TryGetValue((type, name, args), out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
                }
                methods[(type, name, args)] = m;
            }
            return m;
        }

        // 与 Unity 一样，脚本里的异常记入日志，循环继续
        internal static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), message, args.Length);
            try
            {
                m?.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        static void SendAll(Component c, string message, params object[] args)
        {
            foreach (MonoBehaviour mb in c.gameObject.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!mb.destroyed)
                {
                    Send(mb, message, args);
                }
            }
        }

        static (Vector2 min, Vector2 max) Box(BoxCollider2D c)
        {
            Vector3 s = c.transform.lossyScale;
            Vector2 half = new Vector2(Math.Abs(c.size.x * s.x) / 2f, Math.Abs(c.size.y * s.y) / 2f);
            Vector2 center = (Vector2)c.transform.position + new Vector2(c.offset.x * s.x, c.offset.y * s.y);
            return (center - half, center + half);
        }

        static List<BoxCollider2D> Colliders()
        {
            return Running<BoxCollider2D>().Where(c => c.enabled).ToList();
        }

        // 启用的 BoxCollider2D 按世界坐标的盒子相交即为接触
        static void Triggers()
        {
            List<BoxCollider2D> all = Colliders();
            var boxes = all.Select(Box).ToList();
            var now = new Dictionary<(int, int), (Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
            {
                var a = boxes[i];
                for (int j = i + 1; j < all.Count; j++)
                {
                    var b = boxes[j];
                    // Any two enabled box colliders that overlap trigger here, with no Rigidbody2D
                    // or isTrigger check and no OnTriggerStay2D, unlike Unity's 2D physics.
                    if (a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y)
                    {
                        now[(Math.Min(all[i].id, all[j].id), Math.Max(all[i].id, all[j].id))] = (all[i], all[j]);
                    }
                }
            }
            foreach (var (a, b) in contacts.Where(p => !now.ContainsKey(p.Key)).Select(p => p.Value).Where(p => p.Item1 != null && p.Item2 != null))
            {
                SendAll(a, "OnTriggerExit2D", b);
                SendAll(b, "OnTriggerExit2D", a);
            }
            foreach (var (a, b) in now.Where(p => !contacts.ContainsKey(p.Key)).Select(p => p.Value))
            {
                SendAll(a, "OnTriggerEnter2D", b);
                SendAll(b, "OnTriggerEnter2D", a);
            }
            contacts = now;
        }

        // 点击：取该点下最上层的碰撞体（排序层编号，再 sortingOrder）
        static void Pointer()
        {
            if (tap == null)
            {
                return;
            }
            Vector2 p = Camera.main.ScreenToWorldPoint(tap.Value);
            tap = null;
            BoxCollider2D hit = Colliders().Where(c =>
            {
                var b = Box(c);
                return b.min.x < p.x && p.x < b.max.x && b.min.y < p.y && p.y < b.max.y;
            }).OrderByDescending(c => c.GetComponent<SpriteRenderer>()?.LayerNumber ?? int.MinValue)
              .ThenByDescending(c => c.GetComponent<SpriteRenderer>()?.sortingOrder ?? int.MinValue).FirstOrDefault();
            // Hover changes only on a tap, and OnMouseUp is never sent, whereas Unity tracks the
            // pointer every frame.
            if (hit != hovered)
            {
                if (hovered != null)
                {
                    SendAll(hovered, "OnMouseExit");
                }
                if (hit != null)
                {
                    SendAll(hit, "OnMouseEnter");
                }
                hovered = hit;
            }
            if (hit != null)
            {
                SendAll(hit, "OnMouseDown");
            }
            Input.mouseUpFrame = Time.frameCount + 1;
        }
    }
}
