/*
 * Offers a list of random enhancement skills while the hero is paused. A card click confirms one
 * skill and the Get-all button confirms all of them, both through a second panel. The confirmed
 * list is passed to LevelController and SkillSelectController, then the view closes and the pause
 * ends. InitSkillSelectUI must be called first, because it fills cfgCache and sets the pause. Both
 * row lists reuse existing children and clone the first child as a template, so each list root
 * needs at least one child.
 */
using System.Collections.Generic;
using DG.Tweening;
using G.Model;
using G.UI;
using UnityEngine;
using UnityEngine.UI;

public class SkillSelectView : BaseView
{
	private Transform trBtnClose;
    private Transform trTitleBgSelect;
    private Transform trTitleBgGet;
    private Transform trSkillContentRoot;
    private Transform trBtnGetAll;
    private Transform doublePanel;
    private Transform skillPanel;
    /// <summary>
    /// Holds the configs passed to InitSkillSelectUI so GetAll can confirm all of them.
    /// </summary>
    private List<SkillSelectConfig> cfgCache = new List<SkillSelectConfig>();
	private void Awake()
	{
		InitObject();
		InitEvent();
	}

	private void InitObject()
	{
		trBtnClose = transform.Find("Panel_skill_list/Button_close");
		trTitleBgSelect = transform.Find("Panel_skill_list/Image_title");
		trTitleBgGet = transform.Find("Panel_skill_list/Image_title_get");
		trSkillContentRoot = transform.Find("Panel_skill_list/skill_list");
        trBtnGetAll = transform.Find("Panel_skill_list/Button_all");
        skillPanel = transform.Find("Panel_skill_list");
        doublePanel = transform.Find("Panel_double_chance");
    }

    private void InitEvent()
	{
		Button btnClose = trBtnClose.GetComponent<Button>();
		btnClose.onClick.RemoveAllListeners();
		btnClose.onClick.AddListener(Close);

        Button btnGetAll = trBtnGetAll.GetComponent<Button>();
        btnGetAll.onClick.RemoveAllListeners();
        btnGetAll.onClick.AddListener(GetAll);
    }

    /// <summary>
    /// Base name for the skill art; the enhanceType number is appended, so type 3 loads
    /// "card_book3".
    /// </summary>
    private  string skillImageName = "card_book";
    internal void InitSkillSelectUI(List<SkillSelectConfig> randomConfig)
    {
        // The pause set here is cleared only in Close.
        Singleton<LevelController>.Instance.SetHeroPauseState(true);
        skillPanel.gameObject.SetActive(true);
        doublePanel.gameObject.SetActive(false);
        cfgCache = randomConfig;
        // The first child is read before the loop, so it must exist even when randomConfig is
        // empty.
        GameObject item = trSkillContentRoot.GetChild(0).gameObject;
        for (int index = 0; index < randomConfig.Count; index++)
        {
            var ssc = randomConfig[index];
            GameObject go = null;
            if (index < trSkillContentRoot.childCount)
            {
                go = trSkillContentRoot.GetChild(index).gameObject;
            }
            else
            {
                // Clones get the template's name and local scale; SetParent without false keeps
                // world values, so the scale is set again.
                go = Instantiate<GameObject>(item);
                go.transform.SetParent(trSkillContentRoot);
                go.name = item.name;
                go.transform.localScale = item.transform.localScale;
            }
            var img = go.transform.Find("Image").GetComponent<Image>();
            LoadImage(skillImageName + (int)ssc.enhanceType, img);
            var txtTitle = go.transform.Find("Text_title").GetComponent<Text>();
            var txtContent = go.transform.Find("Text_content").GetComponent<Text>();
            txtTitle.text = ssc.enhanceDes;
            txtContent.text = string.Format(ssc.enhanceFormatStr, ssc.randomResult);
            var btn = go.GetComponent<Button>();
            if (!btn)
            {
                btn = go.AddComponent<Button>();
            }
            btn.onClick.RemoveAllListeners();
            // Each lambda keeps its own ssc because ssc is declared inside the loop; a click
            // confirms only that skill.
            btn.onClick.AddListener(() =>
            {
                InitDoublePanelInfo(true, "领取", ssc);
            });
        }
    }

    private void GetAll()
    {
        // The Get-all button is rebound to Close, so a second press closes the view and ends the
        // pause without confirming skills.
        trBtnGetAll.Find("Image_play").gameObject.SetActive(false);
        var btnGetAll = trBtnGetAll.GetComponent<Button>();
        btnGetAll.onClick.RemoveAllListeners();
        btnGetAll.onClick.AddListener(Close);
        // Unlike a single-card click, this path hides the normal option and relabels the main
        // button.
        InitDoublePanelInfo(false, "收下", cfgCache.ToArray());
    }

    private void Close()
    {
        UIManager.Instance.CloseViewById((int)PanelDef.SkillSelectView, true);
        Singleton<LevelController>.Instance.SetHeroPauseState(false);
    }

    void InitDoublePanelInfo(bool isNeedDoubleLogic, string btnText, params SkillSelectConfig[] sscs)
    {
        skillPanel.gameObject.SetActive(false);
        doublePanel.gameObject.SetActive(true);

        // Listeners are cleared before rebinding because this panel is reused for both single-card
        // and Get-all confirmation.
        var trBtnClose = doublePanel.transform.Find("Button_close").GetComponent<Button>();
        trBtnClose.onClick.RemoveAllListeners();

        // The negative spacing makes the icons overlap when several skills are shown.
        InitSkillGetImageList(-30, sscs);
        InitSkillGetTextList(sscs);

        var trBtnDouble = doublePanel.transform.Find("Button_double").GetComponent<Button>();
        trBtnDouble.onClick.RemoveAllListeners();
        // Every button in both branches calls OnResultBack with the same configs; the branches
        // differ only in which controls are shown and their labels.
        if (isNeedDoubleLogic)
        {
            var trBtnNormal = doublePanel.Find("Text_normal").GetComponent<Button>();
            trBtnNormal.onClick.RemoveAllListeners();
            trBtnNormal.onClick.AddListener(() =>
            {
                OnResultBack(sscs);
            });
            trBtnDouble.onClick.AddListener(() =>
            {
                OnResultBack(sscs);
            });
            trBtnClose.onClick.AddListener(() =>
            {
                OnResultBack(sscs);
            });
        }
        else
        {
            doublePanel.Find("Text_normal").gameObject.SetActive(false);
            trBtnDouble.transform.Find("Image_play").gameObject.SetActive(false);
            trBtnDouble.transform.Find("text").GetComponent<Text>().text = btnText;
            trBtnDouble.onClick.AddListener(() =>
            {
                OnResultBack(sscs);
            });

            trBtnClose.onClick.AddListener(() =>
            {
                OnResultBack(sscs);
            });
        }

    }

    void InitSkillGetImageList(int space, params SkillSelectConfig[] sscs)
    {
        var listRoot = doublePanel.Find("Panel_get_list");
        var item = listRoot.GetChild(0).gameObject;
        listRoot.GetComponent<HorizontalLayoutGroup>().spacing = space;
        for (var count = 0; count != sscs.Length; ++count)
        {
            GameObject go = null;
            if (count < listRoot.childCount)
            {
                go = listRoot.GetChild(count).gameObject;
            }
            else
            {
                go = Instantiate<GameObject>(item);
                go.transform.SetParent(listRoot);
                go.name = item.name;
                go.transform.localScale = item.transform.localScale;
            }

            var successImage = go.GetComponent<Image>();
            LoadImage(skillImageName + (int)sscs[count].enhanceType, successImage);
            var canvas = go.GetComponent<Canvas>();
            if (canvas)
            {
                // Each icon's order is lowered by its index from its current value, so later icons
                // draw beneath earlier ones; index 2 drops by 2.
                canvas.sortingOrder -= count;
            }
        }
    }
    void InitSkillGetTextList(params SkillSelectConfig[] sscs)
    {
        var listRoot = doublePanel.Find("Panel_get_list_des");
        var item = listRoot.GetChild(0).gameObject;
        // Text rows reuse children the same way as the icon list, one row per config, matched by
        // index.
        for (var count = 0; count != sscs.Length; ++count)
        {
            GameObject go = null;
            if (count < listRoot.childCount)
            {
                go = listRoot.GetChild(count).gameObject;
            }
            else
            {
                go = Instantiate<GameObject>(item);
                go.transform.SetParent(listRoot);
                go.name = item.name;
                go.transform.localScale = item.transform.localScale;
            }
            var cfg = sscs[count];
            var txtTitle = go.transform.Find("Text_title").GetComponent<Text>();
            var txtContent = go.transform.Find("Text_content").GetComponent<Text>();
            txtTitle.text = cfg.enhanceDes;
            txtContent.text = string.Format(cfg.enhanceFormatStr, cfg.randomResult);
        }
    }

    void OnResultBack(params SkillSelectConfig[] ssc)
    {
        // The params array is copied into a new list, and the same list is passed to both
        // controllers.
        List<SkillSelectConfig> list = new List<SkillSelectConfig>();
        list.AddRange(ssc);
        Singleton<LevelController>.Instance.OnSelectEnhanceSkill(list);
        Singleton<SkillSelectController>.Instance.Update(list);
        // Close runs last, so the hero stays paused until both controllers have the choice.
        Close();
    }
}
