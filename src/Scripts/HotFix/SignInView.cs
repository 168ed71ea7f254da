/*
 * Displays a seven-day sign-in calendar and grants a red-packet reward for the day. ItemRenderer
 * paints each day slot from MyGameInfo.SignNum and the stored SignData date. The Get button is
 * disabled once SignData falls on today. OnGet opens ObtainView with packet type 2, while the day
 * count advances in OnSigin. OnSigin runs only when MyGameManager raises OnOpen between OnShown
 * subscribing and OnHide unsubscribing.
 */
using System;
using UnityEngine;

using FUIFramework;
using FairyGUI;
using EasyExcelGenerated;
using DG.Tweening;

public class SignInView : UiBase
{
    public override string WinName { get { return "SignInView"; } }
    public override string PanelName { get { return "MainPanel"; } }

    private Transform effect = null;
    protected override void OnInit()
    {
        base.OnInit();
        
        ((GButton)UiObjs["btnGet"]).onClick.Add(OnGet);
        ((GButton)UiObjs["btnClose"]).onClick.Add(OnClose);
    }
    private void OnClose(EventContext context)
    {
        DoHideAnimation();
    }
    protected override void OnShown()
    {
        base.OnShown();
        ItemRenderer();
        // SignData is stored as text by OnSigin, so it is parsed back with Convert.ToDateTime and
        // compared by calendar day.
        if (MyGameInfo.Instance.IsOneDay(MyGameInfo.Instance.today,Convert.ToDateTime(MyGameInfo.Instance.SignData)))
        {
            ((GButton)UiObjs["btnGet"]).touchable = false;
            ((GButton)UiObjs["btnGet"]).grayed = true;
        }
        MyGameManager.Instance.OnOpen += Instance_OnOpen;
    }

    private void Instance_OnOpen()
    {
        OnSigin();
    }

    /// <summary>
    /// Days up to SignNum get both masks. Day SignNum+1 is highlighted only if today is not yet
    /// signed, and later days keep the plain icon. Example: with SignNum 2 and today unsigned, days
    /// 1–2 are masked, day 3 is highlighted and days 4–7 are plain. Mask names append i twice, so
    /// day 3 uses imgMask3 and imgMask33.
    /// </summary>
    private void ItemRenderer()
    {
        for(int i = 1;i<8;i++)
        {


            ((GTextField)UiObjs["txtDay" + i]).text = "第" + (i) + "天";
            ((GLoader)UiObjs["imgMask" + i]).visible = false;
            ((GLoader)UiObjs["imgMask" + i + i]).visible = false;
            if (MyGameInfo.Instance.SignNum >= i)
            {
                if(i == 7)
                {
                    UiObjs["loder" + i].asLoader.url = UIPackage.GetItemURL("MainPanel", "signin_3");
                }
                else
                {
                    UiObjs["loder" + i].asLoader.url = UIPackage.GetItemURL("MainPanel", "signin_1");
                }
                
                ((GLoader)UiObjs["imgMask" + i]).visible = true;
                ((GLoader)UiObjs["imgMask" + i + i]).visible = true;

            }else if(((MyGameInfo.Instance.SignNum + 1) == i  && !MyGameInfo.Instance.IsOneDay(MyGameInfo.Instance.today, Convert.ToDateTime(MyGameInfo.Instance.SignData))))
            {
                // The highlight effect is spawned only while the field is null. Its wrapper is
                // moved onto the highlighted day's loader.
                if(effect == null)
                {
                    var t = MyGameManager.Instance.pool.Spawn("effect_qiandao", Vector3.zero, Quaternion.identity);
                    var holderImage = (GGraph)UiObjs["holder"];
                    t.localPosition = new Vector3(85, -87, 0);
                    t.localScale = new Vector3(0.9f, 1f, 0);
                    var wrapper = new GoWrapper(t.gameObject);
                    effect = t;
                    holderImage.SetNativeObject(wrapper);
                    wrapper.position = UiObjs["loder" + i].asLoader.position;
                }              
               if(i == 7)
                {
                    // Day 7 has a wider slot, so the effect is shifted right and stretched
                    // horizontally.
                    effect.localPosition = new Vector3(290, -87, 0);
                    effect.localScale = new Vector3(3.2f, 1f, 0);
                    UiObjs["loder" + i].asLoader.url =UIPackage.GetItemURL("MainPanel", "signin_4");
                }
               else
                {
                    UiObjs["loder" + i].asLoader.url = UIPackage.GetItemURL("MainPanel", "signin_2");
                }
                
            }
            else if ((MyGameInfo.Instance.SignNum + 1) < i)
            {
                if(i == 7)
                {
                    UiObjs["loder" + i].asLoader.url = UIPackage.GetItemURL("MainPanel", "signin_3");
                }
                else
                {
                    UiObjs["loder" + i].asLoader.url = UIPackage.GetItemURL("MainPanel", "signin_1");
                }
            }
        }
    }
    /// <summary>
    /// Only pays out and closes; SignNum and SignData change in OnSigin.
    /// </summary>
    private void OnGet()
    {
        MyGameInfo.Instance.currHongbao = MyGameInfo.Instance.GetHongbao();
        MyGameInfo.Instance.currHongbaoType = 2;
        UiManager.Instance.ShowWind("ObtainView");
        HideAD();
        DoHideAnimation();
    }
    private void OnSigin()
    {
        // Incrementing first makes i the day just signed, which gets the signed icon and both
        // masks as in ItemRenderer's signed branch.
        MyGameInfo.Instance.SignNum += 1;
        MyGameInfo.Instance.SignData = MyGameInfo.Instance.today.ToString();
        int i = MyGameInfo.Instance.SignNum;
        if (i == 7)
        {
            UiObjs["loder" + i].asLoader.url = UIPackage.GetItemURL("MainPanel", "signin_3");
        }
        else
        {
            UiObjs["loder" + i].asLoader.url = UIPackage.GetItemURL("MainPanel", "signin_1");
        }
        ((GLoader)UiObjs["imgMask" + i]).visible = true;
        ((GLoader)UiObjs["imgMask" + i + i]).visible = true;


        ((GButton)UiObjs["btnGet"]).touchable = false;
        ((GButton)UiObjs["btnGet"]).grayed = true;
        // Removes the highlight that ItemRenderer spawned for this day.
        UnityEngine.Object.Destroy(effect.gameObject);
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
        HideAD();
        // This pairs with the subscription in OnShown, so sign-in only reacts to OnOpen while this
        // view is shown.
        MyGameManager.Instance.OnOpen -= Instance_OnOpen;

        TileButton.CanTouch = true;
    }
}
