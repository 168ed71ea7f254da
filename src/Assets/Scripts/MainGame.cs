/*
 * Boots the game: Awake sets frame rate, camera size and UI size from the screen shape and
 * initialises game info, Start sets up FairyGUI audio and font, the manager, the first panel and
 * music. Update and OnApplicationPause route the back key and app resume to ads and the exit
 * window.
 */
using FUIFramework;
using UnityEngine;

public class MainGame : MonoBehaviour 
{
    /// <summary>
    /// Set in Awake so other code can reach the running instance.
    /// </summary>
    public static MainGame m_this;

    public AudioClip click;
    public Transform plan;
    public bool isEditor;
    [HideInInspector]
    public float scaling;
    void Awake()
    {
        m_this = this;
        Application.targetFrameRate = 60;  //这句话，让帧率保持每秒60帧

        // On a 1080 by 1920 screen the ratio is about 1.78, giving scaling near 1 and an
        // orthographic size near 10; taller screens scale both up.
        scaling = 0.5622189f * Screen.height / Screen.width;
        Camera.main.orthographicSize = 10 * scaling;
        FairyGUI.GRoot.inst.height = Screen.height;
        FairyGUI.GRoot.inst.width = Screen.width;
        // 游戏信息
        MyGameInfo.Instance.OnInit();

        // Only one touch is handled at a time.
        Input.multiTouchEnabled = false;


        plan.localScale = plan.localScale * scaling;
    }

    void Start()
    {
        FairyGUI.UIConfig.buttonSound = new FairyGUI.NAudioClip(click);
        FairyGUI.UIConfig.defaultFont = "FZCuYuan-M03S";
        FairyGUI.FontManager.RegisterFont(FairyGUI.FontManager.GetFont("FZCuYuan-M03S"), "FZCuYuan-M03S");
        MyGameManager.Instance.OnInit();
        // isEditor goes to the manager's editor mode instead of opening MainPanel.
        if (isEditor)
        {
            MyGameManager.Instance.EditorM();
        }
        else
        {
            PanelManager.Instance.GoToPanel("MainPanel");
        }
        AudioController.Play("bgm");
        ShowSplash();

    }

    void ShowSplash()
    {
        // A stored value of 0 marks the first launch; it is set to 1 so later launches take the
        // splash-ad branch.
        if (MyGameInfo.Instance.IsFristLogin == 0)
        {
            AdControl.Instance.SendEvent("FristEnterGameLoading");
            MyGameInfo.Instance.IsFristLogin = 1;
            WeChatContral.Instance.Init();
        }
        else
        {
            AdControl.Instance.ShowSplash();
            WeChatContral.Instance.mInit();
        }

        MyGameInfo.isVedioing = false;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))    //确认游戏是否退出
        {
            AdControl.Instance.ShowIntAd("exit_game", () => { });
            UiManager.Instance.ShowWind("ExitView");
        }
    }

    private void OnApplicationPause(bool focus)
    {

        // Unity passes true when the app is paused, so the else branch runs on resume; the ad is
        // skipped while a video is playing.
        if (focus == true)
        {
            Debug.Log("进入后台");
        }
        else
        {
            if (!MyGameInfo.isVedioing && MyGameManager.Instance.HaveAwakenIntAd(MyGameInfo.Instance.currLevel))
            {
                AdControl.Instance.ShowIntAd("game_awaken");
            }
        }

    }

    public void LoadFile()
    {
        StartCoroutine("LoadHintF");

    }
}
