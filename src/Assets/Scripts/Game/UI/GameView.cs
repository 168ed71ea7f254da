/*
 * Drives the in-game screen of a tile-matching level: it binds the screen's buttons, fills in
 * level, coin, piggy-bank and item counts when the screen is shown, and runs the countdown that
 * sets the star rating. MyGameManager and MyGameInfo events are subscribed in OnShown and
 * unsubscribed in OnHide, so the pair must stay balanced. The first tile click (ClickStart)
 * creates the countdown tween, and later clicks restart it with bonus time. The static
 * TileButton.CanTouch flag is the shared input gate that pause, resume and the tutorial steps all
 * toggle. Tutorial overlays appear at player levels 0, 4, 9 and 14, and HideGuide undoes them.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using System;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// 游戏main界面
/// </summary>
public class GameView : FUIFramework.UiBase
{
    public override string WinName
    {
        get { return "GameView"; }
    }
    public override string PanelName
    {
        get { return "MainPanel"; }
    }

    /// <summary>
    /// Names the UiBase transitions this view uses. "t0" is played in OnShown and
    /// Instance_UpdataPig when piggy-bank progress reaches 80, and stopped in OnPig.
    /// </summary>
    public override string[] TionNameArray
    {
        get
        {
            return new string[] {
                "t0"
                };
        }
    }

    /// <summary>
    /// Countdown tween created in Instance_ClickStart. While it is null, no level timer is running
    /// yet; OnRestart and OnHide null it so the next start click begins a fresh countdown with no
    /// bonus.
    /// </summary>
    private Tween tween;
    /// <summary>
    /// Seconds left in the level. It is shown on proTime and compared against levelTime fractions
    /// to pick the star count.
    /// </summary>
    private float currTime;
    /// <summary>
    /// Bonus seconds added to currTime each time a start click restarts a running countdown; copied
    /// from MyGameInfo.addTime in SetDate.
    /// </summary>
    private float addTime;
    /// <summary>
    /// Value currTime had when the current tween began; the tween's OnUpdate subtracts elapsed time
    /// from it.
    /// </summary>
    private float lastTime;
    /// <summary>
    /// Star count shown now (0 to 3). It lets the OnUpdate checks drop exactly one tier at a time.
    /// </summary>
    private int currStars;
    private GComponent hintLayer;
    private GComponent finger;
    /// <summary>
    /// Tiles returned by GetGuideTiles for the level-0 tutorial. Instance_OnClickTile indexes it
    /// with clickN 0 to 2, so it needs at least three entries.
    /// </summary>
    private List<TileButton> guideTiles;
    /// <summary>
    /// True while a tutorial overlay is active. Set in OnShown for tutorial levels and cleared by
    /// HideGuide or the first start click.
    /// </summary>
    private bool isGuide;
    /// <summary>
    /// Count of level-0 tutorial steps completed. It selects which guide tile the finger points at
    /// next.
    /// </summary>
    private int clickN;
    /// <summary>
    /// Sibling indices of the three item buttons, recorded in OnShown before a tutorial lifts a
    /// button to index 100, so HideGuide can put it back.
    /// </summary>
    private int backIndex;
    private int updateIndex;
    private int hintIndex;

    private GGraph holder1;
    private GGraph holder2;

    /// <summary>
    /// Wires every button handler once and puts two pooled particle effects into the holder graphs
    /// through GoWrapper, so the Unity objects render inside the FairyGUI layout.
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();

        UiObjs["btnPause"].asButton.onClick.Add(OnPause);
        UiObjs["btnPig"].asButton.onClick.Add(OnPig);
        UiObjs["btnBackOne"].asButton.onClick.Add(OnBackOne);
        UiObjs["btnHint"].asButton.onClick.Add(OnHint);
        UiObjs["btnUpdate"].asButton.onClick.Add(OnBtnUpdate);
        UiObjs["btnClose"].asButton.onClick.Add(OnGoOn);
        UiObjs["btnGoOn"].asButton.onClick.Add(OnGoOn);
        UiObjs["btnReStart"].asButton.onClick.Add(OnRestart);
        UiObjs["btnHome"].asButton.onClick.Add(OnHome);
        UiObjs["btnWithdraw"].asButton.onClick.Add(OnWithdraw);
        UiObjs["btnSign"].asButton.onClick.Add(OnSigin);
        UiObjs["btnTurntable"].asButton.onClick.Add(OnTurntable);

        holder1 = UiObjs["holder1"].asGraph;
        holder2 = UiObjs["holder2"].asGraph;

        Transform tran1 = MyGameManager.Instance.pool.Spawn("effect_jinzhu", Vector3.zero, Quaternion.identity);
        Transform tran2 = MyGameManager.Instance.pool.Spawn("effect_baoxiang", Vector3.zero, Quaternion.identity);
        GoWrapper wrapper1 = new GoWrapper(tran1.gameObject);
        GoWrapper wrapper2 = new GoWrapper(tran2.gameObject);
        holder1.SetNativeObject(wrapper1);
        holder2.SetNativeObject(wrapper2);
    }
    /// <summary>
    /// Pauses play, opens the sign-in window and sends analytics. The second event is sent only
    /// while IsClick(11111) returns false.
    /// </summary>
    private void OnSigin(EventContext context)
    {
        OnPause();
        FUIFramework.UiManager.Instance.ShowWind("SignInView");

        AdControl.Instance.SendEvent("sign_u", MyGameInfo.Instance.currLevel.ToString());
        if(!MyGameInfo.Instance.IsClick(11111))
        {
            AdControl.Instance.SendEvent("sign_p", MyGameInfo.Instance.currLevel.ToString());
        }


    }
    /// <summary>
    /// Same pattern as OnSigin for the turntable window: pause, open, send one event always and a
    /// second only while IsClick(22222) is false.
    /// </summary>
    private void OnTurntable(EventContext context)
    {
        OnPause();
        FUIFramework.UiManager.Instance.ShowWind("TurntableView");

        AdControl.Instance.SendEvent("drawp", MyGameInfo.Instance.currLevel.ToString());
        if (!MyGameInfo.Instance.IsClick(22222))
        {
            AdControl.Instance.SendEvent("drawu", MyGameInfo.Instance.currLevel.ToString());
        }
    }
    private void OnWithdraw(EventContext context)
    {
        OnPause();
        FUIFramework.UiManager.Instance.ShowWind("WithdrawView");
    }

    /// <summary>
    /// Leaving to the main menu may first show an interstitial, when HaveRefreshIntAd allows it for
    /// the current level. It then destroys the level, opens MainView and resets controller c1 to
    /// page 0 before the hide animation.
    /// </summary>
    private void OnHome(EventContext context)
    {
        if (MyGameManager.Instance.HaveRefreshIntAd(MyGameInfo.Instance.currLevel))
        {
            AdControl.Instance.ShowIntAd("home", null, null);
        }
        MyGameManager.Instance.DestoryLevel();
        FUIFramework.UiManager.Instance.ShowWind("MainView");
        UiCtrls["c1"].selectedIndex = 0;
        DoHideAnimation();
    }

    /// <summary>
    /// Restarts the level and resets the timer values with SetDate. The tween must be killed and
    /// nulled here, because Instance_ClickStart only adds bonus time when a tween exists; a stale
    /// tween would otherwise give the new run addTime.
    /// </summary>
    private void OnRestart(EventContext context)
    {
        MyGameManager.Instance.ReStart();
        SetDate();
        if (tween != null)
        {
            tween.Kill();
            tween = null;
        }
        UiCtrls["c1"].selectedIndex = 0;

        TileButton.CanTouch = true;
        AdControl.Instance.ShowIntAd("level_fail", null, null);
    }

    /// <summary>
    /// Used by both the close and continue buttons to undo OnPause: tile input is re-enabled and a
    /// paused countdown resumes where it stopped.
    /// </summary>
    private void OnGoOn(EventContext context)
    {
        TileButton.CanTouch = true;
        if (tween != null)
        {
            tween.Play();
        }
    }

    /// <summary>
    /// Refresh item. With stock it reshuffles the tiles and spends one whatever UpdateTiles does.
    /// With no stock it plays a rewarded ad whose callback grants one charge. For example,
    /// UpdateNum 1 goes to 0, the count text is blanked and the video badge is shown.
    /// </summary>
    private void OnBtnUpdate()
    {
        if (MyGameInfo.Instance.UpdateNum > 0)
        {
            MyGameManager.Instance.UpdateTiles();
            MyGameInfo.Instance.UpdateNum--;
            if (MyGameInfo.Instance.UpdateNum > 0)
            {
                UiObjs["txtUpdate"].asTextField.text = MyGameInfo.Instance.UpdateNum.ToString();
            }
            else
            {
                UiObjs["txtUpdate"].asTextField.text = "";
                UiObjs["imgVideoUpdate"].asImage.visible = true;
            }
        }
        else
        {
            AdControl.Instance.ShowRwAd("dj_sx_video",()=> {
                MyGameInfo.Instance.UpdateNum++;
                UiObjs["txtUpdate"].asTextField.text = MyGameInfo.Instance.UpdateNum.ToString();
                UiObjs["imgVideoUpdate"].asImage.visible = false;
            }, null, null);
        }
        // Pressing the button ends the level-14 tutorial; GuideUpdate = 1 keeps OnShown from
        // showing it again.
        if(MyGameInfo.Instance.playerLevel == 14 && isGuide)
        {
            HideGuide();
            MyGameInfo.Instance.GuideUpdate = 1;
        }
    }

    /// <summary>
    /// Hint item. Unlike refresh, a charge is spent only when Hint() returns true, so a hint that
    /// finds nothing costs nothing. With zero stock a rewarded ad adds one charge.
    /// </summary>
    private void OnHint()
    {
        if (MyGameInfo.Instance.HintNum > 0)
        {
            if (MyGameManager.Instance.Hint())
            {
                MyGameInfo.Instance.HintNum--;
                if (MyGameInfo.Instance.HintNum > 0)
                {
                    UiObjs["txtHint"].asTextField.text = MyGameInfo.Instance.HintNum.ToString();
                }
                else
                {
                    UiObjs["txtHint"].asTextField.text = "";
                    UiObjs["imgVideoHint"].asImage.visible = true;
                }
            }
        }
        else
        {
            AdControl.Instance.ShowRwAd("dj_point_video",()=> {
                MyGameInfo.Instance.HintNum++;
                UiObjs["txtHint"].asTextField.text = MyGameInfo.Instance.HintNum.ToString();
                UiObjs["imgVideoHint"].asImage.visible = false;
            }, null, null);
        }
        // Ends the level-9 tutorial and records it in GuideHint so OnShown skips it afterwards.
        if(MyGameInfo.Instance.playerLevel == 9 && isGuide)
        {
            HideGuide();
            MyGameInfo.Instance.GuideHint = 1;
        }
    }

    /// <summary>
    /// Undo item. It follows the hint pattern: a charge is spent only if WithdrawTile() succeeds,
    /// and the rewarded ad path grants one.
    /// </summary>
    private void OnBackOne()
    {
        if (MyGameInfo.Instance.WDNum > 0)
        {
            if(MyGameManager.Instance.WithdrawTile())
            {
                MyGameInfo.Instance.WDNum--;
                if (MyGameInfo.Instance.WDNum > 0)
                {
                    UiObjs["txtBack"].asTextField.text = MyGameInfo.Instance.WDNum.ToString();
                }
                else
                {
                    UiObjs["txtBack"].asTextField.text = "";
                    UiObjs["imgVideoBack"].asImage.visible = true;
                }
            }
        }
        else
        {
            AdControl.Instance.ShowRwAd("dj_cx_video",()=> {
                MyGameInfo.Instance.WDNum++;
                UiObjs["txtBack"].asTextField.text = MyGameInfo.Instance.WDNum.ToString();
                UiObjs["imgVideoBack"].asImage.visible = false;
            }, null, null);
        }
        // Ends the level-4 tutorial. That tutorial is started by Instance_OnClickTile, not by
        // OnShown's delayed callback.
        if(MyGameInfo.Instance.playerLevel == 4 && isGuide)
        {
            HideGuide();
            MyGameInfo.Instance.GuideBack = 1;
        }
    }

    /// <summary>
    /// Opens the piggy-bank window while paused and stops the "t0" attention transition started at
    /// 80% progress.
    /// </summary>
    private void OnPig(EventContext context)
    {
        OnPause();
        FUIFramework.UiManager.Instance.ShowWind("MoneyBoxView");

        UiTions["t0"].Stop();
    }

    private void OnBox(EventContext context)
    {
        
    }
    
    /// <summary>
    /// Pauses the level by closing the shared tile-input gate and freezing the countdown. It does
    /// not kill the tween, so OnGoOn can resume it.
    /// </summary>
    private void OnPause()
    {
        TileButton.CanTouch = false;
        if (tween != null)
        {
            tween.Pause();
        }

    }

    /// <summary>
    /// Rebuilds the whole screen state on every show. It first resets all three item buttons to the
    /// unlocked look, then locks them again by player level, then hides reward features for high
    /// grade or channel builds. The order matters because each later block overrides the one before
    /// it.
    /// </summary>
    protected override void OnShown()
    {
        base.OnShown();

        int level;
        // Channel builds show currLevel directly; otherwise the shown number is playerLevel + 1,
        // so playerLevel 0 displays as level 1.
        if (MyGameInfo.Instance.isChannel)
        {
            level = MyGameInfo.Instance.currLevel;
        }
        else
        {
            level = MyGameInfo.Instance.playerLevel + 1;
        }

        UiObjs["txtLevel"].asTextField.text = "关卡" + level;
        UiObjs["txtLevel2"].asTextField.text = "关卡" + level;
        // "f2" keeps two decimals, for example Golds 3.5 shows as "3.50" followed by the currency
        // suffix.
        UiObjs["btnWithdraw"].asButton.title = MyGameInfo.Instance.Golds.ToString("f2") + "元";
        UiObjs["txtBack"].asTextField.text = MyGameInfo.Instance.WDNum.ToString();
        UiObjs["txtHint"].asTextField.text = MyGameInfo.Instance.HintNum.ToString();
        UiObjs["txtUpdate"].asTextField.text = MyGameInfo.Instance.UpdateNum.ToString();

        UiObjs["btnPig"].asButton.GetChild("text").asTextField.text = MyGameInfo.Instance.PigProgress + "%";
        if (MyGameInfo.Instance.PigProgress >= 80)
        {
            UiTions["t0"].Play();
        }
        // Zero stock shows the video badge and blanks the count, matching the state the item
        // handlers leave when a count runs out.
        if (MyGameInfo.Instance.UpdateNum > 0)
        {
            UiObjs["imgVideoUpdate"].asImage.visible = false;
        }
        else
        {
            UiObjs["imgVideoUpdate"].asImage.visible = true;
            UiObjs["txtUpdate"].asTextField.text = "";
        }
        if (MyGameInfo.Instance.HintNum > 0)
        {
            UiObjs["imgVideoHint"].asImage.visible = false;

        }
        else
        {
            UiObjs["imgVideoHint"].asImage.visible = true;
            UiObjs["txtHint"].asTextField.text = "";
        }
        if (MyGameInfo.Instance.WDNum > 0)
        {
            UiObjs["imgVideoBack"].asImage.visible = false;
        }
        else
        {
            UiObjs["imgVideoBack"].asImage.visible = true;
            UiObjs["txtBack"].asTextField.text = "";
        }

        // These handlers are removed in OnHide. Adding without removing would make each event fire
        // the handler once per show.
        MyGameManager.Instance.ClickStart += Instance_ClickStart;
        MyGameManager.Instance.OnWin += Instance_OnWin;
        MyGameManager.Instance.OnFail += Instance_OnFail;
        MyGameInfo.Instance.UpdataGolds += Instance_UpdataGolds;
        MyGameInfo.Instance.UpdataHint += Instance_UpdataHint;
        MyGameInfo.Instance.UpdataPig += Instance_UpdataPig;
        // The sign-in badge shows when today is not the same day as the stored sign-in date.
        UiObjs["imgHint1"].asImage.visible = !MyGameInfo.Instance.IsOneDay(MyGameInfo.Instance.today,Convert.ToDateTime(MyGameInfo.Instance.SignData));

        if(MyGameInfo.Instance.LuckyTimes < 10)
        {
            UiObjs["imgHint2"].asImage.visible = true;
        }
        else
        {
            UiObjs["imgHint2"].asImage.visible = false;
        }

        UiObjs["btnPause"].visible = true;
        UiObjs["btnBackOne"].asButton.icon = UIPackage.GetItemURL("MainPanel", "btnBack");
        UiObjs["btnHint"].asButton.icon = UIPackage.GetItemURL("MainPanel", "btnHint");
        UiObjs["btnUpdate"].asButton.icon = UIPackage.GetItemURL("MainPanel", "btnUpdate");
        UiObjs["btnBackOne"].asButton.touchable = true;
        UiObjs["btnBackOne"].asButton.grayed = false;
        UiObjs["btnHint"].asButton.touchable = true;
        UiObjs["btnHint"].asButton.grayed = false;
        UiObjs["btnUpdate"].asButton.touchable = true;
        UiObjs["btnUpdate"].asButton.grayed = false;
        UiObjs["txtBack"].visible = true;
        UiObjs["txtHint"].visible = true;
        UiObjs["txtUpdate"].visible = true;
        UiObjs["btnBackOne"].asButton.GetChild("n2").asImage.visible = false;
        UiObjs["btnHint"].asButton.GetChild("n2").asImage.visible = false;
        UiObjs["btnUpdate"].asButton.GetChild("n2").asImage.visible = false;
        UiObjs["n59"].asGroup.visible = true;

        UiObjs["groupHintMask"].asGroup.visible = false;

        SetDate();

        // Indices are read after the reset above and before any tutorial reorders the children, so
        // they reflect the normal layout.
        backIndex = contentPane.GetChildIndex(UiObjs["btnBackOne"]);
        hintIndex = contentPane.GetChildIndex(UiObjs["btnHint"]);
        updateIndex = contentPane.GetChildIndex(UiObjs["btnUpdate"]);

        if (MyGameInfo.Instance.playerLevel == 0)
        {
            UiObjs["btnPause"].visible = false;

            UiObjs["n59"].asGroup.visible = false;
        }
        // Item unlock ladder: below 5 all three are locked, 5 to 8 only undo is usable, 9 to 13
        // undo and hint are usable, 14 and up all are. Locked buttons get the lock icon and badge
        // n2, stop taking touches and hide their counts.
        if (MyGameInfo.Instance.playerLevel < 5)
        {
            UiObjs["btnBackOne"].asButton.icon = UIPackage.GetItemURL("MainPanel", "btnLock");
            UiObjs["btnBackOne"].asButton.touchable = false;
            UiObjs["btnHint"].asButton.icon = UIPackage.GetItemURL("MainPanel", "btnLock");
            UiObjs["btnHint"].asButton.touchable = false;
            UiObjs["btnUpdate"].asButton.icon = UIPackage.GetItemURL("MainPanel", "btnLock");
            UiObjs["btnUpdate"].asButton.touchable = false;
            UiObjs["btnBackOne"].asButton.GetChild("n2").asImage.visible = true;
            UiObjs["btnHint"].asButton.GetChild("n2").asImage.visible = true;
            UiObjs["btnUpdate"].asButton.GetChild("n2").asImage.visible = true;

            UiObjs["txtBack"].visible = false;
            UiObjs["txtHint"].visible = false;
            UiObjs["txtUpdate"].visible = false;
        }
        else if (MyGameInfo.Instance.playerLevel < 9)
        {
            UiObjs["btnHint"].asButton.icon = UIPackage.GetItemURL("MainPanel", "btnLock");
            UiObjs["btnHint"].asButton.touchable = false;
            UiObjs["btnUpdate"].asButton.icon = UIPackage.GetItemURL("MainPanel", "btnLock");
            UiObjs["btnUpdate"].asButton.touchable = false;
            UiObjs["btnHint"].asButton.GetChild("n2").asImage.visible = true;
            UiObjs["btnUpdate"].asButton.GetChild("n2").asImage.visible = true;

            UiObjs["txtHint"].visible = false;
            UiObjs["txtUpdate"].visible = false;
        }
        else if (MyGameInfo.Instance.playerLevel < 14)
        {
            UiObjs["btnUpdate"].asButton.icon = UIPackage.GetItemURL("MainPanel", "btnLock");
            UiObjs["btnUpdate"].asButton.touchable = false;
            UiObjs["btnUpdate"].asButton.GetChild("n2").asImage.visible = true;

            UiObjs["txtUpdate"].visible = false;
        }
        // At grade 8 or above the reward features (withdraw, sign-in, turntable, piggy bank) and
        // their badges and effects are hidden.
        if (MyGameInfo.Instance.grade >= 8)
        {
            UiObjs["btnWithdraw"].asButton.visible = false;
            UiObjs["btnSign"].asButton.visible = false;
            UiObjs["btnTurntable"].asButton.visible = false;
            UiObjs["btnPig"].asButton.visible = false;
            UiObjs["groupOpenHint"].asGroup.visible = false;
            UiObjs["imgHint1"].asImage.visible = false;
            UiObjs["imgHint2"].asImage.visible = false;
            UiObjs["n35"].asImage.visible = false;

            holder1.visible = false;
            holder2.visible = false;
        }

        if (MyGameInfo.Instance.isChannel)
        {
            UiObjs["btnWithdraw"].asButton.visible = false;
            UiObjs["btnSign"].asButton.visible = false;
            UiObjs["btnTurntable"].asButton.visible = false;
            UiObjs["n62"].asGroup.visible = false;

            UiObjs["groupOpenHint"].asGroup.visible = false;
            UiObjs["imgHint1"].asImage.visible = false;
            UiObjs["imgHint2"].asImage.visible = false;
            UiObjs["n35"].asImage.visible = false;

            holder1.visible = false;
            holder2.visible = false;
        }

        // Only player levels 0, 4, 9 and 14 continue to tutorial setup; every other level returns
        // here.
        if (MyGameInfo.Instance.playerLevel != 0 && MyGameInfo.Instance.playerLevel != 4 
            && MyGameInfo.Instance.playerLevel != 9 && MyGameInfo.Instance.playerLevel != 14) return;

        // Only tutorial levels subscribe tile clicks. The unconditional removal in OnHide is
        // harmless on other levels, because removing an unsubscribed delegate does nothing.
        MyGameManager.Instance.OnClickTile += Instance_OnClickTile;

        isGuide = true;

        TileButton.CanTouch = true;

        // A throwaway tween from 0 to 1 serves as a 0.5 s delay so the tutorial appears after the
        // level is laid out.
        int progress = 0;
        DOTween.To(() => progress, x => progress = x, 1, 0.5f).OnComplete(() => {
            if (MyGameInfo.Instance.playerLevel == 0)
            {
                UiObjs["groupHintMask"].asGroup.visible = true;
                // Level-0 tutorial: the guide tiles and the start point's parent are moved to
                // layer 8. Instance_OnClickTile is then called directly so the finger points at
                // the first guide tile before any click.
                guideTiles = MyGameManager.Instance.GetGuideTiles();
                for (int i = 0; i < guideTiles.Count; i++)
                {
                    guideTiles[i].gameObject.layer = 8;
                }
                MyGameManager.Instance.startPoint.parent.gameObject.layer = 8;

                UiObjs["text"].asTextField.text = "点击场地中的方块转移至展示栏中，三个相同的方块将会消除。";

                
                Instance_OnClickTile();

                AdControl.Instance.SendEvent("ShowGuideStep");
            }
            // The hint and refresh tutorials each run once, gated by their stored flags. The
            // button and its count are raised above the mask to indices 100/101, and tile input is
            // closed so the highlighted button is the only action left.
            if (MyGameInfo.Instance.playerLevel == 9 && MyGameInfo.Instance.GuideHint == 0)
            {
                UiObjs["groupHintMask"].asGroup.visible = true;

                UiObjs["text"].asTextField.text = "找不到可以消除的方块？试一试提示工具，它可以消除一次方块。";
                contentPane.SetChildIndex(UiObjs["btnHint"], 100);
                contentPane.SetChildIndex(UiObjs["txtHint"], 101);

                // The finger sits 80 units right and below the button's FairyGUI position,
                // converted to world space because the finger is a scene object.
                var pos = FGUIUtil.StagePosFairyGuiToWorld(UiObjs["btnHint"].position + new Vector3(80, 80));
                MyGameManager.Instance.finger.position = new Vector3(pos.x,pos.y,0);

                TileButton.CanTouch = false;
            }
            if (MyGameInfo.Instance.playerLevel == 14 && MyGameInfo.Instance.GuideUpdate == 0)
            {
                UiObjs["groupHintMask"].asGroup.visible = true;
                UiObjs["text"].asTextField.text = "哦？队形不好？试一试刷新工具，它可以重新排列好方块。";
                contentPane.SetChildIndex(UiObjs["btnUpdate"], 100);
                contentPane.SetChildIndex(UiObjs["txtUpdate"], 101);

                var pos = FGUIUtil.StagePosFairyGuiToWorld(UiObjs["btnUpdate"].position + new Vector3(80, 80));
                MyGameManager.Instance.finger.position = new Vector3(pos.x, pos.y, 0);

                TileButton.CanTouch = false;
            }
            AdControl.Instance.HideBanner();
        });
    }

    /// <summary>
    /// Refreshes the sign-in and turntable badges with the same rules OnShown uses, when MyGameInfo
    /// raises UpdataHint.
    /// </summary>
    private void Instance_UpdataHint()
    {
        UiObjs["imgHint1"].asImage.visible = !MyGameInfo.Instance.IsOneDay(MyGameInfo.Instance.today, Convert.ToDateTime(MyGameInfo.Instance.SignData));
        if (MyGameInfo.Instance.LuckyTimes < 10)
        {
            UiObjs["imgHint2"].asImage.visible = true;
        }
        else
        {
            UiObjs["imgHint2"].asImage.visible = false;
        }
    }

    private void Instance_UpdataGolds()
    {
        UiObjs["btnWithdraw"].asButton.title = MyGameInfo.Instance.Golds.ToString("f2") + "元";
    }

    /// <summary>
    /// Runs after each tile click on tutorial levels, and once directly from OnShown for level 0.
    /// </summary>
    private void Instance_OnClickTile()
    {
        // Level-4 undo tutorial: the first tile click closes input, unlocks the undo button that
        // OnShown locked (level 4 is below 5), raises it above the mask and points the finger at
        // it.
        if (MyGameInfo.Instance.playerLevel == 4 && isGuide && MyGameInfo.Instance.GuideBack == 0)
        {
            TileButton.CanTouch = false;

            UiObjs["btnBackOne"].asButton.icon = UIPackage.GetItemURL("MainPanel", "btnBack");
            UiObjs["btnBackOne"].asButton.touchable = true;
            UiObjs["btnBackOne"].asButton.GetChild("n2").asImage.visible = false;

            UiObjs["groupHintMask"].asGroup.visible = true;
            UiObjs["txtBack"].visible = true;

            UiObjs["text"].asTextField.text = "点击了错误的方块？试一试撤销工具吧！它可以取消一次点击。";
            contentPane.SetChildIndex(UiObjs["btnBackOne"], 100);
            contentPane.SetChildIndex(UiObjs["txtBack"], 101);

            var pos = FGUIUtil.StagePosFairyGuiToWorld(UiObjs["btnBackOne"].position + new Vector3(80, 80));
            MyGameManager.Instance.finger.position = new Vector3(pos.x, pos.y, 0);
        }
        // Level-0 walkthrough: for clickN 0, 1 and 2 the finger moves to that guide tile. After
        // 0.3 s all tiles are disabled except SetClickTile(0), and clickN advances. Once clickN
        // exceeds 2 the finger is parked off-screen at (1000,1000,1000) and every tile is
        // clickable again.
        if (MyGameInfo.Instance.playerLevel == 0 && isGuide)
        {
            if (clickN > 2)
            {
                MyGameManager.Instance.finger.position = new Vector3(1000, 1000, 1000);
                MyGameManager.Instance.levelControll.SetAllTilesClick(true);
            }
            else
            {
                MyGameManager.Instance.finger.position = guideTiles[clickN].transform.position + new Vector3(0.5f,-0.5f);

                int progress = 0;
                DOTween.To(() => progress, x => progress = x, 1, 0.3f).OnComplete(() => {

                    MyGameManager.Instance.levelControll.SetAllTilesClick(false);
                    MyGameManager.Instance.levelControll.SetClickTile(0);
                    clickN++;
                });
            }
        }
    }

    private void ShowGuide(Rect rect)
    {
        var temp = hintLayer.GetChild("n1");
        temp.size = new Vector2((int)rect.size.x, (int)rect.size.y);
        temp.TweenMove(new Vector2((int)rect.position.x, (int)rect.position.y), 0.5f).OnComplete(()=>
        {
            GRoot.inst.AddChild(finger);
        });
        finger.position = rect.position + new Vector2(60, 60);

        if(MyGameInfo.Instance.playerLevel == 0)
        {
            return;
        }
        TileButton.CanTouch = false;
    }

    /// <summary>
    /// Closes any tutorial: input is reopened, the finger is parked off-screen and the mask hidden.
    /// Then whatever the current level's tutorial changed is undone.
    /// </summary>
    private void HideGuide()
    {
        isGuide = false;

        TileButton.CanTouch = true;

        MyGameManager.Instance.finger.position = new Vector3(1000, 1000, 1000);

        UiObjs["groupHintMask"].asGroup.visible = false;
        if (MyGameInfo.Instance.playerLevel == 0)
        {
            MyGameManager.Instance.startPoint.parent.gameObject.layer = 0;
        }
        if (MyGameInfo.Instance.playerLevel == 4)
        {
            // Restores the button, its count and its video badge to consecutive indices starting
            // at the saved one. This relies on the three being adjacent siblings in the normal
            // layout.
            contentPane.SetChildIndex(UiObjs["btnBackOne"], backIndex);
            contentPane.SetChildIndex(UiObjs["txtBack"], backIndex + 1);
            contentPane.SetChildIndex(UiObjs["imgVideoBack"], backIndex + 2);
        }
        if (MyGameInfo.Instance.playerLevel == 9)
        {
            contentPane.SetChildIndex(UiObjs["btnHint"], hintIndex);
            contentPane.SetChildIndex(UiObjs["txtHint"], hintIndex + 1);
            contentPane.SetChildIndex(UiObjs["imgVideoHint"], hintIndex + 2);
        }
        // After the level-14 tutorial the hint camera and finger objects are destroyed and their
        // references cleared. 14 is the highest tutorial level handled here, so later code that
        // uses the finger would see null.
        if (MyGameInfo.Instance.playerLevel == 14)
        {
            contentPane.SetChildIndex(UiObjs["btnUpdate"], updateIndex);
            contentPane.SetChildIndex(UiObjs["txtUpdate"], updateIndex + 1);
            contentPane.SetChildIndex(UiObjs["imgVideoUpdate"], updateIndex + 2);

            GameObject.Destroy(MyGameManager.Instance.hintCamera.gameObject);
            MyGameManager.Instance.hintCamera = null;

            GameObject.Destroy(MyGameManager.Instance.finger.gameObject);
            MyGameManager.Instance.finger = null;
        }
    }

    /// <summary>
    /// Mirrors OnShown's piggy-bank label and starts the "t0" transition once progress reaches 80.
    /// Nothing here stops it again when progress is below 80.
    /// </summary>
    private void Instance_UpdataPig()
    {
        UiObjs["btnPig"].asButton.GetChild("text").asTextField.text = MyGameInfo.Instance.PigProgress + "%";

        if (MyGameInfo.Instance.PigProgress >= 80)
        {
            UiTions["t0"].Play();
        }
    }

    private void Instance_OnFail()
    {
        FUIFramework.UiManager.Instance.ShowWind("FailView");
        DoHideAnimation();
    }

    /// <summary>
    /// Marks the win. At grade 8 or above it shows WinView. Otherwise it clears all windows and
    /// opens OpenHongbaoView, but only if that window is not already open, so repeated win events
    /// don't stack it. It then reports the won level number (playerLevel + 1) with an empty
    /// callback.
    /// </summary>
    private void Instance_OnWin()
    {
        MyGameInfo.Instance.isWining = true;
        if (MyGameInfo.Instance.grade >= 8)
        {
            FUIFramework.UiManager.Instance.ShowWind("WinView");
        }
        else
        {
            if (!FUIFramework.UiManager.Instance.IsOpenWindow("OpenHongbaoView"))
            {
                FUIFramework.UiManager.Instance.DeleteAllWindows();
                FUIFramework.UiManager.Instance.ShowWind("OpenHongbaoView");
            }
        }
        DoHideAnimation();

        WeChatContral.Instance.PushCoins(0, MyGameInfo.Instance.playerLevel + 1, delegate (bool b) { });
    }

    /// <summary>
    /// Resets the level timer to full: currTime and lastTime both start at levelTime, the bar is
    /// set full, three stars are shown, and the key icons are synced to MyGameInfo.keys. It does
    /// not touch the tween; callers that need a fresh countdown kill it themselves.
    /// </summary>
    private void SetDate()
    {
        currTime = MyGameInfo.Instance.levelTime;
        lastTime = MyGameInfo.Instance.levelTime;

        addTime = MyGameInfo.Instance.addTime;
        currStars = 3;

        UiObjs["proTime"].asProgress.max = currTime;
        UiObjs["proTime"].asProgress.value = currTime;

        SetStars(currStars);

        SetKeys(MyGameInfo.Instance.keys);
    }

    /// <summary>
    /// Starts or restarts the countdown on each start click. On a restart, the running tween is
    /// killed and addTime is added to currTime, capped at levelTime, before that value becomes the
    /// new base. For example, levelTime 60, addTime 5, 20 s gone: currTime 40 becomes 45 and counts
    /// down from there.
    /// </summary>
    private void Instance_ClickStart()
    {
        if (tween != null)
        {
            tween.Kill();
            currTime += addTime;
            if (currTime > MyGameInfo.Instance.levelTime)
            {
                currTime = MyGameInfo.Instance.levelTime;
            }
            lastTime = currTime;
        }
        float elapsed = 0;
        // The tween counts elapsed from 0 toward levelTime linearly over levelTime seconds;
        // OnUpdate turns that into remaining time as lastTime - elapsed.
        tween = DOTween.To(() => elapsed, x => elapsed = x, MyGameInfo.Instance.levelTime, MyGameInfo.Instance.levelTime).SetEase(Ease.Linear).OnUpdate(() => {
            currTime = lastTime - elapsed;

            UiObjs["proTime"].asProgress.value = currTime;

            // Stars drop one tier when remaining time falls below 75%, 50% and 25% of levelTime.
            // With levelTime 60 that is under 45, 30 and 15 seconds. Each check requires the
            // previous tier, so stars never skip a step downward.
            if (currStars == 3 && currTime < MyGameInfo.Instance.levelTime * 0.75f)
            {
                currStars = 2;
                SetStars(2);
            }
            if (currStars == 2 && currTime < MyGameInfo.Instance.levelTime * 0.5f)
            {
                currStars = 1;
                SetStars(1);
            }
            if (currStars == 1 && currTime < MyGameInfo.Instance.levelTime * 0.25f)
            {
                currStars = 0;
                SetStars(0);
            }
        });

        // Runs before the new tween's first update, so bonus time can restore stars right away.
        UpdateStars();

        if (isGuide)
        {
            isGuide = false;
            HideGuide();
        }
    }

    /// <summary>
    /// Raises stars after bonus time; it never lowers them. Only the first matching tier applies.
    /// For example, currTime 46 of 60 with 1 star jumps straight to 3, while currTime 35 with 1
    /// star goes to 2.
    /// </summary>
    private void UpdateStars()
    {
        if (currTime > MyGameInfo.Instance.levelTime * 0.75f && currStars < 3)
        {
            currStars = 3;
            SetStars(3);
            return;
        }
        if (currTime > MyGameInfo.Instance.levelTime * 0.5f && currStars < 2)
        {
            currStars = 2;
            SetStars(2);
            return;
        }        
        if (currTime > MyGameInfo.Instance.levelTime * 0.25f && currStars < 1)
        {
            currStars = 1;
            SetStars(1);
            return;
        }
    }

    /// <summary>
    /// Stores the rating in MyGameManager.currStars and shows star1 to starN. For example, n = 2
    /// shows star1 and star2 and hides star3. Any n of 3 or more shows all three, and 0 or less
    /// shows none.
    /// </summary>
    private void SetStars(int n)
    {
        MyGameManager.Instance.currStars = n;
        for (int i = 1; i < 4; i++)
        {
            if (i <= n)
            {
                UiObjs["star" +i].asImage.visible = true;
            }
            else
            {
                UiObjs["star" + i].asImage.visible = false;
            }
        }
    }

    /// <summary>
    /// Same visibility rule as SetStars for the key1 to key3 icons, without storing the value
    /// anywhere.
    /// </summary>
    private void SetKeys(int n)
    {
        for (int i = 1; i < 4; i++)
        {
            if (i <= n)
            {
                UiObjs["key" + i].asImage.visible = true;
            }
            else
            {
                UiObjs["key" + i].asImage.visible = false;
            }
        }
    }

    /// <summary>
    /// Unsubscribes every handler added in OnShown, including the conditional tile-click one. It
    /// also kills and nulls the countdown so no timer keeps running while the screen is hidden and
    /// the next show starts clean.
    /// </summary>
    protected override void OnHide()
    {
        base.OnHide();

        MyGameManager.Instance.ClickStart -= Instance_ClickStart;
        MyGameManager.Instance.OnWin -= Instance_OnWin;
        MyGameManager.Instance.OnFail -= Instance_OnFail;
        MyGameInfo.Instance.UpdataPig -= Instance_UpdataPig;
        MyGameManager.Instance.OnClickTile -= Instance_OnClickTile;
        MyGameInfo.Instance.UpdataGolds -= Instance_UpdataGolds;
        MyGameInfo.Instance.UpdataHint -= Instance_UpdataHint;
        if (tween != null)
        {
            tween.Kill();
            tween = null;
        }
    }
}
