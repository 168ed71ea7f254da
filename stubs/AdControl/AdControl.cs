// Stand-in for the ad and analytics service (AdControl, AndroidControl): plain; videos are watched to the end at once.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidControl
{
    public delegate void Callback();
}

public class AdControl
{
    static readonly AdControl instance = new AdControl();

    // 各插屏广告位配置的 "开始关卡,间隔"，默认为空；测试可以配置
    public static readonly Dictionary<string, string> IntExtraParams = new Dictionary<string, string>();

    public static AdControl Instance => instance;

    public void SendEvent(string eventName, string value = "")
    {
        Debug.Log("AdControl.SendEvent " + eventName + " " + value);
    }

    public void ShowSplash()
    {
        Debug.Log("AdControl.ShowSplash");
    }

    public void ShowIntAd(string id, AndroidControl.Callback onClose = null, AndroidControl.Callback onFail = null)
    {
        Debug.Log("AdControl.ShowIntAd " + id);
    }

    public void ShowRwAd(string id, AndroidControl.Callback onSuccess, AndroidControl.Callback onFail = null, AndroidControl.Callback onClose = null)
    {
        Debug.Log("AdControl.ShowRwAd " + id);
        onSuccess?.Invoke();
    }

    public void ShowBanner()
    {
        Debug.Log("AdControl.ShowBanner");
    }

    public void HideBanner()
    {
        Debug.Log("AdControl.HideBanner");
    }

    public void ShowMessageAd(string id, int x = 0, int y = 0, AndroidControl.Callback onShow = null, AndroidControl.Callback onFail = null, AndroidControl.Callback onClose = null)
    {
        Debug.Log("AdControl.ShowMessageAd " + id);
    }

    public void HideMessageAd()
    {
        Debug.Log("AdControl.HideMessageAd");
    }

    public void GetAdIntExtraParams(string id, Action<string> callback)
    {
        callback(IntExtraParams.TryGetValue(id, out string info) ? info : "");
    }
}
