/*
 * Ends a level with a win screen showing earned stars, then sends the player to the next level or
 * home. OnShown lights the stars, shows a message ad, clears isWining and blocks both buttons for
 * one second. Each exit may show an interstitial, resets haveVideoing and hands off before hiding.
 */
using UnityEngine;

using FUIFramework;
using FairyGUI;
using EasyExcelGenerated;
using DG.Tweening;

public class WinView : UiBase
{
    public override string WinName { get { return "WinView"; } }
    public override string PanelName { get { return "MainPanel"; } }

    protected override void OnInit()
    {
        base.OnInit();
        ((GButton)UiObjs["btnHome"]).onClick.Add(OnHome);
        ((GButton)UiObjs["btnNext"]).onClick.Add(OnNext);
    }

    private void OnNext(EventContext context)
    {
        // OpenHongbaoView sets haveVideoing after a rewarded video, and this skips the
        // interstitial. The flag is cleared either way for the next level.
        if (!MyGameInfo.Instance.haveVideoing)
        {
            if (MyGameManager.Instance.HaveWinIntAd(MyGameInfo.Instance.currLevel))
            {
                AdControl.Instance.ShowIntAd("level_up");
            }
        }
        MyGameInfo.Instance.haveVideoing = false;
        MyGameManager.Instance.NextLevel();
        DoHideAnimation();
    }
    /// <summary>
    /// Every hide path also removes the message ad shown in OnShown.
    /// </summary>
    protected override void DoHideAnimation()
    {
        base.DoHideAnimation();
        HideAD();
    }
    private void OnHome(EventContext context)
    {
        if (MyGameManager.Instance.HaveRefreshIntAd(MyGameInfo.Instance.currLevel))
        {
            AdControl.Instance.ShowIntAd("home");
        }
        MyGameInfo.Instance.haveVideoing = false;
        UiManager.Instance.ShowWind("MainView");
        DoHideAnimation();
    }
  
    protected override void OnShown()
    {
        base.OnShown();
        SetStars(MyGameManager.Instance.currStars);
        ShowAD();
        MyGameInfo.Instance.isWining = false;
        SetClick(false);
        int i = 0;
        DOTween.To(() => i, x => i = x, 1, 1).OnComplete(delegate {

            SetClick(true);
        }) ;

    }
    private void SetClick(bool b)
    {
        ((GButton)UiObjs["btnHome"]).touchable = b;
        ((GButton)UiObjs["btnNext"]).touchable = b;
    }
    private void Instance_OnWinMsg()
    {
        ShowAD();
    }
    /// <summary>
    /// Shows stars 1 to n of three and hides the rest; for example, n 2 shows only star1 and star2.
    /// </summary>
    private void SetStars(int n)
    {
        for(int i = 1;i< 4; i++)
        {
            if(i <= n)
            {
                ((GImage)UiObjs["star" + i]).visible = true;
            }
            else
            {
                ((GImage)UiObjs["star" + i]).visible = false;
            }
        }
    }
    private void ShowAD()
    {
        AdControl.Instance.ShowMessageAd("msg");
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
