// Stand-in for FairyGUI's Window and GRoot, with the clicks the host makes in place of touches.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FairyGUI
{
    /// <summary>
    /// Windows are shown by becoming children of the single GRoot. The first showing runs OnInit,
    /// and each showing then runs OnShown. Hiding removes the window and runs OnHide. GRoot also
    /// lets the host click objects by name, searching the windows from the topmost down.
    /// </summary>
    public class Window : GComponent
    {
        GComponent _contentPane;
        bool inited;

        public GComponent contentPane
        {
            get { return _contentPane; }
            set
            {
                if (_contentPane != null)
                {
                    RemoveChild(_contentPane);
                }
                _contentPane = value;
                if (value != null)
                {
                    AddChild(value);
                }
            }
        }

        public bool isShowing => parent != null;

        public void Show()
        {
            GRoot.inst.ShowWindow(this);
        }

        public void Hide()
        {
            if (isShowing)
            {
                DoHideAnimation();
            }
        }

        public void HideImmediately()
        {
            GRoot.inst.HideWindowImmediately(this);
        }

        protected virtual void OnInit()
        {
        }

        protected virtual void OnShown()
        {
        }

        protected virtual void OnHide()
        {
        }

        protected virtual void DoShowAnimation()
        {
            OnShown();
        }

        protected virtual void DoHideAnimation()
        {
            HideImmediately();
        }

        // 第一次显示先 OnInit，之后每次显示 OnShown
        internal void AddedToStage()
        {
            if (!inited)
            {
                inited = true;
                OnInit();
            }
            DoShowAnimation();
        }

        internal void RemovedFromStage()
        {
            OnHide();
        }
    }

    public class GRoot : GComponent
    {
        static GRoot _inst;

        public static GRoot inst => _inst ?? (_inst = new GRoot());

        public float soundVolume = 1f;

        /// <summary>
        /// The point comes back unchanged, while FairyGUI converts between stage and root
        /// coordinates, which differ once content scaling is set.
        /// </summary>
        public Vector2 GlobalToLocal(Vector2 pt) => pt;
        public new Vector2 LocalToGlobal(Vector2 pt) => pt;

        // 已显示的窗口再次 Show 只是移到最上层
        public void ShowWindow(Window win)
        {
            bool shown = win.parent == this;
            AddChild(win);
            if (!shown)
            {
                win.AddedToStage();
            }
        }

        public void HideWindowImmediately(Window win)
        {
            if (win.parent == this)
            {
                RemoveChild(win);
                win.RemovedFromStage();
            }
        }

        // 以下供宿主代替触摸：从最上层窗口开始找名字，自身和父级都可见、可触摸才点得到
        public List<Window> windows => children.OfType<Window>().ToList();

        public string Click(string name)
        {
            GObject obj = Find(name, out string why);
            if (obj != null)
            {
                if (obj is GButton b && b.changeState != null)
                {
                    string[] s = b.changeState.Split(':');
                    b.parent.GetController(s[0]).selectedIndex = int.Parse(s[1]);
                }
                obj.onClick.Call();
            }
            return why;
        }

        public string ClickItem(string listName, int index)
        {
            GList list = Find(listName, out string why) as GList;
            if (list != null && (index < 0 || index >= list.numItems))
            {
                return listName + " has no item " + index;
            }
            list?.onClickItem.Call(list.GetChildAt(index));
            return why;
        }

        GObject Find(string name, out string why)
        {
            foreach (Window w in windows.AsEnumerable().Reverse())
            {
                GObject obj = Descendants(w).FirstOrDefault(o => o.name == name);
                if (obj == null)
                {
                    continue;
                }
                for (GObject o = obj; o != this; o = o.parent)
                {
                    if (!o.internalVisible || !o.touchable)
                    {
                        why = name + " is " + (o.internalVisible ? "not touchable" : "hidden");
                        return null;
                    }
                }
                why = null;
                return obj;
            }
            why = "no " + name + " on the shown windows";
            return null;
        }

        static IEnumerable<GObject> Descendants(GComponent com)
        {
            foreach (GObject child in com.children.ToList())
            {
                yield return child;
                if (child is GComponent c && !(child is GList))
                {
                    foreach (GObject o in Descendants(c))
                    {
                        yield return o;
                    }
                }
            }
        }
    }
}
