/*
 * Minimal window bound to ExampleView in the MainPanel package with one transition named t0; each
 * override only calls its base.
 */
using FairyGUI;
using FUIFramework;
using UnityEngine;

public class ExampleView : UiBase
{
    public override string WinName => "ExampleView";

    public override string PanelName => "MainPanel";

    public override string[] TionNameArray => new string[] { "t0" };

    protected override void OnInit()
    {
        base.OnInit();
    }

    protected override void OnShown()
    {
        base.OnShown();
    }

    protected override void OnHide()
    {
        base.OnHide();
    }

}
