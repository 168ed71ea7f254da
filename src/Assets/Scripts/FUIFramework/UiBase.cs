/*
 * Base window built in OnInit from the component WinName in package PanelName. It then indexes the
 * content pane's direct children and controllers by name, plus the transitions named in
 * TionNameArray, so subclasses reach their parts through the three dictionaries.
 */
using System.Collections.Generic;
using FairyGUI;

namespace FUIFramework
{
    /// <summary>
    /// 界面基类：OnInit 时从包里创建内容面板，并按名字收集子对象、控制器和动效
    /// </summary>
    public abstract class UiBase : Window
    {
        public abstract string WinName { get; }
        public abstract string PanelName { get; }

        /// <summary>
        /// Subclasses override this to list the transition names that OnInit looks up; the default
        /// empty array collects none.
        /// </summary>
        public virtual string[] TionNameArray
        {
            get { return new string[0]; }
        }

        public Dictionary<string, GObject> UiObjs { get; } = new Dictionary<string, GObject>();
        public Dictionary<string, Controller> UiCtrls { get; } = new Dictionary<string, Controller>();
        public Dictionary<string, Transition> UiTions { get; } = new Dictionary<string, Transition>();

        protected override void OnInit()
        {
            contentPane = UIPackage.CreateObject(PanelName, WinName).asCom;
            for (int i = 0; i < contentPane.numChildren; i++)
            {
                GObject child = contentPane.GetChildAt(i);
                // Only direct children are indexed, and a later child with a repeated name
                // replaces the earlier entry.
                UiObjs[child.name] = child;
            }
            foreach (Controller controller in contentPane.Controllers)
            {
                UiCtrls[controller.name] = controller;
            }
            foreach (string tion in TionNameArray)
            {
                UiTions[tion] = contentPane.GetTransition(tion);
            }
        }
    }
}
