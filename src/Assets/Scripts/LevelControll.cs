/*
 * Runs one level's board of TileButton children. Start deals types in shuffled triples. The first
 * Update marks every tile and then refreshes grey state and colliders. From then on the tiles list
 * is the board: removals, re-additions and withdrawals update it, and the shuffle, hint and guide
 * helpers read and retype the tiles in it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 关卡控制：挂在关卡预制体的根上，管理场地中的棋子
/// </summary>
public class LevelControll : MonoBehaviour
{
    // 场地中的棋子
    List<TileButton> tiles;
    // 新手引导的三个棋子
    List<TileButton> guideTiles = new List<TileButton>();
    // 遮挡关系已锁定
    bool isLock;
    System.Random random = new System.Random();

    public bool isAllRemove
    {
        get { return tiles.Count == 0; }
    }

    void Start()
    {
        tiles = new List<TileButton>(GetComponentsInChildren<TileButton>());
        // 按三个一组发类型，打乱后分给棋子
        List<int> types = new List<int>();
        // Assumes the tile count is a multiple of 3 so every tile gets a type; e.g. 12 tiles give
        // types 1 to 4, three of each. While grade is below 8 and isChannel is false, the first
        // triple uses hongbaoType instead of 1.
        for (int i = 0; i < tiles.Count / 3; i++)
        {
            int type = i + 1;
            if (i == 0 && MyGameInfo.Instance.grade < 8 && !MyGameInfo.Instance.isChannel)
            {
                type = MyGameInfo.hongbaoType;
            }
            types.Add(type);
            types.Add(type);
            types.Add(type);
        }
        types = types.OrderBy(t => random.Next()).ToList();
        for (int i = 0; i < tiles.Count; i++)
        {
            tiles[i].SetType(types[i]);
            tiles[i].InitOrder(i);
        }
    }

    void Update()
    {
        // 第一帧的触发器已经记下了遮挡关系，锁定
        if (!isLock)
        {
            // isLock starts false, so this runs only on the first Update, and every tile is marked
            // before any grey state or collider is refreshed.
            isLock = true;
            for (int i = 0; i < tiles.Count; i++)
            {
                tiles[i].luckTrigger = true;
                tiles[i].SetAllKeep();
            }
            UpdateCollider();
        }
        if (Input.GetMouseButtonUp(0))
        {
            // Iterates a copy, so tiles added to or removed from the list during MouseUp don't
            // break the loop.
            foreach (TileButton tile in tiles.ToArray())
            {
                tile.MouseUp();
            }
        }
    }

    public void UpdateCollider()
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            tiles[i].UpdateGrey();
            tiles[i].UpdateCollider();
        }
        TileButton.CanTouch = true;
    }

    public void DestroyTile(TileButton tile)
    {
        tiles.Remove(tile);
    }

    public void AddTileToLayer(TileButton tile)
    {
        if (!tiles.Contains(tile))
        {
            tiles.Add(tile);
        }
    }

    public void WithdrawTile(TileButton tile)
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            tiles[i].OnWithdrawTile(tile);
        }
    }

    /// <summary>
    /// 刷新：打乱场地中棋子的类型
    /// </summary>
    public void UpdateGame()
    {
        // Reuses the board's own types, so the count per type is unchanged; e.g. 1,1,2 may come
        // back as 2,1,1.
        List<int> types = tiles.Select(t => t.type).OrderBy(t => random.Next()).ToList();
        for (int i = 0; i < tiles.Count; i++)
        {
            tiles[i].SetType(types[i]);
        }
    }

    /// <summary>
    /// 提示：每个类型点一个场地中的棋子
    /// </summary>
    public void ClickTiles(List<int> types)
    {
        foreach (int type in types)
        {
            // Takes the first tile of that type in list order; a type with no tile left on the
            // board is skipped.
            TileButton tile = tiles.FirstOrDefault(t => t.type == type);
            if (tile != null)
            {
                tile.HintUp();
            }
        }
    }

    public int GetOneTileType()
    {
        return tiles.Count > 0 ? tiles[0].type : -1;
    }

    /// <summary>
    /// 新手引导：没被遮挡的三个同类型棋子，不够时把别处的同类型换过来
    /// </summary>
    public List<TileButton> GetGuideTiles()
    {
        if (guideTiles.Count > 0)
        {
            // Later calls return a copy of the cached guide tiles.
            return new List<TileButton>(guideTiles);
        }
        List<TileButton> free = tiles.Where(t => t.keepTiles.Count == 0).ToList();
        // The guide type is the one with the most uncovered tiles; on a tie, the type met first in
        // the list wins.
        int type = free.GroupBy(t => t.type).OrderByDescending(g => g.Count()).First().Key;
        guideTiles = free.Where(t => t.type == type).Take(3).ToList();
        // If fewer than three free tiles share that type, free tiles of other types are swapped
        // with unchosen guide-type tiles elsewhere, keeping type counts. E.g. free types A,A,B:
        // the B tile becomes A and a covered A becomes B.
        foreach (TileButton tile in free.Where(t => t.type != type).Take(3 - guideTiles.Count).ToList())
        {
            TileButton other = tiles.First(t => t.type == type && !guideTiles.Contains(t));
            other.SetType(tile.type);
            tile.SetType(type);
            guideTiles.Add(tile);
        }
        return new List<TileButton>(guideTiles);
    }

    public void SetAllTilesClick(bool b)
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            if (b)
            {
                tiles[i].UpdateCollider();
            }
            else
            {
                tiles[i].SetCollider(false);
            }
        }
    }

    public void SetClickTile(int i)
    {
        // Indexes only guide tiles still on the board, so after the first is cleared, index 0
        // means the second; an index past the end does nothing.
        List<TileButton> left = guideTiles.Where(t => tiles.Contains(t)).ToList();
        if (i < left.Count)
        {
            left[i].SetCollider(true);
        }
    }
}
