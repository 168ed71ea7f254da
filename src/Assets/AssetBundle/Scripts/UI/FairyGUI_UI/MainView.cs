/*
 * Runs the main menu. OnInit wires buttons that open the sign-in, turntable, withdraw and (for
 * channel builds) level windows, sends analytics events through AdControl, and sets audio toggles.
 * OnShown fills the gold and level texts, sets the hint images and subscribes to MyGameInfo's
 * UpdataGolds and UpdataHint events, which OnHide removes again. From OnShown it may start the
 * game at once, or open SignInView or OpenHongbaoView. When grade is 8 or more, the reward
 * controls are hidden and those pop-ups are skipped.
 */
using System;
using FUIFramework;
using FairyGUI;
using UnityEngine;
using DG.Tweening;

public class MainView : UiBase
{
    public override string WinName
    {
        get { return "MainView"; }
    }
    public override string PanelName
    {
        get
        {
            return "MainPanel";
        }
    }

    #region init
    protected override void OnInit()
    {
        base.OnInit();

        UiObjs["btnSign"].asButton.onClick.Add(OnSigin);
        UiObjs["btnTurntable"].asButton.onClick.Add(OnTurntable);
        UiObjs["btnWthdraw"].asButton.onClick.Add(OnWithdraw);
        UiObjs["btnStart"].asButton.onClick.Add(OnStart);
        // The music toggles also set GRoot soundVolume, so FairyGUI's own UI sounds follow them.
        // The sound toggles below change only the "BGM" category.
        UiObjs["btnOpenMusic"].asButton.onClick.Add(()=> {
            AudioController.SetCategoryVolume("Music", 1 );
            GRoot.inst.soundVolume = 1;
        });
        UiObjs["btnCloseMusic"].asButton.onClick.Add(() => {
            AudioController.SetCategoryVolume("Music", 0);
            GRoot.inst.soundVolume = 0;
        });
        UiObjs["btnOpenSound"].asButton.onClick.Add(() => {
            AudioController.SetCategoryVolume("BGM", 1);
        });
        UiObjs["btnCloseSound"].asButton.onClick.Add(() => {
            AudioController.SetCategoryVolume("BGM", 0);
        });
        UiCtrls["c1"].selectedIndex = 1;

        MyGameManager.Instance.HideBG();
        // The btnLevel click handler is registered only for channel builds, and it is made
        // touchable only there.
        if (MyGameInfo.Instance.isChannel)
        {
            UiObjs["btnLevel"].asButton.onClick.Add(OnLevel);
            UiObjs["btnLevel"].asButton.touchable = true;
        }
        
    }
    private void OnSigin(EventContext context)
    {
        UiManager.Instance.ShowWind("SignInView");
        AdControl.Instance.SendEvent("sign_u", MyGameInfo.Instance.currLevel.ToString());
        // The second event is sent only when IsClick returns false for this key. The turntable and
        // withdraw handlers follow the same pattern with their own keys.
        if (!MyGameInfo.Instance.IsClick(11111))
        {
            AdControl.Instance.SendEvent("sign_p", MyGameInfo.Instance.currLevel.ToString());
        }
      
    }
    private void OnTurntable(EventContext context)
    {
        UiManager.Instance.ShowWind("TurntableView");
        AdControl.Instance.SendEvent("drawp", MyGameInfo.Instance.currLevel.ToString());
        if (!MyGameInfo.Instance.IsClick(22222))
        {
            AdControl.Instance.SendEvent("drawu", MyGameInfo.Instance.currLevel.ToString());
        }
    }
    private void OnWithdraw(EventContext context)
    {
        UiManager.Instance.ShowWind("WithdrawView");
        AdControl.Instance.SendEvent("task_clicku", MyGameInfo.Instance.currLevel.ToString());
        if (!MyGameInfo.Instance.IsClick(33333))
        {
            AdControl.Instance.SendEvent("task_clickp", MyGameInfo.Instance.currLevel.ToString());
        }
        
    }
    /// <summary>
    /// Takes no EventContext, because FairyGUI's onClick accepts parameterless callbacks too.
    /// OnShown also calls it directly on the first level.
    /// </summary>
    void OnStart()
    {
        MyGameManager.Instance.StartGame();
        DoHideAnimation();
    }
    void OnLevel(EventContext context)
    {
        UiManager.Instance.ShowWind("LevelsView");
        DoHideAnimation();
    }
    #endregion
    #region show UI

    protected override void OnShown()
    {
        base.OnShown();
        if (MyGameInfo.Instance.isChannel)
        {
            // Channel builds show no gold. Otherwise the amount has two decimals and the 元 suffix,
            // so 3.5 shows "3.50元".
            UiObjs["txtGolds"].asTextField.text = "";
        }
        else
        {
            UiObjs["txtGolds"].asTextField.text = MyGameInfo.Instance.Golds.ToString("f2")+"元";
        }

        // Subscribed on every show and removed in OnHide, so show and hide must stay paired to
        // avoid duplicate handlers.
        MyGameInfo.Instance.UpdataGolds+= Instance_UpdataGolds;
        // playerLevel is zero-based, so 0 is displayed as "1".
        UiObjs["txtLevel"].asTextField.text = (MyGameInfo.Instance.playerLevel+1).ToString();

        MyGameInfo.Instance.LoginData = MyGameInfo.Instance.today.ToString();

        MyGameInfo.Instance.UpdataHint += Instance_UpdataHint;
        // The hint shows when SignData is not the same day as today. Convert.ToDateTime throws if
        // SignData is a non-date string.
        UiObjs["imgHint1"].asImage.visible = !MyGameInfo.Instance.IsOneDay(MyGameInfo.Instance.today, Convert.ToDateTime(MyGameInfo.Instance.SignData));
        // The hint shows while LuckyTimes is 0 to 9.
        if (MyGameInfo.Instance.LuckyTimes<10)
        {
            UiObjs["imgHint2"].asImage.visible = true;
        }
        else
        {
            UiObjs["imgHint2"].asImage.visible = false;
        }
        // On the first level (playerLevel 0), the game starts and this window hides at once. The
        // rest of OnShown still runs.
        if (MyGameInfo.Instance.playerLevel+1==1)
        {
            OnStart();
        }

        // Hides the reward controls and returns early, skipping the sign-in and red-packet pop-ups
        // below.
        if (MyGameInfo.Instance.grade>= 8)
        {
            UiObjs["btnSign"].asButton.visible = false;
            UiObjs["btnTurntable"].asButton.visible = false;
            UiObjs["btnWthdraw"].asButton.visible = false;

            UiObjs["imgHint1"].asImage.visible = false;
            UiObjs["imgHint2"].asImage.visible = false;
            UiObjs["n14"].asTextField.text = "";
            UiObjs["n10"].asImage.visible = false;
            UiObjs["loderHead"].asLoader.visible = false;
            UiObjs["txtGolds"].asTextField.text = "";
            return;
        }
        // The sign-in window opens only when the player has not signed today and is past level 1.
        if (!MyGameInfo.Instance.IsOneDay(MyGameInfo.Instance.today, Convert.ToDateTime(MyGameInfo.Instance.SignData)))
        {
            if (MyGameInfo.Instance.playerLevel + 1 != 1)
            {
                UiManager.Instance.ShowWind("SignInView");
            }
            //第二关弹签到
            if (MyGameInfo.Instance.playerLevel + 1 == 2)
            {
                UiManager.Instance.ShowWind("SignInView");
            }

        }
        // Opens only after level 1 while haveNewHongbao is 0. ObtainView sets the flag to 1.
        if (MyGameInfo.Instance.playerLevel!= 0 && MyGameInfo.Instance.haveNewHongbao==0)
        {
            UiManager.Instance.ShowWind("OpenHongbaoView");
        }

    }

    /// <summary>
    /// Raised by MyGameInfo's UpdataHint event. It repeats the hint rules from OnShown.
    /// </summary>
    private void Instance_UpdataHint()
    {
        if (MyGameInfo.Instance.LuckyTimes < 10)
        {
            UiObjs["imgHint2"].asImage.visible = true;
        }
        else
        {
            UiObjs["imgHint2"].asImage.visible = false;
        }
        UiObjs["imgHint1"].asImage.visible= !MyGameInfo.Instance.IsOneDay(MyGameInfo.Instance.today, Convert.ToDateTime(MyGameInfo.Instance.SignData));
    }

    /// <summary>
    /// Uses the same format as OnShown but has no isChannel check.
    /// </summary>
    private void Instance_UpdataGolds()
    {
        UiObjs["txtGolds"].asTextField.text = MyGameInfo.Instance.Golds.ToString("f2") + "元";
    }
    #endregion
    protected override void OnHide() {
        base.OnHide();
        // Matches the subscriptions made in OnShown.
        MyGameInfo.Instance.UpdataGolds -= Instance_UpdataGolds;
        MyGameInfo.Instance.UpdataHint -= Instance_UpdataHint;
    }
}
