/*
 * Keeps one window instance per type name. ShowWind creates the window by reflection the first
 * time and reuses it after that, and IsOpenWindow checks only cached windows. DeleteAllWindows
 * hides every cached window and forgets them, so the next ShowWind builds fresh instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Util;

namespace FUIFramework
{
    /// <summary>
    /// 界面管理：按类名创建界面（第一次用到时）并显示
    /// </summary>
    public class UiManager : Singleton<UiManager>
    {
        private readonly Dictionary<string, UiBase> windows = new Dictionary<string, UiBase>();

        public void ShowWind(string name)
        {
            if (!windows.TryGetValue(name, out UiBase win))
            {
                win = (UiBase)Activator.CreateInstance(GetType().Assembly.GetType(name));
                windows[name] = win;
            }
            win.Show();
        }

        public bool IsOpenWindow(string name)
        {
            return windows.TryGetValue(name, out UiBase win) && win.isShowing;
        }

        public void DeleteAllWindows()
        {
            foreach (UiBase win in windows.Values.ToList())
            {
                win.Hide();
            }
            windows.Clear();
        }
    }
}
