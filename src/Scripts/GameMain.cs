/*
 * Boots the game. Awake caps the frame rate at 30, registers level and hero config callbacks on
 * ConfigManager, starts loading all configs with LoadHomePage as the callback, and loads the guide
 * mask view. Start then initialises the data managers and loads their saved data, with PlayerInfo
 * first in both passes. Update forwards every frame to LevelController, Scheduler and
 * InputController. Focus changes and destruction call SendPoint, which reports foreground and
 * background spans using the real-time marks kept in the private fields.
 */
using G.Model.Config;
using G.Model;
using UnityEngine;
using F;
using G.UI;
using System.Security.Cryptography;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.LowLevel;

public class GameMain : MonoSingleton<GameMain>
{

    private float tagFocusSeconds;
    private bool isGameFocus;
    private float realtimeSinceStartup;
    void Awake()
    {
        tagFocusSeconds = -1;
        realtimeSinceStartup = 0;
        isGameFocus = true;
        Application.targetFrameRate = 30;

        //初始化各种游戏相关模块
        LevelController levelController = LevelController.Instance;

        //注册配置回调
        ConfigManager configManager = ConfigManager.Instance;
        // Both callbacks are registered before LoadAllConfig is called, and hitConfigName is
        // registered with a null callback instead of a handler.
        configManager.RegistOnConfigLoadCallBack(ControlConfig.levelConfigName, levelController.OnLevelConfigLoad);
        configManager.RegistOnConfigLoadCallBack(ControlConfig.heroConfigName, levelController.OnHeroConfigLoad);

        //添加hitConfig
        configManager.RegistOnConfigLoadCallBack(ControlConfig.hitConfigName, null);

        //启动加载配置
        configManager.LoadAllConfig(LoadHomePage);

        //加载游戏内遮罩层
        LoadGuideView();
    }

    void LoadHomePage()
    {
        //加载主页UI
        int fightHeroId = HeroDataMgr.Instance.CurFightHeroId;
        // Runs as the LoadAllConfig callback and takes the player's display name from the config
        // of the current fighting hero.
        HeroConfig fightHeroConfig = HeroDataMgr.Instance.GetHeroConfig(fightHeroId);
        PlayerInfo.Instance.SetName(fightHeroConfig.name);

        UIManager.Instance.ShowUIViewById((int)PanelDef.MainView, CanvasLayerOption.Game, (obj) =>
          {
          });
    }

    /// <summary>
    /// 加载游戏内遮罩层
    /// </summary>
    private void LoadGuideView()
    {
        MonoSingleton<AssetLoader>.Instance.LoadAssetASyncByAddressable<GameObject>("GuideMaskView", (go, handle) =>
        {
            Transform transform = UIManager.Instance.GetCanvasLayer(CanvasLayerOption.UIMask).transform;
            GameObject instanceObject = Instantiate(go, transform);
            instanceObject.transform.localPosition = Vector3.zero;
        });
    }

    void Start()
    {
        InitDataMgr();
        LoadData();
    }

    /// <summary>
    /// 初始化各种DataMgr、需要lod部本地缓存
    /// </summary>
    private void InitDataMgr()
    {
        //PlayerInfo先load
        PlayerInfo.Instance.Init();

        AudioManager.Instance.Init();

        HeroDataMgr.Instance.Init();

        TreasureHuntDataMgr.Instance.Init();

        DataSaver.Instance.Flush();
    }

    /// <summary>
    /// 加载数据、数据持久化相关
    /// </summary>
    private void LoadData()
    {
        //PlayerInfo先load
        PlayerInfo.Instance.LoadPlayerData();

        AudioManager.Instance.LoadAudioOptionData();

        HeroDataMgr.Instance.LoadHeroData();

        TreasureHuntDataMgr.Instance.LoadTreasureHunt();

    }

    void Update()
    {
        LevelController.Instance.Update();
        Scheduler.Instance.Update();
        InputController.Instance.Update();
    }

    void OnApplicationFocus(bool hasFocus)
    {
        realtimeSinceStartup = Time.realtimeSinceStartup;
        isGameFocus = hasFocus;
        // SendPoint must run between these two assignments: it reads the new time and focus state
        // but still the previous mark, and only then does the mark move to now.
        SendPoint();
        tagFocusSeconds = realtimeSinceStartup;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        SendPoint();
    }

    /// <summary>
    /// Reports the span since the previous focus change: on regaining focus as backgroundTime, on
    /// losing focus as appStayTime. Example: focus lost at 10.0 s and regained at 25.7 s gives
    /// (int)15.7 = 15. Spans under one second truncate to 0 and are not sent.
    /// </summary>
    void SendPoint()
    {
        if (DataStatistics.Instance == null)
        {
            return;
        }

        if (isGameFocus)
        {
            // tagFocusSeconds stays -1 until the first focus event, so a focus gain with no
            // earlier mark sends nothing.
            if (tagFocusSeconds > 0)
            {
                int sendBackTime = (int)(realtimeSinceStartup - tagFocusSeconds);
                if (sendBackTime > 0)
                {
                    DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client",
                        new string[]{"event", "backgroundTime",
                            "time", sendBackTime.ToString()});
                }
            }
        }
        else
        {
            int sendTime = (int)(realtimeSinceStartup - tagFocusSeconds);
            if (sendTime > 0)
            {
                DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client",
                    new string[]{"event", "appStayTime",
                    "time", sendTime.ToString()});
            }
        }
    }
}
