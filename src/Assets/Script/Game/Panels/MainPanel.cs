/*
 * Declares the MainPanel UI package with its FGUI asset group, opens LoadingView first and keeps
 * the package loaded.
 */
using FUIFramework;
using UnityEngine;

public class MainPanel : PanelBase
{
    public override string FirstWinName => "LoadingView";

    public override bool IsUnLoad => false;

    public override string PackageName => "MainPanel";

    public override string[] AssetsGroup => new string[] { "FGUI/MainPanel" };
}
