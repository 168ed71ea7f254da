/*
 * Gameplay tests that start a level (with Play.Start or a fresh launch), deal known types with
 * Play.Deal or DealTriples, tap through Game.Do, and read the bar, window stack, tile colours and
 * colliders. They cover matching and uncovering, star timing, failing on a full bar, restart,
 * resurrection and the tutorial's guided taps.
 */
using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using UnityEngine;
using Xunit;

public class PlayTests
{
    /// <summary>
    /// A tile answers taps only while its BoxCollider2D is enabled.
    /// </summary>
    static bool Answers(TileButton t) => t.GetComponent<BoxCollider2D>().enabled;

    [Fact]
    public void TappedTilesMatchFreeTheirCoversAndClearingTheBoardWins()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        Game game = Play.Start(1);
        List<TileButton> order = Play.DealTriples();
        // These tiles still have covers at the moment of dealing, before any tap.
        List<TileButton> covered = order.Where(t => t.keepTiles.Count > 0).ToList();
        Assert.NotEmpty(covered);
        Assert.All(covered, t => Assert.Equal(Color.grey, t.GetComponent<SpriteRenderer>().color));
        Assert.DoesNotContain(covered, Answers);
        game.Tap(order[0]);
        game.Tap(order[1]);
        Assert.Equal("1 1", Play.Bar(game));
        game.Tap(order[2]);
        // The third matching tile clears all three, leaving the bar empty.
        Assert.Equal("", Play.Bar(game));
        // Freed tiles are those covered only by the first three picks. Once the match removes
        // those picks, they turn white and their colliders come back on.
        List<TileButton> freed = covered.Except(order.Take(3)).Where(t => t.allKeepTiles.All(order.Take(3).Contains)).ToList();
        Assert.NotEmpty(freed);
        Assert.All(freed, t => Assert.Equal(Color.white, t.GetComponent<SpriteRenderer>().color));
        Assert.All(freed, t => Assert.True(Answers(t)));
        foreach (TileButton tile in order.Skip(3))
        {
            game.Tap(tile);
        }
        string state = game.Do("wait 1");
        Assert.Equal("WinView", Play.Windows());
        // btnNext and btnHome start untouchable, which is why one more second is waited before
        // btnNext is clicked.
        Assert.Contains("[WinView] star1 star2 star3 btnNext(off) btnHome(off)", state);
        Assert.Equal(2, MyGameInfo.Instance.playerLevel);
        Assert.Equal(3, MyGameInfo.Instance.GetLevelStar(2));
        Assert.Equal(20, MyGameInfo.Instance.PigProgress);
        Assert.Equal(1, MyGameInfo.Instance.keys);
        game.Do("wait 1");
        state = game.Do("click btnNext");
        Assert.Equal("GameView", Play.Windows());
        // Level 1's win set playerLevel 2, and btnNext opens "关卡3", again one above playerLevel.
        Assert.Contains("txtLevel=\"关卡3\"", state);
        Assert.Equal(21, Play.Board().Count);
        MyGameManager.Instance.GoToLevel(150);
        game.Do("wait 1");
        // After GoToLevel(150), 30 tiles carry a type above 0 before dealing.
        Assert.Equal(30, Play.Board().Count(t => t.type > 0));
        Play.DealTriples().ForEach(t => game.Tap(t));
        game.Do("wait 1");
        // Two levels have been won in this test, and exactly two PushCoins lines are expected.
        Assert.Equal(2, Sandbox.Logged.Count(l => l.StartsWith("WeChatContral.PushCoins")));
    }

    [Fact]
    public void StarsFollowTheTimerAndWinScreenGoesHome()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        Game game = Play.Start(1);
        List<TileButton> order = Play.DealTriples();
        order.Take(3).ToList().ForEach(t => game.Tap(t));
        // After 78 seconds with one match there are two stars. The next match restores the third
        // at once with no wait, so matches add time back to the timer.
        Assert.Contains("star1 star2 btnPause", game.Do("wait 78"));
        order.Skip(3).Take(3).ToList().ForEach(t => game.Tap(t));
        Assert.Contains("star1 star2 star3 btnPause", game.State());
        order.Skip(6).Take(9).ToList().ForEach(t => game.Tap(t));
        Assert.Contains("star1 star2 btnPause", game.Do("wait 60"));
        order.Skip(15).ToList().ForEach(t => game.Tap(t));
        // The level ends on two stars, and that count is what GetLevelStar(2) stores.
        Assert.Contains("[WinView] star1 star2 btnNext", game.Do("wait 2"));
        Assert.Equal(2, MyGameInfo.Instance.GetLevelStar(2));
        Assert.Contains("[MainView] txtLevel=\"3\"", game.Do("click btnHome"));
        Assert.Equal("MainView", Play.Windows());
    }

    [Fact]
    public void SevenWithoutAMatchFailAndRestartReloadsTheLevel()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        Game game = Play.Start(1);
        // With six types cycling, picks 0 and 6 are both type 1, so seven taps give 1,2,3,4,5,6,1
        // and no triple.
        List<TileButton> order = Play.Deal(1, 2, 3, 4, 5, 6);
        order.Take(7).ToList().ForEach(t => game.Tap(t));
        // The second 1 is shown beside the first rather than at the end, and a full bar of seven
        // opens FailView.
        Assert.Equal("1 1 2 3 4 5 6", Play.Bar(game));
        Assert.Equal("FailView", Play.Windows());
        Assert.All(order.Take(7), t => Assert.Equal(Color.grey, t.GetComponent<SpriteRenderer>().color));
        Assert.False(TileButton.CanTouch);
        // btnRestart starts hidden and is clicked only after a three-second wait.
        Assert.StartsWith("btnRestart is hidden", game.Do("click btnRestart"));
        game.Do("wait 3");
        game.Do("click btnRestart");
        Assert.Equal("GameView", Play.Windows());
        Assert.Contains("AdControl.ShowIntAd level_fail", Sandbox.Logged);
        Assert.Equal("", Play.Bar(game));
        // Restart rebuilds the whole level: 18 tiles and an empty bar.
        Assert.Equal(18, Play.Board().Count);
        Assert.True(TileButton.CanTouch);
    }

    [Fact]
    public void ResurrectionSendsTheLastThreeBack()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        Game game = Play.Start(1);
        List<TileButton> order = Play.Deal(1, 2, 3, 4, 5, 6);
        // Positions are captured before any tap, so returned tiles can be checked against where
        // they began.
        Vector3[] places = order.Select(t => t.transform.position).ToArray();
        order.Take(7).ToList().ForEach(t => game.Tap(t));
        game.Do("click btnResurrection");
        Assert.Equal("GameView", Play.Windows());
        Assert.Contains("AdControl.ShowRwAd level_fail_video", Sandbox.Logged);
        // The bar was "1 1 2 3 4 5 6". The rightmost three, picks 3 to 5 with types 4, 5 and 6, go
        // back, while the last-tapped 1 stays beside its pair.
        Assert.Equal("1 1 2 3", Play.Bar(game));
        // 18 tiles minus 7 tapped plus 3 returned leaves 14 on the board.
        Assert.Equal(14, Play.Board().Count);
        List<TileButton> back = order.Skip(3).Take(3).ToList();
        Assert.All(back, t => Assert.Contains(t, Play.Board()));
        Assert.All(back, t => Assert.Equal(places[order.IndexOf(t)], t.transform.position));
        // A returned tile is covered again only if another returned tile is among its covers.
        Assert.All(back, t => Assert.Equal(t.allKeepTiles.Intersect(back).Any(), t.keepTiles.Count > 0));
        // The four tiles left in the bar lose the grey they got on failing.
        Assert.All(order.Take(7).Except(back), t => Assert.Equal(Color.white, t.GetComponent<SpriteRenderer>().color));
        Assert.True(TileButton.CanTouch);
        game.Tap(back.First(t => t.keepTiles.Count == 0));
        // Four remain in the bar, so one more tap makes five.
        Assert.Equal(5, Play.Bar(game).Split(' ').Length);
    }

    [Fact]
    public void TutorialLetsOnlyTheGuideTilesAnswerOneByOne()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        Game game = Game.Launch();
        // A first launch runs the tutorial in level one, and two seconds cover loading and show
        // its text.
        string state = game.Do("wait 2");
        Assert.Contains("text=\"点击场地中的方块转移至展示栏中，三个相同的方块将会消除。\"", state);
        List<TileButton> guide = MyGameManager.Instance.GetGuideTiles();
        Assert.Single(guide.Select(t => t.type).Distinct());
        // other is an uncovered non-guide tile, used to check that taps off the guide are ignored.
        TileButton other = Play.Board().First(t => t.keepTiles.Count == 0 && !guide.Contains(t));
        for (int i = 0; i < 3; i++)
        {
            Assert.Contains("finger: tile " + guide[i].defultOrder, state);
            game.Tap(other);
            // Tapping other leaves the bar holding only the guide tiles tapped so far.
            Assert.Equal(string.Join(" ", guide.Take(i).Select(t => t.type)), Play.Bar(game));
            state = game.Tap(guide[i]);
        }
        Assert.Equal("", Play.Bar(game));
        // The third guide tap completes the match and the guide text is gone.
        Assert.DoesNotContain("text=", state);
        Assert.True(TileButton.CanTouch);
        // Once the tutorial ends, exactly the uncovered tiles answer.
        Assert.All(Play.Board(), t => Assert.Equal(t.keepTiles.Count == 0, Answers(t)));
        game.Tap(other);
        Assert.Equal(other.type.ToString(), Play.Bar(game));
    }
}
