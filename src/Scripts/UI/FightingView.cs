/*
 * Drives the in-battle HUD. Awake caches child panels by path and hides the checkout, back-confirm
 * and skill panels. OnEnable subscribes refresh handlers to LevelController events, and Start
 * wires the buttons and applies the level group's title image and text colours. During play those
 * callbacks push time, score, HP, lives, bullets, reload, force and skill cooldown into the cached
 * transforms. On game over a result panel shows for two seconds, then the checkout sub-view opens
 * and the level unloads. Backing out freezes Time.timeScale until the player confirms or cancels.
 */
using DG.Tweening;
using G;
using G.Model;
using G.UI;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FightingView : BaseView
{
    /// <summary>
    /// 战斗信息栏
    /// </summary>
    private Transform transInfoTimeScore;
    /// <summary>
    /// The player and AI panels share the same child layout, so each handler picks one by HeroType
    /// and then uses identical child paths.
    /// </summary>
    private Transform transInfoPlayer;
    private Transform transInfoAI;
    private Transform transBack;
    /// <summary>
    /// The result panels are shown by OnGameOver, and the back-confirm dialog is shown by Back.
    /// </summary>
    private Transform transPanelWin, transPanelDraw, transPanelLose, transBackEusure;

    private UnityEngine.Transform transCheckout;
    /// <summary>
    /// Force charge bar, shown and hidden only by RefreshForce.
    /// </summary>
    private Transform transForceTip;

    private void Awake()
    {
        // Awake runs before OnEnable and Start, so every cached transform exists before handlers
        // are registered or buttons are wired.
        InitObj();
    }

    protected override void onFocus()
    {
        base.onFocus();
    }

    private void OnEnable()
    {
        // This runs on every enable, after Awake has cached the transforms that the handlers write
        // to.
        InitEvent();
    }

    private void InitEvent()
    {
        Singleton<LevelController>.Instance.RegOnGameOver(OnGameOver);
        Singleton<LevelController>.Instance.RegOnForceChange(RefreshForce);
        Singleton<LevelController>.Instance.RegRefreshIconAndLevel(RefreshHeroIconLevel);
        Singleton<LevelController>.Instance.RegOnScoreInfoChange(RefreshScore);
        Singleton<LevelController>.Instance.RegOnTimeInfoChange(RefreshTime);
        Singleton<LevelController>.Instance.RegOnHeroInfoChange(RefreshHeroInfo);
        Singleton<LevelController>.Instance.RegOnBulletCountChange(RefreshBulletInfo);
        Singleton<LevelController>.Instance.RegOnBulletFillState(RefreshBulletFillState);
        Singleton<LevelController>.Instance.RegOnSkillCd(RefreshSkillCDInfo);
        Singleton<LevelController>.Instance.RegOnSkillCdOk(OnSkillCdOk);
        Singleton<LevelController>.Instance.RegOnSkilling(OnSkilling);
        Singleton<LevelController>.Instance.RegOnSkillEnd(OnSkillEnd);
    }

    void Start()
    {
        InitUIEvent();
        // Start runs after Awake and OnEnable, so the info panels used by SetLevelTitleImage are
        // already cached.
        SetLevelTitleImage();
    }

    void InitObj()
    {
        transInfoTimeScore = transform.Find("Panel_info_time");
        transInfoPlayer = transform.Find("Panel_info_hero");
        transInfoAI = transform.Find("Panel_info_hero_ai");
        transBack = transform.Find("Panel_return");
        transPanelWin = transform.Find("Panel_win_bg");
        transPanelDraw = transform.Find("Panel_draw_bg");
        transPanelLose = transform.Find("Panel_lose_bg");
        transBackEusure = transform.Find("Panel_back_ensure");
        transCheckout = transform.Find("CheckoutView_sub");
        transForceTip = transform.Find("bg/Image_force_bg");
        // transSkill is declared further down with the other skill state. It is assigned here
        // because the skill handlers null-check it before use.
        transSkill = transform.Find("Image_skill_bg");


        // The skill panel stays hidden until a cooldown event or SetSkillUIAnimatonState turns it
        // back on.
        transCheckout.gameObject.SetActive(false);
        transBackEusure.gameObject.SetActive(false);
        transSkill.gameObject.SetActive(false);

    }

    void InitUIEvent()
    {
        Button btnBack = transBack.GetComponent<Button>();
        // Clearing the listeners first means only Back runs, whatever the prefab had attached.
        btnBack.onClick.RemoveAllListeners();
        btnBack.onClick.AddListener(new UnityEngine.Events.UnityAction(Back));
        // The back button starts hidden and the Scheduler timer reveals it 1.5 seconds later.
        btnBack.gameObject.SetActive(false);

        Singleton<Scheduler>.Instance.AddTimer(() =>
        {
            btnBack.gameObject.SetActive(true);
        }, 1.5f);

        Button btnChangeDirLeft = transform.Find("SelectionDir/left").GetComponent<Button>();
        Button btnChangeDirRight = transform.Find("SelectionDir/right").GetComponent<Button>();
        Text leftDirTxt = btnChangeDirLeft.GetComponent<Text>();
        Text rightDirTxt = btnChangeDirRight.GetComponent<Text>();
        // IsDir true corresponds to the right choice, so when IsDir is false the left label is
        // highlighted (ChangeText's isLeft is true).
        var isDirLeftToOrigin = !PlayerInfo.Instance.IsDir;
        ChangeText(isDirLeftToOrigin, leftDirTxt, rightDirTxt);

        btnChangeDirLeft.onClick.AddListener(() =>
        {
            // Each side's SetDir value must stay paired with its ChangeText highlight, or the
            // label and the stored direction disagree.
            PlayerInfo.Instance.SetDir(false);
            ChangeText(true, leftDirTxt, rightDirTxt);

            DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client", new[] { "event", "game_page_select_direction_left" });
        });
        btnChangeDirRight.onClick.AddListener(() =>
        {
            PlayerInfo.Instance.SetDir(true);
            ChangeText(false, leftDirTxt, rightDirTxt);

            DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client", new[] { "event", "game_page_select_direction_right" });
        });

        Button btnSkill = transSkill.GetComponent<Button>();
        // This uses Unity's overloaded bool test: if the skill background has no Button, one is
        // added so clicks can reach PlaySkill.
        if(!btnSkill)
        {
            btnSkill = transSkill.gameObject.AddComponent<Button>();
        }
        btnSkill.onClick.RemoveAllListeners();
        btnSkill.onClick.AddListener(() =>
        {
            PlaySkill(Hero.HeroType.Player);
            DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client", new[] { "event", "game_page_effect_click" });
        });

        // PauseDir starts hidden but still gets a listener, so it opens the pause view whenever
        // something else activates it.
        transform.Find("PauseDir").gameObject.SetActive(false);
        transform.Find("PauseDir").GetComponent<Button>().onClick.AddListener(() =>
        {
            PauseViewController.Instance.ShowPauseView();
        });
    }

    /// <summary>
    /// The selected side gets cream colour at size 36 bold; the other side gets half-transparent
    /// white at size 32 normal.
    /// </summary>
    void ChangeText(bool isLeft, Text leftText, Text rightText)
    {
        if (isLeft)
        {
            leftText.color = new Color(1.0f, 0.9f, 0.78f);
            leftText.fontSize = 36;
            leftText.fontStyle = FontStyle.Bold;
            rightText.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
            rightText.fontSize = 32;
            rightText.fontStyle = FontStyle.Normal;
        }
        else
        {
            rightText.color = new Color(1.0f, 0.9f, 0.78f);
            rightText.fontSize = 36;
            rightText.fontStyle = FontStyle.Bold;
            leftText.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
            leftText.fontSize = 32;
            leftText.fontStyle = FontStyle.Normal;
        }
    }

    /// <summary>
    /// 加载图标
    /// </summary>
    /// <param name="skillImageName"></param>
    /// <param name="cdCircleColor"></param>
    public void LoadSkillIconImage(string skillImageName, Color cdCircleColor)
    {
        // The cooldown overlay is tinted with cdCircleColor so the fill drawn by
        // RefreshSkillCDInfo uses the hero's colour.
        LoadImage(skillImageName, transSkill.Find("Image_skill").gameObject.GetComponent<Image>());
        transSkill.Find("Image_skill_cd").GetComponent<Image>().color = cdCircleColor;
    }

    /// <summary>
    /// Walks the Effect children from last to first, keeping the one named effectName as
    /// skillIconEffectObj and destroying all others. If two children match, the lower index is
    /// assigned last and wins. If none match, skillIconEffectObj keeps its previous value.
    /// </summary>
    public void SetHeroEffectName(string effectName)
    {
        if(transSkill)
        {
            var effectRoot = transSkill.Find("Effect");
            for(int i = effectRoot.childCount - 1; i >= 0; i--)
            {
                Transform child = effectRoot.GetChild(i);
                if(child.name.Equals(effectName))
                {
                    skillIconEffectObj = child.gameObject;
                }
                else
                {
                    Destroy(child.gameObject);
                }
            }
        }
    }

    private void SetLevelTitleImage()
    {

        LevelGroupConfig levelGroupConfig = Singleton<LevelController>.Instance.GetCurrentLevelGroupConfig();
        // The icon name is written twice around brackets, so a config name "t1" loads "t1[t1]".
        string bgSelectLevelSubIconNameBg = levelGroupConfig.bgSelectLevelSubIconName + "[" + levelGroupConfig.bgSelectLevelSubIconName + "]";
        LoadImage(bgSelectLevelSubIconNameBg, transInfoTimeScore.Find("Image_game_title").GetComponent<Image>());

        transInfoPlayer.Find("Text_hero_name").GetComponent<Text>().color = levelGroupConfig.heroNameColor;
        transInfoAI.Find("Text_hero_name").GetComponent<Text>().color = levelGroupConfig.heroNameColor;

        transInfoTimeScore.Find("Text_score").GetComponent<Text>().color = levelGroupConfig.fightInfoColor;
        transInfoTimeScore.Find("Text_time").GetComponent<Text>().color = levelGroupConfig.fightInfoColor;

        transInfoPlayer.Find("Text_hero_grade").GetComponent<Text>().color = levelGroupConfig.heroLevelColor;
        transInfoAI.Find("Text_hero_grade").GetComponent<Text>().color = levelGroupConfig.heroLevelColor;
    }

    /// <summary>
    /// Pauses the game by setting timeScale to 0 and opens the confirm dialog. Listeners are
    /// cleared on every call so repeated presses do not stack handlers.
    /// </summary>
    private void Back()
    {

        Time.timeScale = 0;
        transBackEusure.gameObject.SetActive(true);
        Button btnCancel = transBackEusure.Find("Button_cancel").GetComponent<Button>();
        Button btnEnsure = transBackEusure.Find("Button_ensure").GetComponent<Button>();
        btnCancel.onClick.RemoveAllListeners();
        btnEnsure.onClick.RemoveAllListeners();
        btnCancel.onClick.AddListener(() =>
        {
            // Both branches must restore timeScale to 1, or the game stays frozen after the dialog
            // closes.
            Time.timeScale = 1;
            transBackEusure.gameObject.SetActive(false);
            DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client", new[] { "event", "fighting_close_cancel" });
        });
        btnEnsure.onClick.AddListener(() =>
        {
            Time.timeScale = 1;
            // The toast runs before CloseViewById, which triggers onClose and calls
            // ShowOverTryHeroToast again. Because the flag is already cleared by then, the toast
            // appears once.
            ShowOverTryHeroToast();
            Singleton<LevelController>.Instance.UnLoadCurLevel(true);
            transBackEusure.gameObject.SetActive(false);
            UIManager.Instance.CloseViewById((int)PanelDef.FightingView, true);
            DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client", new[] { "event", "fighting_close_ok" });
        });
    }

    protected override void onClose()
    {
        base.onClose();

        // This covers closing by any route; the flag in ShowOverTryHeroToast keeps the toast to
        // one showing.
        ShowOverTryHeroToast();
    }

    private Image bulletCDUI_;
    /// <summary>
    /// The image is found on first access and reused afterwards.
    /// </summary>
    private Image bulletCDUI
    {
        get
        {
            if (!bulletCDUI_)
            {
                bulletCDUI_ = transInfoPlayer.Find("Image_bullet_cd/Image_bg").GetComponent<Image>();
            }
            return bulletCDUI_;
        }
    }
    /// <summary>
    /// The force bar is hidden when progress is about zero, when the reload fill image is missing,
    /// when a reload is running (fillAmount above zero), or when the player is dead. Otherwise it
    /// shows the clamped progress, so 1.3 shows a full bar.
    /// </summary>
    private void RefreshForce(float forceProgress)
    {
        Image fillImage = transInfoPlayer.Find("Image_bullet_cd/Image_bg").GetComponent<Image>();
        if(forceProgress < float.Epsilon || !fillImage || fillImage.fillAmount > float.Epsilon
          || Singleton<HeroController>.Instance.IsPlayerDead())
        {
            transForceTip.gameObject.SetActive(false);
        }
        else
        {
            transForceTip.Find("Image_force").GetComponent<Image>().fillAmount = Mathf.Clamp01(forceProgress);
            // The activeSelf check skips SetActive when the bar is already visible.
            if(!transForceTip.gameObject.activeSelf)
            {
                transForceTip.gameObject.SetActive(true);
            }
        }
    }
    private void RefreshTime(float time)
    {
        // Rounds to the nearest second, then splits into minutes and zero-padded seconds: 125.6
        // becomes 126, then "0" + 2 + ":" + "06", giving "02:06".
        transInfoTimeScore.Find("Text_time").GetComponent<Text>().text = "0" + (int)(time + 0.5f) / 60 + ":" + ((int)(time + 0.5f) % 60).ToString("00");
    }

    private void RefreshScore(int playerScore, int aiScore)
    {
        transInfoTimeScore.Find("Text_score").GetComponent<Text>().text = playerScore + ":" + aiScore;
    }

    public void RefreshHeroIconLevel(int heroLevel, Hero.HeroType type)
    {
        // A level of 0 is shown as 1.
        heroLevel = (heroLevel == 0 ? 1 : heroLevel);

        Transform trans = type == Hero.HeroType.AI ? transInfoAI : transInfoPlayer;

        Text txtName = trans.Find("Text_hero_name").GetComponent<Text>();
        Text txtLevel = trans.Find("Text_hero_grade").GetComponent<Text>();
        Image imageHead = trans.Find("Image_hero").GetComponent<Image>();

        HeroConfig currentHeroConfig = Singleton<LevelController>.Instance.GetCurrentHeroConfig(type);

        txtName.text = currentHeroConfig.name;
        // The grade label repeats the hero name, followed by the level, for example name plus "
        // 等级5".
        txtLevel.text = currentHeroConfig.name + "   等级" + heroLevel;
        // Head images are looked up by hero id, so id 3 loads "heroHead3".
        LoadImage("heroHead" + currentHeroConfig.id, imageHead);
    }

    private void RefreshHeroInfo(int hpCur, int hpMax, int lifeCount, Hero.HeroType heroType)
    {
        Transform trans = heroType == Hero.HeroType.Player ? transInfoPlayer : transInfoAI;

        trans.Find("Slider_HP/Text_hp").GetComponent<Text>().text = hpCur.ToString() + "/" + hpMax.ToString();
        // The HP bar is the ratio clamped to 0..1, so 30 of 120 fills to 0.25.
        trans.Find("Slider_HP").GetComponent<Image>().fillAmount = Mathf.Clamp01((float)hpCur / (float)hpMax);

        // Child 0 of Image_life_count is the clone template, so the container must have at least
        // one child. The pool grows to lifeCount and never shrinks, and only the first lifeCount
        // icons are active. With 2 children and lifeCount 3, one clone is added; a later lifeCount
        // of 1 leaves only the first icon shown.
        Transform pHeadUiItemTemplate = trans.Find("Image_life_count");
        GameObject headUiTemplate = pHeadUiItemTemplate.GetChild(0).gameObject;

        int obj2NeedCount = Mathf.Max(lifeCount, pHeadUiItemTemplate.childCount);
        for (int ui = 0; ui < obj2NeedCount; ui++)
        {
            GameObject head = null;
            if (ui < pHeadUiItemTemplate.childCount)
            {
                head = pHeadUiItemTemplate.GetChild(ui).gameObject;
            }
            else
            {
                head = GameObject.Instantiate(headUiTemplate);
                head.name = headUiTemplate.name;
                // Passing false keeps the clone's local layout relative to the container.
                head.transform.SetParent(pHeadUiItemTemplate, false);
                head.transform.localScale = headUiTemplate.transform.localScale;
            }
            head.SetActive(lifeCount > ui);
        }
    }

    /// <summary>
    /// Uses the same grow-only pool as the life icons. The player side lights icons from the end
    /// and the AI side from the start. With 5 slots and count 3, the player shows slots 2 to 4 and
    /// the AI shows slots 0 to 2.
    /// </summary>
    private void RefreshBulletInfo(int count, Hero.HeroType heroType)
    {
        Transform trans = heroType == Hero.HeroType.Player ? transInfoPlayer : transInfoAI;
        Transform transWeaponRoot = trans.Find("Image_Weapon_number");
        GameObject oSkillItemTemplate = transWeaponRoot.GetChild(0).gameObject;

        // The count is fixed before cloning, so slots added in this loop do not extend it.
        int obj2NeedCount = Mathf.Max(count, transWeaponRoot.childCount);
        for (int ui = 0; ui < obj2NeedCount; ui++)
        {
            GameObject oSkillItem = null;
            if (ui < transWeaponRoot.childCount)
            {
                oSkillItem = transWeaponRoot.GetChild(ui).gameObject;
            }
            else
            {
                oSkillItem = GameObject.Instantiate(oSkillItemTemplate);
                oSkillItem.name = oSkillItemTemplate.name;
                oSkillItem.transform.SetParent(transWeaponRoot);
                oSkillItem.transform.localScale = oSkillItemTemplate.transform.localScale;
            }
            Transform transWeaponIcon = oSkillItem.transform.Find("Image_Weapon");

            if (heroType == Hero.HeroType.Player)
            {
                transWeaponIcon.gameObject.SetActive(obj2NeedCount - count <= ui);
            }
            else
            {
                transWeaponIcon.gameObject.SetActive(count > ui);
            }
        }
    }

    /// <summary>
    /// Plays every DOTweenAnimation under the first count weapon slots by child index, stopping
    /// early at the slot total. A count of 2 animates slots 0 and 1.
    /// </summary>
    public void WeaponCountAddEfffect(int count)
    {
        Transform transWeaponRoot = transInfoPlayer.Find("Image_Weapon_number");
        int totalCount = transWeaponRoot.childCount;
        for (int ui = 0; ui < totalCount; ui++)
        {
            if (count <= 0)
            {
                break;
            }
            count--;
            var dts = transWeaponRoot.GetChild(ui).gameObject.GetComponentsInChildren<DOTweenAnimation>();
            if(dts != null && dts.Length > 0)
            {
                foreach(var dt in dts)
                {
                    dt.DOPlay();
                }
            }
        }
    }

    /// <summary>
    /// The fill is clamped to 0..1. RefreshForce reads this same image's fillAmount to decide
    /// whether to hide the force bar.
    /// </summary>
    private void RefreshBulletFillState(float progress, float leftTime, Hero.HeroType type)
    {
        Transform trans = (type == Hero.HeroType.Player) ? transInfoPlayer : transInfoAI;
        Transform fillImageT = trans.Find("Image_bullet_cd/Image_bg");
        Transform textT = trans.Find("Image_bullet_cd/Text");

        Image fillImage = fillImageT.GetComponent<Image>();
        Text leftTimeText = textT.GetComponent<Text>();
        fillImage.fillAmount = Mathf.Clamp01(progress);

        // When no time is left, the text is cleared and the whole Image_bullet_cd group is hidden.
        // Otherwise it shows one decimal, so 1.26 reads "1.3".
        if (leftTime < float.Epsilon)
        {
            leftTimeText.text = string.Empty;
            fillImageT.parent.gameObject.SetActive(false);
        }
        else
        {
            leftTimeText.text = leftTime.ToString("f1");
            fillImageT.parent.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Activates the skill panel if needed and sets the cooldown fill to time over duration,
    /// clamped, so time 3 with duration 10 fills 0.3. It also restores the white icon that
    /// OnSkilling greyed.
    /// </summary>
    private void RefreshSkillCDInfo(float time, float duration)
    {
        if (!transSkill)
        {
            return;
        }
        if(!transSkill.gameObject.activeSelf)
        {
            transSkill.gameObject.SetActive(true);
        }

        Text txtTime = transSkill.Find("Text").GetComponent<Text>();
        Image imageCD = transSkill.Find("Image_skill_cd").GetComponent<Image>();
        txtTime.text = string.Empty;
        float fillAmount = Mathf.Clamp01(time / duration);

        imageCD.fillAmount = fillAmount;
        SetSkillImageColor(Color.white);
    }


    /// <summary>
    /// Turns the ready effect on and empties the cooldown overlay.
    /// </summary>
    private void OnSkillCdOk()
    {
        if (!transSkill) {
            return;
        }

        SetSkillUIAnimatonState(true);

        Text txtTime = transSkill.Find("Text").GetComponent<Text>();
        Image imageCD = transSkill.Find("Image_skill_cd").GetComponent<Image>();
        txtTime.text = string.Empty;
        imageCD.fillAmount = 0;

    }

    Image imageSkill_;
    /// <summary>
    /// Found on first access and cached, so transSkill must already be set.
    /// </summary>
    private Image imageSkill
    {
        get
        {
            if(imageSkill_ == null)
            {
                imageSkill_ = transSkill.Find("Image_skill").GetComponent<Image>();
            }
            return imageSkill_;
        }
    }

    /// <summary>
    /// The icon stays grey until the next RefreshSkillCDInfo sets it back to white.
    /// </summary>
    private void OnSkilling(float time, float duration)
    {
        SetSkillImageColor(Color.gray);
    }

    private void SetSkillImageColor(Color color)
    {
        if(imageSkill)
        {
            imageSkill.color = color;
        }
    }

    private void OnSkillEnd()
    {
        SetSkillUIAnimatonState(false);
    }

    private void PlaySkill(Hero.HeroType type)
    {
        // The effect is turned off only when LevelController reports that the skill actually
        // started.
        if (Singleton<LevelController>.Instance.PlaySkill(type))
        {
            SetSkillUIAnimatonState(false);
        }
    }

    Transform transSkill;

    GameObject skillIconEffectObj;

    /// <summary>
    /// Reactivates the skill panel, then shows or hides the ready effect if one was kept by
    /// SetHeroEffectName.
    /// </summary>
    private void SetSkillUIAnimatonState(bool state)
    {
        if (!transSkill)
        {
            return;
        }
        if (!transSkill.gameObject.activeSelf)
        {
            transSkill.gameObject.SetActive(true);
        }
        if (skillIconEffectObj)
        {
            skillIconEffectObj.SetActive(state);
        }
    }

    /// <summary>
    /// Picks the result panel for the state. Fail and Win send statistics with group, level, hero
    /// id and hero level; Draw sends none. The skill effect is destroyed, and after 2 seconds the
    /// panel hides and the checkout opens.
    /// </summary>
    private void OnGameOver(LevelController.GameOverState state)
    {
        Debug.Log("recive game over message:" + state);
        Transform stateTipTrans = null;
        SubLevelConfig sub = Singleton<LevelController>.Instance.GetCurrentLevelConfig();

        int heroId = HeroDataMgr.Instance.CurFightHeroId;
        int heroLevel = HeroDataMgr.Instance.GetCurFightHeroLevel();

        switch (state)
        {
            case LevelController.GameOverState.Fail:
                stateTipTrans = transPanelLose;
                DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client", 
                    new[] { "event", "game_page_failure", "group_id", sub.levelGroupID.ToString(), "level_id", sub.levelID.ToString(), "hero_id", heroId.ToString(), "hero_level", heroLevel.ToString()});
                break;
            case LevelController.GameOverState.Draw:
                stateTipTrans = transPanelDraw;
                break;
            case LevelController.GameOverState.Win:
                stateTipTrans = transPanelWin;
                DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client",
                    new[] { "event", "game_page_success", "group_id", sub.levelGroupID.ToString(), "level_id", sub.levelID.ToString(), "hero_id", heroId.ToString(), "hero_level", heroLevel.ToString() });
                break;
        }

        stateTipTrans.gameObject.SetActive(true);
        if (skillIconEffectObj)
        {
            Destroy(skillIconEffectObj);
        }

        Singleton<Scheduler>.Instance.AddTimer(() =>
        {
            // Unity's null test also covers a panel destroyed before the timer fires.
            if (stateTipTrans)
            {
                stateTipTrans.gameObject.SetActive(false);
            }
            ShowCheckoutView(state);
        }, 2f);
    }

    private void ShowCheckoutView(LevelController.GameOverState state)
    {
        var sub = transCheckout.GetComponent<CheckoutView>();
        if (sub)
        {
            sub.gameObject.SetActive(true);
            sub.RefreshView();
            sub.HandleGameOverState(state);
        }
        // The level is unloaded here even when no CheckoutView component is found.
        Singleton<LevelController>.Instance.UnLoadCurLevel(false);
    }

    /// <summary>
    /// The flag is cleared after the first toast, so later calls show nothing until something sets
    /// it again.
    /// </summary>
    void ShowOverTryHeroToast()
    {
        if(HeroDataMgr.Instance.IsShowTryHeroToast)
        {
            ToastTips.TipToast("试玩英雄已结束～", 2f);
            HeroDataMgr.Instance.IsShowTryHeroToast = false;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        var cConfig = Singleton<LevelController>.Instance.GetCurrentLevelConfig();
        // Stay time is sent only when the statistics instance and the current level config exist
        // and stayTime is positive.
        if (null != DataStatistics.Instance && cConfig != null && stayTime > 0)
        {
            DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client", new[] { "event", "fightStayTime", "time", stayTime.ToString(), "group_id", cConfig.levelGroupID.ToString(), "level_id", cConfig.levelID.ToString()});
        }
    }
}
