// Stand-in for FairyGUI's object tree (GObject, GComponent, GButton, GList ...): plain, no drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FairyGUI
{
    public delegate void EventCallback0();
    public delegate void EventCallback1(EventContext context);
    public delegate void ListItemRenderer(int index, GObject item);
    public delegate void PlayCompleteCallback();

    public class EventContext
    {
        public object data;
    }

    public class EventListener
    {
        readonly List<Delegate> callbacks = new List<Delegate>();

        public void Add(EventCallback0 callback) => callbacks.Add(callback);
        public void Add(EventCallback1 callback) => callbacks.Add(callback);
        public void Remove(EventCallback0 callback) => callbacks.Remove(callback);
        public void Remove(EventCallback1 callback) => callbacks.Remove(callback);

        public void Call(object data = null)
        {
            EventContext context = new EventContext { data = data };
            foreach (Delegate d in callbacks.ToArray())
            {
                if (d is EventCallback0 c0)
                {
                    c0();
                }
                else
                {
                    ((EventCallback1)d)(context);
                }
            }
        }
    }

    public class GObject
    {
        public string name;
        public GComponent parent { get; internal set; }
        public GGroup group;
        internal string gear;
        public bool visible = true;
        public bool touchable = true;
        public bool grayed;
        public float alpha = 1f;
        public float rotation;
        public float x, y, width, height, pivotX, pivotY;
        public bool pivotAsAnchor;
        public readonly EventListener onClick = new EventListener();
        DisplayObject _displayObject;

        public virtual string text { get; set; }
        public virtual string icon { get; set; }

        public Vector2 xy
        {
            get { return new Vector2(x, y); }
            set { x = value.x; y = value.y; }
        }

        public Vector3 position
        {
            get { return new Vector3(x, y, 0f); }
            set { xy = value; }
        }

        public Vector2 size
        {
            get { return new Vector2(width, height); }
            set { width = value.x; height = value.y; }
        }

        // 自身可见、控制器页面（gear）相符、所在组可见
        public bool internalVisible
        {
            get
            {
                string[] g = gear?.Split(':');
                bool page = g == null || parent?.GetController(g[0])?.selectedIndex == int.Parse(g[1]);
                return visible && page && (group == null || group.internalVisible);
            }
        }

        public DisplayObject displayObject => _displayObject ?? (_displayObject = new DisplayObject { name = name });

        public GComponent asCom => this as GComponent;
        public GButton asButton => this as GButton;
        public GImage asImage => this as GImage;
        public GTextField asTextField => this as GTextField;
        public GGroup asGroup => this as GGroup;
        public GGraph asGraph => this as GGraph;
        public GLoader asLoader => this as GLoader;
        public GList asList => this as GList;
        public GProgressBar asProgress => this as GProgressBar;

        /// <summary>
        /// This stub only sums the x and y of this object and its ancestors, whereas FairyGUI's
        /// LocalToGlobal maps through each display object's full transform, including scale,
        /// rotation and pivot, into stage coordinates.
        /// </summary>
        public Vector2 LocalToGlobal(Vector2 pt)
        {
            for (GObject o = this; o != null; o = o.parent)
            {
                pt += o.xy;
            }
            return pt;
        }

        public GTweener TweenMove(Vector2 endValue, float duration)
        {
            Vector2 start = xy;
            return GTween.To(duration, () => start = xy, p => xy = start + (endValue - start) * p);
        }

        public GTweener TweenFade(float endValue, float duration)
        {
            float start = alpha;
            return GTween.To(duration, () => start = alpha, p => alpha = start + (endValue - start) * p);
        }

        public GTweener TweenRotate(float endValue, float duration)
        {
            float start = rotation;
            return GTween.To(duration, () => start = rotation, p => rotation = start + (endValue - start) * p);
        }
    }

    public class GComponent : GObject
    {
        internal readonly List<GObject> children = new List<GObject>();
        public readonly List<Controller> Controllers = new List<Controller>();
        public readonly List<Transition> Transitions = new List<Transition>();

        public int numChildren => children.Count;
        public GObject GetChild(string name) => children.FirstOrDefault(c => c.name == name);
        public GObject GetChildAt(int index) => children[index];
        public int GetChildIndex(GObject child) => children.IndexOf(child);
        public Controller GetController(string name) => Controllers.FirstOrDefault(c => c.name == name);
        public Transition GetTransition(string name) => Transitions.FirstOrDefault(t => t.name == name);

        public GObject AddChild(GObject child)
        {
            child.parent?.RemoveChild(child);
            children.Add(child);
            child.parent = this;
            return child;
        }

        public GObject RemoveChild(GObject child)
        {
            if (children.Remove(child))
            {
                child.parent = null;
            }
            return child;
        }

        public void SetChildIndex(GObject child, int index)
        {
            children.Remove(child);
            children.Insert(Math.Max(0, Math.Min(index, children.Count)), child);
        }
    }

    public class GButton : GComponent
    {
        public string title;
        internal string changeState;

        public override string text
        {
            get { return title; }
            set { title = value; }
        }
    }

    public class GImage : GObject
    {
    }

    public class GTextField : GObject
    {
    }

    public class GGroup : GObject
    {
    }

    public class GLoader : GObject
    {
        public string url;
    }

    public class GGraph : GObject
    {
        public DisplayObject nativeObject;

        public void SetNativeObject(DisplayObject obj)
        {
            nativeObject = obj;
        }
    }

    public class GProgressBar : GComponent
    {
        public double max = 100;
        public double value;

        public GTweener TweenValue(double endValue, float duration)
        {
            double start = value;
            return GTween.To(duration, () => start = value, p => value = start + (endValue - start) * p);
        }
    }

    // 列表：numItems 按列表的条目组件建出条目并逐个渲染
    public class GList : GComponent
    {
        internal string itemPackage, itemName;
        public ListItemRenderer itemRenderer;
        public readonly EventListener onClickItem = new EventListener();
        public bool draggable;

        public int numItems
        {
            get { return children.Count; }
            set
            {
                while (children.Count < value)
                {
                    AddChild(UIPackage.CreateObject(itemPackage, itemName));
                }
                while (children.Count > value)
                {
                    RemoveChild(children[children.Count - 1]);
                }
                for (int i = 0; i < value; i++)
                {
                    itemRenderer?.Invoke(i, children[i]);
                }
            }
        }
    }

    /// <summary>
    /// selectedIndex is a plain field in this stub, and setting it fires no change event, unlike
    /// FairyGUI's Controller, which raises onChanged when the page changes.
    /// </summary>
    public class Controller
    {
        public string name;
        public int selectedIndex;
        public int pageCount;
    }

    // 动效：按声明的时长在帧时间上播放，播完调用回调
    public class Transition
    {
        public string name;
        internal float duration;
        int run;

        public bool playing { get; private set; }

        public void Play()
        {
            Play(null);
        }

        /// <summary>
        /// This stub only waits out the declared duration on frame time and then calls onComplete,
        /// animating nothing, whereas a FairyGUI transition plays its keyframes on the component's
        /// children.
        /// </summary>
        public void Play(PlayCompleteCallback onComplete)
        {
            int id = ++run;
            float time = 0f;
            playing = true;
            Stage.Add(dt =>
            {
                if (id != run)
                {
                    return true;
                }
                time += dt;
                if (time < duration)
                {
                    return false;
                }
                playing = false;
                onComplete?.Invoke();
                return true;
            });
        }

        public void Stop()
        {
            run++;
            playing = false;
        }
    }

    public class DisplayObject
    {
        public string name;
        public Vector3 position;
        GameObject _gameObject;

        public GameObject gameObject => _gameObject ?? (_gameObject = new GameObject(name));
    }

    public class GoWrapper : DisplayObject
    {
        public GameObject wrapTarget;

        /// <summary>
        /// This stub only stores the target and nothing is parented or drawn, whereas FairyGUI's
        /// GoWrapper takes the GameObject into the UI display tree and renders it with the UI.
        /// </summary>
        public GoWrapper(GameObject go)
        {
            wrapTarget = go;
        }
    }
}
