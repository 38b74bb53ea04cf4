/*
 * Drives the end-of-fight result panel. HandleGameOverState fills in the score, the result and the
 * gold reward, grants the level's reward hero and queues follow-up popups. Update then opens those
 * popups one at a time. While enabled, the panel listens for ChangeHero and AddHero notices and
 * rebuilds the hero list through RefreshView. Each of the three buttons unloads the current level
 * and closes FightingView; Continue and Retry then open the level select view.
 */
using System;
using System.Collections.Generic;
using G.Model;
using G.Model.Config;
using G.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 结算界面（FightingView 的子节点 CheckoutView_sub）
/// </summary>
public class CheckoutView : MonoBehaviour
{
    private Text txtResult;
    private Text txtScore;
    private Text txtReward;
    private Button btnContinue;
    private Button btnRetry;
    private Button btnHome;
    private Transform heroContent;
    private GameObject heroItemTemplate;

    /// <summary>
    /// Holds one item per hero config, each cloned from the template. The list only grows and is
    /// reused by every refresh.
    /// </summary>
    private readonly List<CheckoutViewSelectHeroItem> items = new List<CheckoutViewSelectHeroItem>();
    //依次弹出的窗口（同时打开时 UIManager 只加载第一个）
    private readonly Queue<Action> popups = new Queue<Action>();

    private void Awake()
    {
        txtResult = transform.Find("txtResult").GetComponent<Text>();
        txtScore = transform.Find("txtScore").GetComponent<Text>();
        txtReward = transform.Find("reward/txtReward").GetComponent<Text>();
        btnContinue = transform.Find("btnContinue").GetComponent<Button>();
        btnRetry = transform.Find("btnRetry").GetComponent<Button>();
        btnHome = transform.Find("btnHome").GetComponent<Button>();
        heroContent = transform.Find("heroList/Content");
        heroItemTemplate = transform.Find("heroList/CheckoutViewSelectHeroItem").gameObject;

        PointerClickListener.Get(btnContinue.gameObject).onClick = OnContinueClick;
        PointerClickListener.Get(btnRetry.gameObject).onClick = OnRetryClick;
        PointerClickListener.Get(btnHome.gameObject).onClick = OnHomeClick;
    }

    private void OnEnable()
    {
        // These registrations follow the panel's active state, and OnDisable removes the same two
        // handlers. AcceptEvent is registered for AddHero only briefly, inside
        // HandleGameOverState.
        Singleton<Notification>.Instance.RegistNotice("ChangeHero", AcceptEvent);
        Singleton<Notification>.Instance.RegistNotice("AddHero", OnHeroAdded);
    }

    private void OnDisable()
    {
        Singleton<Notification>.Instance.RemoveNotice("ChangeHero", AcceptEvent);
        Singleton<Notification>.Instance.RemoveNotice("AddHero", OnHeroAdded);
    }

    //结算界面打开时得到的英雄（如寻宝）：列表随之刷新
    private void OnHeroAdded(string messageName, object[] content)
    {
        RefreshView();
    }

    /// <summary>
    /// Receives ChangeHero while enabled, and AddHero only while it is registered during the
    /// reward-hero grant. In that case it opens GetNewHeroView with the notice content.
    /// </summary>
    private void AcceptEvent(string messageName, object[] content)
    {
        if (messageName == "AddHero")
        {
            UIManager.Instance.ShowUIViewByDef(PanelDef.GetNewHeroView, CanvasLayerOption.Overlay, null, content);
        }
        else
        {
            RefreshView();   //AddHero 已由 OnHeroAdded 刷新
        }
    }

    private void Update()
    {
        // Dequeues at most one popup per frame. It waits while UIManager is loading or while
        // GetNewHeroView, LotteryChance or TreasureHuntView is open, so a lottery popup and a
        // treasure hunt popup open one after the other.
        if (popups.Count > 0 && !UIManager.Instance.Isloading && !UIManager.Instance.GetUiView<GetNewHeroView>()
            && !UIManager.Instance.GetUiView<LotteryChance>() && !UIManager.Instance.GetUiView<TreasureHuntView>())
        {
            popups.Dequeue().Invoke();
        }
    }

    //可切换、试用的英雄
    public void RefreshView()
    {
        HeroConfig[] heroConfigs = ConfigManager.Instance.GetConfig<HeroConfigs>(ControlConfig.heroConfigName).heroConfigs;
        // Clones items only for configs beyond the current count. For example, 3 items and 5
        // configs clone two more, and a later call with the same configs adds none.
        for (int i = items.Count; i < heroConfigs.Length; i++)
        {
            GameObject item = Instantiate(heroItemTemplate, heroContent, false);
            item.name = "hero" + heroConfigs[i].id;
            item.SetActive(true);
            items.Add(item.GetComponent<CheckoutViewSelectHeroItem>());
        }
        for (int i = 0; i < items.Count; i++)
        {
            // Item i always shows config i, so the order of the list follows the config order.
            items[i].Refresh(heroConfigs[i].id);
        }
    }

    public void HandleGameOverState(LevelController.GameOverState state)
    {
        LevelController levelController = Singleton<LevelController>.Instance;
        SubLevelConfig sub = levelController.GetCurrentLevelConfig();
        // Only Win counts as a win; Draw and any other state get no gold.
        bool isWin = state == LevelController.GameOverState.Win;

        levelController.GetCurrentScore(out int playerScore, out int aiScore);
        txtScore.text = playerScore + ":" + aiScore;
        txtResult.text = isWin ? "胜利" : (state == LevelController.GameOverState.Draw ? "平局" : "失败");

        int reward = 0;
        if (isWin)
        {
            // The first-pass reward and the unlock attempt apply only when the finished level is
            // the player's newest one.
            bool isNewest = PlayerInfo.Instance.CheckIsNewestLevel(sub.levelGroupID, sub.levelID);
            reward = isNewest ? sub.levelRewardFirstPass : sub.levelReward;
            PlayerInfo.Instance.AddGold(reward, (int)PanelDef.FightingView);
            if (isNewest)
            {
                levelController.TryUnUnLockNewLevel();
            }
            // Computes the level's overall number: its ID plus the sub-level counts of all lower
            // groups. For example, level 2 of group 3, after two groups of 5 sub-levels each,
            // gives 12.
            int passLevel = sub.levelID;
            foreach (LevelGroupConfig lgc in levelController.GetLevelGroupConfigs())
            {
                if (lgc.levelGroupID < sub.levelGroupID) passLevel += lgc.subLevel.Length;
            }
            DataStatistics.Instance.PassLevel_U2A(passLevel);
            popups.Enqueue(() => UIManager.Instance.ShowUIViewByDef(PanelDef.LotteryChance, CanvasLayerOption.Overlay, null, "通关", "game_pass"));
        }
        txtReward.text = "+" + reward;
        // The reward row is hidden when no gold was given.
        txtReward.transform.parent.gameObject.SetActive(reward > 0);

        //奖励英雄：通关给 rewardHeroID，未通关给 rewardHeroIDNotPass
        int rewardHeroId = isWin ? sub.rewardHeroID : sub.rewardHeroIDNotPass;
        // A hero the player already owns is not granted again. AcceptEvent is registered just
        // around AddHero, so this grant's notice opens GetNewHeroView; later AddHero notices only
        // refresh the list.
        if (rewardHeroId > 0 && !HeroDataMgr.Instance.GetIsHasHero(rewardHeroId))
        {
            Singleton<Notification>.Instance.RegistNotice("AddHero", AcceptEvent);
            HeroDataMgr.Instance.AddHero(rewardHeroId, RewardHeroGetWayType.ContinueFight);
            Singleton<Notification>.Instance.RemoveNotice("AddHero", AcceptEvent);
        }

        // Queued after the lottery popup (on a win), so it opens after that one closes.
        if (TreasureHuntDataMgr.Instance.GetIsShowFightHeroView())
        {
            popups.Enqueue(() =>
            {
                UIManager.Instance.ShowUIViewByDef(PanelDef.TreasureHuntView, CanvasLayerOption.Overlay, null, TreasureHuntView.TreasureHuntViewOrigin.Main);
                TreasureHuntDataMgr.Instance.ShowFightHeroView();
            });
        }
    }

    //继续：关卡界面（最新关卡）
    private void OnContinueClick(GameObject go)
    {
        CloseFightingView();
        UIManager.Instance.ShowUIViewByDef(PanelDef.LevelSelectView);
    }

    //再来一次：金币够则直接重开本关
    private void OnRetryClick(GameObject go)
    {
        SubLevelConfig sub = Singleton<LevelController>.Instance.GetCurrentLevelConfig();
        // Gold is checked before the level is unloaded. With less gold than levelPlayCost, a null
        // start type is passed and the level select view opens normally.
        string startType = PlayerInfo.Instance.Gold >= sub.levelPlayCost ? LevelSelectView.START_TYPE_RESTART : null;
        CloseFightingView();
        UIManager.Instance.ShowUIViewByDef(PanelDef.LevelSelectView, CanvasLayerOption.Game, null, startType);
    }

    private void OnHomeClick(GameObject go)
    {
        CloseFightingView();
    }

    private void CloseFightingView()
    {
        // Unloads the level before closing FightingView; all three buttons go through here.
        Singleton<LevelController>.Instance.UnLoadCurLevel(true);
        UIManager.Instance.CloseViewById((int)PanelDef.FightingView, true);
    }
}
