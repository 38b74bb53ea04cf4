/*
 * Drives the skill selection screen and keeps the player's chosen skills. Opening the screen first
 * sends a statistics event. Once the panel is open, it draws three distinct enhancement types from
 * a weighted pool, gathers every config of those types with a freshly rolled bonus, and passes
 * them to the view. A null config list closes the panel again. The chosen skills live in a public
 * list: Update replaces it wholesale and AddIfNothave adds one enhancement type at a time.
 */
using G.Model.Config;
using G.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SkillSelectController : Singleton<SkillSelectController>
{
    private List<SkillSelectConfig> configs_;
    /// <summary>
    /// This list stays null until Update or AddIfNothave first creates it.
    /// </summary>
    public List<SkillSelectConfig> selectedSkills;
    public void ShowSkillSelectView()
    {
        F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client",
            new string[] { "event", "skill_select_view" });
        UIManager.Instance.ShowUIViewById((int)PanelDef.SkillSelectView, CanvasLayerOption.Overlay, args =>
        {
            OnViewOpen();
        });
    }

    /// <summary>
    /// Cached after the first non-null load from the skill select label.
    /// </summary>
    private List<SkillSelectConfig> configs
    {
        get
        {
            if (configs_ == null)
            {
                configs_ = G.Model.Config.ConfigManager.Instance.GetListConfigByLabel<SkillSelectConfig>(ControlConfig.skillSelectConfig);
            }
            return configs_;
        }
    }

    private void OnViewOpen()
    {
        List<SkillSelectConfig> results = GetRandomConfig();
        if (results == null)
        {
            Debug.LogError("LoadConfigError");
            UIManager.Instance.CloseViewById((int)PanelDef.SkillSelectView, true);
            return;
        }
        SkillSelectView view = G.UI.UIManager.Instance.GetUiView<SkillSelectView>();
        if (view != null)
        {
            view.InitSkillSelectUI(results);
            return;
        }
    }

    private List<SkillSelectConfig> GetRandomConfig()
    {
        if (configs == null) return null;
        List<EnhanceType> randomEnhanceType = new List<EnhanceType>();
        //权重
        List<EnhanceType> seeds = new List<EnhanceType>();
        // Each config's type enters the pool once per point of weight, so a weight of zero or less
        // leaves that config's type out entirely.
        for (int i = 0; i < configs.Count; i++)
        {
            for (int j = 0; j < configs[i].weight; j++)
            {
                seeds.Add(configs[i].enhanceType);
            }
        }
        seeds = seeds.OrderBy(t => UnityEngine.Random.value).ToList();

        int typeCount = 3;
        for (; typeCount > 0; typeCount--)
        {
            if (seeds.Count == 0)
            {
                Debug.LogError("data error");
                //data error
                break;
            }
            EnhanceType pickedType = seeds[UnityEngine.Random.Range(0, seeds.Count)];
            // Dropping all copies of the picked type keeps the three picks distinct. If the pool
            // runs out first, fewer types are returned.
            seeds = new List<EnhanceType>(seeds.Where(t => t != pickedType));
            randomEnhanceType.Add(pickedType);
        }
        List<SkillSelectConfig> results = new List<SkillSelectConfig>();

        for (int i = 0; i < configs.Count; i++)
        {
            SkillSelectConfig nowConfig = configs[i];
            if (randomEnhanceType.Contains(nowConfig.enhanceType))
            {
                results.Add(nowConfig);
                // The big range is chosen with a probability of subWeightSmall percent. The
                // integer Random.Range never returns its upper bound, so a range of 5 to 10 yields
                // 5 through 9.
                bool isAddBig = UnityEngine.Random.value < nowConfig.subWeightSmall * 0.01f;
                int minBuff = isAddBig ? nowConfig.addBigMin : nowConfig.addSmallMin;
                int maxBuff = isAddBig ? nowConfig.addBigMax : nowConfig.addSmallMax;
                nowConfig.randomResult = UnityEngine.Random.Range(minBuff, maxBuff);
            }
        }
        return results;
    }

    public void Update(List<SkillSelectConfig> _selectedSkills)
    {
        if (selectedSkills == null)
        {
            selectedSkills = new List<SkillSelectConfig>();
        }
        // The list is cleared and refilled rather than reassigned, so code holding this list
        // instance sees the new contents.
        selectedSkills.Clear();
        selectedSkills.AddRange(_selectedSkills);
    }

    public void AddIfNothave(SkillSelectConfig _selectedSkill)
    {
        if (_selectedSkill == null) return;
        if (selectedSkills == null)
        {
            selectedSkills = new List<SkillSelectConfig>();
        }
        // Uniqueness is judged by enhanceType, so a second config of a type already held is
        // ignored even if its values differ.
        foreach (SkillSelectConfig item in selectedSkills)
        {
            if (item.enhanceType == _selectedSkill.enhanceType)
            {
                return;
            }
        }
        selectedSkills.Add(_selectedSkill);
    }
}
