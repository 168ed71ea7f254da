/*
 * Lays out the six child images of a turntable on a hexagon, optionally swaps their sprites, then
 * spins it with a DOTween rotation. The stop angle is fixed before the tween starts, so the slot
 * index is returned at once while the callback fires only when the spin ends.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public static class Extensions
{
    /// <summary>
    /// 开始转转盘，1800~2160度之间
    /// distance：圆的半径（相对于转盘宽度的比例）
    /// time：转动的时间
    /// isRange：是否将结果定位到某个余数
    /// rangeNum：isRange为true时将结果定位到 转盘静止时格子相对于指针位置为rangeNum*60°
    /// callback:转盘结束时的回调
    /// sprites:需要设置的图片组，顺时针
    /// return：转盘静止时指针相对于格子的位置（整数）
    /// </summary>
    public static int StartTurn(this RectTransform turntableTrans, float distance, float time, bool isRange, int rangeNum, TweenCallback callback = null, params Sprite[] sprites)
    {
        // The width is the reference length: children sit at distance times this width from the
        // centre.
        float radii = turntableTrans.sizeDelta.x;
        float targetAngle;
        int randomUnit = 0;

        // 根据半径动态生成子物体位置（六个格子）
        for (int i = 0; i < 6; i++)
        {
            // Needs six children with an Image each; a non-empty sprites array is read at indices
            // 0 to 5, and an empty one clears the overrides.
            var image = turntableTrans.GetChild(i).GetComponent<Image>();
            if (sprites.Length != 0)
                image.overrideSprite = sprites[i];
            else
                image.overrideSprite = null;
            // A distance of zero keeps current positions and only updates sprite, aspect and
            // rotation.
            if (distance != 0)
            {
                var dis = distance * radii;
                // Slots sit 60 degrees apart clockwise from the top; with dis = 100, slot 1 lands
                // at (86.6, 50).
                switch (i)
                {
                    case 0:
                        image.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, dis);
                        break;
                    case 1:
                        image.GetComponent<RectTransform>().anchoredPosition = new Vector3(dis * Mathf.Sqrt(3) / 2, dis / 2);
                        break;
                    case 2:
                        image.GetComponent<RectTransform>().anchoredPosition = new Vector3(dis * Mathf.Sqrt(3) / 2, -dis / 2);
                        break;
                    case 3:
                        image.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -dis);
                        break;
                    case 4:
                        image.GetComponent<RectTransform>().anchoredPosition = new Vector3(-dis / 2 * Mathf.Sqrt(3), -dis / 2);
                        break;
                    case 5:
                        image.GetComponent<RectTransform>().anchoredPosition = new Vector3(-dis / 2 * Mathf.Sqrt(3), dis / 2);
                        break;
                }
                Debug.Log(image.GetComponent<RectTransform>().anchoredPosition.magnitude);
            }
            image.preserveAspect = true;
            // Rotating -60 degrees per index points each image outward along its own spoke.
            image.transform.localEulerAngles = new Vector3(0, 0, -i * 60);
        }

        targetAngle = 0;
        if (isRange)
        {
            // 1800 degrees is five full turns before the chosen offset.
            targetAngle = 1800 + rangeNum * 60;
        }
        else
        {
            // The upper bound is exclusive, giving 0 to 359.
            randomUnit = Random.Range(0, 360);
            targetAngle = 1800 + randomUnit;
        }
        turntableTrans.DOLocalRotate(new Vector3(0f, 0f, targetAngle), time, RotateMode.FastBeyond360)
            .OnComplete(callback);

        if (isRange)
        {
            return rangeNum;
        }
        else
        {
            // Adding 30 rounds to the nearest slot: 95 gives 125 / 60 = 2, and 340 gives 370 / 60
            // = 6, which wraps to 0.
            return (randomUnit + 30) / 60 % 6;
        }
    }
}
