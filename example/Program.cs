// The host's part, as Unity would do it: builds the scene, runs frames, and takes a player's commands.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using FairyGUI;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// Game drives the simulated host. Launch builds the scene once. Each Do turns one text command
/// into a Host or GRoot action, runs frames and then reads State. Main runs that loop over console
/// lines.
/// </summary>
public class Game
{
    // 场景里的物体，与 Unity 加载的场景一致；MainGame 的 plan 与 click 在它醒来前设好
    public static Game Launch()
    {
        Screen.width = 1080;
        Screen.height = 1920;
        new GameObject("Level");
        Transform startPoint = new GameObject("StartPoint").transform;
        startPoint.SetParent(new GameObject("Bottom").transform);
        startPoint.position = new Vector3(-3.95f, -7f, 0f);
        new GameObject("LoadBG").transform.SetParent(new GameObject("Scene").transform);
        new GameObject("pool").AddComponent<SpawnPool>();
        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        // Components added to an inactive object do not wake until it is activated, so keeping the
        // camera off until plan and click are assigned holds back MainGame's wake until
        // SetActive(true).
        camera.SetActive(false);
        camera.transform.position = new Vector3(0f, 0f, -10f);
        camera.AddComponent<Camera>();
        MainGame main = camera.AddComponent<MainGame>();
        main.plan = new GameObject("Plan").transform;
        main.click = new AudioClip { name = "click" };
        camera.SetActive(true);
        // One frame is run before returning, so the first State the caller reads comes after an
        // update rather than straight after construction.
        Host.Frame();
        return new Game();
    }

    // 执行一条命令，再走一秒的帧（wait 走给定的秒数），返回此时的画面
    public string Do(string command)
    {
        // RemoveEmptyEntries makes repeated spaces harmless. A blank command gives an empty array,
        // FirstOrDefault yields null and the default branch returns the help text.
        string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string said = null;
        switch (words.FirstOrDefault())
        {
            // A case whose when guard fails, such as "click" with no name or "item listBox x",
            // falls through to default, which returns the help text without running any frame.
            case "click" when words.Length > 1:
                said = GRoot.inst.Click(words[1]);
                break;
            // ElementAtOrDefault(2) is null when there are fewer than three words, and TryParse
            // fails on null, so this guard also keeps words[1] in range.
            case "item" when int.TryParse(words.ElementAtOrDefault(2), out int item):
                said = GRoot.inst.ClickItem(words[1], item);
                break;
            case "tile" when int.TryParse(words.ElementAtOrDefault(1), out int order):
                // The tile is matched on defultOrder, not on its index: "tile 5" takes the tile
                // whose defultOrder is 5, and only among tiles still under the level.
                TileButton tile = Board().FirstOrDefault(t => t.defultOrder == order);
                if (tile == null)
                {
                    // Setting said here skips the one-second run below, so the board is reported
                    // unchanged after the message.
                    said = "no tile " + words[1] + " on the board";
                    break;
                }
                // The tap is made in screen space: the tile's world position is projected by the
                // main camera and passed to Host as a touch, so whatever answers at that point
                // receives it.
                Host.Tap(Camera.main.WorldToScreenPoint(tile.transform.position));
                break;
            case "key" when words.ElementAtOrDefault(1) == "escape":
                Host.PressKey(KeyCode.Escape);
                break;
            case "background":
            case "foreground":
                // Both words share one case, and the flag is true only for "background".
                Host.Pause(words[0] == "background");
                break;
            // Invariant culture makes "0.5" parse the same on any locale. wait returns straight
            // after its own run and skips the fixed one-second run below.
            case "wait" when float.TryParse(words.ElementAtOrDefault(1), NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                Host.Run(seconds);
                return State();
            default:
                return "commands: click NAME, item LIST N, tile N, key escape, background, foreground, wait SECONDS, quit";
        }
        // A non-null reply from Click, ClickItem or the missing-tile case means no frames are run.
        // For example, a hidden button's message leaves the game exactly as it was.
        if (said == null)
        {
            Host.Run(1f);
        }
        return (said == null ? "" : said + "\n") + State();
    }

    /// <summary>
    /// Gives an empty array when no level is loaded. Otherwise the level's tiles are sorted by
    /// defultOrder, so the board line and tile lookups keep a fixed order.
    /// </summary>
    static TileButton[] Board()
    {
        LevelControll level = MyGameManager.Instance.levelControll;
        return level == null ? new TileButton[0] : level.GetComponentsInChildren<TileButton>().OrderBy(t => t.defultOrder).ToArray();
    }

    // 显示的窗口（从下到上）及其可见的文字和按钮，场地上的棋子，展示栏
    public string State()
    {
        StringBuilder s = new StringBuilder();
        foreach (Window w in GRoot.inst.windows)
        {
            s.Append("[" + w.GetType().Name + "]");
            GComponent pane = w.contentPane;
            for (int i = 0; i < pane.numChildren; i++)
            {
                GObject o = pane.GetChildAt(i);
                // Children that are not visible are left out entirely, so a hidden button never
                // appears in the state.
                if (!o.internalVisible)
                {
                    continue;
                }
                // A grayed button that is also untouchable gets " grey off", which is printed as
                // "(grey off)".
                string flags = (o.grayed ? " grey" : "") + (o.touchable ? "" : " off");
                // Only text fields with text, buttons, lists, progress bars and images are
                // written. Any other child kind adds nothing.
                switch (o)
                {
                    case GTextField t when !string.IsNullOrEmpty(t.text):
                        s.Append(" " + o.name + "=\"" + t.text + "\"");
                        break;
                    case GButton b:
                        // Only the last segment of the icon URL is kept, in angle brackets.
                        string icon = b.icon == null ? "" : "<" + b.icon.Split('/').Last() + ">";
                        s.Append(" " + o.name + (b.title == null ? "" : "=\"" + b.title + "\"") + icon + (flags.Length > 0 ? "(" + flags.Trim() + ")" : ""));
                        break;
                    case GList l:
                        s.Append(" " + o.name + "[" + l.numItems + " items]");
                        break;
                    case GProgressBar p:
                        // The value is rounded, so 57.4 of 100 prints "proLoading=57/100".
                        s.Append(" " + o.name + "=" + Math.Round(p.value) + "/" + p.max);
                        break;
                    case GImage _:
                        s.Append(" " + o.name + (o.grayed ? "(grey)" : ""));
                        break;
                }
            }
            s.AppendLine();
        }
        TileButton[] board = Board();
        if (board.Length > 0)
        {
            // A tile with anything in keepTiles shows its type in brackets. A covered type-2 tile
            // with order 3 prints "3:[2]"; uncovered, it prints "3:2".
            s.AppendLine("board: " + string.Join(" ", board.Select(t => t.defultOrder + ":" + (t.keepTiles.Count > 0 ? "[" + t.type + "]" : t.type.ToString()))));
        }
        Transform finger = MyGameManager.Instance.finger;
        if (finger != null && finger.position.x < 100f)
        {
            // The finger is reported as a tile only when it sits exactly half a unit right of and
            // half a unit below that tile's position; otherwise its raw position is printed.
            TileButton near = board.FirstOrDefault(t => t.transform.position + new Vector3(0.5f, -0.5f) == finger.position);
            s.AppendLine("finger: " + (near == null ? finger.position.ToString() : "tile " + near.defultOrder));
        }
        // The bar is read as tiles whose grandparent is named Level and whose parent's x scale is
        // above 0.01, sorted left to right. A parent shrunk to 0.01 or less drops its tile from
        // the bar.
        var bar = GameObject.Find("Level").GetComponentsInChildren<TileButton>()
            .Where(t => t.transform.parent.parent.name == "Level" && t.transform.parent.localScale.x > 0.01f).OrderBy(t => t.transform.position.x);
        s.AppendLine("bar: " + string.Join(" ", bar.Select(t => t.type)));
        return s.ToString();
    }

    static void Main(string[] args)
    {
        if (args.Length > 0)
        {
            // The first argument, when given, becomes persistentDataPath, which is the folder the
            // SaveGame stub writes its JSON files into.
            Application.persistentDataPath = args[0];
        }
        Game game = Launch();
        Console.WriteLine(game.State());
        string line;
        // The loop stops when the game requests quit, when input ends, or when the line is "quit".
        while (!Application.quitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.WriteLine(game.Do(line));
        }
    }
}
