// Stand-in for the WeChat sign-in and coins service (WeChatContral): plain, logs and answers success.
using System;
using UnityEngine;

public class WeChatContral
{
    public static WeChatContral Instance { get; } = new WeChatContral();

    public void Init()
    {
        Debug.Log("WeChatContral.Init");
    }

    public void mInit()
    {
        Debug.Log("WeChatContral.mInit");
    }

    public void PushCoins(int coins, int level, Action<bool> callback)
    {
        Debug.Log("WeChatContral.PushCoins " + coins + " " + level);
        callback(true);
    }
}
