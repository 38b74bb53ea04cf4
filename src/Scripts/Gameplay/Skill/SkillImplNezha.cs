/*
 * Nezha's transformation queues a single-shot weapon whose attack is a percentage of the hero's
 * head attack value. It makes the hero invincible for the buff duration and plays the looping
 * Track animation on track 1. Exit resets defence, dequeues the weapon and fades track 1 out over
 * 0.2 s.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
/// <summary>
/// 哪吒变身
/// </summary>
public class SkillImplNezha : SkillBase
{

    public SkillImplNezha(Hero owner, SkillData skillData) : base(owner, skillData)
    {

    }

    public override void OnEnterSkill()
    {
        if (skillState != SkillState.CD_OK) return;
        base.OnEnterSkill();
        // For example, a head attack of 80 with attackEnhance 150 gives floor(120) = 120.
        int attackValue = Mathf.FloorToInt(owner.GetHeroAttackValue(Hero.BodyPart.Head) * skillData.attackEnhance * 0.01f);
        WeaponDescriber weaponDescriber = new WeaponDescriber(skillData.skillWeaponName, 1, attackValue,WeaponAdddtionalEffect.SingleShoot);
        owner.EnqueWeaponDescriber(weaponDescriber);
        owner.AddBuff(BuffType.Invincible, skillData.skillBuffDuration, skillData.skillEffectName);
        owner.PlayAnimation("Track", true, true, 0.1f, 1);
    }

    public override void OnExitSkill()
    {
        base.OnExitSkill();
        owner.SetDeffendSkillEnhance(0);
        owner.DequeWeaponDescriber();
        owner.spineAnimation.state.SetEmptyAnimation(1, 0.2f);
    }

    public override void OnSkill(float time, float length)
    {
        base.OnSkill(time, length);
    }
}
