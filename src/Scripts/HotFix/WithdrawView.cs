/*
 * Window that shows the Golds balance to two decimals each time it opens. On close it re-enables
 * tile touch and, when isWining is set, opens BoxView at three or more keys or WinView otherwise,
 * then plays its hide animation.
 */
using FUIFramework;
using FairyGUI;

/// <summary>
/// 提现界面：显示余额
/// </summary>
public class WithdrawView : UiBase
{
    public override string WinName { get { return "WithdrawView"; } }
    public override string PanelName { get { return "MainPanel"; } }

    protected override void OnInit()
    {
        // base.OnInit must run first, because it fills the UiObjs that the btnClose lookup reads.
        base.OnInit();
        UiObjs["btnClose"].asButton.onClick.Add(OnClose);
    }

    private void OnClose(EventContext context)
    {
        TileButton.CanTouch = true;
        if (MyGameInfo.Instance.isWining)
        {
            if (MyGameInfo.Instance.keys >= 3)
            {
                UiManager.Instance.ShowWind("BoxView");
            }
            else
            {
                UiManager.Instance.ShowWind("WinView");
            }
        }
        DoHideAnimation();
    }

    protected override void OnShown()
    {
        base.OnShown();
        UiObjs["txtGolds"].asTextField.text = MyGameInfo.Instance.Golds.ToString("f2") + "元";
    }
}
