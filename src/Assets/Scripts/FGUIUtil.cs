/*
 * Converts positions between the Unity world, seen through the main camera, and FairyGUI root
 * coordinates, and sums a FairyGUI object's offsets up its parent chain.
 */
using FairyGUI;
using UnityEngine;

public static class FGUIUtil
{
    public static Vector2 WorldToUIPos(Vector3 worldPos)
    {
        Vector3 pos = Camera.main.WorldToScreenPoint(worldPos);
        // Unity screen y grows upward and FairyGUI global y grows downward, so y is flipped
        // against the screen height.
        pos.y = Screen.height - pos.y;
        return GRoot.inst.GlobalToLocal(pos);
    }

    public static Vector3 StagePosFairyGuiToWorld(Vector2 guiPos)
    {
        Vector2 screenGuiPos = GRoot.inst.LocalToGlobal(guiPos);
        screenGuiPos.y = Screen.height - screenGuiPos.y;
        return Camera.main.ScreenToWorldPoint(screenGuiPos);
    }

    public static Vector3 FGUIGetGlobalPosByChildObj(GObject obj, bool isCenter = true)
    {
        // With isCenter the sum starts at half the object's size, so the result points at its
        // centre; pivot offsets are subtracted where the pivot acts as anchor.
        Vector2 final = isCenter ? new Vector2(obj.size.x / 2f, obj.size.y / 2f) : Vector2.zero;
        if (obj.parent != null)
        {
            while (obj != GRoot.inst && obj.parent != null)
            {
                final += obj.xy;
                if (obj.pivotAsAnchor)
                {
                    final.x -= obj.width * obj.pivotX;
                    final.y -= obj.height * obj.pivotY;
                }
                obj = obj.parent;
            }
            final += obj.xy;
        }
        else
        {
            final += obj.LocalToGlobal(Vector2.zero);
            obj = obj.parent;
        }
        return final;
    }
}
