/*
 * Nine-box chest window: each key opens one box for a random cash amount, and a rewarded ad sets
 * the keys back to three. OnShown resets the per-showing state: openId holds opened indexes,
 * totalGet all winnings of this showing, unpaidGet winnings not yet passed to ObtainView. When the
 * last key is spent, unpaidGet goes to ObtainView and unopened boxes show a video marker; a later
 * click on one stores its index in id, and OnThree opens it after the ad.
 */
using FairyGUI;
using FUIFramework;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BoxView : UiBase
{
    GList list;
    int openNum;
    System.Random random = new System.Random();
    int id = -1;
    float totalGet;
    float unpaidGet;
    PathologicalGames.SpawnPool pool;
    List<int> openId;
    List<Transform> effects;
    public override string WinName => "BoxView";

    public override string PanelName => "MainPanel";

    protected override void OnInit()
    {
        base.OnInit();
        pool = MyGameManager.Instance.pool;
        UiObjs["btnNo"].asButton.onClick.Add(OnNo);
        UiObjs["btnDouble"].asButton.onClick.Add(OnDouble);
        UiObjs["btnGetThree"].asButton.onClick.Add(OnThree);
        list = UiObjs["listBox"].asList;
        list.itemRenderer = OnItemRenderer;
        list.onClickItem.Add(OnClickBox);
        list.draggable = false;
    }
    /// <summary>
    /// Starts at 1 each showing and grows with each click made without keys, widening the reward
    /// multiplier: 1 gives r from 1 to 3, 2 gives 2 to 7.
    /// </summary>
    int addkeyNum;
    void OnClickBox(FairyGUI.EventContext context)
    {
        GComponent item = (GComponent)context.data;
        int index = list.GetChildIndex(item);
        if (openId.Contains(index))
        {
            return;
        }
        //消耗品不足
        if (MyGameInfo.Instance.keys <= 0)
        {
            addkeyNum++;
            id = index;
            OnThree();
            return;
        }
        openId.Add(index);
        MyGameInfo.Instance.keys -= 1;
        openNum++;
        float needGet = MyGameInfo.Instance.GetHongbao();
        int r = random.Next(addkeyNum, addkeyNum * 4);
        // The amount is cut down to two decimals: 1.8 with r = 3 gives 1.8 × 3 / 18 = 0.3. A
        // result of 0 is raised to 0.01 unless grade is 8.
        needGet = Mathf.Floor(needGet * r / 18 * 100) / 100;
        if (needGet == 0 && MyGameInfo.Instance.grade != 8)
        {
            needGet = 0.01f;
        }
        totalGet += needGet;
        unpaidGet += needGet;
        item.GetChild("imgClose").asImage.visible = false;
        item.GetChild("GroupOpen").asGroup.visible = true;
        item.GetChild("txtGold").asTextField.text = "+" + needGet + "元";

        // The effect is wrapped into the box's holder graph and tracked so OnHide can despawn it.
        Transform t = pool.Spawn("effect_choujiangbaoxiang", Vector3.zero, Quaternion.identity);
        GGraph graph = item.GetChild("holder").asGraph;
        GoWrapper wrapper = new GoWrapper(t.gameObject);
        graph.SetNativeObject(wrapper);
        effects.Add(t);

        Refresh();
        if (MyGameInfo.Instance.keys <= 0)
        {
            UiObjs["groupKeys"].asGroup.visible = false;
            UiObjs["btnDouble"].asButton.visible = true;
            UiObjs["btnNo"].asButton.visible = false;
            // btnNo is hidden, then shown once a 3 s fade tween ends, so the double button is
            // offered first.
            UiObjs["btnNo"].asButton.TweenFade(1, 3f).OnComplete(() =>
            {
                UiObjs["btnNo"].asButton.visible = true;
            });
            ShowItemVideo();
            // Only the amount won since the last ObtainView is passed on, then unpaidGet restarts
            // at 0.
            MyGameInfo.Instance.currHongbao = unpaidGet;
            MyGameInfo.Instance.currHongbaoType = 3;
            UiManager.Instance.ShowWind("ObtainView");
            unpaidGet = 0;
        }
        AudioController.Play("hongbao");
    }
    private void OnItemRenderer(int index, GObject item)
    {
        item.asCom.GetChild("imgClose").asImage.visible = true;
        item.asCom.GetChild("GroupOpen").asGroup.visible = false;
        item.asCom.GetChild("imgVideo").asImage.visible = false;
    }
    void OnDouble(EventContext context)
    {
        AdControl.Instance.ShowRwAd("box_double_video", () => {
            // After the ad the whole showing's totalGet is shown, not just unpaidGet.
            MyGameInfo.Instance.currHongbao = totalGet;
            MyGameInfo.Instance.currHongbaoType = 3;
            UiManager.Instance.ShowWind("ObtainView");
            DoHideAnimation();
        }, null, null);
    }

    void ClickID(int id)
    {
        // Builds a click event for the box at id so OnClickBox runs as if it were tapped.
        EventContext e = new EventContext();
        e.data = list.GetChildAt(id);
        OnClickBox(e);
    }

    void OnThree()
    {
        AdControl.Instance.ShowRwAd("box_video", () => {
            // Keys are set to three, not added; a box tapped while keys were empty is then opened.
            MyGameInfo.Instance.keys = 3;
            UiObjs["btnGetThree"].asButton.visible = false;
            UiObjs["btnDouble"].asButton.visible = false;
            UiObjs["groupKeys"].asGroup.visible = true;
            HideItemVideo();
            Refresh();
            if (id != -1)
            {
                ClickID(id);
                id = -1;
            }
        }, null, null);
    }

    void OnNo()
    {
        DoHideAnimation();
        // After closing, WinView opens only when MyGameInfo reports a won round.
        if (MyGameInfo.Instance.isWining)
        {
            UiManager.Instance.ShowWind("WinView");
        }
    }
    void HideItemVideo()
    {
        // Both loops assume the nine items set in OnShown.
        for (int i = 0; i < 9; i++)
        {
            list.GetChildAt(i).asCom.GetChild("imgVideo").asImage.visible = false;
        }
    }
    void ShowItemVideo()
    {
        for (int i = 0; i < 9; i++)
        {
            if (!openId.Contains(i))
            {
                list.GetChildAt(i).asCom.GetChild("imgVideo").asImage.visible = true;
            }
        }
    }

    protected override void OnShown()
    {
        base.OnShown();
        totalGet = 0;
        unpaidGet = 0;
        openNum = 0;
        openId = new List<int>();
        effects = new List<Transform>();
        list.numItems = 9;
        addkeyNum = 1;
        
        UiObjs["btnNo"].asButton.visible = false;
        UiObjs["btnDouble"].asButton.visible = false;
        UiObjs["groupKeys"].asGroup.visible = true;
        Refresh();
    }
    void Refresh()
    {
        // Shows key1 to key3 up to the key count: two keys show key1 and key2.
        for (int i = 1; i < 4; i++)
        {
            if (MyGameInfo.Instance.keys >= i)
            {
                UiObjs["key" + i].asImage.visible = true;
            }
            else
            {
                UiObjs["key" + i].asImage.visible = false;
            }
        }
    }
    void ShowAD()
    {
        AdControl.Instance.ShowMessageAd("msg", 0, 0, null, null, null);
        AdControl.Instance.HideBanner();
    }
    void HideAD()
    {
        AdControl.Instance.HideMessageAd();
    }

    protected override void OnHide()
    {
        base.OnHide();
        // Every effect spawned during this showing is returned to the pool at once.
        for (int i = 0; i < effects.Count; i++)
        {
            pool.Despawn(effects[i], 0);
        }
    }

}
