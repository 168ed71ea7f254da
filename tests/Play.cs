/*
 * Shared drivers for the tests. Home and Start launch with saved progress, and Start also presses
 * btnStart. Board and Bar read the level as the game shows it. Deal rewrites tile types along a
 * pick order in which each tile is already uncovered when reached, so tests can tap front to back
 * and know what matches.
 */
using System.Collections.Generic;
using System.Linq;
using FairyGUI;

/// <summary>
/// Test helpers: a launch with saved progress, the board and bar as the game shows them,
/// and chosen types dealt along an order that the covers allow.
/// </summary>
public static class Play
{
    public static Game Home(int playerLevel)
    {
        MyGameInfo.Instance.playerLevel = playerLevel;
        MyGameInfo.Instance.IsFristLogin = 1;
        // 99.5 gold is grade 8 in MoneyTests' table.
        MyGameInfo.Instance.Golds = 99.5f;
        Game game = Game.Launch();
        // 1.1 seconds covers the loading bar, so MainView is up before a test begins.
        game.Do("wait 1.1");
        return game;
    }

    public static Game Start(int playerLevel)
    {
        Game game = Home(playerLevel);
        game.Do("click btnStart");
        return game;
    }

    public static string Windows() => string.Join(",", GRoot.inst.windows.Select(w => w.GetType().Name));

    public static T View<T>() => GRoot.inst.windows.OfType<T>().FirstOrDefault();

    public static List<TileButton> Board()
    {
        return MyGameManager.Instance.levelControll.GetComponentsInChildren<TileButton>().OrderBy(t => t.defultOrder).ToList();
    }

    public static string Bar(Game game)
    {
        // Substring(4) drops "bar:" and Trim drops the space, so an empty bar gives "".
        return game.State().Split('\n').First(l => l.StartsWith("bar:")).Substring(4).Trim();
    }

    // 每个棋子在它前面的都拿走后就不再被遮挡
    public static List<TileButton> Deal(params int[] types)
    {
        List<TileButton> left = Board();
        List<TileButton> order = new List<TileButton>();
        while (left.Count > 0)
        {
            // Takes the lowest-ordered remaining tile whose covers are all already picked. If no
            // tile qualifies, First throws InvalidOperationException.
            TileButton next = left.First(t => t.allKeepTiles.All(order.Contains));
            // Types cycle through the list, so with Deal(1,2,3,4,5,6) the seventh pick gets 1
            // again.
            next.SetType(types[order.Count % types.Length]);
            order.Add(next);
            left.Remove(next);
        }
        return order;
    }

    // 1,1,1,2,2,2,... 按顺序点下去每三个消除一次
    public static List<TileButton> DealTriples()
    {
        // For 21 tiles, i / 3 + 1 over 0..20 gives seven triples, 1 through 7.
        return Deal(Enumerable.Range(0, Board().Count).Select(i => i / 3 + 1).ToArray());
    }

    public static string Tap(this Game game, TileButton tile)
    {
        return game.Do("tile " + tile.defultOrder);
    }
}
