/*
 * Keeps one shared skill tip bubble. The first Show loads it asynchronously and caches it, and
 * later calls reuse it. Place then reparents, positions and fills it.
 */
using F;
using UnityEngine;

/// <summary>
/// 技能说明气泡：显示 SkillTipView
/// </summary>
public static class SkillTips
{
    private static SkillTipView tipView;

    public static void Show(string tipText, Transform parent, Transform referTransform, SkillTipPosType type)
    {
        if (tipView)
        {
            Place(tipText, parent, referTransform, type);
            return;
        }
        AssetLoader.InstantiateAsync("SkillTipView", go =>
        {
            // A load that finishes after another load has already cached a view is released, so
            // only one view is kept.
            if (tipView)
                AssetLoader.ReleaseInstance(go);
            else
                tipView = go.GetComponent<SkillTipView>();
            Place(tipText, parent, referTransform, type);
        });
    }

    private static void Place(string tipText, Transform parent, Transform referTransform, SkillTipPosType type)
    {
        tipView.transform.SetParent(parent, false);
        tipView.SetPos(referTransform, type);
        tipView.SetToastTip(tipText);
    }
}
