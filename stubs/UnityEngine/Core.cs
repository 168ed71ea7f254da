// Stand-in for UnityEngine's scene objects: Object, GameObject, Component, Transform, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Scene objects form Transform trees whose roots the host tracks, and destroyed objects
    /// compare equal to null. Awake runs through Wake whenever a branch becomes active in the
    /// scene, including after Instantiate deep-copies a tree.
    /// </summary>
    public class Object
    {
        internal static int next;
        string objectName;
        internal bool destroyed;
        internal int id = ++next;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj != null)
            {
                Host.Destroy(obj, t);
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        // 深拷贝整棵树，拷贝进入场景后唤醒
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
            GameObject copy = source.Clone();
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            if (parent == null)
            {
                Host.AddRoot(copy.transform);
            }
            copy.Wake();
            if (original is GameObject)
            {
                return copy as T;
            }
            return copy.components[source.components.IndexOf((Component)(object)original)] as T;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name = "New Game Object", params Type[] types) : this(name, true, types)
        {
        }

        internal GameObject(string name, bool scene, params Type[] types)
        {
            this.name = name;
            Transform t = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            t.gameObject = this;
            components.Add(t);
            if (scene)
            {
                Host.AddRoot(t);
            }
            foreach (Type type in types.Where(x => !typeof(Transform).IsAssignableFrom(x)))
            {
                AddComponent(type);
            }
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy
        {
            get
            {
                Transform p = transform.parent;
                return activeSelf && (p == null ? inScene : p.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            // Only Awake can follow here. OnEnable and OnDisable are not sent, unlike Unity's
            // SetActive.
            activeSelf = value;
            Wake();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy)
            {
                mb.DoAwake();
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return Tree().Where(g => g.activeInHierarchy || !g.inSceneTree).SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        // 与 Unity 一样：带 "/" 时按路径从根查找，只找激活的物体
        public static GameObject Find(string path)
        {
            string[] names = path.Split('/');
            foreach (Transform root in Host.roots.ToArray())
            {
                IEnumerable<GameObject> start = names.Length > 1 ? new[] { root.gameObject } : root.gameObject.Tree();
                foreach (GameObject g in start.Where(g => g.name == names[0]))
                {
                    Transform t = g.transform;
                    for (int i = 1; i < names.Length && t != null; i++)
                    {
                        t = t.children.FirstOrDefault(c => c.name == names[i]);
                    }
                    if (t != null && t.gameObject.activeInHierarchy)
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }

        internal bool inSceneTree
        {
            get
            {
                Transform t = transform;
                while (t.parent != null)
                {
                    t = t.parent;
                }
                return t.gameObject.inScene;
            }
        }

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (Transform child in transform.children.ToArray())
            {
                foreach (GameObject g in child.gameObject.Tree())
                {
                    yield return g;
                }
            }
        }

        // 唤醒树中处于激活状态、尚未 Awake 的脚本
        internal void Wake()
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed)
                {
                    mb.DoAwake();
                }
            }
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.Wake();
            }
        }

        internal GameObject Clone()
        {
            GameObject copy = new GameObject(name, false) { tag = tag, layer = layer, activeSelf = activeSelf };
            Transform t = copy.transform;
            t.localPosition = transform.localPosition;
            t.localScale = transform.localScale;
            t.localEulerAngles = transform.localEulerAngles;
            if (t is RectTransform rt)
            {
                rt.sizeDelta = ((RectTransform)transform).sizeDelta;
            }
            foreach (Component c in components.Skip(1))
            {
                // Components are copied field by field, so a field that points at another object
                // in the original tree still points there in the copy, whereas Unity redirects
                // such references to the matching copies.
                Component cc = c.Copy();
                cc.gameObject = copy;
                copy.components.Add(cc);
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Clone().transform.SetParent(t, false);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        internal virtual Component Copy()
        {
            Component c = (Component)MemberwiseClone();
            c.destroyed = false;
            c.id = ++next;
            return c;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        // 父级的缩放作用于子物体位置（旋转不参与位置计算）
        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition); }
            set { localPosition = parent == null ? value : Divide(value - parent.position, parent.lossyScale); }
        }

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 eulerAngles
        {
            // Parent and local angles are added component by component, while Unity composes
            // rotations, so results differ once more than one axis turns.
            get { return parent == null ? localEulerAngles : parent.eulerAngles + localEulerAngles; }
            set { localEulerAngles = parent == null ? value : value - parent.eulerAngles; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 world = position;
            Vector3 scale = lossyScale;
            bool scene = gameObject.inSceneTree;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            Host.roots.Remove(this);
            gameObject.inScene = false;
            parentTransform = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            else if (scene)
            {
                Host.AddRoot(this);
            }
            if (worldPositionStays)
            {
                position = world;
                localScale = p == null ? scale : Divide(scale, p.lossyScale);
            }
            gameObject.Wake();
        }

        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? a.x : a.x / b.x, b.y == 0 ? a.y : a.y / b.y, b.z == 0 ? a.z : a.z / b.z);
        }

        internal override Component Copy()
        {
            throw new InvalidOperationException("Transform is copied with its GameObject");
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            // This is just the local x and y, with anchors and pivot ignored, unlike Unity's
            // anchoredPosition.
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field, so changing it sends no OnEnable or OnDisable, which Unity's
        /// enabled property does.
        /// </summary>
        public bool enabled = true;
    }

    public class Coroutine
    {
        internal IEnumerator routine;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal void DoAwake()
        {
            awoken = true;
            Host.Send(this, "Awake");
        }

        // 按名字把一个方法当作协程运行，每帧推进一步
        public Coroutine StartCoroutine(string methodName)
        {
            var method = Host.FindMethod(GetType(), methodName, 0);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            Coroutine c = new Coroutine { routine = method.Invoke(this, null) as IEnumerator };
            if (c.routine != null)
            {
                Host.coroutines.Add((this, c));
            }
            return c;
        }

        internal override Component Copy()
        {
            MonoBehaviour mb = (MonoBehaviour)base.Copy();
            mb.awoken = false;
            mb.started = false;
            return mb;
        }
    }
}
