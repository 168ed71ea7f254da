/*
 * Shows a red-packet popup with two layouts, chosen by whether the player qualifies for the
 * new-player packet (playerLevel 1 or haveNewHongbao 0). OnShown picks the layout; on the normal
 * path it starts a 3-second countdown that reveals the close button. Opening either grants a fixed
 * amount at once or puts the reward behind a rewarded video chosen by currHongbaoType. Both paths
 * pass the amount to ObtainView through MyGameInfo.currHongbao.
 */
using UnityEngine;

using FUIFramework;
using FairyGUI;
using EasyExcelGenerated;
using DG.Tweening;

public class OpenHongbaoView : UiBase
{
    public override string WinName { get { return "OpenHongbaoView"; } }
    public override string PanelName { get { return "MainPanel"; } }

    protected override void OnInit()
    {
        base.OnInit();

        ((GButton)UiObjs["btnOpen"]).onClick.Add(OnOpen);
        ((GButton)UiObjs["btnClose"]).onClick.Add(OnClose);

        var holderImage = (GGraph)UiObjs["holder"];
        // The pooled effect is hosted in the holder graph through a GoWrapper so it renders inside
        // the FairyGUI layer.
        var go = MyGameManager.Instance.pool.Spawn("effect_hongbao", Vector3.zero, Quaternion.identity) ;
        var wrapper = new GoWrapper(go.gameObject);
        holderImage.SetNativeObject(wrapper);
        

    }
    private void OnClose(EventContext context)
    {
        // The interstitial check runs first. Three or more keys then take priority over the win
        // screen, and if neither applies only this popup closes.
        if (MyGameManager.Instance.HaveWinIntAd(MyGameInfo.Instance.currLevel))
        {
            AdControl.Instance.ShowIntAd("level_win");
        }
        if (MyGameInfo.Instance.keys >= 3)
        {
            UiManager.Instance.ShowWind("BoxView");
        }
        else if (MyGameInfo.Instance.isWining)
        {
            UiManager.Instance.ShowWind("WinView");

        }
        DoHideAnimation();
    }
    private void OnOpen(EventContext context)
    {
        // This is the same test as OnShown, so the button acts on the layout the player sees. The
        // new-player packet pays a fixed 66.66 with no ad.
        if(MyGameInfo.Instance.playerLevel == 1 || MyGameInfo.Instance.haveNewHongbao == 0)
        {
            MyGameInfo.Instance.currHongbao = 66.66f;
            UiManager.Instance.ShowWind("ObtainView");
            DoHideAnimation();
            return;
        }
        string s = "";
        if (MyGameInfo.Instance.currHongbaoType == 1)
        {
            s = "level_up_hb_video";
        }
        if (MyGameInfo.Instance.currHongbaoType == 4)
        {
            s = "eliminate_hb_video";
        }
        // Only packet types 1 and 4 map to an ad placement. For any other type s stays empty and
        // tapping does nothing.
        if(s.Length > 0)
        {
            AdControl.Instance.ShowRwAd(s, delegate
            {
                MyGameInfo.Instance.currHongbao = MyGameInfo.Instance.GetHongbao();
                UiManager.Instance.ShowWind("ObtainView");
                // This is set only after a video reward, and WinView.OnNext reads it to skip its
                // interstitial.
                MyGameInfo.Instance.haveVideoing = true;
                DoHideAnimation();
            });
        }
         
       
    }
    protected override void OnShown()
    {
        base.OnShown();
        if (MyGameInfo.Instance.playerLevel == 1 || MyGameInfo.Instance.haveNewHongbao == 0)
        {
            ((GGroup)UiObjs["groupNew"]).visible = true;
            ((GGroup)UiObjs["groupOther"]).visible = false;
            ((GButton)UiObjs["btnClose"]).visible = false;
            UiObjs["txtTime"].text = "";
            ((GTextField)UiObjs["txtGap"]).visible = false;
        }
        else
        {
            ((GGroup)UiObjs["groupNew"]).visible = false;
            ((GGroup)UiObjs["groupOther"]).visible = true;
            ((GButton)UiObjs["btnClose"]).visible = false;
            ((GTextField)UiObjs["txtGap"]).visible = true;
            CountDown();
            if(MyGameInfo.Instance.currHongbaoType == 4)
            {
                ((GTextField)UiObjs["n9"]).text = "消除红包";
            }
            else
            {
                ((GTextField)UiObjs["n9"]).text = "过关红包";
            }
        }
        ((GTextField)UiObjs["txtGap"]).visible = false;

    }
    /// <summary>
    /// Tweens an int from 3 to 0 over 3 seconds linearly, writing each value to txtTime. On
    /// completion it clears the label and only then shows btnClose, which OnShown hid.
    /// </summary>
    private void CountDown()
    {
        int seconds = 3;
        DOTween.To(() => seconds, x => seconds = x, 0, 3).SetEase(Ease.Linear).OnUpdate(() =>
        {
            UiObjs["txtTime"].text = seconds.ToString();

        }).OnComplete(() =>
        {
            UiObjs["txtTime"].text = "";
            ((GButton)UiObjs["btnClose"]).visible = true;
        });
        
    }

    protected override void OnHide()
    {
        base.OnHide();
    }
}
