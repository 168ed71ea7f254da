/*
 * Quit confirmation window: tile touches are blocked while it shows; Yes quits the application, No
 * hides it at once and re-enables tile touches.
 */
using UnityEngine;
using FUIFramework;

public class ExitView : UiBase
{
    public override string WinName => "ExitView";

    public override string PanelName => "MainPanel";

    protected override void OnInit()
    {
        base.OnInit();
        UiObjs["btnYes"].asButton.onClick.Add(() => {
            Application.Quit();
        });
        UiObjs["btnNo"].asButton.onClick.Add(() => {
            Hind();
        });
    }

    protected override void OnShown()
    {
        base.OnShown();
        TileButton.CanTouch = false;
    }
    void Hind()
    {
        HideImmediately();
        TileButton.CanTouch = true;
    }
}
