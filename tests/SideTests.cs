/*
 * Drives the side features through their windows: the lucky wheel with its daily limit and gift,
 * the piggy bank's video payout, the channel level list, the new-day reset with its share lists,
 * and the helpers for coin flights, position conversion and wheel turning. Each test seeds
 * MyGameInfo fields, opens a view, issues clicks and waits through Game.Do, then checks both the
 * returned state text and the stored counters. Sandbox.Logged collects every log line of the test,
 * so checks on ad or event lines see everything logged so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BayatGames.SaveGamePro;
using DG.Tweening;
using FairyGUI;
using FUIFramework;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SideTests
{
    /// <summary>
    /// Lists a component's direct children in index order, from 0 up to numChildren minus one.
    /// </summary>
    static IEnumerable<GObject> Children(GComponent com) => Enumerable.Range(0, com.numChildren).Select(com.GetChildAt);

    [Fact]
    public void WheelSpinsFreeThenByVideoTenADayWithCountdownsAndAGiftAfterFive()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        Game game = Play.Home(3);
        for (int id = 3; id <= 10; id++)
        {
            // Configs 3 to 10 get a 20-second countdown, so the single 20-second wait below covers
            // any countdown shown as "00:1…".
            MyGameInfo.Instance.GetTurntableConfig(id).CountDown = 20;
        }
        UiManager.Instance.ShowWind("TurntableView");
        TurntableView view = Play.View<TurntableView>();
        for (int spin = 1; spin <= 10; spin++)
        {
            int props = MyGameInfo.Instance.WDNum + MyGameInfo.Instance.HintNum + MyGameInfo.Instance.UpdateNum;
            string said = game.Do("click btnLucky");
            // A refused click means a countdown is running, so the test waits it out and clicks
            // again.
            if (said.StartsWith("btnLucky is not touchable"))
            {
                Assert.Contains("txtTimes=\"00:1", said);
                game.Do("wait 20");
                game.Do("click btnLucky");
            }
            // Logged keeps lines from earlier spins, so this is false only on spin 1, the free
            // spin, and true once any video has played.
            Assert.Equal(spin > 1, Sandbox.Logged.Contains("AdControl.ShowRwAd lucky_zp_video"));
            string state = game.Do("wait 5");
            Assert.Equal(spin, MyGameInfo.Instance.LuckyTimes);
            // Every spin adds exactly two to the sum of undo, hint and refresh counts.
            Assert.Equal(props + 2, MyGameInfo.Instance.WDNum + MyGameInfo.Instance.HintNum + MyGameInfo.Instance.UpdateNum);
            Assert.StartsWith("ui://MainPanel/prop", view.UiObjs["loder2"].asLoader.url);
            Assert.Contains("btnGet", state);
            if (spin == 5)
            {
                Assert.Contains("txtGit=\"点击领取神秘礼物！\" btnGetGit", state);
                game.Do("click btnGetGit");
                Assert.Equal(0, MyGameInfo.Instance.TurntableNum);
                // Claiming the gift either opens ObtainView, which is closed here, or leaves the
                // get group showing.
                if (Play.Windows().EndsWith("ObtainView"))
                {
                    game.Do("click btnClose");
                }
                else
                {
                    Assert.True(view.UiObjs["groupGet"].visible);
                }
            }
            game.Do("click btnGet");
        }
        Assert.Contains("btnLucky(grey)", game.State());
        // After ten spins the button is grey, a click only shows the used-up notice, and the
        // notice is gone a second later.
        Assert.Contains("n11=\"今日抽奖次数已用完!\"", game.Do("click btnLucky"));
        Assert.Equal(10, MyGameInfo.Instance.LuckyTimes);
        Assert.DoesNotContain("n11=", game.Do("wait 1"));
    }

    [Fact]
    public void PiggyBankPaysAfterThreeVideosFromEightyPercent()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        // Progress is set before Home so the bank opens at 60/100, where both marks are grey and
        // the video button is off and refuses clicks.
        MyGameInfo.Instance.PigProgress = 60;
        Game game = Play.Home(3);
        MyGameInfo.Instance.Golds = 50f;
        UiManager.Instance.ShowWind("MoneyBoxView");
        Assert.Contains("proMoney=60/100 imgRed2(grey) imgRed3(grey) btnVideo(grey off)", game.State());
        Assert.StartsWith("btnVideo is not touchable", game.Do("click btnVideo"));
        game.Do("click btnNo");
        foreach (int progress in new[] { 80, 100 })
        {
            MyGameInfo.Instance.PigProgress = progress;
            UiManager.Instance.ShowWind("MoneyBoxView");
            // At 80 only the second mark lights, and at 100 both do.
            Assert.Contains(progress == 80 ? "imgRed2 imgRed3(grey) btnVideo " : "imgRed2 imgRed3 btnVideo ", game.State());
            game.Do("click btnVideo");
            game.Do("click btnVideo");
            Assert.Equal("ui://MainPanel/2_3", Play.View<MoneyBoxView>().UiObjs["btnVideo"].asCom.GetChild("loderNum").asLoader.url);
            game.Do("click btnVideo");
            Assert.Contains("AdControl.ShowRwAd cqg_video", Sandbox.Logged);
            // Three videos pay between 1.5 and 3 times a multiplier, with 0.01 of slack on the low
            // end: at 80 the multiplier is 2.4, giving 3.59 to 7.2, and at 100 it is 3, giving
            // 4.49 to 9.
            float times = progress == 80 ? 2.4f : 3f;
            Assert.InRange(MyGameInfo.Instance.currHongbao, 1.5f * times - 0.01f, 3f * times);
            // Paying out resets both the progress and the video count to 0 and turns the button
            // off again.
            Assert.Equal(0, MyGameInfo.Instance.PigProgress);
            Assert.Equal(0, MyGameInfo.Instance.PigVideo);
            Assert.Contains("btnVideo(grey off)", game.State());
            game.Do("click btnClose");
            game.Do("click btnNo");
        }
    }

    [Fact]
    public void ChannelLevelListShowsStarsLocksAndOpensALevel()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        MyGameInfo.Instance.isChannel = true;
        MyGameInfo.Instance.SetLevelStar(1, 3);
        MyGameInfo.Instance.SetLevelStar(2, 2);
        Game game = Play.Home(3);
        // Stars 3 and 2 total 5, out of 150 levels × 3 = 450.
        Assert.Contains("[LevelsView] txtStars=\"5/450\" list[150 items]", game.Do("click btnLevel"));
        GList list = (GList)Play.View<LevelsView>().UiObjs["list"];
        // Names the children of list item i that are visible and not greyed, which shows its stars
        // and lock.
        Func<int, string> item = i => string.Join(" ", Children(list.GetChildAt(i).asCom).Where(c => c.internalVisible && !c.grayed).Select(c => c.name));
        Assert.Equal("n0 txtLevel star1 star2 star3", item(0));
        Assert.Equal("n0 txtLevel star1 star2", item(1));
        Assert.Equal("n0 txtLevel", item(149));
        game.Do("click btnBack");
        // After playerLevel2 is raised, item 2 shows only its label, and clicking it keeps the
        // list open, while item 1 starts the level labelled 2 with 18 tiles and no hongbao tile.
        MyGameInfo.Instance.playerLevel2 = 1;
        game.Do("click btnLevel");
        Assert.Equal("txtLevel", item(2));
        game.Do("item list 2");
        Assert.Equal("LevelsView", Play.Windows());
        Assert.Contains("txtLevel=\"关卡2\"", game.Do("item list 1"));
        Assert.Equal("GameView", Play.Windows());
        Assert.Equal(18, Play.Board().Count);
        Assert.DoesNotContain(Play.Board(), t => t.type == MyGameInfo.hongbaoType);
    }

    [Fact]
    public void ANewDayResetsDailyCountsAndEventsFireOnceADay()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        // Backdated dates and nonzero counters make starting a level run the new-day reset, which
        // zeroes the counters and sets DividendData to today.
        MyGameInfo.Instance.DividendData = DateTime.Now.AddDays(-1).ToString();
        MyGameInfo.Instance.LoginData = DateTime.Now.AddDays(-3).ToString();
        MyGameInfo.Instance.LuckyTimes = 10;
        MyGameInfo.Instance.TodayLevels = 4;
        MyGameInfo.Instance.LoginNum = 2;
        Game game = Play.Start(1);
        Assert.Equal(0, MyGameInfo.Instance.LuckyTimes);
        Assert.Equal(0, MyGameInfo.Instance.TodayLevels);
        Assert.Equal(0, MyGameInfo.Instance.LoginNum);
        Assert.True(MyGameInfo.Instance.IsOneDay(DateTime.Now, Convert.ToDateTime(MyGameInfo.Instance.DividendData)));
        game.Do("click btnPause");
        game.Do("click btnReStart");
        // A restart from the pause menu logs exactly one such start event.
        Assert.Single(Sandbox.Logged, "AdControl.SendEvent Levelstart 2");

        MyGameInfo.Instance.DayPigs = 100;
        MyGameInfo.Instance.UpdateDividendList();
        List<int> shares = SaveGame.Load<List<int>>("fengHongNum");
        // The saved fengHongNum list is in descending order, each entry is 1 to 10, it is as long
        // as fengHongId, and every head is 1 to 20.
        Assert.Equal(shares.OrderByDescending(s => s), shares);
        Assert.All(shares, s => Assert.InRange(s, 1, 10));
        Assert.Equal(shares.Count, SaveGame.Load<List<int>>("fengHongId").Count);
        Assert.All(SaveGame.Load<List<int>>("fengHongHead"), h => Assert.InRange(h, 1, 20));
        MyGameInfo.Instance.MyPigs = 7;
        // Setting MyPigs appends that value to the saved list and adds it to DayPigs, so 100
        // becomes 107.
        Assert.Equal(shares.Concat(new[] { 7 }), SaveGame.Load<List<int>>("fengHongNum"));
        Assert.Equal(107, MyGameInfo.Instance.DayPigs);
    }

    [Fact]
    public void HelpersFlyCoinsConvertPositionsAndTurnTheWheel()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        Game game = Play.Home(3);
        UiManager.Instance.ShowWind("ExampleView");
        ExampleView view = Play.View<ExampleView>();
        Assert.NotNull(view.UiTions["t0"]);
        GoldAnim.DoAnim(view.contentPane, new Vector2(100, 1500), new Vector2(500, 100));
        game.Do("wait 0.3");
        List<GObject> coins = Children(view.contentPane).ToList();
        // After 0.3 s between three and six coins named icon are in flight, and all are removed by
        // 3 s.
        Assert.InRange(coins.Count, 3, 6);
        Assert.All(coins, c => Assert.Equal("icon", c.name));
        game.Do("wait 3");
        Assert.Empty(Children(view.contentPane));
        view.Hide();
        Assert.False(UiManager.Instance.IsOpenWindow("ExampleView"));

        Vector3 world = FGUIUtil.StagePosFairyGuiToWorld(FGUIUtil.WorldToUIPos(new Vector3(1.5f, -2f)));
        // Converting world to UI and back returns the same point, and the world origin lands at
        // (540, 960).
        Assert.Equal(new Vector2(1.5f, -2f), (Vector2)world);
        Assert.Equal(new Vector2(540, 960), FGUIUtil.WorldToUIPos(Vector3.zero));
        GComponent box = new GComponent { xy = new Vector2(10, 20) };
        GObject inner = box.AddChild(new GComponent { xy = new Vector2(1, 2), size = new Vector2(40, 60) });
        // The result is box position plus child position plus half the child's size: 10 + 1 + 20 =
        // 31 and 20 + 2 + 30 = 52.
        Assert.Equal(new Vector2(31, 52), (Vector2)FGUIUtil.FGUIGetGlobalPosByChildObj(inner));

        RectTransform wheel = new GameObject("wheel", typeof(RectTransform)).GetComponent<RectTransform>();
        wheel.sizeDelta = new Vector2(200, 200);
        for (int i = 0; i < 6; i++)
        {
            new GameObject("item" + i, typeof(RectTransform), typeof(Image)).transform.SetParent(wheel);
        }
        bool done = false;
        // StartTurn returns the chosen cell, here 2.
        Assert.Equal(2, wheel.StartTurn(0.4f, 2f, true, 2, () => done = true));
        // The six items sit 80 units from the centre, and item 5 is turned −300° (5 × −60).
        Assert.All(Enumerable.Range(0, 6), i => Assert.Equal(80f, wheel.GetChild(i).GetComponent<RectTransform>().anchoredPosition.magnitude, 3));
        Assert.Equal(-300f, wheel.GetChild(5).eulerAngles.z);
        game.Do("wait 2.1");
        Assert.True(done);
        // 1920° is 5 × 360 + 120, which leaves the wheel two 60° cells round after the turn.
        Assert.Equal(1920f, wheel.localEulerAngles.z, 3);
        for (int spin = 0; spin < 12; spin++)
        {
            int cell = wheel.StartTurn(0f, 0.1f, false, 0);
            game.Do("wait 0.2");
            Assert.Equal(-300f, wheel.GetChild(5).localEulerAngles.z);
            // The expression maps an angle into −180 to 180, so 350° becomes −10 and passes.
            // Whatever cell is returned ends within 30° of upright, while item 5 keeps its local
            // −300°.
            Assert.InRange(Math.Abs((wheel.GetChild(cell).eulerAngles.z % 360 + 540) % 360 - 180), 0f, 30f);
        }
    }
}
