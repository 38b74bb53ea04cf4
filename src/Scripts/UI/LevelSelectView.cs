/*
 * Drives the level-select screen: a row of level groups, a vertical list of sub-levels for the
 * selected group, a hero panel, and a pre-start panel that checks gold before launching a fight.
 * Start wires the buttons, may jump straight into a restart, and then builds the group row;
 * selecting a group rebuilds the sub-level list, which auto-selects its newest level and opens
 * ShowCostGoldPage. Per-group trial state, tried heroes and the newly-unlocked-scene flag live in
 * PlayerPrefs and are read while building. LateUpdate eases the sub-level list into position and
 * curves its items every frame, and StartGame hands off to the loading view, which deducts gold
 * and loads the fight.
 */
using F;
using F.Commercial;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using G.UI;
using Spine;
using Spine.Unity;
using G.Model;
using System;
using DG.Tweening;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.AddressableAssets;
using String = System.String;

public class LevelSelectView : BaseView
{
    //展示英雄相关
    Bone handFxBone;
    /// <summary>
    /// Effect instance parented under the hero SkeletonGraphic; it is also tracked in
    /// listInstanceObject.
    /// </summary>
    GameObject handFxObject;
    public Transform btnReturn;
    public Transform imageGold;
    public Transform scrollViewLevelGroup;
    public Transform scrollViewLevelSub;
    public Transform preStartPanel;
    public Transform unlockTipsWindow;
    public Transform unlockSceneWindow;
    public Transform goldNotEnoughTipWindow;
    public Transform goldPayShow;
    /// <summary>
    /// Holds a group id when the unlock tips window opens from a group click, but a level id when
    /// it opens from a sub-level click; the Button_know handler reports it as "group_id" either
    /// way.
    /// </summary>
    int currentLevelOrGroupID;
    ScrollRect scr;
    /// <summary>
    /// isLeft, isRight and moveValue drive the horizontal scroll inertia in LateUpdate; the inertia
    /// runs only while one of the two flags is true.
    /// </summary>
    bool isLeft;
    bool isRight;
    float moveValue;
    /// <summary>
    /// Maps a sub-level's normalised vertical distance from the viewport pivot (0..1) to how far
    /// CheckSubLevelContent shifts that item left.
    /// </summary>
    public AnimationCurve curveSubLevelRad;
    /// <summary>
    /// Pass -1 to show the current fight hero. Pass a positive id to preview that level's reward
    /// hero, which is shown only if the player does not own it yet.
    /// </summary>
    void InitHeroPanel(int rewardHeroId = -1)
    {
        var recomdHeroPanel = transform.Find("Image_ancher_recomand_hero");
        recomdHeroPanel.gameObject.SetActive(false);

        Transform panelHero = transform.Find("Image_anchor_hero");

        // This is queried even for -1, but with a negative id isShowReward is false whatever it
        // returns.
        var haveHero = Singleton<HeroDataMgr>.Instance.GetIsHasHero(rewardHeroId);
        // Example: a reward hero id of 5 that is not owned keeps id 5, so the panel shows hero 5's
        // config together with the current fight hero's level.
        var isShowReward = (rewardHeroId > 0 && haveHero == false);
        if (rewardHeroId < 0)//另外一个场景可能换了战斗英雄，所以每次修改一下战斗英雄
            rewardHeroId = Singleton<HeroDataMgr>.Instance.CurFightHeroId;
        else if (haveHero)
            rewardHeroId = Singleton<HeroDataMgr>.Instance.CurFightHeroId;
        var curHeroConfig = Singleton<LevelController>.Instance.GetHeroCfgByID(rewardHeroId);
        // The level always comes from the fight hero, including when the shown config belongs to a
        // reward hero.
        var curHeroLevel = Singleton<HeroDataMgr>.Instance.GetCurFightHeroLevel();
        panelHero.gameObject.SetActive(true);
        InitHeroInfo(panelHero, curHeroConfig, curHeroLevel, true);

        var buttonGoHeroUpgrade = panelHero.Find("Button_upgrade").GetComponent<Button>();

        // The upgrade button is hidden at max level; the reward branch below hides it again
        // regardless of level.
        bool isCanUpgrade = curHeroLevel < curHeroConfig.maxLevel;
        buttonGoHeroUpgrade.gameObject.SetActive(isCanUpgrade);
        buttonGoHeroUpgrade.onClick.RemoveAllListeners();
        // The listener reads CurFightHeroId at click time, not when the panel was built, so it
        // follows any hero change made in another view.
        buttonGoHeroUpgrade.onClick.AddListener(() =>
        {
            GoToHeroUpgradeView("level_select_hero_uprade_click", Singleton<HeroDataMgr>.Instance.CurFightHeroId);
        });

        // The same SkeletonGraphic is reused for both the fight hero and the reward hero;
        // RefreshHeroSpine swaps its data asset.
        var curHeroSpine = transform.Find("Image_in_fight_hero_bg/skeletonGraphicHero").gameObject.GetComponent<SkeletonGraphic>();
        RefreshHeroSpine(curHeroConfig, curHeroSpine);

        Button buttonGoHeroUpgradeFromHeroSpine = curHeroSpine.GetComponent<Button>();
        buttonGoHeroUpgradeFromHeroSpine.onClick.RemoveAllListeners();
        buttonGoHeroUpgradeFromHeroSpine.onClick.AddListener(() =>
        {
            GoToHeroUpgradeView("level_select_hero_click", Singleton<HeroDataMgr>.Instance.CurFightHeroId);
        });

        var hasRewardRoot = transform.Find("Image_in_fight_hero_bg/jiesuanlingjinbi");
        var rewardShowHeroRootInfo = panelHero.Find("Image_reward2");
        var rewardHeroSpineRoot = transform.Find("Image_in_fight_hero_bg/Image_reward_hero_bg");
        var curFightHeroSpineRoot = transform.Find("Image_in_fight_hero_bg/Image_in_fight_hero_bg");
        //解锁见面人物
        if (isShowReward)
        {
            hasRewardRoot.gameObject.SetActive(true);
            rewardShowHeroRootInfo.gameObject.SetActive(true);
            rewardHeroSpineRoot.gameObject.SetActive(true);
            curFightHeroSpineRoot.gameObject.SetActive(false);
            // With a reward hero shown, both routes into the upgrade view are disabled, because
            // the player cannot upgrade a hero they do not own.
            buttonGoHeroUpgrade.gameObject.SetActive(false);
            buttonGoHeroUpgradeFromHeroSpine.onClick.RemoveAllListeners();
        }
        else
        {
            hasRewardRoot.gameObject.SetActive(false);
            rewardShowHeroRootInfo.gameObject.SetActive(false);
            rewardHeroSpineRoot.gameObject.SetActive(false);
            curFightHeroSpineRoot.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Rebuilds the hero panel for the current fight hero each time the view regains focus.
    /// </summary>
    protected override void onFocus()
    {
        base.onFocus();
        InitHeroPanel();
    }

    /// <summary>
    /// Loads the skeleton data asynchronously, so the graphic only changes when the callback runs;
    /// the handle is added to listHandle so it stays referenced.
    /// </summary>
    void RefreshHeroSpine(HeroConfig config, SkeletonGraphic skeletonGraphicHero)
    {
        F.AssetLoader.LoadAddressableAsync<SkeletonDataAsset>(config.skeletonDataAssetAddress, (handle) =>
        {
            listHandle.Add(handle);
            skeletonGraphicHero.skeletonDataAsset = handle.Result;
            // The starting animation must be set before Initialize(true), which rebuilds the
            // skeleton state from these settings.
            skeletonGraphicHero.startingAnimation = "ui_idle";
            skeletonGraphicHero.startingLoop = true;
            skeletonGraphicHero.gameObject.SetActive(true);
            // The handler is subscribed before Initialize so the first completed update can fit
            // the RectTransform to the new skeleton bounds.
            skeletonGraphicHero.UpdateComplete += UpdateComplete;
            skeletonGraphicHero.Initialize(true);
            // Example: a config scale of 1.2 gives a uniform local scale of 0.6.
            var scaleHeroSpine = config.scale * 0.5f;
            skeletonGraphicHero.transform.localScale = new Vector3(scaleHeroSpine, scaleHeroSpine, scaleHeroSpine);
            // The effect is attached only after the skeleton exists, because the bone lookup needs
            // the initialized Skeleton.
            InitSpineEffect(config.bindEffectName, skeletonGraphicHero);
        });
    }

    /// <summary>
    /// One-shot handler: it resizes the RectTransform to the skeleton bounds once, then
    /// unsubscribes, so later animation frames do not keep resizing it.
    /// </summary>
    void UpdateComplete(ISkeletonAnimation skeletonAnimation)
    {
        (skeletonAnimation as SkeletonGraphic).MatchRectTransformWithBounds();
        (skeletonAnimation as SkeletonGraphic).UpdateComplete -= UpdateComplete;
    }


    /// <summary>
    /// effectParam has the form "boneName|effectAddress". Existing children of the spine transform
    /// are released first, so repeated refreshes do not stack effects.
    /// </summary>
    void InitSpineEffect(string effectParam, SkeletonGraphic skeletonGraphicHero)
    {
        if (skeletonGraphicHero)
        {
            DestroyChild(skeletonGraphicHero.transform, (effectCache) =>
            {
                F.AssetLoader.ReleaseInstance(effectCache);
            });
            // An empty or null parameter leaves the spine with no effect once the old children are
            // cleared.
            if (!string.IsNullOrEmpty(effectParam))
            {
                // The text must contain at least one '|': index 0 is the bone name and index 1 is
                // the address to instantiate.
                var splitParam = effectParam.Split('|');
                handFxBone = skeletonGraphicHero.Skeleton.FindBone(splitParam[0]);
                F.AssetLoader.InstantiateAsync(splitParam[1], (effectObj) =>
                 {
                     handFxObject = effectObj;
                     // Parenting with worldPositionStays false, followed by a zero local position,
                     // puts the effect at the spine's origin whatever its spawn position was.
                     handFxObject.transform.SetParent(skeletonGraphicHero.transform, false);
                     handFxObject.transform.localPosition = Vector3.zero;
                     listInstanceObject.Add(handFxObject);
                 }
                );
            }
        }
    }


    /// <summary>
    /// Reports the analytics key first, then opens the hero select view on the game layer with the
    /// hero id as its argument.
    /// </summary>
    void GoToHeroUpgradeView(string key, int heroId)
    {
        MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", key);
        UIManager.Instance.ShowUIViewById((int)PanelDef.HeroSelectView, CanvasLayerOption.Game,
            (object[] o) => { }, heroId);
    }

    /// <summary>
    /// Fills one hero info block: a name, plus four stat rows (level, attack, HP, defend). Each row
    /// has text, a bottom fill for the current value and a middle fill that previews the next
    /// level. When isShowUpgradeInfo is false, the "+n" deltas and the preview fills are cleared.
    /// </summary>
    public void InitHeroInfo(Transform root, HeroConfig hc, int level, bool isShowUpgradeInfo)
    {
        if (hc == null)
        {
            Debug.LogError("Hero config load fail");
            return;
        }

        root.Find("Image_name/Text").GetComponent<Text>().text = hc.name;

        // Two coloured parts: the current value, then an optional "  +n" upgrade delta.
        string numFormat = "<color=#FFF8E0>{0}</color> <color=#47E7FF>{1}</color>";
        var levelRoot = root.Find("Text_level");
        var imageLevelBgBottom = levelRoot.Find("bg_bottom").GetComponent<Image>();
        var textLevel = levelRoot.Find("Text").GetComponent<Text>();
        string addLevelString = isShowUpgradeInfo ? (level < hc.maxLevel ? "  +1" : "") : "";
        textLevel.text = string.Format(numFormat, level, addLevelString);
        // Example: level 3 with maxLevel 10 fills the bottom bar to 0.3.
        imageLevelBgBottom.fillAmount = (float)level / hc.maxLevel;
        if (!isShowUpgradeInfo)
        {
            // Without upgrade info, the level row's own Text also shows a "current/max" level
            // line.
            levelRoot.GetComponent<Text>().text = string.Format("等级{0}/{1}", level, hc.maxLevel);
        }

        var attackRoot = root.Find("Text_attack");
        var imageAttackBgBottom = attackRoot.Find("bg_bottom").GetComponent<Image>();
        var textAttack = attackRoot.Find("Text").GetComponent<Text>();

        int attackValue = HeroAtributeHelper.GetAttackByLevel(hc.attack, level);
        // At max level, next is 0, so the delta string stays empty and the preview fill below
        // drops to 0.
        int nextAttackValue = level == hc.maxLevel ? 0 : HeroAtributeHelper.GetAttackByLevel(hc.attack, level + 1);
        int topAttack = HeroAtributeHelper.GetAttackByLevel(hc.attack, hc.maxLevel);
        // Example: if the helper gives 100 at this level, 120 at the next and 200 at max, the text
        // reads "100  +20", the bottom fill is 0.5 and the preview fill is 0.6.
        string addAttackString = nextAttackValue > attackValue ? "  +" + (nextAttackValue - attackValue) : "";
        var showAttack = isShowUpgradeInfo ? addAttackString : "";
        textAttack.text = string.Format(numFormat, attackValue, showAttack);
        imageAttackBgBottom.fillAmount = (float)attackValue / topAttack;

        var hpRoot = root.Find("Text_hp");
        var imageHpBgBottom = hpRoot.Find("bg_bottom").GetComponent<Image>();
        var textHp = hpRoot.Find("Text").GetComponent<Text>();
        int hp = HeroAtributeHelper.GetHPByLevel(hc.hpValue, level);
        int nextHp = level == hc.maxLevel ? 0 : HeroAtributeHelper.GetHPByLevel(hc.hpValue, level + 1);
        int topHp = HeroAtributeHelper.GetHPByLevel(hc.hpValue, hc.maxLevel);
        string addHpString = nextHp > hp ? "  +" + (nextHp - hp) : "";
        var showHp = isShowUpgradeInfo ? addHpString : "";
        textHp.text = string.Format(numFormat, hp, showHp);
        imageHpBgBottom.fillAmount = (float)hp / topHp;

        var deffendRoot = root.Find("Text_deffend");
        var imageDeffendBgBottom = deffendRoot.Find("bg_bottom").GetComponent<Image>();
        var textDeffend = deffendRoot.Find("Text").GetComponent<Text>();
        // Defend is a level-based amount plus the config's flat defendValue; the flat part is
        // added to current, next and top alike, so the fill ratio includes it.
        int deffend = HeroAtributeHelper.GetDeffendByLevel(level) + hc.defendValue;
        int nextDeffend = level == hc.maxLevel ? 0 : HeroAtributeHelper.GetDeffendByLevel(level + 1) + hc.defendValue;
        int topDeffend = HeroAtributeHelper.GetDeffendByLevel(hc.maxLevel) + hc.defendValue;
        string addDeffendString = nextDeffend > deffend ? "  +" + (nextDeffend - deffend) : "";
        var showDeffend = isShowUpgradeInfo ? addDeffendString : "";
        textDeffend.text = string.Format(numFormat, deffend, showDeffend);
        imageDeffendBgBottom.fillAmount = (float)deffend / topDeffend;


        var imageLever = levelRoot.Find("bg_mid").GetComponent<Image>();
        var imageAttack = attackRoot.Find("bg_mid").GetComponent<Image>();
        var imageHp = hpRoot.Find("bg_mid").GetComponent<Image>();
        var imageDeffend = deffendRoot.Find("bg_mid").GetComponent<Image>();
        if (isShowUpgradeInfo)
        {
            // At max level this preview clamps to 1, while the three stat previews fall to 0
            // because their next values are 0.
            imageLever.fillAmount = Mathf.Clamp01((level + 1f) / hc.maxLevel);
            imageAttack.fillAmount = Mathf.Clamp01((float)nextAttackValue / topAttack);
            imageHp.fillAmount = Mathf.Clamp01((float)nextHp / topHp);
            imageDeffend.fillAmount = Mathf.Clamp01((float)nextDeffend / topDeffend);
        }
        else
        {
            imageLever.fillAmount = 0;
            imageAttack.fillAmount = 0;
            imageHp.fillAmount = 0;
            imageDeffend.fillAmount = 0;
        }
    }


    /// <summary>
    /// PlayerPrefs key for a comma-separated list of hero ids that the player has already tried.
    /// </summary>
    private string tryedHeroSaveKey = "tryed_heros";

    private void CheckRecommandHero(Action onEnd)
    {
    }

    /// <summary>
    /// Shows the recommend panel for a hero the player may try by watching an ad. onEnd runs when
    /// the try succeeds or when the panel is closed.
    /// </summary>
    private void ShowRecommandHeroUI(int heroID, int level, Action onEnd)
    {
        MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "show_hero_recommand");
        var recomdHeroPanel = transform.Find("Image_ancher_recomand_hero");
        recomdHeroPanel.gameObject.SetActive(true);
        HeroConfig heroConfig = Singleton<HeroDataMgr>.Instance.GetHeroConfig(heroID);
        // isShowUpgradeInfo is false here, so the panel shows the level/max line and no upgrade
        // previews.
        InitHeroInfo(recomdHeroPanel, heroConfig, level, false);

        SkeletonGraphic recomdHeroSpine = recomdHeroPanel.Find("Image_icon_bg/skeletonGraphicHero").GetComponent<SkeletonGraphic>();
        RefreshHeroSpine(heroConfig, recomdHeroSpine);
        Button tryButton = recomdHeroPanel.Find("Button_try").GetComponent<Button>();
        tryButton.onClick.RemoveAllListeners();
        tryButton.onClick.AddListener(() =>
        {
            // The ad is not requested while offline; a toast is shown and the click is ignored.
            if (!Utils.CheckNetworkOk())
            {
                ToastTips.TipToast("网络信号较弱，请稍后再试", 2f);
                return;
            }
            MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "try_once_hero");
            // The same key is used both to register the result listener and to request the ad, so
            // the two must stay identical.
            var watchVideoKey = 402018;
            MonoSingleton<CommercialEventManager>.Instance.RegisterAdListener(watchVideoKey.ToString(), (isOk) =>
            {
                // A failed or skipped ad does nothing: the hero is not granted, onEnd is not
                // called and the id is not recorded.
                if (isOk)
                {
                    Singleton<HeroDataMgr>.Instance.UseTryHeroId(heroID);
                    onEnd?.Invoke();
                    AddTryedHeroID(heroID);
                }
            });
            MonoSingleton<DataStatistics>.Instance.RequestAd(watchVideoKey);
        });
        var closeButton = recomdHeroPanel.Find("Button_close").GetComponent<Button>();
        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(() =>
        {
            onEnd?.Invoke();
            MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "close_hero_try");
        });
    }
    //保存试用过的英雄
    private void AddTryedHeroID(int id)
    {
        var strKey = PlayerPrefs.GetString(tryedHeroSaveKey);
        PlayerPrefs.SetString(tryedHeroSaveKey, strKey + (string.IsNullOrEmpty(strKey) ? "" : ",") + id);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Keeps the not-owned ids that are not in the tried list, in their original order; an empty
    /// tried list returns every input id.
    /// </summary>
    private List<int> GetCanTryHeroIds(List<int> unHaveHeroId, List<int> tryedId)
    {
        List<int> unTryedId = new List<int>();

        for (int i = 0; i < unHaveHeroId.Count; i++)
        {
            if (!tryedId.Contains(unHaveHeroId[i]))
            {
                unTryedId.Add(unHaveHeroId[i]);
            }
        }
        return unTryedId;
    }
    //获取试用过的英雄
    private List<int> GetTryedHeroId()
    {
        List<int> ids = new List<int>();
        var tryedKeyStr = PlayerPrefs.GetString(tryedHeroSaveKey);
        if (!string.IsNullOrEmpty(tryedKeyStr))
        {
            var tryedIds = tryedKeyStr.Split(',');
            foreach (var str in tryedIds)
            {
                int i;
                if (int.TryParse(str, out i))
                {
                    ids.Add(i);
                }
            }
        }
        return ids;
    }

    private void Update()
    {
    }

    List<LevelGroupConfig> levelGroupConfig;
    private void Awake()
    {
        // Cached once; InitLevelSelectLogic and InitSubLevelScrollView index into this list.
        levelGroupConfig = Singleton<LevelController>.Instance.GetLevelGroupConfigs();
    }
    /// <summary>
    /// Start type that sends the screen straight back into the current level instead of showing
    /// selection.
    /// </summary>
    public const string START_TYPE_RESTART = "st_restart";
    private string startType;
    /// <summary>
    /// Reads an optional start type from the first argument. A non-string argument throws during
    /// the cast, which is logged, and startType is left unchanged.
    /// </summary>
    protected override void onShow(params object[] args)
    {
        if (args != null && args.Length > 0)
        {
            try
            {
                startType = (string)args[0];
                Debug.Log("startType:" + startType);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }
    /// <summary>
    /// Event wiring comes first, then the UI. The restart shortcut in InitUI depends on startType
    /// already being set by onShow, and InitLevelSelectLogic still runs after that shortcut
    /// returns.
    /// </summary>
    void Start()
    {
        InitEvent();
        InitUI();
        InitLevelSelectLogic();
    }

    void InitEvent()
    {
        var bt = this.btnReturn.GetComponent<Button>();
        bt.onClick.RemoveAllListeners();
        bt.onClick.AddListener(Back);
    }

    void InitUI()
    {
        MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "show_select_level_page");
        // On restart, the current group and level are replayed through StartGame, which also
        // charges the play cost again when the fight loads.
        if (startType != null && START_TYPE_RESTART.Equals(startType))
        {
            var grLevelConfig = Singleton<LevelController>.Instance.GetCurrentLevelGroupConfig();
            var subLevelConfig = Singleton<LevelController>.Instance.GetCurrentLevelConfig();
            if (grLevelConfig != null && subLevelConfig != null)
            {
                // The level id is treated as a 1-based position in the group; example: level id 3
                // maps to subLevel index 2.
                var subLevelIndex = subLevelConfig.levelID - 1;
                StartGame(grLevelConfig, subLevelIndex);
                // The early return skips wiring the tip and gold windows below.
                return;
            }
        }

        var btnReturnToLobby = unlockTipsWindow.Find("Button_know").GetComponent<Button>();
        btnReturnToLobby.onClick.RemoveAllListeners();
        btnReturnToLobby.onClick.AddListener(() =>
        {
            MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "lock_scene_know", "group_id", currentLevelOrGroupID.ToString());
            unlockTipsWindow.gameObject.SetActive(false);
        });

        var btnClose = unlockSceneWindow.Find("Button_Close").GetComponent<Button>();
        btnClose.onClick.AddListener(() =>
        {
            unlockSceneWindow.gameObject.SetActive(false);
        });

        var btnGoToLuck = goldNotEnoughTipWindow.Find("Button_go").GetComponent<Button>();
        btnGoToLuck.onClick.RemoveAllListeners();
        btnGoToLuck.onClick.AddListener(GoToFindLuck);
        // The lottery button is wired but then hidden, so GoToFindLuck is not reachable from this
        // window while it stays inactive.
        btnGoToLuck.transform.gameObject.SetActive(false);

        var btnGetGold = goldNotEnoughTipWindow.Find("btnGet").GetComponent<Button>();
        // These two buttons use PointerClickListener rather than Button.onClick, so assigning
        // onClick replaces any earlier handler instead of adding to it.
        PointerClickListener.Get(btnGetGold.gameObject).onClick = GetGold;

        var btnGoodColse = goldNotEnoughTipWindow.Find("btnClose").GetComponent<Button>();
        PointerClickListener.Get(btnGoodColse.gameObject).onClick =
            (go) =>
            {
                // Closing the gold window returns to the pre-start panel that was hidden when gold
                // ran short.
                preStartPanel.gameObject.SetActive(true);
                goldNotEnoughTipWindow.gameObject.SetActive(false);
            };

        goldPayShow.gameObject.SetActive(false);
    }
    /// <summary>
    /// Horizontal shift scale used by CheckSubLevelContent; the final x offset is -factorLeft times
    /// the curve value.
    /// </summary>
    public float factorLeft = 0.16f;
    List<Transform> allGroupBtn = new List<Transform>();
    private void LateUpdate()
    {
        if (this.isLeft || this.isRight)
        {
            // Decays the step by 20% per frame; example: starting at 0.1 it goes 0.08, 0.064 and
            // so on, and it stops once it falls below 0.01, about 11 frames later.
            this.moveValue = Mathf.Lerp(this.moveValue, 0f, 0.2f);
            this.scr.horizontalNormalizedPosition += this.moveValue;
            if (Mathf.Abs(this.moveValue) < 0.01f)
            {
                this.isLeft = false;
                this.isRight = false;
            }
        }
        if (actionMove.Count > 0)
        {
            // Iterates backwards so RemoveAt does not skip the element that shifts into the
            // removed slot.
            for (int i = actionMove.Count - 1; i >= 0; i--)
            {
                actionMove[i].Update();
                if (actionMove[i].IsEnd())
                {
                    actionMove.RemoveAt(i);
                }
            }
        }
        // Runs every frame so the curved offsets follow both the scroll position and the eased
        // movement.
        CheckSubLevelContent();
    }
    /// <summary>
    /// PlayerPrefs prefix for each group's trial state, followed by the group id. From the code, 0
    /// means no trial, 1 means trial running, and 2 shows a one-time end toast and is then reset to
    /// 0.
    /// </summary>
    private string levelTryStateKey = "level_try_";
    private List<AsyncOperationHandle<Sprite>> loadHandle = new List<AsyncOperationHandle<Sprite>>();
    /// <summary>
    /// Every sub-level row built by the last InitSubLevelScrollView, including hidden extra rows;
    /// SetSubLevelSelectState walks this list.
    /// </summary>
    private List<GameObject> subLevelItemObject = new List<GameObject>(40);
    /// <summary>
    /// Bends the list: each active row's "Offset" child moves left by an amount set by the row's
    /// vertical distance from the viewport pivot, divided by the viewport height and mapped through
    /// curveSubLevelRad.
    /// </summary>
    void CheckSubLevelContent()
    {
        var content = scrollViewLevelSub.Find("Viewport/Content");
        var viewPort = scrollViewLevelSub.Find("Viewport");
        float viewPortH = viewPort.GetComponent<RectTransform>().rect.height;
        for (int i = 0; i < content.childCount; i++)
        {
            var subChild = content.GetChild(i);
            if (subChild.gameObject.activeSelf)
            {
                // Example: a row 150 units below the pivot in a 600-unit viewport gives 0.25
                // before clamping and evaluation.
                var per = Mathf.Abs(viewPort.transform.InverseTransformPoint(subChild.transform.position).y / viewPortH);
                per = Mathf.Clamp01(per);
                per = curveSubLevelRad.Evaluate(per);
                subChild.Find("Offset").GetComponent<RectTransform>().anchoredPosition = Vector2.left * factorLeft * per;
            }
        }
    }

    /// <summary>
    /// Builds one button per group, reusing existing children and cloning the first child for
    /// extras. It sets the trial, lock and progress visuals, picks the group to preselect, and then
    /// shows any newly-unlocked-scene popup.
    /// </summary>
    void InitLevelSelectLogic()
    {
        var lgcCount = levelGroupConfig.Count;
        var groupContent = scrollViewLevelGroup.Find("Viewport/Content");
        // The first child is the template for clones, so the content must start with at least one
        // item.
        var itemPrefabTmp = groupContent.GetChild(0).gameObject;
        // Default used when no group qualifies below; the loop overwrites it with each qualifying
        // group, so the last one wins.
        LevelGroupConfig selectLevelGroupConfig = levelGroupConfig[0];//新进游戏，第一次选中是，选择最新的关卡组
        loadHandle.Clear();
        allGroupBtn.Clear();
        Transform selectGroupTrans = null;
        bool isTryMode = false;
        int unLockCount = 0;
        for (int i = 0; i < lgcCount; i++)
        {
            var lgc = levelGroupConfig[i];
            int groupID = lgc.levelGroupID;
            bool isGroupUnlock = Singleton<PlayerInfo>.Instance.IsGroupLevelUnlock(groupID);
            bool isGroupOpen = lgc.isGroupOpen;
            GameObject itemObj = null;
            if (i < groupContent.childCount)
            {
                itemObj = groupContent.GetChild(i).gameObject;
            }
            else
            {
                itemObj = GameObject.Instantiate(itemPrefabTmp);
                itemObj.name = itemPrefabTmp.name;
                itemObj.transform.SetParent(groupContent);
                itemObj.transform.localScale = itemPrefabTmp.transform.localScale;
            }
            // Builds a key of the form "name[name]" for the title background sprite.
            var titleBgSpriteName = lgc.bgSelectLevelTitleIconName + "[" + lgc.bgSelectLevelTitleIconName + "]";
            LoadImage(titleBgSpriteName, itemObj.transform.Find("Image_bg/Image_title_bg").GetComponent<Image>(), null);
            LoadImage(lgc.bgSelectGroupLevelIconName, itemObj.transform.Find("Image_bg").GetComponent<Image>(), null);

            allGroupBtn.Add(itemObj.transform);
            Button selectBtn = itemObj.GetComponent<Button>();
            if (!selectBtn)
            {
                selectBtn = itemObj.AddComponent<Button>();
            }
            selectBtn.onClick.RemoveAllListeners();


            var tryBgGo = itemObj.transform.Find("Image_bg_try");
            var tryingBgGo = itemObj.transform.Find("Image_bg_trying");
            var handlingGo = itemObj.transform.Find("Image_bg/Image_unopen");
            var handLockGo = itemObj.transform.Find("Image_bg/Image_lock");

            var unLockSchedule = itemObj.transform.Find("Text_cross_info");
            unLockSchedule.gameObject.SetActive(false);


            // GetInt returns 0 for a group with no stored state, which counts as no trial.
            int levelTryState = PlayerPrefs.GetInt(levelTryStateKey + groupID);
            if (levelTryState == 2)
            {
                ToastTips.TipToast("试玩已结束，可通过解锁关卡再次体验当前场景", 4f);
                // The reset is set but not saved here, so it persists only when PlayerPrefs is
                // next saved.
                PlayerPrefs.SetInt(levelTryStateKey + groupID, 0);
                levelTryState = 0;
            }
            if (levelTryState == 0)
            {
                tryBgGo.gameObject.SetActive(true);
                tryBgGo.Find("Button_try").gameObject.SetActive(false);
                tryingBgGo.gameObject.SetActive(false);
            }
            else if (levelTryState == 1)
            {
                tryBgGo.gameObject.SetActive(false);
                tryingBgGo.gameObject.SetActive(true);

            }

            // A group qualifies if it is open and is either unlocked or in trial. Each qualifying
            // group replaces the previous selection and try-mode flag.
            if ((isGroupUnlock || levelTryState == 1) && isGroupOpen)
            {
                selectLevelGroupConfig = lgc;
                selectGroupTrans = itemObj.transform;
                unLockCount++;
                // An owned group hides both trial badges and shows its progress text instead.
                if (isGroupUnlock)
                {
                    tryBgGo.gameObject.SetActive(false);
                    tryingBgGo.gameObject.SetActive(false);
                    unLockSchedule.gameObject.SetActive(true);
                }
                isTryMode = levelTryState == 1;
            }
            if (!isGroupOpen)
            {
                tryBgGo.gameObject.SetActive(false);
                tryingBgGo.gameObject.SetActive(false);
            }
            //进度显示
            var passLevelCount = Singleton<PlayerInfo>.Instance.GetGroupMaxUnlockCount(lgc.levelGroupID);
            // Example: a max unlock count of 4 in a 10-level group shows "3/10".
            unLockSchedule.GetComponent<Text>().text = (passLevelCount - 1) + "/" + lgc.subLevel.Length;

            handLockGo.gameObject.SetActive(false);
            handlingGo.gameObject.SetActive(!isGroupOpen);
            // The listener captures this iteration's locals, so each button keeps its own group,
            // lock and trial state as they were at build time.
            selectBtn.onClick.AddListener(() =>
            {
                if (!isGroupOpen)
                {
                    return;
                }

                // A locked group with no running trial ignores clicks, without showing the unlock
                // tips.
                if (!isGroupUnlock && levelTryState == 0)
                {
                    return;
                }
                if (isGroupUnlock || levelTryState == 1)
                {
                    SetSelectItemState(itemObj.transform);
                    InitSubLevelScrollView(lgc, levelTryState == 1);
                }
                else
                {
                    currentLevelOrGroupID = groupID;
                    unlockTipsWindow.gameObject.SetActive(true);
                }
                MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event",
                    "scene_click", "group_id", groupID.ToString());

            });
        }

        // If no group qualified, selectGroupTrans is null and every outline is turned off while
        // group 0's levels are still listed.
        SetSelectItemState(selectGroupTrans);
        InitSubLevelScrollView(selectLevelGroupConfig, isTryMode);

        // The stored value is the id of a newly unlocked group; it is cleared and saved before the
        // popup so the popup appears only once.
        var unLockigScene = PlayerPrefs.GetInt("isUnlockNewScene");
        if (unLockigScene > 0)
        {
            PlayerPrefs.SetInt("isUnlockNewScene", 0);
            PlayerPrefs.Save();
            var groupConfig = Singleton<LevelController>.Instance.GetLevelGroupConfigById(unLockigScene);
            unlockSceneWindow.Find("tip_bg/up_tip/scene_name").GetComponent<Text>().text = groupConfig.groupName;
            unlockSceneWindow.gameObject.SetActive(true);
            MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client",
                "event", "unlock_scene_show", "group_id", groupConfig.levelGroupID.ToString());
        }
    }

    /// <summary>
    /// Unlocks a trial of a group through a rewarded ad. On success it stores trial state 1,
    /// selects the group, switches its badges and rebinds the button so later clicks open the
    /// levels directly.
    /// </summary>
    void InitTryUnlockLevelData(GameObject itemObj, LevelGroupConfig lgc)
    {
        // Checks reachability directly, while ShowRecommandHeroUI uses Utils.CheckNetworkOk for
        // the same toast.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ToastTips.TipToast("网络信号较弱，请稍后再试", 2f);
            return;
        }
        MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("level_try", "event", "click_try_level_group", "group_id", lgc.levelGroupID.ToString());
        var watchVideoKey = 402054;
        string obEvent = watchVideoKey.ToString();
        MonoSingleton<CommercialEventManager>.Instance.RegisterAdListener(obEvent, (watchResul) =>
        {
            if (watchResul)
            {
                PlayerPrefs.SetInt(levelTryStateKey + lgc.levelGroupID, 1);
                SetSelectItemState(itemObj.transform);
                InitSubLevelScrollView(lgc, true);
                SetLevelGroupLockState(itemObj.transform, true);
                itemObj.transform.Find("Image_bg_try").gameObject.SetActive(false);
                itemObj.transform.Find("Image_bg_trying").gameObject.SetActive(true);
                var itemButton = itemObj.GetComponent<Button>();
                itemButton.onClick.RemoveAllListeners();
                itemButton.onClick.AddListener(() =>
                {
                    SetSelectItemState(itemObj.transform);
                    InitSubLevelScrollView(lgc, true);
                });
            }
        });
        MonoSingleton<DataStatistics>.Instance.RequestAd(watchVideoKey);
    }
    /// <summary>
    /// A locked group is drawn at half brightness: Color.white*0.5 also halves alpha, so alpha is
    /// set back to 1 afterwards.
    /// </summary>
    void SetLevelGroupLockState(Transform itemRoot, bool isGroupUnlock)
    {
        var imageBg = itemRoot.transform.Find("Image_bg").gameObject.GetComponent<Image>();
        Color color = isGroupUnlock ? Color.white : Color.white * 0.5f;
        color.a = 1;
        var imageLock = itemRoot.Find("Image_bg/Image_lock");
        imageBg.color = color;
        imageLock.gameObject.SetActive(!isGroupUnlock);
    }
    /// <summary>
    /// 设置关卡，选中显示的效果QQQ
    /// </summary>
    /// <param name="itemRoot"></param>
    void SetSelectItemState(Transform itemRoot)
    {
        // Exactly one outline is on, the one matching itemRoot; passing null turns all of them
        // off.
        for (int i = 0; i < allGroupBtn.Count; i++)
        {
            allGroupBtn[i].Find("Image_bg/Image_out_line").gameObject.SetActive(allGroupBtn[i] == itemRoot);
        }
    }

    void OnDestroy()
    {

    }

    /// <summary>
    /// Number of sub-levels in the group most recently shown; rows at or beyond this index are
    /// hidden.
    /// </summary>
    int selectGroupSubLevelCountCache;
    /// <summary>
    /// Rebuilds the sub-level list for a group. It reuses or clones rows, marks the newest playable
    /// level, runs that level's selection, then scrolls to the unlock point. In try mode every
    /// level is playable.
    /// </summary>
    void InitSubLevelScrollView(LevelGroupConfig lgcItem, bool isInTryMode = false)
    {
        int groupID = lgcItem.levelGroupID;
        selectGroupSubLevelCountCache = lgcItem.subLevel.Length;
        var content = scrollViewLevelSub.Find("Viewport/Content");
        var itemPrefab = content.GetChild(0).gameObject;
        // Covers both the config count and any extra rows left from a larger group, so leftover
        // rows get hidden.
        int maxCount = Mathf.Max(lgcItem.subLevel.Length, content.childCount);
        subLevelItemObject.Clear();
        Action onIsNewest = null;
        for (int i = 0; i < maxCount; i++)
        {
            GameObject itemObj = null;
            if (i < content.childCount)
            {
                itemObj = content.GetChild(i).gameObject;
            }
            else
            {
                itemObj = GameObject.Instantiate(itemPrefab);
                itemObj.name = itemPrefab.name;
                itemObj.transform.SetParent(content);
                itemObj.transform.localScale = itemPrefab.transform.localScale;
            }
            subLevelItemObject.Add(itemObj);
            // Copied because a for-loop variable is shared across iterations; closures using i
            // would all see the final value.
            int subIndex = i;
            if (i < selectGroupSubLevelCountCache)
            {
                var subLevelConfig = lgcItem.subLevel[i];
                var isLevelUnlock = Singleton<PlayerInfo>.Instance.IsSubLevelUnlock(groupID, subLevelConfig.levelID);
                bool isSubCanPlay = isInTryMode || isLevelUnlock;
                var fx = itemObj.transform.Find("Offset/effect");
                var starNodeTrans = itemObj.transform.Find("Offset/Image_star_node");
                fx.gameObject.SetActive(false);
                starNodeTrans.gameObject.SetActive(false);
                if (isSubCanPlay)
                {
                    // A playable level is the newest when the next level in the same group is
                    // still locked. When several match, the later one overwrites onIsNewest.
                    if ((i + 1) < lgcItem.subLevel.Length)//同组未通关
                    {
                        if (!Singleton<PlayerInfo>.Instance.IsSubLevelUnlock(groupID, lgcItem.subLevel[i + 1].levelID))//下一个关卡未解锁
                        {
                            fx.gameObject.SetActive(true);
                            starNodeTrans.gameObject.SetActive(true);
                            onIsNewest = () => { ShowCostGoldPage(lgcItem, subIndex, isInTryMode, itemObj); };
                        }
                    }
                    else if (levelGroupConfig.Count >= groupID + 1 && !Singleton<PlayerInfo>.Instance.IsGroupLevelUnlock(groupID + 1))//组内最大解锁数到达限制，没有下一组了
                    {
                        fx.gameObject.SetActive(true);
                        starNodeTrans.gameObject.SetActive(true);
                        onIsNewest = () => { ShowCostGoldPage(lgcItem, subIndex, isInTryMode, itemObj); };
                    }
                }
                // In try mode, every level shows its stars and none shows the newest effect.
                if (isInTryMode)
                {
                    fx.gameObject.SetActive(false);
                    starNodeTrans.gameObject.SetActive(true);
                }
                SetStarMode(starNodeTrans, subLevelConfig.starMode);
                Button itemButton = itemObj.GetComponent<Button>();
                if (!itemButton)
                {
                    itemButton = itemObj.AddComponent<Button>();
                }
                itemButton.onClick.RemoveAllListeners();
                var imageCover = itemObj.transform.Find("Offset/Image_bg");
                var imageLock = itemObj.transform.Find("Offset/Image_bg/Image_lock");
                imageLock.gameObject.SetActive(!isSubCanPlay);
                var textId = itemObj.transform.Find("Offset/Text_name").GetComponent<Text>();
                textId.text = subLevelConfig.levelID + "";
                textId.gameObject.SetActive(true);
                textId.gameObject.SetActive(isSubCanPlay);
                itemButton.onClick.AddListener(() =>
                {
                    currentLevelOrGroupID = subLevelConfig.levelID;
                    if (isSubCanPlay)
                    {
                        ShowCostGoldPage(lgcItem, subIndex, isInTryMode, itemObj);
                    }
                    else
                    {
                        unlockTipsWindow.gameObject.SetActive(true);
                        MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "lock_scene_show", "level_id", subLevelConfig.levelID + "");
                    }
                });
                itemObj.gameObject.SetActive(true);
                // If nothing was marked as newest, the last level becomes the default selection.
                if (i == lgcItem.subLevel.Length - 1)
                {
                    if (onIsNewest == null)
                        onIsNewest = () => { ShowCostGoldPage(lgcItem, subIndex, isInTryMode, itemObj); };
                }
            }
            else
            {
                itemObj.gameObject.SetActive(false);
            }
        }
        // In try mode the scroll targets the end of the list; otherwise it targets the player's
        // max unlock count for the group.
        int showIndex = isInTryMode ? lgcItem.subLevel.Length : Singleton<PlayerInfo>.Instance.GetGroupMaxUnlockCount(lgcItem.levelGroupID);
        // Invoking the chosen ShowCostGoldPage selects that level and fills the pre-start panel as
        // if it had been clicked.
        if (onIsNewest != null)
            onIsNewest();
        MoveSubLevel(content, showIndex, lgcItem.subLevel.Length);
    }
    private List<MoveContentParam> actionMove = new List<MoveContentParam>(1);
    /// <summary>
    /// Selected row at scale 1 with its name raised 20 units and its stars shown; other rows at 0.8
    /// with stars hidden. In try mode every row keeps its stars and raised name.
    /// </summary>
    private void SetSubLevelSelectState(List<GameObject> allItem, GameObject curItem, bool isTryMode)
    {
        foreach (var itemObj in allItem)
        {
            bool needExtend = curItem == itemObj;
            itemObj.transform.localScale = Vector3.one * (needExtend ? 1 : 0.8f);
            var starNodeTrans = itemObj.transform.Find("Offset/Image_star_node");
            var summaryTrans = itemObj.transform.Find("Offset/Text_name").GetComponent<RectTransform>();
            if (isTryMode)
            {
                starNodeTrans.gameObject.SetActive(true);
                summaryTrans.anchoredPosition = Vector2.up * 20;
            }
            else
            {
                starNodeTrans.gameObject.SetActive(needExtend);
                summaryTrans.anchoredPosition = needExtend ? Vector2.up * 20 : Vector2.zero;
            }
        }
    }

    /// <summary>
    /// Scrolls the list so row showIndex sits near the viewport centre. The content snaps to y 0,
    /// and a single MoveContentParam then eases it to the target in LateUpdate.
    /// </summary>
    void MoveSubLevel(Transform content, int showIndex, int totalCount)
    {
        if (content.GetComponentInParent<Canvas>())
        {
            // Forces layout so that the rect heights read below reflect the current content.
            Canvas.ForceUpdateCanvases();
        }
        var layout = content.GetComponent<VerticalLayoutGroup>();
        float viewPortH = content.parent.GetComponent<RectTransform>().rect.height;
        // Every row is taken to be as tall as the first child plus the layout spacing.
        float itemH = layout.spacing + content.GetChild(0).GetComponent<RectTransform>().rect.height;
        float maxHeight = totalCount * itemH - viewPortH + layout.padding.top;
        // Example: rows of 150, a viewport of 600, 10 rows, top padding 20 and showIndex 4 give a
        // target of 300 and a max of 920, so the result is 300.
        float targetY = showIndex * itemH - viewPortH * 0.5f;
        targetY = Mathf.Clamp(targetY, 0, maxHeight);
        Vector3 originPos = new Vector3(content.localPosition.x, targetY, content.localPosition.z);
        content.localPosition = new Vector3(originPos.x, 0, originPos.z);
        // Clearing first keeps only one scroll animation active, so a new selection cancels the
        // previous one.
        actionMove.Clear();
        actionMove.Add(new MoveContentParam(content, originPos, 1));
    }


    /// <summary>
    /// Activates the first starCount children; example: 2 stars on a node with 3 children shows the
    /// first two.
    /// </summary>
    void SetStarMode(Transform startRoot, int starCount)
    {
        for (int i = 0; i < startRoot.childCount; i++)
        {
            startRoot.GetChild(i).gameObject.SetActive(starCount > i);
        }
    }
    /// <summary>
    /// Selects a sub-level and fills the pre-start panel: the reward hero preview, reward and cost
    /// texts, and the start or try icon. The start button checks gold before calling StartGame.
    /// </summary>
    void ShowCostGoldPage(LevelGroupConfig lgc, int subIndex, bool isInTryMode, GameObject itemObj)
    {
        SubLevelConfig levelConfig = lgc.subLevel[subIndex];
        SetSubLevelSelectState(subLevelItemObject, itemObj, isInTryMode);
        // A reward hero id of 0 or less maps to -1, so InitHeroPanel shows the current fight hero.
        int heroId = levelConfig.rewardHeroID > 0 ? levelConfig.rewardHeroID : -1;
        InitHeroPanel(heroId);
        // These values are captured now for analytics; StartGame reads the fight hero again when
        // it runs.
        int fightHeroID = Singleton<HeroDataMgr>.Instance.CurFightHeroId;
        int fightHeroLevel = Singleton<HeroDataMgr>.Instance.GetCurFightHeroLevel();
        MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "scene_level_start_game_show",
            "group_id", levelConfig.levelGroupID.ToString(),
            "level_id", levelConfig.levelID.ToString(),
            "hero_id", fightHeroID.ToString(),
            "hero_level", fightHeroLevel.ToString());
        if (isInTryMode)
        {
            MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("level_try",
                   "event", "show_play_try_level",
                   "group_id", levelConfig.levelGroupID.ToString(),
                   "level_id", levelConfig.levelID.ToString(),
                   "hero_id", fightHeroID.ToString(),
                   "hero_level", fightHeroLevel.ToString());
        }

        var btnStart = preStartPanel.transform.Find("bottom/start_game").GetComponent<Button>();
        btnStart.onClick.RemoveAllListeners();
        btnStart.onClick.AddListener(() =>
        {
            if (isInTryMode)
            {
                MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("level_try", "event", "click_play_try_level", "group_id", levelConfig.levelGroupID.ToString(),
    "level_id", levelConfig.levelID.ToString(),
    "hero_id", fightHeroID.ToString(),
    "hero_level", fightHeroLevel.ToString());
            }
            Action startGameAction = new Action(() =>
            {
                StartGame(lgc, subIndex);
            });

            // Gold is only checked here; the cost is deducted later, in StartGame's loading
            // callback.
            if (Singleton<PlayerInfo>.Instance.Gold < levelConfig.levelPlayCost)
            {
                preStartPanel.gameObject.SetActive(false);
                // The shortfall window shows the full play cost, not the amount missing.
                goldNotEnoughTipWindow.Find("tip_bg/bottom_tip/mid_text").GetComponent<Text>().text = levelConfig.levelPlayCost.ToString();
                goldNotEnoughTipWindow.gameObject.SetActive(true);
                MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "no_money_show");

                return;
            }
            if (startGameAction != null) startGameAction();
        });

        // The newest level shows its first-pass reward; other levels show the repeat reward.
        int showReward = Singleton<PlayerInfo>.Instance.CheckIsNewestLevel(levelConfig.levelGroupID, levelConfig.levelID) ?
            levelConfig.levelRewardFirstPass : levelConfig.levelReward;
        preStartPanel.Find("bottom/reward_bg/reward_number").GetComponent<Text>().text = showReward.ToString();
        preStartPanel.Find("bottom/expend_bg/expend_numbel").GetComponent<Text>().text = levelConfig.levelPlayCost.ToString();
        var startIcon = btnStart.transform.Find("Image_start");
        var tryIcon = btnStart.transform.Find("Image_try");
        startIcon.gameObject.SetActive(!isInTryMode);
        tryIcon.gameObject.SetActive(isInTryMode);
    }

    /// <summary>
    /// Shows the versus banner with the cost, picks the AI opponent, and schedules the loading
    /// view. Gold is charged and the fight is loaded only when the loading view reaches its
    /// midpoint callback.
    /// </summary>
    void StartGame(LevelGroupConfig lgc, int subIndex)
    {
        MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "level_start_game_go");
        SubLevelConfig levelConfig = lgc.subLevel[subIndex];
        goldPayShow.gameObject.SetActive(true);
        MonoSingleton<AudioManager>.Instance.playSound("jinbi");
        MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "reduce_money");
        (goldPayShow.transform.Find("gold_box/coin/Text").GetComponent<Text>()).text = levelConfig.levelPlayCost.ToString();
        goldPayShow.Find("title/Text").GetComponent<Text>().text = lgc.groupName + "-" + levelConfig.levelID;
        goldPayShow.Find("title/CardNumber").GetComponent<Text>().text = "第" + levelConfig.levelID + "关";

        // The AI id stays 1 if the level has no AI hero list or the random pick is 0.
        int idAI = 1;
        #region AI英雄初始化
        var AI_HeroID = levelConfig.aiData.AI_HeroID;//保底关，导致策划对无英雄关卡也加入5009，会报错
        if (AI_HeroID != null && AI_HeroID.Length > 0)
        {
            // The integer Random.Range excludes its upper bound, so any index in the array can be
            // picked.
            var ai_id = AI_HeroID[UnityEngine.Random.Range(0, AI_HeroID.Length)];
            idAI = ai_id == 0 ? idAI : ai_id;
        }
        #endregion
        var fightHeroID = Singleton<HeroDataMgr>.Instance.CurFightHeroId;//选择后的此次闯关使用的英雄
        var fightHeroLevel = Singleton<HeroDataMgr>.Instance.GetCurFightHeroLevel();//获取当前到关时的当前英雄等级
        //更新显示
        var imageMy = goldPayShow.Find("Vs_bg/hero_head_bg/hero_head").GetComponent<Image>();
        if (imageMy)
        {

            LoadImage("heroHead" + fightHeroID, imageMy);
        }
        var imageAI = goldPayShow.Find("Vs_bg/hero_head_bg_ai/hero_head").GetComponent<Image>();
        if (imageAI)
        {
            LoadImage("heroHead" + idAI, imageAI);
        }

        var textMy = goldPayShow.Find("Vs_bg/hero_head_bg/hero_name").GetComponent<Text>();
        var textAI = goldPayShow.Find("Vs_bg/hero_head_bg_ai/hero_name").GetComponent<Text>();
        var myHero = Singleton<LevelController>.Instance.GetHeroCfgByID(fightHeroID);
        var aiHero = Singleton<LevelController>.Instance.GetHeroCfgByID(idAI);
        textMy.text = myHero.name;
        textAI.text = aiHero.name;

        // Runs from the loading view's midpoint callback: it deducts gold, opens the fighting
        // view, and loads the level once that view is shown.
        Action loadGameFightingUIAndHero = new Action(() =>
        {
            Singleton<PlayerInfo>.Instance.MinusGold(levelConfig.levelPlayCost, viewId);
            UIManager.Instance.ShowUIViewById((int)PanelDef.FightingView, CanvasLayerOption.Game,
                (object[] o) =>
                {
                    Singleton<LevelController>.Instance.LoadLevel(lgc, subIndex, fightHeroID, fightHeroLevel, idAI);
                    MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "game_page", "group_id", levelConfig.levelGroupID.ToString(),
                        "level_id", levelConfig.levelID.ToString(),
                        "hero_id", fightHeroID.ToString(),
                        "hero_level", fightHeroLevel.ToString());
                    // Opens the floating damage number view only when none is open yet, so
                    // repeated fights do not stack copies.
                    if (!UIManager.Instance.GetUiView<FloatHurtNumView>())
                    {
                        UIManager.Instance.ShowUIViewById((int)PanelDef.FloatHurtNumView, CanvasLayerOption.Overlay, null);
                    }
                }
            );
        });
        Action checkGuideShoot = new Action(() =>
        {
            Singleton<LevelController>.Instance.CheckGuideShoot();

        });
        // The delayed callback gives the gold-pay banner time on screen. The loading view's
        // callbacks are set before this view closes itself.
        Singleton<Scheduler>.Instance.AddTimer(() =>
        {
            LoadLoadingView((object[] oo) => {
                LoadingView lv = UIManager.Instance.GetUiView<LoadingView>();
                lv.InitUIData(lgc, levelConfig);
                lv.SetOnLoadMid(loadGameFightingUIAndHero);
                lv.SetOnClose(checkGuideShoot);
                UIManager.Instance.CloseViewById((int)PanelDef.LevelSelectView, true);
            });

        }, 2f, false, 0);
    }

    void LoadLoadingView(Action<object[]> onFinish)
    {
        UIManager.Instance.ShowLoadingView(onFinish);
    }

    void GoToFindLuck()
    {
        preStartPanel.gameObject.SetActive(true);
        goldNotEnoughTipWindow.gameObject.SetActive(false);
        MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "no_money_go_lottery");
        MonoSingleton<DataStatistics>.Instance.GoLottery_U2A();
    }
    /// <summary>
    /// Restores the pre-start panel and adds a fixed 10000 gold, tagged with viewId.
    /// </summary>
    void GetGold(GameObject go)
    {
        preStartPanel.gameObject.SetActive(true);
        goldNotEnoughTipWindow.gameObject.SetActive(false);
        Singleton<PlayerInfo>.Instance.AddGold(10000, viewId);
    }

    /// <summary>
    /// Closes whichever view is on top, which is this one while it is showing.
    /// </summary>
    void Back()
    {
        UIManager.Instance.CloseTopView(true);

        MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "scene_return_click");
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // The stay time is sent only when the analytics singleton still exists and the time is
        // positive.
        if (null != MonoSingleton<DataStatistics>.Instance && stayTime > 0)
        {
            MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "levelSelectStayTime", "time", stayTime.ToString());
        }
    }
}
