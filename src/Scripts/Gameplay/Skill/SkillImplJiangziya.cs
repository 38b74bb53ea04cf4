/*
 * Jiangziya's skill plays the looping skill animation and makes the owner invincible for the buff
 * duration. 0.9 s later, it applies the configured buff to the opposing hero.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
/// <summary>
/// 姜子牙
/// </summary>
public class SkillImplJiangziya : SkillBase
{

    public SkillImplJiangziya(Hero owner, SkillData skillData) : base(owner, skillData)
    {

    }

    public override void OnEnterSkill()
    {
        if (skillState != SkillState.CD_OK) return;
        base.OnEnterSkill();
        owner.PlayAnimation("skill", true, true, 0.1f, 0);
        // The enemy is looked up once at entry, and the delayed timer uses that same hero.
        Hero enemy = HeroController.Instance.GetEnemyHero(owner.GetHeroType());
        owner.AddBuff(BuffType.Invincible, skillData.skillBuffDuration,skillData.skillEffectName);
        Singleton<Scheduler>.Instance.AddTimer(() => 
        {
            enemy.AddBuff(skillData.adddtionalBuff, skillData.skillBuffDuration, skillData.skillBuffName, skillData.skillBuffFactor);
        }, delay: 0.9f);
    }

    public override void OnExitSkill()
    {
        base.OnExitSkill();
    }

    public override void OnSkill(float time, float length)
    {
        base.OnSkill(time, length);
    }
}
