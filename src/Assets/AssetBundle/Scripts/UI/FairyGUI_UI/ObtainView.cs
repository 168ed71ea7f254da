/*
 * Shows a red-packet reward of MyGameInfo.currHongbao. OnShown adds the amount to Golds at once
 * and animates the counters through Refresh. It then shows either a direct Get and Close layout,
 * or a Double button with a three-second countdown before Close appears. Double plays a rewarded
 * ad chosen by currHongbaoType and credits the amount again. Get and Close both push the amount,
 * scaled by 10000, through WeChatContral. Close then routes to BoxView or WinView.
 */
using FUIFramework;
using FairyGUI;
using UnityEngine;
using DG.Tweening;

public class ObtainView : UiBase
{
    /// <summary>
    /// Set from currHongbao in OnShown and doubled after a successful ad. Get and Close report this
    /// value.
    /// </summary>
    float golds;
    bool isDouble = false;
    public override string WinName
    {
        get { return "ObtainView"; }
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
        UiObjs["btnClose"].asButton.onClick.Add(OnClose);
        UiObjs["btnDouble"].asButton.onClick.Add(OnDouble);
        UiObjs["btnGet"].asButton.onClick.Add(OnGet);
        var graph = UiObjs["holder"].asGraph;
        var wrapper = new GoWrapper(MyGameManager.Instance.pool.Spawn("effect_hongbaog2j", Vector3.zero, Quaternion.identity).gameObject);
        graph.SetNativeObject(wrapper);
    }
    void OnGet(EventContext context)
    {
        // The cast truncates the scaled amount, so 1.25 becomes 12500. The result callback is
        // empty.
        WeChatContral.Instance.PushCoins((int)(golds * 10000), MyGameInfo.Instance.playerLevel, (bool b) =>
        {
           
        });
        UiManager.Instance.ShowWind("WithdrawView");
        DoHideAnimation();
    }
    void OnDouble(EventContext context)
    {
        var str = "";
        // Maps reward types 1, 2 and 4 to ad keys. Any other type leaves str empty, and no ad
        // plays.
        if (MyGameInfo.Instance.currHongbaoType==1)
        {
          str = "level_up_hb_double_video";

        }
        //签到红包
        if (MyGameInfo.Instance.currHongbaoType == 2)
        {
            str = "qd_double_video";
        }
        //消除红包
        if (MyGameInfo.Instance.currHongbaoType == 4)
        {
            str = "eliminate_hb_double_video";
        }
        if (str.Length>0)
        {

        
        AdControl.Instance.ShowRwAd(str, () => {    // 设置视频播放后 action  
            // Golds gets the pre-doubling amount before the field doubles. For example, with 0.5,
            // Golds rises by another 0.5 (1.0 in total with OnShown) and golds becomes 1.0, so
            // Refresh counts up from the balance before the reward.
            MyGameInfo.Instance.Golds+= golds;
            golds += golds;
            UiObjs["btnDouble"].asButton.visible = false;
            UiObjs["btnGet"].asButton.visible = true;
            isDouble = true;
            MyGameInfo.Instance.haveVideoing = true;
            Refresh();
        }, null, null);

        }

    }
    void OnClose()
    {
        // Three or more keys open BoxView. Otherwise WinView opens only for a win, and only when
        // BoxView is not already open.
        if (MyGameInfo.Instance.keys >= 3)
        {
            UiManager.Instance.ShowWind("BoxView");
        }
        else
        {
            if (MyGameInfo.Instance.isWining)
            {
                if (!UiManager.Instance.IsOpenWindow("BoxView"))
                {
                    UiManager.Instance.ShowWind("WinView");
                }
              
            }
            
        }
        WeChatContral.Instance.PushCoins((int)(golds * 10000), MyGameInfo.Instance.playerLevel, (bool b) =>
        {
        });
        DoHideAnimation();
    }
    #endregion
    #region show UI

    protected override void OnShown()
    {
        base.OnShown();
        golds = MyGameInfo.Instance.currHongbao;
        UiObjs["btnClose"].asButton.visible = false;
        // The first level, type 3 or an unclaimed new packet get the direct layout and mark
        // haveNewHongbao as 1. All other cases get Double, the countdown and OnOpenHongbao.
        if (MyGameInfo.Instance.playerLevel+1==1 || MyGameInfo.Instance.currHongbaoType==3 || MyGameInfo.Instance.haveNewHongbao==0)
        {
            UiObjs["btnDouble"].asButton.visible = false;
            UiObjs["btnGet"].asButton.visible = true;
            UiObjs["btnClose"].asButton.visible = true;
            UiObjs["txtTime"].asTextField.text = "";
            MyGameInfo.Instance.haveNewHongbao = 1;

        }
        else
        {
            UiObjs["btnDouble"].asButton.visible = true;
            UiObjs["btnGet"].asButton.visible = false;
            CountDown();
            MyGameManager.Instance.OnOpenHongbao();
        }
        UiObjs["n5"].asTextField.visible = false;
        
        AudioController.Play("hongbao");
        // Credited on every show, whether or not the player later doubles.
        MyGameInfo.Instance.Golds += golds;
        Refresh();
        if (MyGameInfo.Instance.haveNewHongbao == 0)
        {
            MyGameInfo.Instance.haveNewHongbao = 1;
        }

    }
    void CountDown()
    {

        // Tweens the integer from 3 to 0 over 3 seconds on a linear ease, so txtTime steps down to
        // 0. On completion the text is cleared and Close appears.
        int seconds = 3;
        DOTween.To(() => seconds, (x) => seconds = x, 0, 3).SetEase(Ease.Linear).OnUpdate(() => {
            UiObjs["txtTime"].text = seconds.ToString();
            

        }).OnComplete(()=> {
            UiObjs["txtTime"].text = "";
            UiObjs["btnClose"].asButton.visible = true;
        });
    }
    void Refresh()
    {
      
            // Amounts of 1 or more use groupBig, and smaller ones use groupMin. Both animate for
            // 0.5 s: received counts 0 to golds, and balance counts from Golds − golds to Golds.
            // For example, Golds 5.20 and golds 1.20 count 4.00 to 5.20.
            if (golds >= 1)
            {
                UiObjs["groupBig"].asGroup.visible = true;
                UiObjs["groupMin"].asGroup.visible = false;
                float shownGet = 0;
                DOTween.To(() => shownGet, (x) => shownGet = x, golds, 0.5f).OnUpdate(() =>
                {
                    UiObjs["txtGet"].asTextField.text = shownGet.ToString("F2") + "元已存入";
                });
                float shownGolds = MyGameInfo.Instance.Golds - golds;
                DOTween.To(() => shownGolds, (x) => shownGolds = x, MyGameInfo.Instance.Golds, 0.5f).OnUpdate(() =>
                {
                    UiObjs["txtHaveGold"].asTextField.text = shownGolds.ToString("F2") + "元";
                });
            }
            else
            {
                UiObjs["groupBig"].asGroup.visible = false;
                UiObjs["groupMin"].asGroup.visible = true;
                float shownGet = 0;
                DOTween.To(() => shownGet, (x) => shownGet = x, golds, 0.5f).OnUpdate(() =>
                {
                    UiObjs["txtGet2"].asTextField.text = shownGet.ToString("F2") + "元已存入";
                });
                float shownGolds = MyGameInfo.Instance.Golds - golds;
                DOTween.To(() => shownGolds, (x) => shownGolds = x, MyGameInfo.Instance.Golds, 0.5f).OnUpdate(() =>
                {
                    UiObjs["txtHaveGold2"].asTextField.text = shownGolds.ToString("F2") + "元";
                });
            }
        
    }
    #endregion
    #region hide UI
    protected override void OnHide() {
        base.OnHide();
        // Cleared so the next show starts from the undoubled state.
        isDouble = false;

    }
    #endregion
}
