/*
 * Builds the pause screen's list of choices. When the pause panel finishes opening, it draws four
 * distinct enhancement types from a weighted pool, collects every config of those types, rolls a
 * bonus value onto each and hands the list to the view. The config list is loaded once by label
 * and cached. If loading yields null, the panel is closed again instead.
 */
using G.Model.Config;
using G.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PauseViewController : Singleton<PauseViewController>
{
    private List<SkillSelectConfig> configs_;
    /// <summary>
    /// The configs are loaded lazily and cached. A null result is not cached, so the load is tried
    /// again on the next access.
    /// </summary>
    private List<SkillSelectConfig> configs
    {
        get
        {
            if (configs_ == null)
            {
                configs_ = G.Model.Config.ConfigManager.Instance.GetListConfigByLabel<SkillSelectConfig>(ControlConfig.skillSelectPauseConfig);
            }
            return configs_;
        }
    }

    public void ShowPauseView()
    {
        UIManager.Instance.ShowUIViewById((int)PanelDef.PauseView, CanvasLayerOption.Overlay, args =>
          {
              OnViewOpen();
          });
    }

    private void OnViewOpen()
    {
        List<SkillSelectConfig> results = GetRandomConfig();
        if (results == null)
        {
            Debug.LogError("LoadConfigByPauseError");
            UIManager.Instance.CloseViewById((int)PanelDef.PauseView, true);
            return;
        }
        PauseView view = G.UI.UIManager.Instance.GetUiView<PauseView>();
        if (view != null)
        {
            view.InitPauseUI(results);
        }
    }

    private List<SkillSelectConfig> GetRandomConfig()
    {
        if (configs == null) return null;
        List<EnhanceType> randomEnhanceType = new List<EnhanceType>();
        //权重
        List<EnhanceType> seeds = new List<EnhanceType>();
        // Each type is added once per point of weight. With type A at weight 3 and type B at
        // weight 1, the pool is [A,A,A,B], so A is the first pick three times out of four.
        for (int i = 0; i < configs.Count; i++)
        {
            for (int j = 0; j < configs[i].weight; j++)
            {
                seeds.Add(configs[i].enhanceType);
            }
        }
        seeds = seeds.OrderBy(t => UnityEngine.Random.value).ToList();

        int typeCount = 4;
        for (; typeCount > 0; typeCount--)
        {
            if (seeds.Count == 0)
            {
                Debug.LogError("data error when pause");
                //data error
                break;
            }
            EnhanceType pickedType = seeds[UnityEngine.Random.Range(0, seeds.Count)];
            // Removing every copy of the picked type keeps the four picks distinct. With fewer
            // than four types in the data, the pool empties and the loop stops early.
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
                // subWeightSmall works as a percentage: 30 gives a 0.3 chance of rolling from the
                // big range. The roll is written onto the cached config object, so it is
                // overwritten each time the panel opens.
                bool isAddBig = UnityEngine.Random.value < nowConfig.subWeightSmall * 0.01f;
                int minBuff = isAddBig ? nowConfig.addBigMin : nowConfig.addSmallMin;
                int maxBuff = isAddBig ? nowConfig.addBigMax : nowConfig.addSmallMax;
                nowConfig.randomResult = UnityEngine.Random.Range(minBuff, maxBuff);
            }
        }
        return results;
    }
}
