/*
 * On-screen debug panel drawn with IMGUI, active only while testMode is true. Update toggles the
 * panel when three or more fingers are held for over two seconds, and recomputes the panel's shown
 * and hidden rectangles from the screen size. OnGUI slides the panel between those rectangles and
 * shows buttons that force game results, clear saved data, unlock levels, add gold, trigger draws
 * and toggle tools. It then draws the launch-tuning sliders, the request-test buttons and the
 * mouse world-position label. The tuned angle, force and heights are public statics.
 */
using UnityEngine;
using System;
using G.Model;
using G.Model.Config;
using G.UI;


public class DebugTool : MonoBehaviour {
    /// <summary>
    /// Slide speed in progress units per second: at 2, a full open or close takes about 0.5 s.
    /// </summary>
    float uiOutSpeed = 2;
    bool debugUIState = false;
    Rect rectShow;
    Rect rectOn, rectOff;
    float showProgress;
    public static bool isUseDebugAiDataS = false;
    public static bool isDebugPixelPaint = false;
    /// <summary>
    /// Starting values only; the sliders and SetTestData overwrite them.
    /// </summary>
    public static float angleS = 30;
    public static float forceS = 0.1f;
    public static bool isMouseOnUI = false;
    //测试发射
    public static float posPlayerY;
    public static float posAiY;
    /// <summary>
    /// Fixed at 30% of the screen width when the component is created, so it does not follow later
    /// resolution changes.
    /// </summary>
    float testHitFactorRectHalfWidth = Screen.width * 0.3f;
    Rect testHitFactor;
    float labelTextWidth = 200;
    /// <summary>
    /// Raw text from the index field; SetTestData parses it when a pick button is pressed.
    /// </summary>
    string pickIndex = "0";
    /// <summary>
    /// Update and OnGUI both return at once unless this is true.
    /// </summary>
    private bool testMode = false;
    public int fontSize = 35;
    private float buttonHeightNum = 70;
    public string[] testMd5Content;
    public string stringStr;
    public bool showMouseWorldPosition = false;
    //长安触发的定时器
    float touchTimer = 0;
    Vector2 scrollViewPosition;
    // Use this for initialization
    void Start () {
        rectShow = new Rect();
    }

    // Update is called once per frame
    void Update () {
        if (!testMode) return;
        // More than two touches means three or more fingers. The timer restarts whenever fewer
        // fingers are down, and a held gesture keeps toggling every two seconds.
        if (Input.touches != null && Input.touches.Length > 2)
        {
            touchTimer += UnityEngine.Time.deltaTime;
            if (touchTimer > 2)
            {
                debugUIState = !debugUIState;
                touchTimer = 0;
            }
        }
        else
        {
            touchTimer = 0;
        }
        // Shown panel: 250 px wide, 10 px from the right edge. Hidden panel: the same size placed
        // just past the right edge.
        rectOn = new Rect(Screen.width - 260, 10, 250, Screen.height - 120);
        rectOff = new Rect(Screen.width, 10, 250, Screen.height - 120);
        testHitFactor = new Rect( Screen.width * 0.5f - testHitFactorRectHalfWidth, Screen.height * 0.1f, testHitFactorRectHalfWidth * 2, Screen.height * 0.8f);
    }

    private void OnGUI()
    {
        if (!testMode) return;
        GUIStyle bigFont = new GUIStyle(GUI.skin.button);
        bigFont.fontSize = fontSize;
        GUILayoutOption normalHigh = GUILayout.Height(buttonHeightNum);
        // This toggle button is drawn whenever testMode is on, even while the panel is hidden.
        if (GUI.Button(new Rect(Screen.width - 260, Screen.height - buttonHeightNum - 10, 250, buttonHeightNum), "Debug Tool", bigFont))
        {
            debugUIState = !debugUIState;
        }
        //最外层框体
        GUILayout.BeginArea(rectShow, GUI.skin.box);
        // This widens the scrollbar on the active skin for touch, and the change stays on that
        // skin after this method returns.
        GUI.skin.verticalScrollbar.fixedWidth = 60f;
        GUI.skin.verticalScrollbarThumb.fixedWidth = 60f;
        scrollViewPosition = GUILayout.BeginScrollView(scrollViewPosition);
        if (GUILayout.Button("游戏胜利", bigFont, normalHigh))
        {
            Singleton<LevelController>.Instance.TestToGameOverWin(LevelController.GameOverState.Win);
        }

        if (GUILayout.Button("游戏失败", bigFont, normalHigh))
        {
            Singleton<LevelController>.Instance.TestToGameOverWin(LevelController.GameOverState.Fail);
        }

        if (GUILayout.Button("游戏平局", bigFont, normalHigh))
        {
            Singleton<LevelController>.Instance.TestToGameOverWin(LevelController.GameOverState.Draw);
        }

        if (GUILayout.Button("清除缓存", bigFont, normalHigh))
        {
            DataSaver.Instance.ClearCache();
            PlayerPrefs.DeleteAll();
        }

        if (GUILayout.Button("一键通关", bigFont, normalHigh))
        {
            // Sets levels 1 through 9 to 100; level 10 and above are untouched.
            for (int i = 1; i < 10; i++)
            {
                Singleton<PlayerInfo>.Instance.SetUnlockSubLevel(i, 100);
            }
        }

        if (GUILayout.Button("金币五万", bigFont, normalHigh))
        {
            Singleton<PlayerInfo>.Instance.AddGold(50000);
        }

        if (GUILayout.Button("击中调试", bigFont, normalHigh))
        {
            DebugTool.isUseDebugAiDataS = !DebugTool.isUseDebugAiDataS;
        }

        if (GUILayout.Button("增加碎片", bigFont, normalHigh))
        {
            DebugTool.isDebugPixelPaint = !DebugTool.isDebugPixelPaint;
        }

        if (GUILayout.Button("增加签到", bigFont, normalHigh))
        {
            Singleton<SignInDataMgr>.Instance.AddDay();
        }

        if (GUILayout.Button("抽孙悟空", bigFont, normalHigh))
        {
            var treasureHuntView = UIManager.Instance.GetUiView<TreasureHuntView>();
            // The else pairs with the inner if. If hero 6 is already owned, a normal draw runs;
            // otherwise test index 0, which in the hunt config table is hero 6.
            if (null != treasureHuntView)
                if (HeroDataMgr.Instance.GetIsHasHero(6))
                    treasureHuntView.OnTreasureHunt();
                else
                    treasureHuntView.OnTreasureHuntTest(0);
        }

        if (GUILayout.Button("抽苏妲己", bigFont, normalHigh))
        {
            var treasureHuntView = UIManager.Instance.GetUiView<TreasureHuntView>();
            // Test index 4 is the hero 5 entry in the hunt config table.
            if (null != treasureHuntView)
                if (HeroDataMgr.Instance.GetIsHasHero(5))
                    treasureHuntView.OnTreasureHunt();
                else
                    treasureHuntView.OnTreasureHuntTest(4);
        }

        if (GUILayout.Button("抽奖次数", bigFont, normalHigh))
        {
            var treasureHuntView = UIManager.Instance.GetUiView<TreasureHuntView>();
            // Test index 1 is the lottery entry in the hunt config table.
            if (null != treasureHuntView)
                treasureHuntView.OnTreasureHuntTest(1);
        }

        if (GUILayout.Button("技能无CD", bigFont, normalHigh))
        {
            Singleton<ConfigManager>.Instance.SetSkillCDDuration(1);
        }

        if (GUILayout.Button("世界位置", bigFont, normalHigh))
        {
            showMouseWorldPosition = !showMouseWorldPosition;
        }

        GUILayout.EndScrollView();
        GUILayout.EndArea();

        // Progress moves toward 1 while open and toward 0 while closed; for example, a 0.016 s
        // frame changes it by 0.032. OnGUI can run more than once per frame, so the slide can
        // finish sooner than 1/uiOutSpeed seconds.
        showProgress += ((debugUIState ? UnityEngine.Time.deltaTime : UnityEngine.Time.deltaTime * -1) * uiOutSpeed);
        showProgress = Mathf.Clamp01(showProgress);

        // rectShow is set after the area above was drawn, so the new rectangle is used on the next
        // OnGUI call.
        rectShow = LerpRect(rectOff, rectOn, showProgress);
        //击中调试
        this.DrawDebugFactorGUI();
        this.TestMd5();
        this.ShowMouseWorldPosition();
    }

    private void DrawDebugFactorGUI()
    {
        if (isUseDebugAiDataS)
        {
            GUILayout.BeginArea(testHitFactor, GUI.skin.box);
            GUILayout.Space(10);
            GUILayout.Label("高度偏移:" + Singleton<LevelController>.Instance.TryGetPlayerAIHeightOffset().ToString("f2"));
            GUILayout.Space(10);

            GUILayout.BeginHorizontal();
            GUILayout.Label("发射角度:");
            // Each slider's width is the panel width minus the label width. Angle runs from 1 to
            // 179, force from 0.01 to 2.5, and both heights from -2 to 2.
            angleS = GUILayout.HorizontalSlider(angleS, 1, 179, GUILayout.Width(testHitFactorRectHalfWidth * 2 - labelTextWidth));
            GUILayout.Label(angleS.ToString("f2"));
            GUILayout.EndHorizontal();
            GUILayout.Space(10);

            GUILayout.BeginHorizontal();
            GUILayout.Label("发射力度:");
            forceS = GUILayout.HorizontalSlider(forceS, 0.01f, 2.5f, GUILayout.Width(testHitFactorRectHalfWidth*2 - labelTextWidth));
            GUILayout.Label(forceS.ToString("f2"));
            GUILayout.EndHorizontal();
            GUILayout.Space(10);

            GUILayout.BeginHorizontal();
            GUILayout.Label("玩家高度:");
            posPlayerY = GUILayout.HorizontalSlider(posPlayerY, -2, 2, GUILayout.Width(testHitFactorRectHalfWidth * 2 - labelTextWidth));
            GUILayout.Label(posPlayerY.ToString("f2"));
            GUILayout.EndHorizontal();
            GUILayout.Space(10);

            GUILayout.BeginHorizontal();
            GUILayout.Label("敌方高度:");
            posAiY = GUILayout.HorizontalSlider(posAiY, -2, 2, GUILayout.Width(testHitFactorRectHalfWidth * 2 - labelTextWidth));
            GUILayout.Label(posAiY.ToString("f2"));
            GUILayout.EndHorizontal();
            GUILayout.Space(10);

            GUILayout.BeginHorizontal();
            if (GUILayout.Button("拾取击中数据", GUILayout.Width(testHitFactorRectHalfWidth*0.8f)))
            {
                SetTestData(ControlConfig.hitConfigName);
            }
            if (GUILayout.Button("拾取未中数据", GUILayout.Width(testHitFactorRectHalfWidth * 0.8f)))
            {
                SetTestData(ControlConfig.unhitConfigName);
            }
            pickIndex = GUILayout.TextField(pickIndex, GUILayout.Width(testHitFactorRectHalfWidth * 0.2f));
            GUILayout.EndHorizontal();

            GUILayout.EndArea();

            // Only updated while this panel is drawn, so it keeps its last value after the panel
            // is turned off.
            isMouseOnUI = testHitFactor.Contains(Event.current.mousePosition);
        }
    }

    private Camera cam_;

    /// <summary>
    /// Finds a scene Camera on first use and caches it; Unity's null check finds a new one if the
    /// cached camera is destroyed.
    /// </summary>
    private Camera cam
    {
        get
        {
            if( cam_ == null )
            {
                cam_ = GameObject.FindObjectOfType<Camera>();
            }
            return cam_;
        }
    }

    private void ShowMouseWorldPosition()
    {
        if( showMouseWorldPosition )
        {
            GUIStyle style = new GUIStyle();
            style.fontSize = 50;
            style.normal.textColor = Color.red;

            Vector3 pos = Input.mousePosition;
            // Input.mousePosition counts y from the bottom and GUI counts it from the top, so y is
            // flipped and raised 50 px to place the label above the cursor.
            pos.y = Screen.height - pos.y - 50;
            Vector3 worldPos = pos;
            if(cam)
            {
                worldPos = cam.ScreenToWorldPoint(pos);
            }
            GUI.Label(new Rect(pos, new Vector2(200, 50)), worldPos.ToString(), style);
        }
    }

    private void SetTestData(string configName)
    {
        int data = 0;
        // Text that does not parse, or an index outside the config's items, leaves every value
        // unchanged; for example, "2" with five items picks item 2.
        if (int.TryParse(pickIndex, out data))
        {
            var hitConfig = Singleton<ConfigManager>.Instance.GetConfig <HitConfig>(configName);
            if (hitConfig)
            {
                if (hitConfig.hitItems.Length > 0 && data >= 0 && data < hitConfig.hitItems.Length)
                {
                    var item = hitConfig.hitItems[data];
                    DebugTool.angleS = item.angle;
                    DebugTool.forceS = item.force;
                    // The enemy height is set so that posPlayerY minus posAiY equals the recorded
                    // offset; for example, a player height of 0.5 with offset 0.3 gives 0.2.
                    if (item.heightOffset > 0) {
                        posAiY = posPlayerY - item.heightOffset;
                    } else {
                        posAiY = posPlayerY - item.heightOffset;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Interpolates each component separately. At p 0.5 between the hidden x (Screen.width) and the
    /// shown x (Screen.width - 260), x is Screen.width - 130.
    /// </summary>
    private Rect LerpRect(Rect src, Rect dest, float p)
    {
        float x = Mathf.Lerp(src.x, dest.x, p);
        float y = Mathf.Lerp(src.y, dest.y, p);
        float w = Mathf.Lerp(src.width, dest.width, p);
        float h = Mathf.Lerp(src.height, dest.height, p);
        return new Rect(x, y, w, h);
    }
    /// <summary>
    /// Written by the request callback and shown by TestMd5 on later OnGUI calls.
    /// </summary>
    string backData = "not back";
    int backIndex;
    bool isOk = false;

    void TestMd5()
    {
        // This panel uses the same rectangle as the hit-tuning panel, so the two overlap when both
        // are switched on.
        if (DebugTool.isDebugPixelPaint && testMd5Content != null && testMd5Content.Length > 0)
        {
            //最外层框体
            GUILayout.BeginArea(testHitFactor, GUI.skin.box);
            for (int i = 0; i < testMd5Content.Length; i++)
            {
                string md5Content = testMd5Content[i];
                if (GUILayout.Button(md5Content, GUILayout.Height(50), GUILayout.Width(200)))
                {
                    // Each button sends its own string with the "signin_price" tag; the callback
                    // stores the result for the label below.
                    StartCoroutine(Utils.RequestPixelPaint(md5Content, "signin_price", (bool isOK, string back) =>
                    {
                        this.backData = back;
                        this.isOk = isOK;
                    }));
                }
            }
            if (GUILayout.Button("增加1抽奖机会", GUILayout.Height(50), GUILayout.Width(200)))
            {
                F.MonoSingleton<DataStatistics>.Instance.AddLotteryChance(1);
            }
            GUILayout.Label("Back data:"+this.backData+"   is ok:"+ this.isOk.ToString());
            GUILayout.EndArea();
        }
    }

    void LogMd5Result()
    {
        // Logs each test string next to Utils.GetMd5String of it with argument 10.
        for (int i = 0; i < testMd5Content.Length; i++)
        {
            string md5Content = testMd5Content[i];
            string md5 = Utils.GetMd5String(md5Content, 10);
            Debug.Log(md5Content+":"+md5);
        }
    }

}
