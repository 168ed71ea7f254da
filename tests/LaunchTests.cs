/*
 * Launch-time tests that return at once when Sandbox.Enter(this) is true, and otherwise launch
 * through Game.Launch or Play.Home, drive the game with Game.Do and check the window stack, logged
 * ad and WeChat calls and MyGameInfo fields. They cover a fresh player passing the loading bar
 * straight into level one, saved progress landing on the home view, interstitials on escape and on
 * return from background, and interstitial timing taken from AdControl.IntExtraParams.
 */
using System.Linq;
using FairyGUI;
using UnityEngine;
using Xunit;

public class LaunchTests
{
    /// <summary>
    /// Window class names in stack order, bottom first, for example "GameView,ExitView" while the
    /// exit dialog covers the game.
    /// </summary>
    static string Windows() => string.Join(",", GRoot.inst.windows.Select(w => w.GetType().Name));

    [Fact]
    public void NewPlayerLoadsThenGoesStraightIntoLevelOne()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        Game game = Game.Launch();
        Assert.Equal("LoadingView", Windows());
        // The trailing space is required: the SendEvent stub logs name, a space and the value, and
        // the value defaults to "".
        Assert.Contains("AdControl.SendEvent FristEnterGameLoading ", Sandbox.Logged);
        Assert.DoesNotContain("AdControl.ShowSplash", Sandbox.Logged);
        // [1-9]\d accepts two digits with no leading zero, so half a second in the bar must read
        // between 10 and 99 of 100.
        Assert.Matches("proLoading=[1-9]\\d/100", game.Do("wait 0.5"));
        // 1.1 seconds in all finish loading, and a first launch goes directly to level one.
        string state = game.Do("wait 0.6");
        Assert.Equal("GameView", Windows());
        Assert.Contains("txtLevel=\"关卡1\"", state);
        Assert.Equal(9, MyGameManager.Instance.levelControll.GetComponentsInChildren<TileButton>().Length);
        Assert.Equal(1, MyGameInfo.Instance.IsFristLogin);
        Assert.Equal(8, MyGameInfo.Instance.grade);
    }

    [Fact]
    public void SavedProgressStaysHomeAndItsButtonsWork()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        // playerLevel 3 is shown as "4" on home, and btnStart opens level 4, so the displayed
        // level is playerLevel plus one.
        Game game = Play.Home(3);
        string state = game.State();
        Assert.Equal("MainView", Windows());
        Assert.Contains("[MainView] txtLevel=\"4\" btnStart", state);
        Assert.Contains("AdControl.ShowSplash", Sandbox.Logged);
        Assert.Contains("WeChatContral.mInit", Sandbox.Logged);
        Assert.DoesNotContain("AdControl.SendEvent FristEnterGameLoading ", Sandbox.Logged);
        foreach (string hidden in new[] { "btnSign", "btnTurntable", "btnWthdraw" })
        {
            // Each of these is hidden, so Do returns Click's message, runs no frames and leaves
            // MainView alone.
            Assert.StartsWith(hidden + " is hidden", game.Do("click " + hidden));
        }
        Assert.Equal("MainView", Windows());
        // Both close buttons are clicked before any check, so the asserts cover the pair: Music
        // and BGM volumes and GRoot's soundVolume all become 0, and the open buttons restore 1.
        game.Do("click btnCloseMusic");
        game.Do("click btnCloseSound");
        Assert.Equal(0f, AudioController.GetCategoryVolume("Music"));
        Assert.Equal(0f, GRoot.inst.soundVolume);
        Assert.Equal(0f, AudioController.GetCategoryVolume("BGM"));
        game.Do("click btnOpenMusic");
        game.Do("click btnOpenSound");
        Assert.Equal(1f, AudioController.GetCategoryVolume("Music"));
        Assert.Equal(1f, GRoot.inst.soundVolume);
        Assert.Equal(1f, AudioController.GetCategoryVolume("BGM"));
        state = game.Do("click btnStart");
        Assert.Equal("GameView", Windows());
        Assert.Contains("txtLevel=\"关卡4\"", state);
        Assert.Equal(4, MyGameInfo.Instance.currLevel);
        Assert.Equal(24, MyGameManager.Instance.levelControll.GetComponentsInChildren<TileButton>().Length);
    }

    [Fact]
    public void EscapeAsksToExit()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        Game game = Game.Launch();
        game.Do("wait 1.1");
        game.Do("key escape");
        Assert.Equal("GameView,ExitView", Windows());
        Assert.Contains("AdControl.ShowIntAd exit_game", Sandbox.Logged);
        // While ExitView is up, tiles refuse touch. btnNo closes it and brings touch back.
        Assert.False(TileButton.CanTouch);
        game.Do("click btnNo");
        Assert.Equal("GameView", Windows());
        Assert.True(TileButton.CanTouch);
        Assert.False(Application.quitRequested);
        game.Do("key escape");
        game.Do("click btnYes");
        // btnYes sets quitRequested, which also ends the console loop in Main.
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void ComingBackFromBackgroundShowsTheAwakenAd()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        Game game = Game.Launch();
        game.Do("wait 1.1");
        game.Do("background");
        Assert.DoesNotContain("AdControl.ShowIntAd game_awaken", Sandbox.Logged);
        game.Do("foreground");
        // Assert.Single with a value demands exactly one log line equal to it, so the awaken
        // interstitial shows once, and only on return.
        Assert.Single(Sandbox.Logged, "AdControl.ShowIntAd game_awaken");
    }

    [Fact]
    public void InterstitialsFollowEachIdsStartAndInterval()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        // Each value is "start,interval". The expected lists match multiples of the interval
        // beyond the start: "3,2" gives 4, 6 and 8, "4,3" fits the refresh column's 6 and 9, and
        // "2,5" gives 5. level_fail is left unset, and its ad is expected at every level.
        AdControl.IntExtraParams["level_up"] = "3,2";
        AdControl.IntExtraParams["home"] = "4,3";
        AdControl.IntExtraParams["game_awaken"] = "2,5";
        Game.Launch();
        MyGameManager manager = MyGameManager.Instance;
        int[] levels = { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        Assert.Equal(new[] { false, false, false, true, false, true, false, true, false }, levels.Select(manager.HaveWinIntAd));
        Assert.Equal(new[] { false, false, false, false, false, true, false, false, true }, levels.Select(manager.HaveRefreshIntAd));
        Assert.All(levels, l => Assert.True(manager.HaveFailIntAd(l)));
        Assert.Equal(new[] { false, false, false, false, true, false, false, false, false }, levels.Select(manager.HaveAwakenIntAd));
    }
}
