/*
 * Runs one fighting level between the player's hero and an AI hero. It loads level and hero
 * configs, instantiates the scene prefab, creates both heroes at the scene's left and right
 * points, and then drives the round timer, barrier spawns and end-of-round resolution each frame
 * from Update. Heroes report score, HP and skill changes through RefreshScore and the Notify
 * methods, which forward them to single callbacks that UI views set through the Reg methods.
 * OnLevelConfigLoad and OnHeroConfigLoad must run before LoadLevel, because the group and hero
 * lookups read the lists they fill. A first Fail offers a resume dialog; later results start a
 * two-second countdown, after which the scores decide win, fail or draw.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;
using F;
using G.UI;
using G.Model;
using G.Model.Config;

public class LevelController : Singleton<LevelController>
{
    public enum GameState
    {
        BeforeStart = 0,
        Gaming,
        GameOver,
        Pause
    }
    
    public enum GameOverState
    {
        Win = 0,
        Fail,
        Draw
    }
    
    
    

    /// <summary>
    /// Sub-levels with a levelID below this value in group 1 skip the skill selection view that
    /// LoadLevel shows once the round starts.
    /// </summary>
    private int minStartLevelId=2;
    List<LevelGroupConfig> levelGroupConfigs;
    LevelGroupConfig curLevelGroupConfig;

    SubLevelConfig curSubLevelConfig;

    HeroConfigs heroConfigs;
    HeroConfig heroConfigPlayer;
    HeroConfig heroConfigAi;
    /// <summary>
    /// 玩家英雄等级
    /// </summary>
    int heroLevel;
    Vector3 pointLeft;
    Vector3 pointRight;

    bool isHaveDrawMode;

    /// <summary>
    /// Captured once when the controller is constructed; every hero access in this class goes
    /// through this instance.
    /// </summary>
    HeroController heroController = Singleton<HeroController>.Instance;
    
    /// <summary>
    /// Static, so it is shared with any code that reads it. LoadLevel sets it to Gaming 1.2 seconds
    /// after the scene is ready, SetHeroPauseState toggles Pause and Gaming, and UnLoadCurLevel
    /// resets it to BeforeStart.
    /// </summary>
    public static GameState gameState = GameState.BeforeStart;

    public LevelController() : base()
    {
        // Registering here means the return-to-start action is available as soon as the singleton
        // exists, before any level is loaded.
        DataStatistics.Instance.RegGoToGameStartAction(GoToGameStart);
    }

    void GoToGameStart()
    {
        // The level is torn down only while a fighting view is open, so the main view can be shown
        // from outside a fight without releasing anything.
        if (UIManager.Instance.GetUiView<FightingView>() != null)
        {
            UIManager.Instance.CloseViewById((int)PanelDef.FightingView, true);
            UnLoadCurLevel();
        }
        UIManager.Instance.ShowUIViewById((int)PanelDef.MainView);
    }

    float timer;
    bool isPause;

    Action<GameOverState> onGameOver;
    Action<float> preShootFoceChange;
    Action<int, int> refreshScoreToUI;
    Action<float> refreshTimer;
    Action<int, int, int, Hero.HeroType> refreshHeroInfo;
    /// <summary>
    /// 同时更新头像，技能图标，英雄类型，英雄等级
    /// </summary>
    Action<int, Hero.HeroType> refreshHeroNameLevel;
    Action<int, Hero.HeroType> refreshBulletInfo;
    Action<float, float, Hero.HeroType> refreshBulletFillState;
    Action<float, float> onSkillCd;
    Action<float, float> onSkilling;
    Action onSkillEnd;
    Action onSkillCdOk;

    FightingView m_fv;

    public void OnLevelConfigLoad()
    {
        levelGroupConfigs = ConfigManager.Instance.GetListConfigByLabel<LevelGroupConfig>(ControlConfig.levelConfigName);
        // Sorting by levelGroupID keeps GetLevelGroupConfigs in ascending group order whatever
        // order the config label returns them in.
        levelGroupConfigs.Sort((a, b) => { return a.levelGroupID.CompareTo(b.levelGroupID); });
    }

    public List<LevelGroupConfig> GetLevelGroupConfigs()
    {
        return levelGroupConfigs;
    }

    #region 技能相关

    /// <summary>
    /// Applies each chosen enhancement to the player's hero with a staggered delay of i * 0.18
    /// seconds, so three selections land at 0, 0.18 and 0.36 seconds, while the analytics event for
    /// each is sent right away.
    /// </summary>
    internal void OnSelectEnhanceSkill(List<SkillSelectConfig> cfgCache)
    {
        for (int i = 0; i < cfgCache.Count; i++)
        {
            // Declared inside the loop so each scheduled closure captures its own selection rather
            // than the last one.
            SkillSelectConfig ssc = cfgCache[i];
            Action action = () =>
            {
                switch (ssc.enhanceType)
                {
                    case EnhanceType.Attack:
                        heroController.heroPlayer.SetAttackEnhance(ssc.randomResult);
                        break;
                    case EnhanceType.Deffend:
                        heroController.heroPlayer.SetDeffendSkillEnhance(ssc.randomResult);
                        break;
                    case EnhanceType.Hp:
                        heroController.heroPlayer.SetMaxHp(ssc.randomResult);
                        break;
                    case EnhanceType.WeaponCount:
                        heroController.heroPlayer.SetMaxWeaponCount(ssc.randomResult);
                        FightingView fightingView = UIManager.Instance.GetUiView<FightingView>();
                        // The view may be closed before the delayed action runs, so the
                        // weapon-count effect is played only if it is still open.
                        if (fightingView)
                        {
                            fightingView.WeaponCountAddEfffect(ssc.randomResult);
                        }
                        break;
                }
            };
            Singleton<Scheduler>.Instance.AddTimer(action, i * 0.18f);
            DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client","event",
                $"{ssc.enhanceType}");
        }
    }

    /// <summary>
    /// Same staggered application as OnSelectEnhanceSkill, but through the hero's WhenPause setters
    /// for selections made from the pause flow.
    /// </summary>
    internal void OnSelectEnhanceSkillOnPauseBack(List<SkillSelectConfig> cfgCache)
    {
        for (int i = 0; i < cfgCache.Count; i++)
        {
            SkillSelectConfig ssc = cfgCache[i];
            Action action = () =>
            {
                switch (ssc.enhanceType)
                {
                    case EnhanceType.Attack:
                        heroController.heroPlayer.SetAttackEnhanceWhenPause(ssc.randomResult);
                        break;
                    case EnhanceType.Deffend:
                        heroController.heroPlayer.SetDeffendSkillEnhanceWhenPause(ssc.randomResult);
                        break;
                    case EnhanceType.Hp:
                        heroController.heroPlayer.SetMaxHpWhenPause(ssc.randomResult);
                        break;
                    case EnhanceType.WeaponCount:
                        heroController.heroPlayer.SetMaxWeaponCountWhenPause(ssc.randomResult);
                        FightingView fightingView = UIManager.Instance.GetUiView<FightingView>();
                        if (fightingView)
                        {
                            fightingView.WeaponCountAddEfffect(ssc.randomResult);
                        }
                        break;
                }
            };
            Singleton<Scheduler>.Instance.AddTimer(action, i * 0.18f);
            DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client","event",
                $"{ssc.enhanceType}");
        }
    }

    /// <summary>
    /// Turns percentage enhancements into an absolute bonus for display. With base attack 100,
    /// enhance1 20 and enhance2 10: temp = 100 + floor(0.2 * 100) = 120, and the result is
    /// floor(0.1 * 120) = 12. With only one positive enhancement that percentage of the base is
    /// returned.
    /// </summary>
    public int CulAbsData(SkillSelectConfig ssc,int enhance1,int enhance2)
    {
        switch (ssc.enhanceType)
        {
            case EnhanceType.Attack:
                int attack = heroController.heroPlayer.GetBaseAttackValue();
                if (enhance1 > 0 && enhance2 > 0)
                {
                    var temp = attack + Mathf.FloorToInt((enhance1 * 0.01f) * attack);
                    return Mathf.FloorToInt(enhance2 * 0.01f * temp);
                }
                else if (enhance1 > 0 && enhance2 <= 0)
                {
                    return Mathf.FloorToInt(enhance1 * 0.01f * attack);
                }else if (enhance1 <= 0 && enhance2 > 0)
                {
                    return Mathf.FloorToInt(enhance2 * 0.01f * attack);
                }
                // When neither enhancement is positive the case falls through to the final return
                // of 0.
                break;
            case EnhanceType.Hp:
                int hp = heroController.heroPlayer.getBaseHeroMaxHp();
                if (enhance1 > 0 && enhance2 > 0)
                {
                    
                    var temp = hp + Mathf.FloorToInt((enhance1 * 0.01f) * hp);
                    return Mathf.FloorToInt(enhance2 * 0.01f * temp);
                }
                else if (enhance1 > 0 && enhance2 <= 0)
                {
                    return Mathf.FloorToInt(enhance1 * 0.01f * hp);
                }else if (enhance1 <= 0 && enhance2 > 0)
                {
                    return Mathf.FloorToInt(enhance2 * 0.01f * hp);
                }
                break;
            case EnhanceType.Deffend:
                // Defence and weapon-count selections are already absolute, so their rolled value
                // is returned unchanged.
                return ssc.randomResult;
            case EnhanceType.WeaponCount:
                return ssc.randomResult;
        }

        return 0;
    }
    #endregion
    public void OnHeroConfigLoad()
    {
        heroConfigs=ConfigManager.Instance.GetConfig<HeroConfigs>(ControlConfig.heroConfigName);
    }
    #region 场景相关
    /// <summary>
    /// subLevelID is used directly as an index into lgc.subLevel. Hero configs are looked up by ID
    /// in the list loaded by OnHeroConfigLoad; a missing one is logged but loading continues with
    /// null.
    /// </summary>
    public void LoadLevel(LevelGroupConfig lgc, int subLevelID,int heroID,int heroLevel,int aiHeroID)
    {
        curLevelGroupConfig = lgc;
        if (curLevelGroupConfig != null)
        {
            SubLevelConfig curLevelConfig = lgc.subLevel[subLevelID];
            curSubLevelConfig = curLevelConfig;
            this.heroLevel = heroLevel;
            heroConfigPlayer = GetHeroCfgByID(heroID);
            heroConfigAi = GetHeroCfgByID(aiHeroID);
            // Clears the resume flag so each new level offers the resume dialog once again.
            resumeState = false;
            if (heroConfigPlayer == null)
            {
                Debug.LogError("Hero player config load fail ,check config,level id:" );
            }

            if (heroConfigAi == null)
            {
                Debug.LogError("Hero AI config load fail ,check config,level id:" );
            }

            // Everything that needs the scene's spawn points runs inside this callback, after the
            // scene prefab is instantiated, which may happen later than the rest of this method.
            LoadSceneBg(sceneRoot =>
            {

                pointLeft = FindPosition(sceneRoot, "left_point/offset");
                pointRight = FindPosition(sceneRoot, "right_point/offset");
                LoadHero(heroConfigPlayer, heroConfigAi, pointLeft, pointRight);
                //加载障碍物
                barrierTimer = curSubLevelConfig.barrierTime;
                barrierPosZ = pointLeft.z;
                isSpawnBarrier = !string.IsNullOrEmpty(curSubLevelConfig.barrierName);
                Singleton<Scheduler>.Instance.AddTimer(() =>
                {
                    gameState = GameState.Gaming;
                    // For example, group 1 level 1 skips skill selection, while group 1 level 2 or
                    // any level of group 2 shows it unless the first-fight guide is still pending.
                    if (curLevelConfig.levelGroupID > 1 || curLevelConfig.levelID >= minStartLevelId)
                    {
                        if (!GuideMgr.Instance.IsNeedShowFightFirstGuide())
                        {
                            Singleton<SkillSelectController>.Instance.ShowSkillSelectView();
                        }
                    }
                }, 1.2f, false);
                Singleton<InteractiveObjectController>.Instance.InitInteractiveObject(lgc.levelGroupID,
                curLevelConfig.levelID);
                Singleton<InteractiveObjectController>.Instance.SetHeroPosZ(pointLeft.z);
            });

            // These run synchronously, before the scene callback, so the UI gets both heroes'
            // levels even while the scene is still loading.
            refreshHeroNameLevel?.Invoke(heroLevel, Hero.HeroType.Player);
            refreshHeroNameLevel?.Invoke(curLevelConfig.aiData.aiHeroLevel, Hero.HeroType.AI);
            // Draw results are allowed only when the kills needed to win equal the player's reborn
            // count; otherwise CheckDraw turns equal scores into a Fail.
            isHaveDrawMode = curLevelConfig.win4KillCount == curLevelConfig.playerRebornCount;

            
            AudioManager.Instance.playMusic(lgc.levelBGMusic,(handle)=>
            {
                musicBgHandle = handle;
            });
            PauseView.ClearAllStatus();

            // A non-zero trial hero ID is persisted so it survives the session; zero removes the
            // key.
            int tryHeroId = Singleton<HeroDataMgr>.Instance.OverTryHeroId();
            if (tryHeroId!=0)
            {
                PlayerPrefs.SetInt("try_hero_id",tryHeroId);
                PlayerPrefs.Save();
            }
            else
            {
                PlayerPrefs.DeleteKey("try_hero_id");
            }
        }
        else
        {
            Debug.Log("Level config load fail");
        }
    }
    #endregion

    #region 英雄相关
    /// <summary>
    /// Pauses or resumes both heroes and keeps the shared game state in step, which in turn stops
    /// or restarts the timer and barrier logic in Update.
    /// </summary>
    internal void SetHeroPauseState(bool pause)
    {
        heroController.SetHeroPauseState(pause);
        gameState = pause ? GameState.Pause:GameState.Gaming;
    }
    /// <summary>
    /// Returns null when the scene is missing or the node path is not found, which callers pass on
    /// to SetMovementCurve.
    /// </summary>
    Transform FindSceneNode(GameObject sceneRoot,string offsetName)
    {
        if (sceneRoot != null)
        {
            Transform findTF = sceneBgObj.transform.Find(offsetName);
            if (findTF)
            {
                return findTF;
            }
        }
        return null;
    }
    
    /// <summary>
    /// Falls back to Vector3.zero when the scene or node is missing, so heroes would then spawn at
    /// the world origin.
    /// </summary>
    Vector3 FindPosition(GameObject sceneRoot,string offsetName)
    {
        if (sceneRoot != null)
        {
            Transform findTF = sceneBgObj.transform.Find(offsetName);
            if (findTF)
            {
                return findTF.position;
            }
        }

        return Vector3.zero;
    }
    
    /// <summary>
    /// Linear search returning the first config whose id matches; null if hero configs have not
    /// been loaded or no ID matches.
    /// </summary>
    public HeroConfig GetHeroCfgByID(int id)
    {
        if (heroConfigs != null)
        {
            for (int i = 0; i < heroConfigs.heroConfigs.Length; i++)
            {
                if (heroConfigs.heroConfigs[i].id == id)
                {
                    return heroConfigs.heroConfigs[i];
                }
            }
        }
        return null;
    }
    
    /// <summary>
    /// Creates both heroes, wires input to the player's hero, and sets up score, info, game-over
    /// and skill callbacks through InitGameFightingData.
    /// </summary>
    void LoadHero(HeroConfig heroConfigPlayer, HeroConfig heroConfigAi, Vector3 pointLeft, Vector3 pointRight)
    {
        heroController.heroPlayer = new Hero(heroConfigPlayer, Hero.HeroType.Player, pointLeft,heroLevel);
        heroController.heroPlayer.SetMovementCurve(curSubLevelConfig.playerMoveCurve,
            FindSceneNode(sceneBgObj,"left_point"));
        heroController.heroPlayer.SetRebornRandomPositonFlag(curSubLevelConfig.isRandomRebornPos);
        // The AI hero is always created at level 1 here, independent of the aiHeroLevel shown in
        // the UI.
        heroController.heroAI = new Hero(heroConfigAi, Hero.HeroType.AI, pointRight, 1);
        heroController.heroAI.SetMovementCurve(curSubLevelConfig.aiMoveCurve,
            FindSceneNode(sceneBgObj,"right_point"));
        heroController.heroAI.SetHitFactor(curSubLevelConfig.aiData.hitFactor);
        // Press, release and pre-shoot start from input go only to the player's hero.
        Singleton<InputController>.Instance.RegPreShootCallBack(heroController.heroPlayer.SetPreShootState);
        Singleton<InputController>.Instance.RegOnShootCallBack(heroController.heroPlayer.Attack);
        Singleton<InputController>.Instance.RegOnPreShootStartCallBack(heroController.heroPlayer.OnPreShootStart);
        InitGameFightingData(heroConfigPlayer, curSubLevelConfig);
        // Uses the lazily cached fighting view; skill icons are set only if that view is already
        // open.
        if (fv)
        {
            fv.LoadSkillIconImage(heroConfigPlayer.skillIcon, heroConfigPlayer.skillCdCircleColor);
            fv.SetHeroEffectName(heroConfigPlayer.skillIconEffect);
        }
    }
    #endregion

    #region 障碍物
    void LoadBarrier()
    {
        if (curSubLevelConfig == null)
        {
            return;
        }
        //障碍物出现位置
        int ran = UnityEngine.Random.Range(-9, 9);
        spawnPosition = new Vector3(ran, 7, barrierPosZ - 1);

        // Once a load has completed, its handle is reused and later barriers are instantiated
        // without another load.
        if (barrierLoadHande.IsValid())
        {
            GameObject barrierObj =
                UnityEngine.Object.Instantiate(barrierLoadHande.Result as GameObject, spawnPosition, Quaternion.identity);
            SetBarrierData(barrierObj);
        }
        else
        {
            AssetLoader.Instance.LoadAssetASyncByAddressable<GameObject>(curSubLevelConfig.barrierName,
            (prefab, loadHandle) =>
            {
                AssetLoader.Instance.ReleaseLoadedHandle(barrierLoadHande);    //计时再到时上一次加载还没完成：放掉先存的那个
                barrierLoadHande = loadHandle;
                GameObject barrierObj =
                    UnityEngine.Object.Instantiate(barrierLoadHande.Result as GameObject, spawnPosition,
                        Quaternion.identity);
                SetBarrierData(barrierObj);
            });
        }
    }
    
    /// <summary>
    /// Rolls which hero the barrier targets using the level's hit chances as percentage weights,
    /// then hands speed, damage, spawn point, both hero points and the target names to the Barrier
    /// component.
    /// </summary>
    void SetBarrierData(GameObject barrierObj)
    {
        float speed = curSubLevelConfig.barrierSpeed;
        int damage = curSubLevelConfig.barrierDamage;
        // Chances are fractions in config; 0.3 becomes 30. The third weight is whatever remains of
        // 100 and means neither hero.
        int hitPlayerPercent = (int) (curSubLevelConfig.hitWithPlayer * 100);
        int hitAiPercent = (int) (curSubLevelConfig.hitWithAI * 100);
        bool isOnePlayer = false;
        bool isOneAi = false;

        int[] weightArray = new int[]
        {
            hitPlayerPercent,
            hitAiPercent,
            100 - hitAiPercent - hitPlayerPercent
        };

        // The integer overload returns 0 to 100 inclusive.
        int ranIndex = UnityEngine.Random.Range(0, 101);

        // Subtracts each weight until the roll reaches zero or below. With weights 30, 20, 50 and
        // a roll of 45: 45 - 30 = 15, then 15 - 20 = -5, so the AI is targeted. A roll of 0 always
        // picks the player.
        for (int i = 0; i < weightArray.Length; i++)
        {
            ranIndex -= weightArray[i];
            if (ranIndex <= 0)
            {
                if (i == 0)
                {
                    isOnePlayer = true;
                }
                else if (i == 1)
                {
                    isOneAi = true;
                }
                break;
            }
        }
        Barrier barrier = barrierObj.GetComponent<Barrier>();
        barrier.SetDamageData(damage, speed, spawnPosition, pointRight, pointLeft, isOnePlayer, isOneAi);
        barrier.SetTargetName(playerObjName, AiObjName);
    }

    /// <summary>
    /// Names containing the AI hero type's text are stored as the AI's object name, anything else
    /// as the player's; SetBarrierData passes both to each barrier.
    /// </summary>
    public void SavePlayerName(string name)
    {
        if (name.Contains(Hero.HeroType.AI.ToString()))
        {
            AiObjName = name;
        }
        else
        {
            playerObjName = name;
        }
    }

    string playerObjName;
    string AiObjName;
    #endregion

    #region 引导处理

    /// <summary>
    /// During the first-fight guide the AI is paused and the player's hero is raised to render
    /// queue 160 so it stays visible above the guide; EndGuideShoot undoes both.
    /// </summary>
    public void CheckGuideShoot()
    {
        if (GuideMgr.Instance.IsNeedShowFightFirstGuide())
        {
            Singleton<HeroController>.Instance.SetHeroPauseState(Hero.HeroType.AI, true);
            GuideMgr.Instance.ShowFightFirstGuide(pointLeft, EndGuideShoot);
            Singleton<HeroController>.Instance.heroPlayer.SetHeroRenderQueue(160);
        }
    }

    void EndGuideShoot()
    {
        Singleton<HeroController>.Instance.heroPlayer.SetHeroRenderQueue(0);
        Singleton<HeroController>.Instance.SetHeroPauseState(Hero.HeroType.AI, false);
    }

    bool isGuidingWeaponCD;

    /// <summary>
    /// The flag is set after the first call whether or not the guide was shown, and nothing in this
    /// class clears it, so the weapon cooldown guide is checked only once per controller.
    /// </summary>
    void CheckGuideWeaponCD(float duaration)
    {
        if (GuideMgr.Instance.IsNeedShowFightSecondGuide() && !isGuidingWeaponCD)
        {
            GuideMgr.Instance.ShowFightSecondGuide(duaration, EndGuideWeaponCD);
        }

        isGuidingWeaponCD = true;
    }

    void EndGuideWeaponCD()
    {
        Debug.Log("EndGuideWeaponCD");
    }
    

    #endregion
    #region 关卡通用引用
    

    /// <summary>
    /// Each Reg method stores a single callback, so a new registration replaces the previous one
    /// rather than adding to it.
    /// </summary>
    public void RegRefreshIconAndLevel(Action<int, Hero.HeroType> refreshEvent)
    {
        refreshHeroNameLevel = refreshEvent;
    }

    public void RegOnGameOver(Action<GameOverState> onGameOver)
    {
        this.onGameOver = onGameOver;
    }

    public void RegOnForceChange(Action<float> onfoceChange)
    {
        preShootFoceChange = onfoceChange;
    }

    public void OnForceChange(float force)
    {
        preShootFoceChange?.Invoke(force);
    }

    /// <summary>
    /// Starts the round timer from levelTime and routes both heroes' score, info and game-over
    /// events into this controller; skill events are wired only for the player.
    /// </summary>
    void InitGameFightingData(HeroConfig heroConfigPlayer, SubLevelConfig curLevelConfig)
    {
        timer = curLevelConfig.levelTime;

        heroController.heroPlayer.SetRefreshScoreEvent(RefreshScore);
        heroController.heroPlayer.SetRefreshInfoEvent(NotifyHeroInfoChange);
        heroController.heroPlayer.SetGameOverEvent(GameOverHanle);
        heroController.heroAI.SetRefreshScoreEvent(RefreshScore);
        heroController.heroAI.SetRefreshInfoEvent(NotifyHeroInfoChange);
        heroController.heroAI.SetGameOverEvent(GameOverHanle);
        heroController.heroPlayer.SetRefreshSkillInfoEvent(NotifySkillCD);
        heroController.heroPlayer.SetSkillCdOkEvent(NotifySkillCDOk);
        heroController.heroPlayer.SetSkillingEvent(NotifySkilling);

        // Resets both scores to 0 and pushes that to any registered score UI.
        RefreshScore(0, Hero.HeroType.AI);
        RefreshScore(0, Hero.HeroType.Player);
    }

    GameObject sceneBgObj;
    bool isSpawnBarrier;
    float barrierTimer;
    float barrierPosZ;
    Vector3 spawnPosition;

    /// <summary>
    /// Destroys any previous scene instance, then instantiates the prefab either from the stored
    /// handle or from a fresh Addressables load, and passes the new root to onLoad.
    /// </summary>
    void LoadSceneBg(Action<GameObject> onLoad)
    {
        if (sceneBgObj)
        {
            GameObject.DestroyImmediate(sceneBgObj);
        }

        Action<GameObject> onPrefabReady = (prefab) =>
        {
            sceneBgObj = UnityEngine.Object.Instantiate(prefab);
            // Placed 100 units forward of the origin and moved to the hero_fighting layer along
            // with all its children.
            sceneBgObj.gameObject.transform.position = Vector3.zero + Vector3.forward * 100;
            SetLayerRecursively(sceneBgObj.transform, LayerMask.NameToLayer("hero_fighting"));
            onLoad.Invoke(sceneBgObj);
        };
        
        // A valid handle means the prefab is still loaded from an earlier level, so instantiation
        // happens at once without another load.
        if (loadSceneHandle.IsValid())
        {
            onPrefabReady.Invoke(loadSceneHandle.Result as GameObject);
        }
        else
        {
            AssetLoader.Instance.LoadAssetASyncByAddressable<GameObject>(curLevelGroupConfig.scenePrefabName,
                (prefab, loadHandle) =>
                {
                    loadSceneHandle = loadHandle;
                    onPrefabReady.Invoke(prefab);
                });
        }
    }

    private AsyncOperationHandle musicBgHandle;
    private AsyncOperationHandle barrierLoadHande;
    /// <summary>
    /// Recurses depth-first so every descendant, not just direct children, ends up on the given
    /// layer.
    /// </summary>
    void SetLayerRecursively(Transform root, int layer)
    {
        root.gameObject.layer = layer;
        if (root.childCount > 0)
        {
            int childCount = root.childCount;
            for (int i = 0; i < childCount; i++)
            {
                SetLayerRecursively(root.GetChild(i), layer);
            }
        }
    }
    
    AsyncOperationHandle loadSceneHandle;
    /// <summary>
    /// Passing false only resets the state and releases the heroes; the scene, callbacks,
    /// interactive objects, sounds and asset handles are kept for reuse.
    /// </summary>
    public void UnLoadCurLevel(bool isReloadBg = true)
    {
        gameState = GameState.BeforeStart;
        //清除英雄
        if (heroController != null)
        {   
            heroController.Release();
        }
        //卸载场景
        if (isReloadBg)
        {
            // The pause view is closed first so it does not stay open over a level that is being
            // removed.
            UIManager.Instance.CloseViewById((int)PanelDef.PauseView);
            if (sceneBgObj != null)
            {
                GameObject.DestroyImmediate(sceneBgObj);
            }
            UnLoadEvent();
            Singleton<InteractiveObjectController>.Instance.Release();
            AudioManager.Instance.UnloadLoadedSoundHandle();
            AssetLoader.Instance.ReleaseLoadedHandle(loadSceneHandle);
            AssetLoader.Instance.ReleaseLoadedHandle(barrierLoadHande);
            AssetLoader.Instance.ReleaseLoadedHandle(musicBgHandle);
        }

        // Runs in both modes to free assets that are no longer referenced after the heroes are
        // released.
        Resources.UnloadUnusedAssets();
        PauseView.ClearAllStatus();
    }

    /// <summary>
    /// Clears the game-over, score, timer, hero-info, bullet, skill-cooldown and force callbacks.
    /// The name-level callback and the skill-ok, skilling and skill-end callbacks are kept.
    /// </summary>
    void UnLoadEvent()
    {
        onGameOver = null;
        refreshScoreToUI = null;
        refreshTimer = null;
        refreshHeroInfo = null;
        refreshBulletInfo = null;
        refreshBulletFillState = null;
        onSkillCd = null;
        preShootFoceChange = null;
    }


    #endregion
    /// <summary>
    /// Timer countdown, hero updates and interactive-object updates happen only while time remains
    /// and the state is Gaming. CheckDraw runs every frame so the end-of-round countdown also
    /// completes while paused.
    /// </summary>
    public void Update()
    {
        if (timer > 0 && !isPause && gameState == GameState.Gaming)
        {
            timer -= Time.deltaTime;
            // Once the timer goes below zero, the timer > 0 guard stops this block, so the
            // time-out Fail is raised only once per countdown.
            if (timer < 0)
            {
                GameOverHanle(GameOverState.Fail);
            }

            if (heroController != null)
            {
                heroController.Update();
            }
            
            refreshTimer?.Invoke(timer);
            Singleton<InteractiveObjectController>.Instance.Update();
        }

        CheckDraw();
        //刷新障碍物
        if (isSpawnBarrier&&gameState==GameState.Gaming)
        {
            barrierTimer -= Time.deltaTime;
            if (barrierTimer < 0)
            {
                barrierTimer = curSubLevelConfig.barrierTime;
                LoadBarrier();
            }
        }
    }

    internal SubLevelConfig GetCurrentLevelConfig()
    {
        return curSubLevelConfig;
    }

    internal LevelGroupConfig GetCurrentLevelGroupConfig()
    {
         return curLevelGroupConfig;
    }

    /// <summary>
    /// Always records the current sub-level as unlocked. When this was the group's last sub-level
    /// and a group with the next ID exists, that group is unlocked and its ID saved to player
    /// prefs.
    /// </summary>
    public void TryUnUnLockNewLevel()
    {
        if (IsShouldUnlockGroup() && GetLevelGroupConfigById(curSubLevelConfig.levelGroupID + 1) != null)
        {
            PlayerPrefs.SetInt("isUnlockNewScene",curSubLevelConfig.levelGroupID + 1);
            Singleton<PlayerInfo>.Instance.SetUnlockGroupLevel(curSubLevelConfig.levelGroupID + 1);
        }
        Singleton<PlayerInfo>.Instance.SetUnlockSubLevel(curSubLevelConfig.levelGroupID, curSubLevelConfig.levelID);
    }

    /// <summary>
    /// Compares levelID with the sub-level count, so in a group of 5 sub-levels only levelID 5
    /// counts as the last one.
    /// </summary>
    public bool IsShouldUnlockGroup()
    {
        return curSubLevelConfig.levelID == curLevelGroupConfig.subLevel.Length;
    }

    #region 分数处理
    
    int scoreAi;
    int scorePlayer;

    /// <summary>
    /// Stores the score for the reporting hero and always pushes both current scores, player first,
    /// to the score UI.
    /// </summary>
    private void RefreshScore(int score, Hero.HeroType heroType)
    {
        if (heroType == Hero.HeroType.AI)
        {
            scoreAi = score;
        }
        else
        {
            scorePlayer = score;
        }
        refreshScoreToUI?.Invoke(scorePlayer,scoreAi);
    }

    public void GetCurrentScore(out int playerScore,out int aiScore)
    {
        playerScore = scorePlayer;
        aiScore = scoreAi;
    }

    public HeroConfig GetCurrentHeroConfig(Hero.HeroType heroType)
    {
        if (heroType == Hero.HeroType.Player)
        {
            return heroConfigPlayer;
        }
        else
        {
            return heroConfigAi;
        }
    }
    #endregion
    #region 游戏结束状态处理

    bool resumeState;
    /// <summary>
    /// The first Fail opens the resume dialog. Any later Fail, and any Win, starts the two-second
    /// countdown that CheckDraw resolves from the scores, while Draw is reported at once.
    /// </summary>
    private void GameOverHanle(GameOverState gameOverState)
    {
        if (!resumeState && gameOverState == GameOverState.Fail)
        {
            
            ShowResumeDialog(gameOverState);
            resumeState = true;
        }
        else
        {
            if (gameOverState == GameOverState.Draw)
            {
                onGameOver?.Invoke(gameOverState);
            }
            else
            {
                // Only starts the countdown if none is running, so repeated results within those
                // two seconds do not extend it.
                if (gameDrawCheckTimer <= 0)
                {
                    gameDrawCheckTimer = 2;
                }
            }
        }
    }

    /// <summary>
    /// Pauses both heroes while the dialog is open. On resume the player gains a life and the round
    /// timer restarts from the full levelTime; on decline the same state is passed back to
    /// GameOverHanle, where it now starts the countdown because resumeState is already set.
    /// </summary>
    void ShowResumeDialog(GameOverState state)
    {
        SetHeroPauseState(true);
        UIManager.Instance.ShowUIViewById((int)PanelDef.ResumeView, CanvasLayerOption.Overlay, (o)=>
        {
            var resumeView = UIManager.Instance.GetUiView<ResumeView>();
            if (resumeView != null)
            {
                resumeView.SetOnEndAction((isResume) =>
                {   
                    if (isResume)
                    {
                        SetHeroPauseState(false);
                        heroController.heroPlayer.AddLife();
                        heroController.heroPlayer.ResumePlayer();
                        timer = curSubLevelConfig.levelTime;
                    }
                    else
                    {
                        GameOverHanle(state);
                    }
                });
            }
        });
    }

    float gameDrawCheckTimer;
    /// <summary>
    /// After the two-second countdown set by GameOverHanle, the result comes from the scores alone:
    /// higher player score wins, lower fails, and an equal score is a Draw only when draw mode is
    /// on.
    /// </summary>
    void CheckDraw()
    {
        if (gameDrawCheckTimer > 0)
        {
            gameDrawCheckTimer -= Time.deltaTime;
            if (gameDrawCheckTimer < 0)
            {
                GameOverState state = GameOverState.Draw;
                if (scorePlayer == scoreAi)
                {
                    if (isHaveDrawMode)
                    {
                        state = GameOverState.Draw;
                    }
                    else
                    {
                        state = GameOverState.Fail;
                    }
                }
                else if (scorePlayer > scoreAi)
                {
                    state = GameOverState.Win;
                }
                else if (scorePlayer < scoreAi)
                {
                    state = GameOverState.Fail;
                }

                onGameOver?.Invoke(state);
            }
        }
    }

    /// <summary>
    /// Sets scores that match the requested result, 1:0, 0:1 or 1:1, then runs the normal game-over
    /// handling, so a Fail still goes through the resume dialog first.
    /// </summary>
    public void TestToGameOverWin(GameOverState state)
    {
        if (state == GameOverState.Fail)
        {
            scoreAi = 1;
            scorePlayer = 0;
        }
        else if (state == GameOverState.Win)
        {
            scoreAi = 0;
            scorePlayer = 1;
        }else if (state == GameOverState.Draw)
        {
            scoreAi = 1;
            scorePlayer = 1;
        }
        GameOverHanle(state);
    }
    #endregion
    #region 界面刷新相关
    internal void RegOnScoreInfoChange(Action<int, int> refreshScore)
    {
        refreshScoreToUI = refreshScore;
    }

    internal void RegOnTimeInfoChange(Action<float> refreshTime)
    {
        refreshTimer = refreshTime;
    }

    internal void RegOnBulletCountChange(Action<int, Hero.HeroType> refreshBulletInfo)
    {
        this.refreshBulletInfo = refreshBulletInfo;
    }

    public void NotifyBulletCountChange(int count, Hero.HeroType heroType)
    {
        refreshBulletInfo?.Invoke(count, heroType);
    }

    internal void RegOnBulletFillState(Action<float, float, Hero.HeroType> refreshBulletFillState)
    {
        this.refreshBulletFillState = refreshBulletFillState;
    }

    /// <summary>
    /// Fill-state updates from the player's hero also feed the one-time weapon cooldown guide with
    /// the remaining time.
    /// </summary>
    public void NotifyBulletFillState(float progress, float leftTime, Hero.HeroType heroType)
    {
        refreshBulletFillState?.Invoke(progress, leftTime, heroType);
        if (heroType == Hero.HeroType.Player)
        {
            CheckGuideWeaponCD(leftTime);
        }
    }

    internal void RegOnHeroInfoChange(Action<int, int,int, Hero.HeroType> refreshHeroInfo)
    {
        this.refreshHeroInfo = refreshHeroInfo;
    }

    public void NotifyHeroInfoChange(int curHp, int maxHp,int leftLife, Hero.HeroType heroType)
    {
        refreshHeroInfo?.Invoke(curHp, maxHp, leftLife, heroType);
    }

    internal void RegOnSkillCd(Action<float, float> refreshSkillInfo)
    {
        onSkillCd = refreshSkillInfo;
    }

    internal void RegOnSkillCdOk(Action actionCdOk)
    {
        onSkillCdOk = actionCdOk;
    }

    internal void RegOnSkilling(Action<float, float> actionSkilling)
    {
        onSkilling = actionSkilling;
    }

    internal void RegOnSkillEnd(Action actionEnd)
    {
        onSkillEnd = actionEnd;
    }

    public void NotifySkillCD(float time, float duration)
    {
        onSkillCd?.Invoke(time, duration);
    }

    public void NotifySkillCDOk()
    {
        onSkillCdOk?.Invoke();
    }

    public void NotifySkilling(float time, float duration)
    {
        onSkilling?.Invoke(time, duration);
    }

    public void NotifySkillend()
    {
        onSkillEnd?.Invoke();
    }

    /// <summary>
    /// Only the player's hero can trigger its skill through this call; any other type returns
    /// false.
    /// </summary>
    public bool PlaySkill(Hero.HeroType type)
    {
        if (type == Hero.HeroType.Player)
        {
            return heroController.heroPlayer.PlaySkill();
        }

        return false;
    }

    #endregion

    /// <summary>
    /// Height of the left point above the right. With left at y 2 and right at y 0.5 it returns
    /// 1.5; it returns 0 if the scene or either node is missing.
    /// </summary>
    public float TryGetPlayerAIHeightOffset()
    {
        if (sceneBgObj)
        {
            Transform leftPoint = sceneBgObj.transform.Find("left_point");
            Transform rightPoint = sceneBgObj.transform.Find("right_point");
            if (rightPoint && leftPoint)
            {
                return leftPoint.position.y - rightPoint.position.y;
            }
        }
        return 0;
    }

    /// <summary>
    /// Fetches the fighting view the first time it is needed and keeps it; Unity's null check
    /// treats a destroyed view as null, so a fresh view is fetched after the old one is gone.
    /// </summary>
    FightingView fv
    {
        get
        {
            if (m_fv == null)
            {
                m_fv = UIManager.Instance.GetUiView<FightingView>();
            }

            return m_fv;
        }
    }

    /// <summary>
    /// Linear search over the list loaded by OnLevelConfigLoad, which must have run first; returns
    /// null when no group has that ID.
    /// </summary>
    public LevelGroupConfig GetLevelGroupConfigById(int groupId)
    {
        for (int i = 0; i < levelGroupConfigs.Count; i++)
        {
            if (groupId == levelGroupConfigs[i].levelGroupID)
            {
                return levelGroupConfigs[i];
            }
        }

        return null;
    }
}
