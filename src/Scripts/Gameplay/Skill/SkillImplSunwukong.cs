/*
 * Sunwukong's skill plays an effect and queues a single-shot weapon named by GetAnemyWeaponName,
 * with a percentage of the head attack value. It also applies the defence enhancement and changes
 * the hero's skin. Exit reverses each of these and plays the effect again.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// 孙悟空
/// </summary>
public class SkillImplSunwukong : SkillBase
{

    public SkillImplSunwukong(Hero owner, SkillData skillData) : base(owner, skillData)
    {

    }

    public override void OnEnterSkill()
    {
        if (skillState != SkillState.CD_OK) return;
        base.OnEnterSkill();
        CreateHideEffect();
        // For example, a head attack of 60 with attackEnhance 50 gives 30.
        int attackValue = Mathf.FloorToInt(owner.GetHeroAttackValue(Hero.BodyPart.Head) * 0.01f * skillData.attackEnhance);
        WeaponDescriber weaponDescriber = new WeaponDescriber(owner.GetAnemyWeaponName(), 1, attackValue, WeaponAdddtionalEffect.SingleShoot);
        owner.EnqueWeaponDescriber(weaponDescriber);
        owner.SetDeffendSkillEnhance(skillData.deffendEnhance);
        owner.ChangeHeroSkin();

    }
    public override void OnExitSkill()
    {
        base.OnExitSkill();
        owner.SetDeffendSkillEnhance(0);
        owner.ResumeHeroSkin();
        owner.DequeWeaponDescriber();
        CreateHideEffect();
    }


    private void CreateHideEffect()
    {
        Singleton<EffectController>.Instance.CreateEffect(skillData.skillEffectName, owner.spineAnimation.transform.position, skillData.skillDuaration, null);
    }
}
