/*
 * Runs a lucky wheel of up to ten spins, where the first is free and later ones require a rewarded
 * video. Five spins earn a bonus gift. Each spin calls GetNum for the result, ReSet to record it,
 * then tweens the wheel and hands the cell to Jiesuan. Jiesuan pays out, advances TurntableNum and
 * reloads config, the per-spin TurntableConfig that decides whether the next spin waits on a
 * cooldown measured from TurntableData. GetGit pays the gift from the same reward table.
 */
using System;
using UnityEngine;

using FUIFramework;
using FairyGUI;
using EasyExcelGenerated;
using DG.Tweening;

public class TurntableView : UiBase
{
    public override string WinName { get { return "TurntableView"; } }
    public override string PanelName { get { return "MainPanel"; } }
    /// <summary>
    /// Names the "t0" entry that ShowHint plays from UiTions.
    /// </summary>
    public override string[] TionNameArray { get { return new string[] { "t0" }; } }
    private System.Random random = new System.Random();
    private GComponent pan = null;
    /// <summary>
    /// Holds the config for the upcoming spin, loaded as GetTurntableConfig(LuckyTimes + 1).
    /// </summary>
    private TurntableConfig config;
    protected override void OnInit()
    {
        base.OnInit();
        ((GButton)UiObjs["btnLucky"]).onClick.Add(OnLucky);
        ((GButton)UiObjs["btnClose"]).onClick.Add(OnBack);
        pan = ((GComponent)UiObjs["comPan"]);
        ((GButton)UiObjs["btnGet"]).onClick.Add(OnGet);
        ((GButton)UiObjs["btnGetGit"]).onClick.Add(OnGetGit);

    }

    private void OnGetGit(EventContext context)
    {
        // Cleared before payout so UpdateGit draws an empty progress row.
        MyGameInfo.Instance.TurntableNum = 0;
        GetGit();
        UpdateGit();
    }

    private void OnGet(EventContext context)
    {

        ((GGroup)UiObjs["groupGet"]).visible = false;
    }

    private void OnLucky(EventContext context)
    {
        // Ten spins is the cap. LuckyTimes 0 means the free spin is unused, and any other count
        // below ten needs a video.
        if (MyGameInfo.Instance.LuckyTimes >= 10)
        {
            ShowHint();
        }else if(MyGameInfo.Instance.LuckyTimes == 0)
        {
            OnFree();
        }
        else
        {
            OnVideo();
        }

    }
    private void OnVideo()
    {
        AdControl.Instance.ShowRwAd("lucky_zp_video", delegate
        {

            int cell = GetNum();
           
            SettingClick(false);
            ReSet();

            Debug.Log(cell);
            // Five full turns (1800 degrees) plus 60 degrees per cell index. ReSet has just zeroed
            // the wheel, so this is an absolute target. Example: cell 3 gives 1800 + 180 = 1980
            // degrees.
            float rotation = 1800 + cell * 60;
            pan.TweenRotate(rotation, 4.5f).OnComplete(delegate ()
            {
                Jiesuan(cell);
            });

        });
    }
    private void OnFree()
    {
        int cell = GetNum();

        // Buttons stay locked for the whole spin. ReSet counts the spin before the tween starts.
        SettingClick(false);
        ReSet();

        Debug.Log(cell);
        float rotation = 1800 + cell * 60;
        pan.TweenRotate(rotation, 4.5f).OnComplete(delegate ()
        {
            Jiesuan(cell);
        });
    }
    /// <summary>
    /// Next(1, 5) yields 1 to 4 with equal odds. Values 2, 3 and 4 pay one, two or three times
    /// GetHongbaoHalf as a type 3 packet, and 1 grants two props.
    /// </summary>
    private void GetGit()
    {
        int i = random.Next(1, 5);
        if(i == 2 || i == 4||i == 3)
        {
            if (i == 2)
            {
                MyGameInfo.Instance.currHongbao = MyGameInfo.Instance.GetHongbaoHalf();
            }
            if(i == 3)
            {
                MyGameInfo.Instance.currHongbao = MyGameInfo.Instance.GetHongbaoHalf()*2;
            }
            if (i == 4)
            {
                MyGameInfo.Instance.currHongbao = MyGameInfo.Instance.GetHongbaoHalf()*3;
            }
            MyGameInfo.Instance.currHongbaoType = 3;
            UiManager.Instance.ShowWind("ObtainView");
            MyGameInfo.Instance.isPan = true;
            HideAD();
        }
        if(i == 1)
        {
            // Next(1, 4) yields 1 to 3, matching SetGit's ids and the prop1–prop3 icons. a and b
            // may be equal.
            int a = random.Next(1, 4);
            int b = random.Next(1, 4);
            SetGit(a);
            SetGit(b);
            ((GGroup)UiObjs["groupGet"]).visible = true;
            UiObjs["loder1"].asLoader.url = UIPackage.GetItemURL("MainPanel", "prop" + a);
            UiObjs["loder2"].asLoader.url = UIPackage.GetItemURL("MainPanel", "prop" + b);
            
        }
        

    }
    /// <summary>
    /// A one-second dummy tween delays payout after the wheel stops. Cells 2–4 pay as in GetGit,
    /// and cell 0 grants two props.
    /// </summary>
    private void Jiesuan(int n)
    {
        int i = 0;
        DOTween.To(() => i, x => i = x, 1, 1).OnComplete(delegate()
         {
            if (n == 2 || n == 4|| n == 3)
            {
                if (n == 2)
                {
                    MyGameInfo.Instance.currHongbao = MyGameInfo.Instance.GetHongbaoHalf();
                }
                if (n == 3)
                {
                    MyGameInfo.Instance.currHongbao = MyGameInfo.Instance.GetHongbaoHalf() * 2;
                }
                if (n == 4)
                {
                    MyGameInfo.Instance.currHongbao = MyGameInfo.Instance.GetHongbaoHalf() * 3;
                }
                MyGameInfo.Instance.currHongbaoType = 3;
                UiManager.Instance.ShowWind("ObtainView");
                MyGameInfo.Instance.isPan = true;
                HideAD();
            }
            if (n == 0)
            {
                int a = random.Next(1, 4);
                int b = random.Next(1, 4);
                SetGit(a);
                SetGit(b);
                ((GGroup)UiObjs["groupGet"]).visible = true;
           
                UiObjs["loder1"].asLoader.url = UIPackage.GetItemURL("MainPanel", "prop" + a);
                UiObjs["loder2"].asLoader.url = UIPackage.GetItemURL("MainPanel", "prop" + b);
            }

            // Every finished spin counts toward the gift, whatever cell it hit.
            MyGameInfo.Instance.TurntableNum += 1;
            UpdateGit();
            if (MyGameInfo.Instance.LuckyTimes == 10)
            {
                ((GButton)UiObjs["btnLucky"]).grayed = true;
                ((GButton)UiObjs["btnLucky"]).touchable = true;
                ((GButton)UiObjs["btnClose"]).touchable = true;
                return;
            }

            // CheckRun runs before config is replaced, so the cooldown length comes from the spin
            // that just finished.
            if (config.IsCountDown == 1)
            {
                SettingClick(true);
                CheckRun();
                config = MyGameInfo.Instance.GetTurntableConfig(MyGameInfo.Instance.LuckyTimes + 1);
                return;
            }
            config = MyGameInfo.Instance.GetTurntableConfig(MyGameInfo.Instance.LuckyTimes + 1);
            Check();
            SettingClick(true);

        });
    }
    private void SetGit(int id)
    {
        if (id == 1)
        {
            MyGameInfo.Instance.WDNum += 1;
        }
        if (id == 2)
        {
            MyGameInfo.Instance.HintNum += 1;
        }
        if (id == 3)
        {
            MyGameInfo.Instance.UpdateNum += 1;
        }

    }
    /// <summary>
    /// Compares the time since TurntableData, stamped by ReSet, with config.CountDown. While
    /// cooling, the button is locked and a linear tween counts the remaining seconds to 0, shown as
    /// mm:ss, then calls Check. Example: CountDown 300 with 75 s elapsed leaves 225 s, shown as
    /// 03:45. SetUpdate(true) runs the tween independent of Time.timeScale.
    /// </summary>
    private void CheckRun()
    {
        TimeSpan t = DateTime.Now - MyGameInfo.Instance.TurntableData;
        var time = 0;
        if (t.TotalSeconds >= config.CountDown)
        {
            Check();
        }
        else
        {
            ((GButton)UiObjs["btnLucky"]).touchable = false;
            ((GButton)UiObjs["btnLucky"]).grayed = true;
            ((GImage)UiObjs["imgVideo"]).visible = false;
            time = config.CountDown - (int)t.TotalSeconds;
            int minutes = 0,seconds = 0;
            DOTween.To(() => time, x => time = x, 0, time).SetEase(Ease.Linear).OnUpdate(() =>
            {
                minutes = (int)(Mathf.Floor(time / 60));
                seconds = time % 60;
                ((GTextField)UiObjs["txtTimes"]).text = minutes.ToString("d2") + ":" + seconds.ToString("d2");

            }).OnComplete(delegate
            {
                Check();
            }).SetUpdate(true);
        }
    }

    /// <summary>
    /// Stamps the cooldown start, counts the spin and zeroes rotation before each tween.
    /// </summary>
    private void ReSet()
    {

        MyGameInfo.Instance.TurntableData = DateTime.Now;
        MyGameInfo.Instance.LuckyTimes += 1;
        pan.rotation = 0;
    }

    private void ShowHint()
    {
        Debug.Log("hint");
        // Ignores taps while the transition runs, so fades do not stack.
        if (UiTions["t0"].playing)
            return;
        ((GTextField)UiObjs["n11"]).text = "今日抽奖次数已用完!";
        ((GGraph)UiObjs["n10"]).TweenFade(1, 0.1f);
        // When t0 ends, the hint is parked off-screen at x -1000 and faded out, matching OnHide.
        UiTions["t0"].Play(delegate
        {
            ((GGraph)UiObjs["n10"]).position = new Vector3(-1000, 0, 0);
            ((GGraph)UiObjs["n10"]).TweenFade(0, 0.1f);
            ((GTextField)UiObjs["n11"]).text = "";
            ((GButton)UiObjs["btnLucky"]).touchable = true;
        });

    }
    private int GetNum()
    {
        
        // x is 0 to 99, and x <= 75 covers 76 values. About 76% of spins hit cell 2, 3 or 4 with
        // equal odds, and the rest hit cell 0. Grade config id 8 always returns 0.
        int x = random.Next(0, 100);
        if (MyGameInfo.Instance.gradeConfig.id == 8)
        {
            return 0;
        }
        if (x <= 75)
        {
            int a = random.Next(1, 4);
            if(a == 1)
            {
                return 2;
            }
            if(a == 2)
            {
                return 3;
            }
            return 4;
        }
        return 0;
    }

    /// <summary>
    /// Uses its own Random. Grade id 8 gives 0 or 3, and PigTimes 1 gives 2. Otherwise x &lt;= 1 (2
    /// in 100) gives 2 or 5, and anything else gives 1 or 4.
    /// </summary>
    private int GetVideoNum()
    {
        System.Random r = new System.Random();
        int x = r.Next(0, 100);
        if (MyGameInfo.Instance.gradeConfig.id == 8)
        {
            int a = r.Next(1, 3);
            if (a == 1)
            {
                return 0;
            }
            return 3;
        }
        if(MyGameInfo.Instance.PigTimes == 1)
        {
            return 2;
        }
        if (x <= 1)
        {
            int a = r.Next(1, 3);
            if (a == 1)
            {
                return 2;
            }
            return 5;
        }
        int b = r.Next(1, 3);
        if(b == 1)
        {
            return 1;
        }
        return 4;
    }

    private void SettingClick(bool b)
    {
        ((GButton)UiObjs["btnLucky"]).touchable = b;
        ((GButton)UiObjs["btnClose"]).touchable = b;
    }
    private void OnBack(EventContext context)
    {
        DoHideAnimation();
    }
    protected override void OnShown()
    {
        base.OnShown();

        // Below ten spins, loads the next config and applies its cooldown or unlocks at once. At
        // ten, the button is greyed and imgVideo hidden.
        int i = MyGameInfo.Instance.LuckyTimes;
        if (i < 10)
        {
            config = MyGameInfo.Instance.GetTurntableConfig(i + 1);
            if (config.IsCountDown == 1)
            {
                CheckRun();
            }
            else
            {
                Check();
            }
        }
        else
        {
            ((GButton)UiObjs["btnLucky"]).grayed = true;
            ((GImage)UiObjs["imgVideo"]).visible = false;
        }
        ((GGraph)UiObjs["n10"]).TweenFade(0, 0.1f).SetDelay(0.1f);
        
        ((GTextField)UiObjs["n11"]).text = "";

        ((GGroup)UiObjs["groupGet"]).visible = false;
        UpdateGit();
    }
    /// <summary>
    /// Lights the first TurntableNum of five pips. At 5 the gift button unlocks. Example:
    /// TurntableNum 2 lights pips 1–2, and the label shows 3 remaining.
    /// </summary>
    private void UpdateGit()
    {
        for (int i = 1; i < 6; i++)
        {
            if (i <= MyGameInfo.Instance.TurntableNum)
            {
                ((GImage)UiObjs["imgTime" + i]).visible = true;
            }
            else
            {
                ((GImage)UiObjs["imgTime" + i]).visible = false;
            }
        }
        if (MyGameInfo.Instance.TurntableNum == 5)
        {
            ((GTextField)UiObjs["txtGit"]).text = "点击领取神秘礼物！";
            ((GButton)UiObjs["btnGetGit"]).touchable = true;
            ((GButton)UiObjs["btnGetGit"]).grayed = false;
        }
        else
        {
            ((GTextField)UiObjs["txtGit"]).text = "再抽" + (5 - MyGameInfo.Instance.TurntableNum) + "次可以领奖";
            ((GButton)UiObjs["btnGetGit"]).touchable = false;
            ((GButton)UiObjs["btnGetGit"]).grayed = true;
        }
    }
    private void Check()
    {
        ((GButton)UiObjs["btnLucky"]).touchable = true;
        ((GButton)UiObjs["btnLucky"]).grayed = false;
        // Hides the button's n2 child before the free spin and shows it for later spins.
        if (MyGameInfo.Instance.LuckyTimes == 0)
        {
            ((GButton)UiObjs["btnLucky"]).GetChild("n2").asImage.visible = false;
        }
        else
        {
            ((GButton)UiObjs["btnLucky"]).GetChild("n2").asImage.visible = true;
        }
       
    }

    
    private void UpdateTimes()
    {
    
    }


    /// <summary>
    /// A time-only string converts to today's date at that time, so t1 is compared against 12:00
    /// today.
    /// </summary>
    private bool Time12(DateTime t1)
    {
        DateTime t2 = Convert.ToDateTime("12:00");
        if (DateTime.Compare(t1, t2) > 0)
        {

            return true;
        }
        return false;
    }
    private bool Time18(DateTime t1)
    {

        DateTime t2 = Convert.ToDateTime("18:00");
        if (DateTime.Compare(t1, t2) > 0)
        {

            return true;
        }
        return false;
    }
    /// <summary>
    /// Compares year, month and day only.
    /// </summary>
    private bool IsOneDay(DateTime t1, DateTime t2)
    {
        return (t1.Year == t2.Year && t1.Month == t2.Month && t1.Day == t2.Day);
    }
   
    private void ShowAD()
    {
        AdControl.Instance.ShowMessageAd("msg");
        AdControl.Instance.HideBanner();
    }
    private void HideAD()
    {
        AdControl.Instance.HideMessageAd();
    }
    protected override void OnHide()
    {
        base.OnHide();
        // Re-enables tile input and parks the hint graph off-screen.
        TileButton.CanTouch = true;
        HideAD();
        ((GGraph)UiObjs["n10"]).position = new Vector3(-1000, 0, 0);
        ((GTextField)UiObjs["n11"]).text = "";
    }
}
