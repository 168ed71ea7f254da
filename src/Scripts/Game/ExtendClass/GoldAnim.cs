/*
 * Bursts coin icons across a FairyGUI component. A 0.5 s dummy tween only drives OnUpdate, which
 * spawns one coin whenever 0.05 s of frame time has built up, roughly ten in all. Each coin pops
 * out near startPos, then flies to endPos and is removed.
 */
using DG.Tweening;
using FairyGUI;
using System;
using UnityEngine;

public static class GoldAnim
{
    public static void DoAnim(GComponent obj,Vector2 startPos,Vector2 endPos)
    {
        System.Random random = new System.Random();
        float time = 0;
        float f = 0;
        DOTween.To(delegate ()
        {
            return f;
        }, delegate (float x)
        {
            f = x;
        }, 1, 0.5f).SetEase(Ease.Linear).OnUpdate(delegate () {
            time += Time.deltaTime;
            if (time >= 0.05f)
            {
                time = 0;
                OneGold(random,startPos,endPos,obj);
            }
        });
    }
    static void OneGold(System.Random random,Vector2 startPos,Vector2 endPos,GComponent obj)
    {
        GImage image = UIPackage.CreateObject("MainPanel", "icon").asImage;
        obj.AddChild(image);
        image.position = startPos;
        GameObject.Destroy(image.displayObject.gameObject, 3);
        int offset = random.Next(0, 50);
        // The burst point lies at |dx| + |dy| = 50 from startPos: offset 20 gives 20 sideways and
        // 30 vertically, each with a random sign.
        image.TweenMove(new Vector2(offset * GetOneOrMinusOne(random), (50 - offset) * GetOneOrMinusOne(random)) + startPos, 1).SetEase(EaseType.BackOut).OnComplete(delegate () {
            image.TweenMove(endPos, 1).SetEase(EaseType.BackIn).OnComplete(delegate () {
                image.visible = false;
                obj.RemoveChild(image);
            });
        });
    }
    static int GetOneOrMinusOne(System.Random r)
    {
        // Bit 2 of the random number is 0 or 2, so the result is -1 or 1.
        return (r.Next() & 2) - 1;
    }
}
