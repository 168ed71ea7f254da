/*
 * Describes a panel: its package name, the package paths to add, whether to unload on leaving, and
 * its first window.
 */
namespace FUIFramework
{
    /// <summary>
    /// 面板：一组界面所在的包，以及进入时显示的第一个界面
    /// </summary>
    public abstract class PanelBase
    {
        public abstract string FirstWinName { get; }
        public abstract bool IsUnLoad { get; }
        public abstract string PackageName { get; }
        public abstract string[] AssetsGroup { get; }
    }
}
