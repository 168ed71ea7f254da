/*
 * Checks the core tile rules by tapping dealt tiles and reading the bar back as text: grouping,
 * removal of three alike, the hint, undo and covered tiles. Each test first calls Sandbox.Enter.
 * Its outer call reruns the same method in a fresh load context and returns true. The body runs
 * only in that inner copy, where Enter returns false.
 */
using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using UnityEngine;
using Xunit;

public class RuleTests
{
    [Fact]
    public void BarKeepsTypesTogetherAndRemovesThrees()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        Game game = Play.Start(1);
        // Tapping types 1, 2, 1 gives "1 1 2", so the second 1 joins the first instead of landing
        // after the 2.
        List<TileButton> order = Play.Deal(1, 2, 1, 3, 2, 1);
        order.Take(3).ToList().ForEach(t => game.Tap(t));
        Assert.Equal("1 1 2", Play.Bar(game));
        // Types 3 then 2 give "1 1 2 2 3", so the new 2 goes beside the other 2, ahead of the 3.
        order.Skip(3).Take(2).ToList().ForEach(t => game.Tap(t));
        Assert.Equal("1 1 2 2 3", Play.Bar(game));
        // The third 1 makes a set of three, which leaves the bar, so "2 2 3" remains.
        game.Tap(order[5]);
        Assert.Equal("2 2 3", Play.Bar(game));
    }

    [Fact]
    public void HintCompletesAPairOrTheFirstTileAndSkipsWhenTwoDoNotFit()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        Game game = Play.Start(10);
        List<TileButton> order = Play.Deal(1, 1, 2, 3, 4, 5, 6, 7, 8);
        order.Take(2).ToList().ForEach(t => game.Tap(t));
        // With "1 1" in the bar the hint completes the pair, so the bar empties and two hints are
        // left.
        game.Do("click btnHint");
        Assert.Equal("", Play.Bar(game));
        Assert.Equal(2, MyGameInfo.Instance.HintNum);
        order.Skip(2).Take(2).ToList().ForEach(t => game.Tap(t));
        // With "2 3" and no pair, the hint takes the first tile's type, 2, which leaves "3" and
        // one hint.
        game.Do("click btnHint");
        Assert.Equal("3", Play.Bar(game));
        Assert.Equal(1, MyGameInfo.Instance.HintNum);
        order.Skip(4).Take(5).ToList().ForEach(t => game.Tap(t));
        // With six different types in the bar the hint changes nothing and spends no count.
        game.Do("click btnHint");
        Assert.Equal("3 4 5 6 7 8", Play.Bar(game));
        Assert.Equal(1, MyGameInfo.Instance.HintNum);
    }

    [Fact]
    public void UndoNeedsATileAndTakesOneAtATime()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        Game game = Play.Start(5);
        // Undo with an empty bar spends nothing, and the count stays 3.
        Assert.Contains("txtBack=\"3\"", game.Do("click btnBackOne"));
        Assert.Equal(3, MyGameInfo.Instance.WDNum);
        TileButton tile = Play.Board().First(t => t.keepTiles.Count == 0);
        game.Tap(tile);
        // Two clicks come back to back before the wait, yet only one undo is spent and the tapped
        // tile is back on the board.
        GRoot.inst.Click("btnBackOne");
        GRoot.inst.Click("btnBackOne");
        game.Do("wait 1");
        Assert.Equal(2, MyGameInfo.Instance.WDNum);
        Assert.Equal("", Play.Bar(game));
        Assert.Contains(tile, Play.Board());
    }

    [Fact]
    public void ACoveredTileAnswersOnlyWhenAllItsCoversAreGone()
    {
        if (Sandbox.Enter(this))
        {
            return;
        }
        Game game = Play.Start(1);
        TileButton covered = Play.Board().First(t => t.allKeepTiles.Count >= 2);
        List<TileButton> covers = covered.allKeepTiles.ToList();
        // Type 9 on the covered tile and 1, 2, … on its covers keep any three from matching, so
        // each tap adds one tile to the bar.
        covered.SetType(9);
        for (int i = 0; i < covers.Count; i++)
        {
            covers[i].SetType(i + 1);
        }
        game.Tap(covered);
        Assert.Equal("", Play.Bar(game));
        game.Tap(covers[0]);
        // While one cover remains, the tile stays untappable and grey.
        Assert.False(covered.GetComponent<BoxCollider2D>().enabled);
        Assert.Equal(Color.grey, covered.GetComponent<SpriteRenderer>().color);
        covers.Skip(1).ToList().ForEach(t => game.Tap(t));
        Assert.True(covered.GetComponent<BoxCollider2D>().enabled);
        Assert.Equal(Color.white, covered.GetComponent<SpriteRenderer>().color);
        game.Tap(covered);
        Assert.EndsWith(" 9", Play.Bar(game));
    }
}
