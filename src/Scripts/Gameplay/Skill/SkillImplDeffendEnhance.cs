/*
 * Shield skill. While active, it applies the configured defence enhancement, enlarges the hero's
 * body by 1.5, and spawns a buff effect that follows the body_bottom bone. Exit sets the defence
 * back to 0 and restores the scale.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
/// <summary>
/// 护盾
/// </summary>
public class SkillImplDeffendEnhance : SkillBase
{
    private UnityEngine.GameObject effectTarget;
    private Bone sbBonePoint;

    /// <summary>
    /// Captured at construction, so exit restores the scale the hero had at that time.
    /// </summary>
    private Vector3 originalScale;
    private float scaleChange = 1.5f;
    public SkillImplDeffendEnhance(Hero owner, SkillData skillData) : base(owner, skillData)
    {
        originalScale = owner.spineAnimation.transform.localScale;
    }

    public override void OnEnterSkill()
    {
        if (skillState != SkillState.CD_OK) return;
        base.OnEnterSkill();
        owner.SetDeffendSkillEnhance(skillData.deffendEnhance); 
        owner.spineAnimation.transform.localScale = originalScale * scaleChange;
        sbBonePoint = owner.spineAnimation.skeleton.FindBone("body_bottom");
        // The effect is created with the skill duration as its lifetime; exit does not release it.
        Singleton<EffectController>.Instance.CreateEffect(skillData.skillBuffName, owner.spineAnimation.transform.position, skillData.skillDuaration, g => 
        {
            this.effectTarget = g;
        });
    }

    public override void OnExitSkill()
    {
        base.OnExitSkill();
        owner.SetDeffendSkillEnhance(0);
        owner.spineAnimation.transform.localScale = originalScale;
    }

    public override void OnSkill(float time, float length)
    {
        base.OnSkill(time, length);
        if (effectTarget && owner != null && owner.spineAnimation)
        {
            effectTarget.transform.position = sbBonePoint.GetWorldPosition(owner.spineAnimation.transform);
        }
    }
}
