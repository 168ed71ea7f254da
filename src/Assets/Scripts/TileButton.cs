/*
 * Drives one tile of a stacking puzzle. Each tile tracks in keepTiles the tiles on higher sorting
 * layers that overlap it, and while any remain it is greyed and its collider disabled. Overlaps
 * come from 2D triggers until luckTrigger is set, and events from MyGameManager then remove a
 * clicked tile or restore a withdrawn one. The statics OnDownTile and CanTouch are shared by all
 * tiles to gate pressing. Scaling and moving act on the parent transform, which is what gets
 * reparented and destroyed.
 */
using DG.Tweening;
using UnityEngine;
using Util;

public class TileButton : MonoBehaviour
{
    // 是否点击
    public static bool OnDownTile = false;
    /// <summary>
    /// Presses are ignored until this is true; OnBackTo sets it once a returned tile lands.
    /// </summary>
    public static bool CanTouch = false;

    [HideInInspector]
    public int defultOrder, type;
    [HideInInspector]
    public string defultOrderLayer;
    SpriteRenderer sprenderer;
    Tween tween;
    public double sortingLayer;
    // 位于顶部的物体
    public System.Collections.Generic.List<TileButton> keepTiles;
    /// <summary>
    /// Snapshot of keepTiles taken by SetAllKeep; a withdrawn tile is put back only if it appears
    /// here.
    /// </summary>
    public System.Collections.Generic.List<TileButton> allKeepTiles;

    public bool luckTrigger;
    bool isUp;
    Vector3 defultPos;
    Transform defultParent;

    private void Awake()
    {
        sprenderer = GetComponent<SpriteRenderer>();
        // Only the last character of the layer name is parsed, so a name ending in 3 gives 3; a
        // name not ending in a digit throws here.
        sortingLayer = int.Parse(sprenderer.sortingLayerName.Substring(sprenderer.sortingLayerName.Length - 1));
        defultOrderLayer = sprenderer.sortingLayerName;
        keepTiles = new System.Collections.Generic.List<TileButton>();
        allKeepTiles = new System.Collections.Generic.List<TileButton>();
        luckTrigger = false;
        // The grandparent, since the parent is the container that moves, scales and gets
        // reparented.
        defultParent = transform.parent.parent;
        defultPos = Vector3.zero;
    }

    private void Start()
    {
        MyGameManager.Instance.OnClickTile += Instance_OnClickTile;
        MyGameManager.Instance.OnWithdrawTile += Instance_OnWithdrawTile;
    }

    private void Instance_OnWithdrawTile()
    {
        // The manager sets withdrawTile before raising the event, and every tile checks whether it
        // was once covered by it.
        if (allKeepTiles.Contains(MyGameManager.Instance.withdrawTile))
        {
            keepTiles.Add(MyGameManager.Instance.withdrawTile);
            UpdateGrey();
            UpdateCollider();
        }
    }

    public void OnWithdrawTile(TileButton tile)
    {
        if (allKeepTiles.Contains(tile))
        {
            keepTiles.Add(tile);
            UpdateGrey();
            UpdateCollider();
        }
    }

    private void Instance_OnClickTile()
    {
        // An uncovered tile has nothing to remove and skips the update.
        if(keepTiles.Count < 1)
        {
            return;
        }
        if (keepTiles.Contains(MyGameManager.Instance.clickTile))
        {
            keepTiles.Remove(MyGameManager.Instance.clickTile);
            UpdateGrey();
            UpdateCollider();
        }
    }

    /// <summary>
    /// 初始化tile层级
    /// </summary>
    public void InitOrder(int i)
    {
        defultOrder = i;
        SetOrder(i);
    }

    /// <summary>
    /// 更改层级
    /// </summary>
    public void SetOrder(int i)
    {
        sprenderer.sortingOrder = i;
    }

    /// <summary>
    /// 设置tile类型
    /// </summary>
    public void SetType(int v)
    {
        type = v;
        sprenderer.sprite = Resources.Load<Sprite>("Icon/yyfn_ltsf_" + v.ToString("d2"));
    }

    public void SetOrderLayer(string n)
    {
        sprenderer.sortingLayerName = n;
    }

    public void OnMoveToList()
    {
        // Drawn on its own layer and made unclickable while in the list; any running tween is
        // stopped so the shrink is not fought.
        sprenderer.sortingLayerName = "PicthLayer";
        SetCollider(false);
        if (tween != null && tween.IsPlaying())
        {
            tween.Kill();
        }
        tween = transform.parent.DOScale(new Vector3(0.78f,0.78f), 0.5f).SetEase(Ease.OutBack);
    }

    public void OnBackTo()
    {
        // Once the tile is back in place, touch is re-enabled, the manager is told, and the layer,
        // order and collider from setup are restored.
        transform.parent.DOMove(defultPos, 0.5f).OnComplete(() =>
        {
            CanTouch = true;
            MyGameManager.Instance.WithdrawUpdate();
            transform.parent.SetParent(defultParent);
            sprenderer.sortingLayerName = defultOrderLayer;
            SetOrder(defultOrder);
            SetCollider(true);
        });
        tween = transform.parent.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Returns the tile like OnBackTo but leaves CanTouch, the manager and the collider unchanged.
    /// </summary>
    public void OnBackTo2()
    {
        transform.parent.DOMove(defultPos, 0.5f).OnComplete(() =>
        {
            transform.parent.SetParent(defultParent);
            sprenderer.sortingLayerName = defultOrderLayer;
            SetOrder(defultOrder);
        });
        tween = transform.parent.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
    }

    private void OnMouseEnter()
    {
        if (OnDownTile)
        {
            Uplift();
        }
    }

    private void OnMouseExit()
    {
        if (OnDownTile)
        {
            Down();
        }
    }

    public void MouseUp()
    {
        // Fires only for a tile that is currently lifted under a press, so releasing after
        // dragging off it does nothing.
        if (OnDownTile && isUp)
        {
            OnDownTile = false;
            Down();
            MyGameManager.Instance.ClickTile(this);
        }
    }

    private void OnMouseDown()
    {
        if (!CanTouch)
        {
            return;
        }
        OnDownTile = true;
        Uplift();
    }

    public void HintUp()
    {
        MyGameManager.Instance.ClickTile(this);
        SetGrey(false);
    }

    void Uplift()
    {
        isUp = true;
        tween = transform.parent.DOScale(new Vector3(1.1f, 1.1f, 1f), 0.5f).SetEase(Ease.OutBack);
        // 200 draws the lifted tile above the others until Down restores defultOrder.
        SetOrder(200);
        AudioController.Play("clickTile");
    }

    void Down()
    {
        isUp = false;
        if (tween != null && tween.IsPlaying())
        {
            tween.Kill();
        }
        tween = transform.parent.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
        SetOrder(defultOrder);
    }


    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (luckTrigger)
        {
            return;
        }
        // Assumes every trigger it meets carries a TileButton; only tiles on a higher layer count
        // as covering this one.
        TileButton tile = collision.transform.GetComponent<TileButton>();
        if (tile.sortingLayer > this.sortingLayer)
        {
            keepTiles.Add(tile);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (luckTrigger)
        {
            return;
        }
        TileButton tile = collision.transform.GetComponent<TileButton>();
        if (tile.sortingLayer > this.sortingLayer)
        {
            keepTiles.Remove(tile);
        }
    }


    public void KeepMoveOne(TileButton tile)
    {
        // Removes the covering tile without touching the collider, unlike UpdateCollider.
        keepTiles.Remove(tile);
        UpdateGrey();
    }

    public void UpdateGrey()
    {
        if (keepTiles.Count > 0)
        {
            SetGrey(true);
        }
        else
        {
            SetGrey(false);
        }
    }

    public void SetGrey(bool b)
    {
        if (b)
        {
            sprenderer.color = Color.grey;
        }
        else
        {
            sprenderer.color = Color.white;
        }
    }


    public void Failing()
    {
        sprenderer.DOColor(Color.grey, 0.3f).SetEase(Ease.Linear);
    }

    public void UpdateCollider()
    {
        if (keepTiles.Count > 0)
        {
            GetComponent<BoxCollider2D>().enabled = false;
        }
        else
        {
            GetComponent<BoxCollider2D>().enabled = true;
        }
        // Vector3.zero means not yet captured, so the first call records the tile's start position
        // for OnBackTo.
        if (defultPos != Vector3.zero)
        {
            return;
        }
        defultPos = transform.position;
    }

    public void SetAllKeep()
    {
        // Appends, so each call adds the current keepTiles again.
        for (int i = 0; i < keepTiles.Count; i++)
        {
            allKeepTiles.Add(keepTiles[i]);
        }
    }

    public void SetCollider(bool b)
    {
        GetComponent<BoxCollider2D>().enabled = b;
    }

    public void Remove()
    {
        // The parent is destroyed after one second, leaving time for any running animation.
        Destroy(transform.parent.gameObject,1f);
    }

    private void OnDestroy()
    {
        // Unsubscribing keeps the manager's events from calling into a destroyed tile.
        MyGameManager.Instance.OnClickTile -= Instance_OnClickTile;
        MyGameManager.Instance.OnWithdrawTile -= Instance_OnWithdrawTile;
    }
}
