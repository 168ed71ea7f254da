/*
 * Runs one round of a tile-matching game and the ad timing around it. OnInit must run first: it
 * finds the scene anchors, builds the seven slot positions of the bar and picks the prefab path
 * that LoadLevel uses. A click flows ClickTile → AddList, which inserts the tile beside its type
 * and marks a full triple in destoryTiles → CheckRemove, which tweens the triple away and
 * schedules OnWining or OnFailing → MoveList, which slides tiles into their slots. The tiles list,
 * destoryTiles and the isWining and isWithdrawing flags are shared by clicks, undo, hints and
 * revival, and ResetLevelData clears them for each level.
 */
using DG.Tweening;
using FUIFramework;
using PathologicalGames;
using System.Collections.Generic;
using UnityEngine;
using Util;

/// <summary>
/// Parameterless signature shared by every game event below.
/// </summary>
public delegate void Wining();

public class MyGameManager : Singleton<MyGameManager>
{
    /// <summary>
    /// Star count stored for currLevel when the round is won.
    /// </summary>
    public int currStars;
    Transform currLevelObj;
    Transform levelParent;
    public event Wining OnWin;//胜利
    public event Wining OnFail;//失败
    public event Wining OnClickTile;//点击Tile
    public event Wining OnWithdrawTile;//撤销Tile
    public event Wining ClickStart;
    public event Wining DoHint;//执行提示方法
    public event Wining ClickHint;//点击提示按钮
    public event Wining OnOpen;//点击打开红包
    public event Wining OnWinMsg;//


    //胜利/开宝箱 插屏广告控制参数
    string winExtraParams;
    /// <summary>
    /// Start levels and intervals parsed from the ad parameter strings by GetAdIntExtraParams; the
    /// Have*IntAd methods compare a level against them.
    /// </summary>
    int winStart;
    int failStart;
    int winInterval;
    int failInterval;

    //刷新/唤醒 插屏广告控制参数
    string refreshExtraParams = "";
    int refreshStart;
    int refreshInterval;

    //唤醒/复活 广告控制参数
    string awakenExtraParams="";
    int awakenStart;
    int awakenInterval;

    /// <summary>
    /// Spawn pool named "pool", used here for the clear effect and by BoxView for its chest
    /// effects.
    /// </summary>
    public PathologicalGames.SpawnPool pool;
    public byte[] bytes;
    /// <summary>
    /// LevelControll on the loaded level prefab; clicks, undo, hints and revival all hand layout
    /// work to it.
    /// </summary>
    public LevelControll levelControll;

    public void OnInit()
    {
        pool = PathologicalGames.PoolManager.Pools["pool"];
        levelParent = GameObject.Find("Level").transform;
        startPoint = GameObject.Find("Bottom/StartPoint").transform;
        loadBG = GameObject.Find("Scene/LoadBG").transform;
        tiles = new List<TileButton>();
        tilePoints = new List<Vector3>();
        // Seven slots 1.315 units apart along x from StartPoint, so slot 3 sits 3.945 to the
        // right; the count matches the bar limit of 7 checked throughout.
        for (int i = 0; i < 7; i++)
        {
            tilePoints.Add(startPoint.position + new Vector3(1.315f * i, 0, 0));
        }
        GetAdIntExtraParams();
        // The hint camera and finger are only created here, for player levels below 15; the finger
        // starts parked far from the play area.
        if (MyGameInfo.Instance.playerLevel < 15)
        {
            hintCamera = GameObject.Instantiate(Resources.Load<Camera>("Prefabs/HintCamera"));
            hintCamera.transform.position = new Vector3(0, 0, -10);
            hintCamera.orthographicSize = Camera.main.orthographicSize;
            finger = GameObject.Instantiate(Resources.Load<Transform>("Prefabs/Finger"));
            finger.position = new Vector3(1000, 1000, 1000);
        }
        // Prefix for level prefabs; LoadLevel appends the number, e.g. level 12 loads
        // "Prefabs/Level 1/level12" when isChannel is false.
        if (MyGameInfo.Instance.isChannel)
        {
            path = "Prefabs/MaterialLevels/level";
        }
        else
        {
            path = "Prefabs/Level 1/level";
        }
    }
    void GetAdIntExtraParams()
    {
        // The four requests are nested, so each starts only after the previous answer arrives.
        // Each answer is read by fixed character positions: the first character is the start level
        // and the third the interval, so "3,2" gives start 3 and interval 2; an empty answer
        // leaves both at 0.
        AdControl.Instance.GetAdIntExtraParams("level_up", (string winInfo) => {
            Debug.Log("胜利插屏信息：" + winInfo);
            winExtraParams = winInfo;
            if (winExtraParams.Length > 0)
            {
                winStart = int.Parse(winExtraParams.Substring(0, 1));
                winInterval = int.Parse(winExtraParams.Substring(2, 1));
            }

            AdControl.Instance.GetAdIntExtraParams("level_fail", (string failInfo) =>
            {
                Debug.Log("失败插屏信息：" + failInfo);
                failExtraParams = failInfo;
                if (failExtraParams.Length > 0)
                {
                    failStart = int.Parse(failExtraParams.Substring(0, 1));
                    failInterval = int.Parse(failExtraParams.Substring(2, 1));
                }
                
                AdControl.Instance.GetAdIntExtraParams("home", (string refreshInfo) =>
                {
                    Debug.Log("刷新插屏信息：" + refreshInfo);
                    refreshExtraParams = refreshInfo;
                    if (refreshExtraParams.Length > 0)
                    {
                        refreshStart = int.Parse(refreshExtraParams.Substring(0, 1));
                        refreshInterval = int.Parse(refreshExtraParams.Substring(2, 1));
                    }
                    AdControl.Instance.GetAdIntExtraParams("game_awaken", (string awakenInfo) =>
                    {
                        Debug.Log("唤醒插屏信息：" + awakenInfo);
                        awakenExtraParams = awakenInfo;
                        if (awakenExtraParams.Length > 0)
                        {
                            awakenStart = int.Parse(awakenExtraParams.Substring(0, 1));
                            awakenInterval = int.Parse(awakenExtraParams.Substring(2, 1));
                        }
                    });
                });
            });
        });
    }
    /// <summary>
    /// Picks up a LevelControll already placed under the Level object, for a level not created by
    /// LoadLevel.
    /// </summary>
    public void EditorM()
    {
        levelControll = levelParent.GetComponentInChildren<LevelControll>();
    }
    public void OnClickHint()
    {
        ClickHint?.Invoke();
    }
    public void OnOpenHongbao()
    {
        OnOpen?.Invoke();
    }
    public void OnFailing()
    {
        // isWining marks the round as decided, so a fail after a win, or a second fail, is ignored
        // until ResetLevelData or Resurrection clears it.
        if (isWining == true)
        {
            return;
        }
        isWining = true;
        TileButton.CanTouch = false;
        Debug.Log("Failing");
        OnFail?.Invoke();
        // "level_failp" is sent on every fail; "level_fail" only while IsClick reports false for
        // currLevel + 1000, an offset that keeps this key apart from currLevel (win) and currLevel
        // + 2000 (start).
        AdControl.Instance.SendEvent("level_failp", MyGameInfo.Instance.currLevel.ToString());
        if (!MyGameInfo.Instance.IsClick(MyGameInfo.Instance.currLevel + 1000))
        {
            AdControl.Instance.SendEvent("level_fail", MyGameInfo.Instance.currLevel.ToString());
        }
    }
    public void OnWining()
    {
        Debug.Log("Wining");
        if (isWining == true)
        {
            return;
        }
        isWining = true;
        // Rewards are written before OnWin fires, so listeners read the updated level, progress,
        // keys and hongbao type.
        MyGameInfo.Instance.SetLevelStar(MyGameInfo.Instance.currLevel, currStars);
        
        MyGameInfo.Instance.playerLevel += 1;
        MyGameInfo.Instance.PigProgress += 20;
        MyGameInfo.Instance.keys += 1;
        MyGameInfo.Instance.currHongbaoType = 1;
        OnWin?.Invoke();
        if (!MyGameInfo.Instance.IsClick(MyGameInfo.Instance.currLevel))
        {
            AdControl.Instance.SendEvent("level_win", MyGameInfo.Instance.currLevel.ToString());
        }
    }
    public void DestoryLevel()
    {
        if (currLevelObj != null)
        {
            GameObject.Destroy(currLevelObj.gameObject);
        }
    }
    public void LoadLevel(int level)
    {
        if (currLevelObj != null)
        {
            GameObject.Destroy(currLevelObj.gameObject);
        }
        // Levels past maxLevel are replaced by a random one from 30 up to maxLevel - 1, e.g.
        // maxLevel 200 gives 30 to 199.
        if (level > MyGameInfo.Instance.maxLevel)
        {
            level = new System.Random().Next(30, MyGameInfo.Instance.maxLevel);
            MyGameInfo.Instance.currLevel = level;
        }
        // Runs before the new prefab is created, so its 0.1 s delayed destroy only reaches objects
        // already under levelParent, including bar tiles that ClickTile moved there.
        ResetLevelData();

        MyGameInfo.Instance.currLevel = level;

        currLevelObj = GameObject.Instantiate(Resources.Load<GameObject>(path + level.ToString()), levelParent).transform;
        levelControll = currLevelObj.GetComponent<LevelControll>();
        // The banner is shown from player level 3 upward; the start event uses the same IsClick
        // pattern with offset 2000.
        if (MyGameInfo.Instance.playerLevel >= 3)
        {
            AdControl.Instance.ShowBanner();
        }
        if (!MyGameInfo.Instance.IsClick(MyGameInfo.Instance.currLevel + 2000))
        {
            AdControl.Instance.SendEvent("Levelstart", MyGameInfo.Instance.currLevel.ToString());
        }
    }
    void ResetLevelData()
    {
        tiles = new List<TileButton>();
        isWithdrawing = false;
        isWining = false;
        for (int i = 0; i < levelParent.childCount; i++)
        {
            GameObject.Destroy(levelParent.GetChild(i).gameObject, 0.1f);
        }
    }
    public void GoToLevel(int level)
    {
        LoadLevel(level);
        // GameView is opened only if it is not already open, so repeated loads reuse it.
        if (!UiManager.Instance.IsOpenWindow("GameView"))
        {
            UiManager.Instance.ShowWind("GameView");
        }
    }
    public void ReStart()
    {
        LoadLevel(MyGameInfo.Instance.currLevel);
        if (!UiManager.Instance.IsOpenWindow("GameView"))
        {
            UiManager.Instance.ShowWind("GameView");
        }
    }
    public void Resurrection()
    {
        if (!UiManager.Instance.IsOpenWindow("GameView"))
        {
            UiManager.Instance.ShowWind("GameView");
        }
        // Ungreys the bar, then sends the three right-most tiles back to the level through
        // LevelControll and drops them from the bar, so at least three tiles must be present, as
        // after a fail with seven. isWining is cleared afterwards so the round can end again.
        for (int i = 0; i < tiles.Count; i++)
        {
            tiles[i].SetGrey(false);
        }
        for (int i = 0; i < 3; i++)
        {
            tiles[tiles.Count - 1].OnBackTo2();
            levelControll.AddTileToLayer(tiles[tiles.Count - 1]);
            levelControll.WithdrawTile(tiles[tiles.Count - 1]);
            tiles.RemoveAt(tiles.Count - 1);
        }
        isWining = false;
        levelControll.UpdateCollider();
    }
    public void NextLevel()
    {
        LoadLevel(MyGameInfo.Instance.currLevel + 1);
        if (!UiManager.Instance.IsOpenWindow("GameView"))
        {
            UiManager.Instance.ShowWind("GameView");
        }
    }
    public void StartGame()
    {
        // playerLevel grows by one per win in OnWining, so the next level to play is playerLevel +
        // 1.
        LoadLevel(MyGameInfo.Instance.playerLevel + 1);
        UiManager.Instance.ShowWind("GameView");
    }
    string failExtraParams="";

    public void HideBG()
    {
        loadBG.gameObject.SetActive(false);
    }
    #region 关卡操作
    #region 基本
    //大里的所有棋子
    List<TileButton> tiles;
    //小里的所有位置
    List<Vector3> tilePoints;
    //当前点击的棋子
    public TileButton clickTile;
    //当前撤销的棋子
    public TileButton withdrawTile;
    //第一个位置
    public Transform startPoint;
    //可删除的棋子
    List<TileButton> destoryTiles;
    //撤销中
    bool isWithdrawing;
    //胜利中
    bool isWining;
    #endregion
    #region 单个
    public void ClickTile(TileButton tile)
    {
        // A full bar of seven takes no more tiles; CheckRemove has already scheduled the fail in
        // that case.
        if (tiles.Count >= 7)
        {
            return;
        }
        clickTile = tile;
        // AddList must precede CheckRemove, since it fills destoryTiles when this tile completes a
        // triple.
        levelControll.DestroyTile(tile);

        AddList(tile);
        tile.OnMoveToList();
        OnClickTile?.Invoke();
        CheckRemove();
        // Re-parents the tile's parent under levelParent, where ResetLevelData's sweep of
        // levelParent's children destroys it on the next load.
        tile.transform.parent.SetParent(levelParent);
    }
    int listTileIndex;
    void CheckRemove()
    {
        Sequence sequence = DOTween.Sequence();

        // Without a triple only a full bar matters: at 0.5 s every tile plays Failing and at 0.8 s
        // the round is lost.
        if (destoryTiles == null)
        {
            if (tiles.Count == 7)
            {
                sequence.InsertCallback(0.5f, () => {
                    for (int i = 0; i < tiles.Count; i++)
                    {
                        tiles[i].Failing();
                    }
                });
                sequence.InsertCallback(0.8f, () => {
                    OnFailing();
                });
            }
            return;
        }
        // destoryTiles is taken and cleared first, so the next click starts from null. Each of the
        // three tiles shrinks to zero from 0.5 s over 0.3 s.
        List<TileButton> removeTiles = destoryTiles;
        destoryTiles = null;
        sequence = DOTween.Sequence();
        for (int i = 0; i < removeTiles.Count; i++)
        {
            sequence.Insert(0.5f, removeTiles[i].transform.parent.DOScale(0, 0.3f));
            removeTiles[i].Remove();
        }
        sequence.InsertCallback(0.5f, () => {
            // The effect spawns on the middle tile of the triple. At player level 0 it and two
            // levels of children go to layer 8 and stay spawned; otherwise it is despawned after
            // 1.5 s.
            Transform t = pool.Spawn("effect_xiaochu", removeTiles[1].transform.position, Quaternion.identity);
            AudioController.Play("clear");
            if (MyGameInfo.Instance.playerLevel == 0)
            {
                t.gameObject.layer = 8;
                for (int i = 0; i < t.childCount; i++)
                {
                    t.GetChild(i).gameObject.layer = 8;

                    for (int j = 0; j < t.GetChild(i).childCount; j++)
                    {
                        t.GetChild(i).GetChild(j).gameObject.layer = 8;
                    }
                }
            }
            else
            {
                pool.Despawn(t, 1.5f);
            }
        });

        // A win needs an empty bar and LevelControll reporting every tile removed; otherwise a
        // triple of the hongbao type opens OpenHongbaoView at 0.6 s.
        if (tiles.Count == 0 && levelControll.isAllRemove)
        {
            sequence.InsertCallback(1f, () => {
                OnWining();
            });
        }
        else if (removeTiles[0].type == MyGameInfo.hongbaoType)//开红包
        {
            sequence.InsertCallback(0.6f, () => {
                MyGameInfo.Instance.currHongbaoType = 4;
                UiManager.Instance.ShowWind("OpenHongbaoView");
            });

        }
        sequence.Play();
        // When the sequence ends the remaining tiles slide left to close the gap, e.g. a lone B
        // left in slot 3 after an A triple moves to slot 0.
        sequence.OnComplete(() =>
        {
            MoveList(0);
            ClickStart?.Invoke();
        });
    }
    //添加前调用
    void AddList(TileButton tile)
    {
        // insertIndex becomes one past the last tile of the same type, keeping types grouped: bar
        // [A,A,B] plus A gives index 2 and [A,A,A,B]; the three A go to destoryTiles and leave the
        // list, leaving [B]. Since each triple leaves at once, sameTiles never exceeds three.
        // MoveList runs before the removal so the three still fly to their slots before
        // CheckRemove shrinks them.
        if (tiles.Count > 0)
        {
            int insertIndex = tiles.Count;
            List<TileButton> sameTiles = new List<TileButton>();
            for (int i = 0; i < tiles.Count; i++)
            {
                if (tiles[i].type == tile.type)
                {
                    insertIndex = i + 1;
                    sameTiles.Add(tiles[i]);
                }
            }
            sameTiles.Add(tile);
            tiles.Insert(insertIndex, tile);
            MoveList(0);
            if (sameTiles.Count == 3)
            {
                destoryTiles = sameTiles;
                for (int i = 0; i < destoryTiles.Count; i++)
                {
                    tiles.Remove(destoryTiles[i]);
                }
            }
        }
        else
        {
            // An empty bar just takes the tile into slot 0.
            tiles.Add(tile);
            MoveList(tiles.Count - 1);
        }
    }
    void MoveList(int startIndex)
    {
        for (int i = startIndex; i < tiles.Count; i++)
        {
            // Only tiles away from their slot get a 0.5 s move and a sort order equal to the slot
            // index.
            if (tiles[i].transform.parent.position != tilePoints[i])
            {
                tiles[i].transform.parent.DOMove(tilePoints[i], 0.5f);
                tiles[i].SetOrder(i);
            }
        }
    }
    #endregion
    #region 撤销
    public bool WithdrawTile()
    {
        // Undo is refused on a full or empty bar and while a previous undo is pending. It takes
        // the right-most tile, disables touches and leaves withdrawTile for WithdrawUpdate.
        if (tiles.Count >= 7 || tiles.Count < 1 || isWithdrawing)
        {
            return false;
        }

        isWithdrawing = true;
        TileButton.CanTouch = false;
        tiles[tiles.Count - 1].OnBackTo();
        withdrawTile = tiles[tiles.Count - 1];
        tiles.RemoveAt(tiles.Count - 1);
        return true;
    }
    public void WithdrawUpdate()
    {
        // Second half of an undo: returns withdrawTile to the level layout and clears
        // isWithdrawing so WithdrawTile accepts the next request.
        OnWithdrawTile?.Invoke();
        levelControll.AddTileToLayer(withdrawTile);
        isWithdrawing = false;
    }
    #endregion
    public void UpdateTiles()
    {
        levelControll.UpdateGame();
    }
    #endregion
    #region 提示
    public bool Hint()
    {
        if (tiles.Count >= 7 ||isWining)
        {
            return false;
        }
        List<int> hints = GetHintTile();
        // Refused when no hint exists, or when two tiles are needed but a bar of six has room for
        // only one.
        if (hints.Count == 0 || hints.Count == 2 && tiles.Count == 6)
        {
            return false;
        }
        levelControll.ClickTiles(hints);
        return true;
    }
    public List<int> GetHintTile()
    {
        List<int> hints = new List<int>();
        // With an empty bar the hint is three tiles of one type from the level, or nothing if
        // GetOneTileType returns -1.
        if (tiles.Count == 0)
        {
            int type = levelControll.GetOneTileType();
            if (type == -1)
            {
                return hints;
            }
            hints.Add(type);
            hints.Add(type);
            hints.Add(type);
            return hints;
        }
        int lastType = 0;
        // Because the bar is grouped by type, two neighbours of one type mean one more tile
        // completes a triple: [C,D,D] returns [D]. With no pair, two more of the first tile's type
        // are asked for: [C,D] returns [C,C].
        for (int i = 0; i < tiles.Count; i++)
        {
            if (lastType == 0)
            {
                lastType = tiles[i].type;
            }
            else
            {
                if (lastType == tiles[i].type)
                {
                    hints.Add(tiles[i].type);
                    return hints;
                }
                else
                {
                    lastType = tiles[i].type;
                }
            }
        }
        hints.Add(tiles[0].type);
        hints.Add(tiles[0].type);
        return hints;
    }
    public List<TileButton> GetGuideTiles()
    {
        return levelControll.GetGuideTiles();
    }

    #endregion
    #region 广告
    public void OnWinMSG()
    {
        OnWinMsg?.Invoke();
    }
    /// <summary>
    /// 是否展示胜利后插屏广告
    /// </summary>
    /// <param name="level">关卡，从1开始计数</param>
    /// <returns></returns>
    public bool HaveWinIntAd(int level)
    {
        // With no parameters every level shows the ad. Otherwise levels below winStart never do,
        // and later ones only when divisible by winInterval: start 3, interval 2 gives ads at 4, 6
        // and 8.
        if (winExtraParams != null && winExtraParams.Length > 0)
        {
            if (level < winStart)
            {
                return false;
            }else if (level % winInterval == 0)
            {
                return true;
            }
            return false;
        }
        return true;
    }
    /// <summary>
    /// 是否展示失败后插屏广告
    /// </summary>
    /// <param name="level">关卡，从1开始计数</param>
    /// <returns></returns>
    public bool HaveFailIntAd(int level)
    {
       // Same rule as HaveWinIntAd, using the level_fail start and interval.
       if (failExtraParams.Length > 0)
        {
            if (level < failStart)
            {
                return false;
            }else if (level % failInterval == 0)
            {
                return true;
            }
            return false;
        }
        return true;
    }
    /// <summary>
    /// 是否展示提示刷新后插屏广告
    /// </summary>
    /// <param name="level">关卡，从1开始计数</param>
    /// <returns></returns>
    public bool HaveRefreshIntAd(int level)
    {
        // Same rule, using the home start and interval.
        if (refreshExtraParams.Length > 0)
        {
            if (level < refreshStart)
            {
                return false;
            }
            else if (level % refreshInterval == 0)
            {
                return true;
            }
            return false;
        }
        return true;
    }
    /// <summary>
    /// 是否展示唤醒后插屏广告
    /// </summary>
    /// <param name="level">关卡，从1开始计数</param>
    /// <returns></returns>
    public bool HaveAwakenIntAd(int level)
    {
        // Same rule, using the game_awaken start and interval.
        if (awakenExtraParams.Length > 0)
        {
            if (level < awakenStart)
            {
                return false;
            }
            else if (level % awakenInterval == 0)
            {
                return true;
            }
            return false;
        }
        return true;
    }

    #endregion
    /// <summary>
    /// Loading backdrop found in OnInit and turned off by HideBG.
    /// </summary>
    Transform loadBG;

    #region spine 小手
    public Camera hintCamera;
    public Transform finger;
    #endregion
    string path;
}
