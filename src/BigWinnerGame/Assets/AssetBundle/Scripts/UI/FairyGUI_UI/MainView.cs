using System;
using FUIFramework;
using Util;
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
        UiObjs["btnWthdraw"].asButton.onClick.Add(OnWthdraw);
        UiObjs["btnStart"].asButton.onClick.Add(OnStart);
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

        Singleton<MyGameManager>.Instance.HindBG();
        if (Singleton<MyGameInfo>.Instance.isChannel)
        {
            UiObjs["btnLevel"].asButton.onClick.Add(OnLevel);
            UiObjs["btnLevel"].asButton.touchable = true;
        }
        
    }
    private void OnSigin(EventContext context)
    {
        Singleton<UiManager>.Instance.ShowWind("SignInView");
        Singleton<AdControl>.Instance.SendEvent("sign_u", Singleton<MyGameInfo>.Instance.currLevel.ToString());
        if (!Singleton<MyGameInfo>.Instance.IsClick(11111))
        {
            Singleton<AdControl>.Instance.SendEvent("sign_p", Singleton<MyGameInfo>.Instance.currLevel.ToString());
        }
      
    }
    private void OnTurntable(EventContext context)
    {
        Singleton<UiManager>.Instance.ShowWind("TurntableView");
        Singleton<AdControl>.Instance.SendEvent("drawp", Singleton<MyGameInfo>.Instance.currLevel.ToString());
        if (!Singleton<MyGameInfo>.Instance.IsClick(22222))
        {
            Singleton<AdControl>.Instance.SendEvent("drawu", Singleton<MyGameInfo>.Instance.currLevel.ToString());
        }
    }
    private void OnWthdraw(EventContext context)
    {
        Singleton<UiManager>.Instance.ShowWind("WithdrawView");
        Singleton<AdControl>.Instance.SendEvent("task_clicku", Singleton<MyGameInfo>.Instance.currLevel.ToString());
        if (!Singleton<MyGameInfo>.Instance.IsClick(33333))
        {
            Singleton<AdControl>.Instance.SendEvent("task_clickp", Singleton<MyGameInfo>.Instance.currLevel.ToString());
        }
        
    }
    void OnStart()
    {
        Singleton<MyGameManager>.Instance.StartGame();
        DoHideAnimation();
    }
    void OnLevel(EventContext context)
    {
        Singleton<UiManager>.Instance.ShowWind("LevelsView");
        DoHideAnimation();
    }
    #endregion
    #region show UI

    protected override void OnShown()
    {
        base.OnShown();
        if (Singleton<MyGameInfo>.Instance.isChannel)
        {
            UiObjs["txtGolds"].asTextField.text = "";
        }
        else
        {
            UiObjs["txtGolds"].asTextField.text = Singleton<MyGameInfo>.Instance.Golds.ToString("f2")+"元";
        }

        Singleton<MyGameInfo>.Instance.UpdataGolds+= Instance_UpdataGolds;
        UiObjs["txtLevel"].asTextField.text = (Singleton<MyGameInfo>.Instance.playerLevel+1).ToString();

        Singleton<MyGameInfo>.Instance.LoginData = (Singleton<MyGameInfo>.Instance.today).ToString();

        Singleton<MyGameInfo>.Instance.UpdataHint += Instance_UpdataHint;
        UiObjs["imgHint1"].asImage.visible = !Singleton<MyGameInfo>.Instance.IsOneDay(Singleton<MyGameInfo>.Instance.today, Convert.ToDateTime(Singleton<MyGameInfo>.Instance.SignData));
        if (Singleton<MyGameInfo>.Instance.LuckyTimes<10)
        {
            UiObjs["imgHint2"].asImage.visible = true;
        }
        else
        {
            UiObjs["imgHint2"].asImage.visible = false;
        }
        if (Singleton<MyGameInfo>.Instance.playerLevel+1==1)
        {
            OnStart();
        }

        if (Singleton<MyGameInfo>.Instance.grade>= 8)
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
        if (!Singleton<MyGameInfo>.Instance.IsOneDay(Singleton<MyGameInfo>.Instance.today, Convert.ToDateTime(Singleton<MyGameInfo>.Instance.SignData)))
        {
            if (Singleton<MyGameInfo>.Instance.playerLevel + 1 != 1)
            {
                Singleton<UiManager>.Instance.ShowWind("SignInView");
            }
            //第二关弹签到
            if (Singleton<MyGameInfo>.Instance.playerLevel + 1 == 2)
            {
                Singleton<UiManager>.Instance.ShowWind("SignInView");
            }

        }
        if (Singleton<MyGameInfo>.Instance.playerLevel!= 0 && Singleton<MyGameInfo>.Instance.haveNewHongbao==0)
        {
            Singleton<UiManager>.Instance.ShowWind("OpenHongbaoView");
        }

    }

    private void Instance_UpdataHint()
    {
        if (Singleton<MyGameInfo>.Instance.LuckyTimes < 10)
        {
            UiObjs["imgHint2"].asImage.visible = true;
        }
        else
        {
            UiObjs["imgHint2"].asImage.visible = false;
        }
        UiObjs["imgHint1"].asImage.visible= !Singleton<MyGameInfo>.Instance.IsOneDay(Singleton<MyGameInfo>.Instance.today, Convert.ToDateTime(Singleton<MyGameInfo>.Instance.SignData));
    }

    private void Instance_UpdataGolds()
    {
        UiObjs["txtGolds"].asTextField.text = Singleton<MyGameInfo>.Instance.Golds.ToString("f2") + "元";
    }
    #endregion
    protected override void OnHide() {
        base.OnHide();
        Singleton<MyGameInfo>.Instance.UpdataGolds -= Instance_UpdataGolds;
        Singleton<MyGameInfo>.Instance.UpdataHint -= Instance_UpdataHint;
    }
}
