/*
 * Shows the level-failure screen, offering a revive through a rewarded ad or a restart after an
 * interstitial ad. On each showing, the restart button stays hidden for three seconds, a message
 * ad appears and the banner is hidden. The message ad is removed again when the view hides.
 */
using DG.Tweening;
using FairyGUI;
using FUIFramework;
using Util;

public class FailView : UiBase
{
    private bool isDouble;

    public override string WinName
    {
        get { return "FailView"; }
    }

    public override string PanelName
    {
        get { return "MainPanel"; }
    }

    protected override void OnInit()
    {
        base.OnInit();
        UiObjs["btnResurrection"].asButton.onClick.Add(OnResurrection);
        UiObjs["btnRestart"].asButton.onClick.Add(OnRestart);
    }

    private void OnRestart(EventContext context)
    {
        AdControl.Instance.ShowIntAd("level_fail");

        MyGameManager.Instance.ReStart();

        DoHideAnimation();
    }

    private void OnResurrection(EventContext context)
    {
        // Revive and close run only inside the callback given to the rewarded ad.
        AdControl.Instance.ShowRwAd("level_fail_video"
            , () =>
            {
                MyGameManager.Instance.Resurrection();
                DoHideAnimation();
            });
    }


    protected override void OnShown()
    {
        base.OnShown();

        UiObjs["btnRestart"].asButton.visible = false;

        int index = 0;
        // Tweens a local int from 0 to 1 over 3 seconds as a timer, so restart reappears after
        // that delay.
        DOTween.To(() => { return index; },
            (x) => { index = x; },
            1,
            3).OnComplete(() => { UiObjs["btnRestart"].asButton.visible = true; });


        ShowAD();
    }

    private void ShowAD()
    {
        AdControl.Instance.ShowMessageAd("msg", 0, 0);
        AdControl.Instance.HideBanner();
    }

    private void HideAD()
    {
        AdControl.Instance.HideMessageAd();
    }

    protected override void OnHide()
    {
        base.OnHide();
        HideAD();
    }
}
