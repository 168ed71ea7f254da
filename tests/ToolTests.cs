/*
 * Checks the three tools, undo, hint and refresh, by their counts, their unlocking by level with a
 * one-time guide each, and the pause menu's continue, restart and home. Tests deal a level, tap
 * board tiles, then compare the state text, the bar and the board with MyGameInfo counters and
 * touch flags.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using FairyGUI;
using UnityEngine;
using Xunit;

public class ToolTests
{
    /// <summary>
    /// A tile counts as tappable exactly when its collider is enabled.
    /// </summary>
    static bool Answers(TileButton t) => t.GetComponent<BoxCollider2D>().enabled;

    [Fact]
    public void UndoHintAndRefreshSpendTheirCounts()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        // GuideUpdate = 1 marks the refresh guide as already seen, and UpdateNum = 1 leaves a
        // single free refresh.
        MyGameInfo.Instance.GuideUpdate = 1;
        MyGameInfo.Instance.UpdateNum = 1;
        Game game = Play.Start(14);
        Play.DealTriples();
        // The chosen tile is uncovered and covers at least one other tile, so undoing it must
        // cover those again.
        TileButton top = Play.Board().First(t => t.keepTiles.Count == 0 && Play.Board().Any(o => o.allKeepTiles.Contains(t)));
        List<TileButton> under = Play.Board().Where(o => o.allKeepTiles.Contains(top)).ToList();
        game.Tap(top);
        Assert.Equal(top.type.ToString(), Play.Bar(game));
        string state = game.Do("click btnBackOne");
        Assert.Equal("", Play.Bar(game));
        Assert.Contains(top, Play.Board());
        // After undo, each tile it covered lists it among its covers again and is not tappable.
        Assert.All(under, t => Assert.Contains(top, t.keepTiles));
        Assert.DoesNotContain(under, Answers);
        Assert.Contains("txtBack=\"2\"", state);
        int count = Play.Board().Count;
        state = game.Do("click btnHint");
        // A hint with an empty bar takes three tiles off the board and leaves the bar empty, and
        // the hint count reads 2.
        Assert.Equal(count - 3, Play.Board().Count);
        Assert.Equal("", Play.Bar(game));
        Assert.Contains("txtHint=\"2\"", state);
        List<int> types = Play.Board().Select(t => t.type).ToList();
        state = game.Do("click btnUpdate");
        List<int> shuffled = Play.Board().Select(t => t.type).ToList();
        Assert.NotEqual(types, shuffled);
        // Refresh keeps the same types in a new order, and the used-up count switches the button
        // to its video icon.
        Assert.Equal(types.OrderBy(t => t), shuffled.OrderBy(t => t));
        Assert.Contains("btnUpdate<btnUpdate> imgVideoUpdate", state);
        state = game.Do("click btnUpdate");
        // The second refresh plays a rewarded video instead of reshuffling at once, and the count
        // then reads 1.
        Assert.Equal(shuffled, Play.Board().Select(t => t.type));
        Assert.Contains("AdControl.ShowRwAd dj_sx_video", Sandbox.Logged);
        Assert.Contains("btnUpdate<btnUpdate> txtUpdate=\"1\"", state);
    }

    [Fact]
    public void ToolsOpenByLevelAndTheirGuidesGoAfterUse()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        Game game = Play.Start(4);
        // At level 4 all three tools are locked.
        Assert.Contains("btnBackOne<btnLock>(off) btnHint<btnLock>(off) btnUpdate<btnLock>(off)", game.State());
        // The first tap unlocks undo and shows its guide, and tiles stay blocked until undo is
        // clicked, which sets GuideBack to 1.
        string state = game.Tap(Play.Board().First(t => t.keepTiles.Count == 0));
        Assert.Contains("btnBackOne<btnBack> ", state);
        Assert.Contains("text=\"点击了错误的方块？试一试撤销工具吧！它可以取消一次点击。\"", state);
        Assert.False(TileButton.CanTouch);
        state = game.Do("click btnBackOne");
        Assert.DoesNotContain("text=", state);
        Assert.Equal("", Play.Bar(game));
        Assert.Equal(1, MyGameInfo.Instance.GuideBack);
        Assert.True(TileButton.CanTouch);

        game.Do("click btnPause");
        game.Do("click btnHome");
        MyGameInfo.Instance.playerLevel = 9;
        state = game.Do("click btnStart");
        // At level 9 undo and hint are open and refresh is still locked, and the hint guide blocks
        // tiles until hint is used.
        Assert.Contains("btnBackOne<btnBack> ", state);
        Assert.Contains("btnHint<btnHint> ", state);
        Assert.Contains("btnUpdate<btnLock>(off)", state);
        Assert.Contains("text=\"找不到可以消除的方块？试一试提示工具，它可以消除一次方块。\"", state);
        Assert.False(TileButton.CanTouch);
        state = game.Do("click btnHint");
        Assert.DoesNotContain("text=", state);
        Assert.Equal(1, MyGameInfo.Instance.GuideHint);

        game.Do("click btnPause");
        game.Do("click btnHome");
        MyGameInfo.Instance.playerLevel = 14;
        state = game.Do("click btnStart");
        // At level 14 nothing is locked, and using refresh ends its guide, removes the finger and
        // lets tiles be tapped.
        Assert.DoesNotContain("btnLock", state);
        Assert.Contains("text=\"哦？队形不好？试一试刷新工具，它可以重新排列好方块。\"", state);
        state = game.Do("click btnUpdate");
        Assert.DoesNotContain("text=", state);
        Assert.Equal(1, MyGameInfo.Instance.GuideUpdate);
        Assert.True(MyGameManager.Instance.finger == null);
        Assert.True(TileButton.CanTouch);
    }

    [Fact]
    public void PauseStopsTilesAndTimerUntilContinueThenRestartAndHome()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        Game game = Play.Start(1);
        List<TileButton> order = Play.DealTriples();
        order.Take(3).ToList().ForEach(t => game.Tap(t));
        game.Do("wait 2");
        string state = game.Do("click btnPause");
        Assert.Contains("btnGoOn btnReStart btnHome btnClose", state);
        // Captures the timer text shown while paused, so the test can check that it does not move
        // until play continues.
        string time = Regex.Match(state, "proTime=\\d+").Value;
        // While paused, a tap adds nothing to the bar.
        game.Tap(order[3]);
        Assert.Equal("", Play.Bar(game));
        Assert.Contains(time, game.Do("wait 3"));
        Assert.DoesNotContain("btnGoOn", game.Do("click btnGoOn"));
        game.Tap(order[3]);
        Assert.Equal(order[3].type.ToString(), Play.Bar(game));
        // After continuing, taps work again and the timer has moved on from the captured value.
        Assert.DoesNotContain(time, game.State());
        game.Do("click btnPause");
        state = game.Do("click btnReStart");
        Assert.Equal("", Play.Bar(game));
        Assert.Equal(18, Play.Board().Count);
        // A restart clears the bar, redeals 18 tiles with no null cover entries, and shows a full
        // 300/300 timer with three stars.
        Assert.Contains("proTime=300/300 star1 star2 star3 btnPause", state);
        Assert.DoesNotContain("btnGoOn", state);
        Assert.All(Play.Board(), t => Assert.DoesNotContain(t.allKeepTiles, k => k == null));
        order = Play.DealTriples();
        order.Take(3).ToList().ForEach(t => game.Tap(t));
        Assert.True(order[3].GetComponent<BoxCollider2D>().enabled);
        game.Do("click btnPause");
        game.Do("click btnHome");
        Assert.Equal("MainView", Play.Windows());
        // Going home returns to MainView and drops the level controller.
        Assert.True(MyGameManager.Instance.levelControll == null);
    }
}
