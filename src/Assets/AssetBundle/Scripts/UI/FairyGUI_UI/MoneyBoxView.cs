/*
 * Runs the piggy-bank reward window. The progress bar shows PigProgress, and Check picks one of
 * three states: at 100 or more and at 80 or more the video button is enabled and transition t2 or
 * t1 loops, and below 80 the button is disabled and those loops stop. Each finished rewarded ad
 * adds one to PigVideo. On the third, a reward is computed from GetHongbao, progress and count are
 * reset, and ObtainView opens with currHongbaoType 3.
 */
using FUIFramework;
using FairyGUI;
using UnityEngine;
using DG.Tweening;

public class MoneyBoxView : UiBase
{
    public override string WinName
    {
        get { return "MoneyBoxView"; }
    }
    public override string PanelName
    {
        get
        {
            return "MainPanel";
        }
    }
    /// <summary>
    /// The transitions named here are the ones used through UiTions below.
    /// </summary>
    public override string[] TionNameArray => new string[] { "t0", "t1", "t2" };
    #region init
    protected override void OnInit()
    {
        base.OnInit();
        UiObjs["btnVideo"].asButton.onClick.Add(OnVideo);
        UiObjs["btnNo"].asButton.onClick.Add(OnClose);

        var graph = UiObjs["holder"].asGraph;
        // The effect is spawned once from the pool at init and wrapped so the holder graph can
        // show it.
        var wrapper = new GoWrapper(MyGameManager.Instance.pool.Spawn("effect_hongbao",  Vector3.zero, Quaternion.identity).gameObject);
        graph.SetNativeObject(wrapper);
    }
    void OnClose(EventContext context)
    {
        // Closing sets TileButton.CanTouch back to true before hiding.
        TileButton.CanTouch = true;
        DoHideAnimation();
    }
    void OnVideo(EventContext context)
    {
       
        // The callback runs after the "cqg_video" rewarded ad. The next three views happen only
        // inside it.
        AdControl.Instance.ShowRwAd("cqg_video", () => { 
        // 设置视频播放后 action  
        MyGameInfo.Instance.PigVideo += 1;
        UiObjs["btnVideo"].asButton.touchable = true;

            // The reward is tripled at full progress. Otherwise it is multiplied by 2.4 and
            // floored to cents: for example, 0.37 becomes 0.888, then floor(88.8) / 100 = 0.88.
            if (MyGameInfo.Instance.PigVideo >= 3)
            {
                var give = MyGameInfo.Instance.GetHongbao();
                if (MyGameInfo.Instance.PigProgress>=100)
                {
                    give = give * 3;
                }
                else
                {
                    give = Mathf.Floor(give * 2.4f * 100) / 100;
                }

                    MyGameInfo.Instance.currHongbao = give;
                MyGameInfo.Instance.PigVideo = 0;
                MyGameInfo.Instance.PigProgress = 0;
                UiObjs["proMoney"].asProgress.value = MyGameInfo.Instance.PigProgress;
                // Progress is now 0, so Check takes the below-80 branch, which stops t1 and t2 and
                // disables the button.
                SetButtonNum(0);
                MyGameInfo.Instance.currHongbaoType = 3;
                UiManager.Instance.ShowWind("ObtainView");
                Check();
                SetButtonNum(MyGameInfo.Instance.PigVideo);
                SetVideoButton(false);
            }
            else
            {
                SetButtonNum(MyGameInfo.Instance.PigVideo);
            }
            
            
        }, null, null);
    }
    /// <summary>
    /// Loads the package item named "&lt;n&gt;_3". For example, PigVideo 2 gives "2_3", so each
    /// count shown needs a matching item.
    /// </summary>
    void SetButtonNum(int n)
    {
        UiObjs["btnVideo"].asButton.GetChild("loderNum").asLoader.url= UIPackage.GetItemURL("MainPanel", n + "_3");
    }
    #endregion
    #region show UI

    protected override void OnShown()
    {
        base.OnShown();
        Check();
        UiObjs["proMoney"].asProgress.value = MyGameInfo.Instance.PigProgress;
        SetButtonNum(MyGameInfo.Instance.PigVideo);
    }

    /// <summary>
    /// For example, PigProgress 85 loops t1, shows imgRed2 in color and grays imgRed3.
    /// </summary>
    void Check()
    {
        if (MyGameInfo.Instance.PigProgress>=100)
        {
            UiObjs["imgRed2"].asImage.grayed = false;
            UiObjs["imgRed3"].asImage.grayed = false;
            SetVideoButton(true);
            UpdateTion("t2");
            return;
        }
        if (MyGameInfo.Instance.PigProgress >= 80)
        {
            UiObjs["imgRed2"].asImage.grayed = false;
            UiObjs["imgRed3"].asImage.grayed = true;
            SetVideoButton(true);
            UpdateTion("t1");
            return;
        }

            UiObjs["imgRed2"].asImage.grayed = true;
            UiObjs["imgRed3"].asImage.grayed = true;
        SetVideoButton(false);
        if (UiTions["t1"].playing)
        {
            UiTions["t1"].Stop();
        }
        if (UiTions["t2"].playing)
        {
            UiTions["t2"].Stop();
        }
        
    }

    void SetVideoButton(bool b)
    {
        UiObjs["btnVideo"].asButton.touchable = b;
        UiObjs["btnVideo"].asButton.grayed = !b;
        if (b)
        {
            UiTions["t0"].Play();
        }
        else
        {
            UiTions["t0"].Stop();
        }
    }
    /// <summary>
    /// Replays itself on completion, so it loops until Check calls Stop.
    /// </summary>
    void UpdateTion(string name)
    {
        UiTions[name].Play(() => {
            UpdateTion(name);
        });
    }
    #endregion
    protected override void OnHide() {
        base.OnHide();
    }
}
