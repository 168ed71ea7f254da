/*
 * Each time the window is shown, it animates the loading bar to 100 over one second, then opens
 * MainView and hides itself.
 */
using FUIFramework;
using FairyGUI;
using UnityEngine;
using DG.Tweening;

public class LoadingView : UiBase
{
    public override string WinName
    {
        get { return "LoadingView"; }
    }

    public override string PanelName
    {
        get
        {
            return "MainPanel";
        }
    }

    protected override void OnInit()
    {
        base.OnInit();
        UiObjs["proLoading"].asProgress.value = 0;

    }
    #region show UI

    protected override void OnShown()
    {
        base.OnShown();
        // The completion callback opens MainView before hiding, so the next window is already
        // requested.
        UiObjs["proLoading"].asProgress.TweenValue(100, 1f).OnComplete(()=> {
            UiManager.Instance.ShowWind("MainView");
            DoHideAnimation();
        });
    }

    #endregion

    protected override void OnHide() {
        base.OnHide();
    }
}
