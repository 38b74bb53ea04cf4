/*
 * Runs the pause screen: it freezes game time, offers enhancement cards that are gained by
 * watching an ad, lists the skills already held, and handles restart and continue. InitPauseUI
 * must run after Awake has cached the transforms. It stops Time.timeScale, fills the cards, and
 * wires the card and gold-window buttons. Gained skills go to three places: the static gotSkills,
 * which outlives this view until ClearAllStatus; currentGotSkills, which is handed to
 * LevelController on continue; and SkillSelectController, whose list RefreshGotSkill displays.
 * Restart is gated on gold; when gold is short, the gold window is shown instead.
 */
using System;
using System.Collections.Generic;
using F;
using F.Commercial;
using G.Model;
using G.UI;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;



public class PauseView : BaseView
{
    private Transform trPauseRoot;
    private Transform trBtnRestart;
    private Transform trBtnContinue;
    private Transform trSkillContentRoot;
    private Transform trGotSkillRoot;
    private Transform goldNotEnoughTipWindow;
    private Transform goldPayShow;

    /// <summary>
    /// Stored with realtimeSinceStartup because timeScale 0 stops scaled time; OnContinueClick uses
    /// it to report how long the pause lasted.
    /// </summary>
    private float realtimeStart;

    private List<SkillSelectConfig> currentGotSkills = new List<SkillSelectConfig>();
    private List<SkillSelectConfig> cfgCache = new List<SkillSelectConfig>();

    /// <summary>
    /// Static, so gained card types stay marked as owned across pause screens until ClearAllStatus
    /// empties the list.
    /// </summary>
    private static List<SkillSelectConfig> gotSkills = new List<SkillSelectConfig>();

    const string skillImageName = "card_book";

    void Awake()
    {
        InitObject();
        InitEvent();
    }

    void InitObject()
    {
        trPauseRoot = this.transform.Find("Root");
        trBtnRestart = this.transform.Find("Root/Button_restart");
        trBtnContinue = this.transform.Find("Root/Button_continue");
        trSkillContentRoot = this.transform.Find("Root/skill_list");
        trGotSkillRoot = this.transform.Find("Root/Skill_got");
        goldNotEnoughTipWindow = this.transform.Find("gold_few");
        goldPayShow = this.transform.Find("PayGoldView");
    }

    void InitEvent()
    {
        Button btnRestart = trBtnRestart.GetComponent<Button>();
        btnRestart.onClick.RemoveAllListeners();
        btnRestart.onClick.AddListener(OnRestartClick);

        Button btnContinue = trBtnContinue.GetComponent<Button>();
        btnContinue.onClick.RemoveAllListeners();
        btnContinue.onClick.AddListener(OnContinueClick);
    }

    internal void InitPauseUI(List<SkillSelectConfig> config)
    {
        realtimeStart = Time.realtimeSinceStartup;
        MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", new[] { "event", "pv_show" });
        Time.timeScale = 0;
        Singleton<LevelController>.Instance.SetHeroPauseState(true);
        RefreshGotSkill();
        cfgCache = config;
        // The first child of skill_list is the template. Existing children are reused by index,
        // and a copy of the template is added for each config beyond the child count.
        GameObject obj = trSkillContentRoot.GetChild(0).gameObject;
        for (int i = 0; i < config.Count; i++)
        {
            var ssc = config[i];
            GameObject objItem = null;

            if (i < trSkillContentRoot.childCount)
            {
                objItem = trSkillContentRoot.GetChild(i).gameObject;
            }
            else
            {
                objItem = Instantiate(obj);
                objItem.transform.SetParent(trSkillContentRoot);
                objItem.name = obj.name;
                objItem.transform.localScale = obj.transform.localScale;
            }

            Image image = objItem.transform.Find("Image").GetComponent<Image>();
            // The sprite name is built from the enum value, e.g. an enhanceType of 2 loads
            // card_book2.
            LoadImage(skillImageName + (int)ssc.enhanceType, image);

            Text txtTitle = objItem.transform.Find("Text_title").GetComponent<Text>();
            Text txtContent = objItem.transform.Find("ContentBg/Text_content").GetComponent<Text>();
            txtTitle.text = ssc.enhanceDes;
            // If this type is already owned, the text uses the owned copy's format and rolled
            // value, so the card shows what was actually gained.
            var clssc = GetContainSkill(ssc);
            if (clssc != null)
            {
                txtContent.text = string.Format(clssc.enhanceFormatStr, clssc.randomResult);
            }
            else
            {
                txtContent.text = string.Format(ssc.enhanceFormatStr, ssc.randomResult);
            }

            GameObject mask = objItem.transform.Find("Mask").gameObject;
            if (ContainsSkillType(ssc))
            {
                mask.SetActive(true);
            }
            else
            {
                mask.SetActive(false);
            }

            Button btn = objItem.GetComponent<Button>();
            if (!btn)
            {
                btn = objItem.AddComponent<Button>();
            }
            // Listeners are cleared first because card objects are reused on each call. ssc and
            // mask are declared inside the loop, so each closure captures its own card.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() =>
            {
                if (ContainsSkillType(ssc)) return;
                if (Utils.CheckNetworkOk())
                {
                    // The listener is registered before RequestAd so it is in place when the ad
                    // result arrives. Ownership is checked again inside it because the result
                    // comes later than the click.
                    MonoSingleton<CommercialEventManager>.Instance.RegisterAdListener(402019.ToString(), (bool isOk) =>
                    {
                        if (isOk)
                        {
                            if (!ContainsSkillType(ssc))
                            {
                                // gotSkills and SkillSelectController each receive a clone made
                                // with a different flag, while currentGotSkills keeps the config
                                // itself.
                                gotSkills.Add(Utils.getClonedConfig(ssc, false));
                                currentGotSkills.Add(ssc);
                                Singleton<SkillSelectController>.Instance.AddIfNothave(Utils.getClonedConfig(ssc, true));
                                mask.SetActive(true);
                                RefreshGotSkill();
                            }
                        }
                    });
                    MonoSingleton<DataStatistics>.Instance.RequestAd(402019);
                }
                else
                {
                    ToastTips.TipToast("网络信号较弱，请稍后再试");
                }
                // The click event is sent for any card not yet owned, whether the network check
                // passed or the ad succeeded.
                switch (ssc.enhanceType)
                {
                    case EnhanceType.WeaponCount:
                        MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", new[] { "event", "pv_clk_weapon_count" });
                        break;
                    case EnhanceType.Hp:
                        MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", new[] { "event", "pv_clk_hp" });
                        break;
                    case EnhanceType.Deffend:
                        MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", new[] { "event", "pv_clk_defend" });
                        break;
                    case EnhanceType.Attack:
                        MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", new[] { "event", "pv_clk_attack" });
                        break;
                }
            });
        }

        InitUI();
    }

    /// <summary>
    /// Wires the gold-shortage window. Each of its three buttons hides it and shows the pause root
    /// again.
    /// </summary>
    void InitUI()
    {
        Button btnGo = goldNotEnoughTipWindow.Find("Button_go").GetComponent<Button>();
        btnGo.onClick.RemoveAllListeners();
        btnGo.onClick.AddListener(GoToFindLuck);
        PointerClickListener.Get(goldNotEnoughTipWindow.Find("btnGet").GetComponent<Button>().gameObject).onClick = GetGold;
        PointerClickListener.Get(goldNotEnoughTipWindow.Find("btnClose").GetComponent<Button>().gameObject).onClick = (GameObject go) =>
        {
            trPauseRoot.gameObject.SetActive(true);
            goldNotEnoughTipWindow.gameObject.SetActive(false);
        };
    }

    void GoToFindLuck()
    {
        trPauseRoot.gameObject.SetActive(true);
        goldNotEnoughTipWindow.gameObject.SetActive(false);
        MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", new[] { "event", "no_money_go_lottery" });
        MonoSingleton<DataStatistics>.Instance.GoLottery_U2A();
    }

    void GetGold(GameObject go)
    {
        trPauseRoot.gameObject.SetActive(true);
        goldNotEnoughTipWindow.gameObject.SetActive(false);

        // Listener first, then the ad request; a successful ad adds 10000 gold tagged with this
        // view's viewId.
        MonoSingleton<CommercialEventManager>.Instance.RegisterAdListener(402008.ToString(), (bool isOk) =>
        {
            if (isOk)
            {
                Singleton<PlayerInfo>.Instance.AddGold(10000, viewId);
            }
        });
        MonoSingleton<DataStatistics>.Instance.RequestAd(402008);
    }

    void RefreshGotSkill()
    {
        List<SkillSelectConfig> configs = Singleton<SkillSelectController>.Instance.selectedSkills;
        // The first child is the template row. It is hidden when nothing is selected; otherwise
        // every other child is removed.
        GameObject obj = trGotSkillRoot.GetChild(0).gameObject;
        if (configs == null || configs.Count == 0)
        {
            obj.SetActive(false);
            return;
        }
        else
        {
            obj.SetActive(true);

            int count = this.trGotSkillRoot.transform.childCount;
            for (int i = 1; i < count; i++)
            {
                // Always destroys index 1, because DestroyImmediate removes the child at once and
                // the next one shifts into that slot.
                GameObject.DestroyImmediate(trGotSkillRoot.GetChild(1).gameObject);
            }
        }

        for (int i = 0; i < configs.Count; i++)
        {
            GameObject objItem = null;
            // After the cleanup only one child remains, so only i = 0 reuses the template, and
            // each later row is a new copy, which keeps childCount equal to i.
            if (i < trGotSkillRoot.childCount)
            {
                objItem = trGotSkillRoot.GetChild(0).gameObject;
            }
            else
            {
                objItem = Instantiate(obj);
                objItem.transform.SetParent(trGotSkillRoot);
                objItem.name = obj.name;
                objItem.transform.localScale = obj.transform.localScale;
            }

            Text txtTitle = objItem.transform.Find("Txt_pre_add").GetComponent<Text>();
            GameObject objAdded = objItem.transform.Find("Txt_pre_add/Txt_cur_add").gameObject;
            Text txtAdded = objAdded.GetComponent<Text>();
            var item = configs[i];
            string addVal = "+" + Singleton<LevelController>.Instance.CulAbsData(item, item.randomResult, 0);
            // Shows the label, a colon, and "+value" from CulAbsData; when weight is not above 0,
            // nothing follows the colon.
            txtTitle.text = GetLocalTitle(item.enhanceType) + ":" + (item.weight > 0 ? addVal : "");
            var clssc = GetSkillByType(item);
            if (clssc != null)
            {
                objAdded.SetActive(true);
                // The second line appears only when gotSkills holds the same type, and it is
                // computed from that owned copy with the base roll, or with 0 when weight is not
                // above 0.
                txtAdded.text = "+" + Singleton<LevelController>.Instance.CulAbsData(clssc, (item.weight > 0 ? item.randomResult : 0), clssc.randomResult);
            }
            else
            {
                objAdded.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns the display label for the four handled types and an empty string for any other.
    /// </summary>
    string GetLocalTitle(EnhanceType enhanceType)
    {
        switch (enhanceType)
        {
            case EnhanceType.Attack:
                return "攻击值";
            case EnhanceType.Hp:
                return "生命值";
            case EnhanceType.Deffend:
                return "防御值";
            case EnhanceType.WeaponCount:
                return "武器上限";
            default:
                return "";
        }
    }

    /// <summary>
    /// Linear search of gotSkills by enhanceType; a type counts as owned once any entry shares it.
    /// </summary>
    bool ContainsSkillType(SkillSelectConfig ssc)
    {
        foreach (SkillSelectConfig c in gotSkills)
        {
            if (c.enhanceType == ssc.enhanceType)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first gotSkills entry with the same enhanceType, or null.
    /// </summary>
    SkillSelectConfig GetContainSkill(SkillSelectConfig ssc)
    {
        foreach (SkillSelectConfig c in gotSkills)
        {
            if (c.enhanceType == ssc.enhanceType)
            {
                return c;
            }
        }
        return null;
    }

    void OnRestartClick()
    {
        LevelGroupConfig lgc = Singleton<LevelController>.Instance.GetCurrentLevelGroupConfig();
        SubLevelConfig slv = Singleton<LevelController>.Instance.GetCurrentLevelConfig();
        if (lgc != null && slv != null)
        {
            // levelID is used as a 1-based index, so levelID 3 restarts subLevel[2]. If either
            // config is null, nothing restarts, but the event is still sent.
            int subLevelIndex = slv.levelID - 1;
            RestartGame(lgc, subLevelIndex);
        }
        MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", new[] { "event", "pv_restart" });
    }

    /// <summary>
    /// Only skills gained during this pause are passed back, and only when there is at least one.
    /// The stay time is sent in real seconds.
    /// </summary>
    void OnContinueClick()
    {
        UIManager.Instance.CloseViewById((int)PanelDef.PauseView, true);
        Time.timeScale = 1;
        Singleton<LevelController>.Instance.SetHeroPauseState(false);
        if (currentGotSkills.Count > 0)
        {
            Singleton<LevelController>.Instance.OnSelectEnhanceSkillOnPauseBack(currentGotSkills);
        }
        MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", new[] { "event", "pv_continue" });

        float stay = (Time.realtimeSinceStartup - realtimeStart);
        MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", new[] { "event", "pv", "time", stay.ToString() });
    }

    /// <summary>
    /// Static reset for both the owned-type list and the controller's selected list; the
    /// null-conditional calls skip a missing list.
    /// </summary>
    public static void ClearAllStatus()
    {
        gotSkills?.Clear();
        Singleton<SkillSelectController>.Instance.selectedSkills?.Clear();
    }

    /// <summary>
    /// Same lookup as GetContainSkill, comparing the enum values as ints.
    /// </summary>
    static SkillSelectConfig GetSkillByType(SkillSelectConfig config)
    {
        int tag = (int)config.enhanceType;
        foreach (SkillSelectConfig c in gotSkills)
        {
            if (tag == (int)c.enhanceType)
            {
                return c;
            }
        }
        return null;
    }

    void RestartGame(LevelGroupConfig lgc, int subIndex)
    {
        SubLevelConfig subConfig = lgc.subLevel[subIndex];
        // When gold is short, the cost is written into the tip window and the method returns with
        // timeScale still 0, so the game stays paused.
        if (Singleton<PlayerInfo>.Instance.Gold < subConfig.levelPlayCost)
        {
            trPauseRoot.gameObject.SetActive(false);
            goldNotEnoughTipWindow.Find("tip_bg/bottom_tip/mid_text").GetComponent<Text>().text = subConfig.levelPlayCost.ToString();
            goldNotEnoughTipWindow.gameObject.SetActive(true);
            return;
        }

        // timeScale is restored before unloading the level. The loading and pause views are then
        // closed and level select opens in restart mode.
        Time.timeScale = 1;
        Singleton<LevelController>.Instance.UnLoadCurLevel(true);
        trPauseRoot.gameObject.SetActive(false);
        UIManager.Instance.CloseViewById((int)PanelDef.LoadingView, true);
        UIManager.Instance.CloseViewById((int)PanelDef.PauseView, true);
        UIManager.Instance.ShowUIViewById((int)PanelDef.LevelSelectView, CanvasLayerOption.Game, (o) => { }, LevelSelectView.START_TYPE_RESTART);
    }

    /// <summary>
    /// Forwards the callback to UIManager.ShowLoadingView.
    /// </summary>
    void LoadLoadingView(Action<object[]> onFinish)
    {
        UIManager.Instance.ShowLoadingView(onFinish);
    }
}
