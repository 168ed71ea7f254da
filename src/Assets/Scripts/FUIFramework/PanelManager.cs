/*
 * Switches between panels. It removes the previous panel's package when that panel's IsUnLoad is
 * true. It then creates the new panel from its type name through reflection, adds each path in its
 * AssetsGroup, and shows its first window through UiManager.
 */
using System;
using FairyGUI;
using Util;

namespace FUIFramework
{
    /// <summary>
    /// 面板管理：按类名创建面板，加载它的包，显示第一个界面
    /// </summary>
    public class PanelManager : Singleton<PanelManager>
    {
        private PanelBase currPanel;

        public void GoToPanel(string name)
        {
            if (currPanel != null && currPanel.IsUnLoad)
            {
                UIPackage.RemovePackage(currPanel.PackageName);
            }
            // The name must be a full type name in this assembly; otherwise GetType returns null
            // and CreateInstance throws.
            currPanel = (PanelBase)Activator.CreateInstance(GetType().Assembly.GetType(name));
            foreach (string path in currPanel.AssetsGroup)
            {
                UIPackage.AddPackage(path);
            }
            UiManager.Instance.ShowWind(currPanel.FirstWinName);
        }
    }
}
