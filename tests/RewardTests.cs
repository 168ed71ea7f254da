/*
 * Reward-flow tests that win a level or open a view with UiManager.ShowWind, then click through
 * envelope, box and sign-in windows, checking Golds, currHongbao, keys and logged rewarded-video
 * ids. The ad stub calls onSuccess inside ShowRwAd, so each video-gated reward is granted within
 * the same click.
 */
using System.Collections.Generic;
using System.Linq;
using BayatGames.SaveGamePro;
using FairyGUI;
using FUIFramework;
using Xunit;

public class RewardTests
{
    /// <summary>
    /// All dealt triples are tapped and one more second is run, so the windows that follow a win
    /// are open.
    /// </summary>
    static void Win(Game game)
    {
        Play.DealTriples().ForEach(t => game.Tap(t));
        game.Do("wait 1");
    }

    [Fact]
    public void NewPlayersEnvelopeGivesAtOnceAndClosesToTheWinScreen()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        Game game = Play.Start(1);
        // Golds is set after Start, so the reward is measured from exactly 50.
        MyGameInfo.Instance.Golds = 50f;
        Win(game);
        string state = game.State();
        Assert.Equal("OpenHongbaoView", Play.Windows());
        // The newline after btnOpen means it is the last visible item, with no close button yet.
        Assert.Contains("[OpenHongbaoView] btnOpen\n", state);
        state = game.Do("click btnOpen");
        Assert.Equal("ObtainView", Play.Windows());
        // The new player's first envelope is 66.66, and 50 + 66.66 gives 116.66.
        Assert.Contains("txtGet=\"66.66元已存入\" txtHaveGold=\"116.66元\" btnGet btnClose", state);
        Assert.Equal(116.66f, MyGameInfo.Instance.Golds, 2);
        Assert.Equal(1, MyGameInfo.Instance.haveNewHongbao);
        game.Do("click btnClose");
        Assert.Equal("WinView", Play.Windows());
    }

    [Fact]
    public void LaterEnvelopesComeByVideoDoubleAndGetOpensWithdraw()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        // With haveNewHongbao already 1, the level-end envelope is the "过关红包" kind with a
        // countdown.
        MyGameInfo.Instance.haveNewHongbao = 1;
        Game game = Play.Start(2);
        MyGameInfo.Instance.Golds = 80f;
        Win(game);
        Assert.Contains("[OpenHongbaoView] n9=\"过关红包\" txtTime=\"2\" btnOpen\n", game.State());
        // txtTime starts at "2" with no btnClose. After three seconds btnClose is visible.
        Assert.Contains("btnOpen btnClose", game.Do("wait 3"));
        string state = game.Do("click btnOpen");
        Assert.Contains("AdControl.ShowRwAd level_up_hb_video", Sandbox.Logged);
        float amount = MyGameInfo.Instance.currHongbao;
        // 80 gold is grade 2 in MoneyTests' table, and the draw must fall within 0.8 to 1.5.
        Assert.InRange(amount, 0.8f, 1.5f);
        Assert.Contains("btnDouble\n", state);
        // Opening credits the amount once, and btnDouble credits the same amount again, giving 80
        // + 2 × amount.
        Assert.Equal(80f + amount, MyGameInfo.Instance.Golds, 2);
        state = game.Do("click btnDouble");
        Assert.Contains("AdControl.ShowRwAd level_up_hb_double_video", Sandbox.Logged);
        Assert.Contains("btnGet", state);
        Assert.Equal(80f + 2 * amount, MyGameInfo.Instance.Golds, 2);
        state = game.Do("click btnGet");
        // WithdrawView shows Golds with two decimals.
        Assert.Contains("[WithdrawView] txtGolds=\"" + MyGameInfo.Instance.Golds.ToString("f2") + "元\" btnClose", state);
        game.Do("click btnClose");
        Assert.Equal("WinView", Play.Windows());
    }

    [Fact]
    public void MatchingTheEnvelopeTilesOpensTheEliminationEnvelope()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        MyGameInfo.Instance.haveNewHongbao = 1;
        Game game = Play.Home(2);
        MyGameInfo.Instance.Golds = 80f;
        game.Do("click btnStart");
        Assert.Equal(3, Play.Board().Count(t => t.type == MyGameInfo.hongbaoType));
        // The first three picks get 100, and Range(3, 18) / 3 gives 1,1,1 up to 6,6,6, which fills
        // the other 18 tiles of this 21-tile level.
        List<TileButton> order = Play.Deal(new[] { 100, 100, 100 }.Concat(Enumerable.Range(3, 18).Select(i => i / 3)).ToArray());
        order.Take(3).ToList().ForEach(t => game.Tap(t));
        Assert.Contains("[OpenHongbaoView] n9=\"消除红包\"", game.State());
        game.Do("click btnOpen");
        Assert.Contains("AdControl.ShowRwAd eliminate_hb_video", Sandbox.Logged);
        // The elimination envelope opens ObtainView over the level itself, not over a win screen.
        Assert.Equal("GameView,ObtainView", Play.Windows());
        game.Do("click btnClose");
        game.Do("click btnWithdraw");
        game.Do("click btnClose");
        game.Tap(order[3]);
        // The bar holds only order[3]'s type, so the envelope tiles have left it and taps work
        // again.
        Assert.Equal(order[3].type.ToString(), Play.Bar(game));
    }

    [Fact]
    public void BoxesSpendKeysAndAVideoGivesThreeMore()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        MyGameInfo.Instance.keys = 3;
        Game game = Play.Home(3);
        MyGameInfo.Instance.Golds = 50f;
        UiManager.Instance.ShowWind("BoxView");
        GList boxes = (GList)Play.View<BoxView>().UiObjs["listBox"];
        Assert.Contains("[BoxView] listBox[9 items] key1 key2 key3 btnGetThree", game.State());
        game.Do("item listBox 0");
        // The first box spends one key and shows its gold. Tapping the same box again spends
        // nothing.
        Assert.Equal(2, MyGameInfo.Instance.keys);
        Assert.True(boxes.GetChildAt(0).asCom.GetChild("txtGold").internalVisible);
        game.Do("item listBox 0");
        Assert.Equal(2, MyGameInfo.Instance.keys);
        game.Do("item listBox 1");
        string state = game.Do("item listBox 2");
        // Each box text is "+N元", so trimming '+' and '元' leaves the amount, and the three amounts
        // are summed.
        float sum = new[] { 0, 1, 2 }.Sum(i => float.Parse(boxes.GetChildAt(i).asCom.GetChild("txtGold").text.Trim('+', '元')));
        Assert.Equal("MainView,BoxView,ObtainView", Play.Windows());
        // Opening the third box shows ObtainView with currHongbao equal to the three-box total.
        Assert.Equal(sum, MyGameInfo.Instance.currHongbao, 2);
        Assert.Contains("btnDouble\n", state);
        game.Do("click btnClose");
        game.Do("click btnDouble");
        Assert.Contains("AdControl.ShowRwAd box_double_video", Sandbox.Logged);
        Assert.Equal("MainView,ObtainView", Play.Windows());
        // After the double video, currHongbao still holds the undoubled sum.
        Assert.Equal(sum, MyGameInfo.Instance.currHongbao, 2);
        game.Do("click btnClose");
        UiManager.Instance.ShowWind("BoxView");
        // After its video grants three keys, btnGetThree is no longer shown.
        Assert.DoesNotContain("btnGetThree", game.Do("click btnGetThree"));
        Assert.Contains("AdControl.ShowRwAd box_video", Sandbox.Logged);
        Assert.Equal(3, MyGameInfo.Instance.keys);
        game.Do("item listBox 4");
        game.Do("item listBox 5");
        game.Do("item listBox 6");
        game.Do("click btnClose");
        game.Do("item listBox 7");
        Assert.Equal(2, MyGameInfo.Instance.keys);
        Assert.True(boxes.GetChildAt(7).asCom.GetChild("txtGold").internalVisible);
        game.Do("wait 3");
        game.Do("click btnNo");
        Assert.Equal("MainView", Play.Windows());
    }

    [Fact]
    public void SignInGivesTodaysRewardOncePerDay()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        // SignNum 2 means two days are already signed, so day 3 is due: mask for day 2 shown, mask
        // for day 3 hidden, reward icon signin_2.
        MyGameInfo.Instance.SignNum = 2;
        MyGameInfo.Instance.haveNewHongbao = 1;
        Game game = Play.Home(3);
        MyGameInfo.Instance.Golds = 50f;
        UiManager.Instance.ShowWind("SignInView");
        SignInView view = Play.View<SignInView>();
        Assert.Contains("txtDay1=\"第1天\"", game.State());
        Assert.True(view.UiObjs["imgMask22"].visible);
        Assert.False(view.UiObjs["imgMask3"].visible);
        Assert.Equal("ui://MainPanel/signin_2", view.UiObjs["loder3"].asLoader.url);
        game.Do("click btnGet");
        Assert.Equal("MainView,ObtainView", Play.Windows());
        Assert.Equal(3, MyGameInfo.Instance.SignNum);
        // Signing credits currHongbao to Golds and raises SignNum to 3.
        Assert.Equal(50f + MyGameInfo.Instance.currHongbao, MyGameInfo.Instance.Golds, 2);
        Assert.True(view.UiObjs["imgMask33"].visible);
        UiManager.Instance.ShowWind("SignInView");
        // Opening the view again the same day shows btnGet grey and untouchable. The click only
        // returns a message, and SignNum stays 3.
        Assert.Contains("btnGet(grey off)", game.State());
        Assert.StartsWith("btnGet is not touchable", game.Do("click btnGet"));
        Assert.Equal(3, MyGameInfo.Instance.SignNum);
    }
}
