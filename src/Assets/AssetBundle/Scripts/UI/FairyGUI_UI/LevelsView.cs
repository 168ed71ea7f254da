/*
 * Runs the level-select window, where each list item shows a one-based level number, a locked or
 * unlocked look and up to three stars from MyGameInfo. OnInit wires the buttons and list events
 * and sets the item renderer. OnShown sets numItems, which makes FairyGUI call OnItemRenderer for
 * every item. A click on an unlocked item starts that level and hides the window, and Back reopens
 * MainView.
 */
using FUIFramework;
using FairyGUI;
using UnityEngine;
using DG.Tweening;

public class LevelsView : UiBase
{
    /// <summary>
    /// Cached in OnInit. Its numItems, set in OnShown, decides how many levels are rendered.
    /// </summary>
    private GList list;
    public override string WinName
    {
        get { return "LevelsView"; }
    }
    public override string PanelName
    {
        get
        {
            return "MainPanel";
        }
    }
    #region init
    protected override void OnInit()
    {
        base.OnInit();
        UiObjs["btnBack"].asButton.onClick.Add(OnBack);
        UiObjs["btnLastSection"].asButton.onClick.Add(OnLast);
        UiObjs["btnNextSection"].asButton.onClick.Add(OnNext);
        list = UiObjs["list"].asList;
        list.onClickItem.Add(OnClickItem);
        // Must be assigned before OnShown sets numItems, or the items are created without being
        // filled in.
        list.itemRenderer = OnItemRenderer;
    }

    /// <summary>
    /// The index is zero-based and levels are one-based: index 0 is shown as "1" and reads
    /// GetLevelStar(1).
    /// </summary>
    private void OnItemRenderer(int index, GObject item)
    {
        
        var stars = MyGameInfo.Instance.GetLevelStar(index + 1);
        item.asCom.GetChild("txtLevel").asTextField.text = (index + 1).ToString();
            // Items past playerLevel2 are grayed. For example, with playerLevel2 = 2, indices 0 to
            // 2 (levels 1 to 3) are normal and index 3 is grayed. OnClickItem uses the same
            // comparison.
            if (index>MyGameInfo.Instance.playerLevel2)
            {
                item.asCom.GetChild("n0").asImage.grayed = true;
            }
            else
            {
                item.asCom.GetChild("n0").asImage.grayed = false;
            }

        // Sets star1 to star3 both ways, so a rerendered item keeps no earlier stars. For example,
        // stars = 2 shows star1 and star2 and hides star3, and stars of 0 or less hides all three.
        for (int i = 1; i < 4; i++)
        {
            if (i <= stars)
            {
                item.asCom.GetChild("star" + i).asImage.visible = true;
            }
            else
            {
                item.asCom.GetChild("star" + i).asImage.visible = false;
            }
           
        }
    }

    private void OnClickItem(EventContext context)
    {
        var itemCom = (GComponent)context.data;
        // The clicked item's position in the list is used as the level index. Items that are
        // grayed by the same rule return here and do nothing.
        var index = list.GetChildIndex(itemCom);
        if (index>MyGameInfo.Instance.playerLevel2)
        {
            return;
        }
        MyGameManager.Instance.GoToLevel(index + 1);
        DoHideAnimation();
    }

    private void OnNext(EventContext context)
    {
       
    }

    private void OnLast(EventContext context)
    {
       
    }

    private void OnBack(EventContext context)
    {
        UiManager.Instance.ShowWind("MainView");
        DoHideAnimation();
    }
    protected override void OnShown()
    {
        base.OnShown();
        // Runs on every show, so stars and locks are redrawn from the current data.
        list.numItems = MyGameInfo.Instance.maxLevel;
        UiObjs["btnLastSection"].asButton.grayed = true;
        UiObjs["btnNextSection"].asButton.grayed = true;
        // Shows collected stars out of three per level. For example, maxLevel 20 gives "x/60".
        UiObjs["txtStars"].asTextField.text = MyGameInfo.Instance.AllGetStars + "/" + MyGameInfo.Instance.maxLevel * 3;

    }
    #endregion
    protected override void OnHide() {
        base.OnHide();
    }
}
