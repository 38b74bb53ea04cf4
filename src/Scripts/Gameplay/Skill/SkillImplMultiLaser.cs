/*
 * Multi-laser skill. Over the skill duration, it fires five shots at the opposing hero. Each shot
 * applies a direct-hurt buff, spawns a hit effect at the enemy's head and, 0.1 s later, a short
 * laser between the two heads. Every frame, the laser is aimed and stretched between the heads,
 * and a source effect is kept at the owner's head. The skill exits early when the owner dies.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// 多重激光
/// </summary>
public class SkillImplMultiLaser : SkillBase
{
    private float timerShoot;
    private float interval;
    private UnityEngine.GameObject effectObjectLaser;
    private UnityEngine.GameObject effectObject;
    private int shootCount = 5;

    public SkillImplMultiLaser(Hero owner, SkillData skillData) : base(owner, skillData)
    {

    }

    public override void OnEnterSkill()
    {
        if (skillState != SkillState.CD_OK) return;
        base.OnEnterSkill();
        // For example, a 5 s skill fires a shot every 1 s.
        interval = skillData.skillDuaration / shootCount;
        // Starting at MaxValue makes the first OnSkill call fire a shot at once.
        timerShoot = float.MaxValue;
        Hero enemyTarget = HeroController.Instance.GetEnemyHero(owner.GetHeroType());
        GetEffectCenterPosition(enemyTarget, out float length, out Vector3 start, out Vector3 end);
        Singleton<EffectController>.Instance.CreateEffect(skillData.skillWeaponName, start, skillData.skillDuaration, effectObj => 
        {
            this.effectObject = effectObj;
            // The death check runs here as well, so an owner who died before the effect arrived
            // still exits.
            CheckHeroDeadState();
        });

    }

    public override void OnExitSkill()
    {
        base.OnExitSkill();
        if (effectObjectLaser)
        {
            F.AssetLoader.ReleaseInstance(effectObjectLaser);
        }
        if (effectObject)
        {
            F.AssetLoader.ReleaseInstance(effectObject);
        }
    }

    public override void OnSkill(float time, float length)
    {
        base.OnSkill(time, length);
        timerShoot += Time.deltaTime;
        Hero enemyTarget = HeroController.Instance.GetEnemyHero(owner.GetHeroType());
        if (timerShoot > interval)
        {
            timerShoot = 0;
            // Shots only land while both heroes are alive; otherwise the current laser is
            // released.
            if (!enemyTarget.isDead && !owner.isDead)
            {
                enemyTarget.AddBuff(BuffType.DirectHurt, skillData.skillBuffDuration, skillData.skillBuffName, skillData.skillBuffFactor);
                CreateEffect(enemyTarget);
            }
            else
            {
                F.AssetLoader.ReleaseInstance(effectObjectLaser);
            }
        }
        if (effectObjectLaser)
        {
            Vector3 center = GetEffectCenterPosition(enemyTarget, out float laserLength, out Vector3 start, out Vector3 end);
            // Each frame the laser is aimed, stretched by the head distance and centred, so it
            // tracks heroes that move.
            effectObjectLaser.transform.LookAt(end);
            effectObjectLaser.transform.localScale = Vector3.one * laserLength;
            effectObjectLaser.transform.position = center;
        }

        if (effectObject)
        {
            float distance;
            Vector3 start;
            Vector3 end;
            GetEffectCenterPosition(enemyTarget, out distance, out start, out end);
            effectObject.transform.position = start;
        }
        CheckHeroDeadState();
    }

    private void CheckHeroDeadState()
    {
        if (owner.isDead)
        {
            OnExitSkill();
        }
    }

    private void CreateEffect(Hero enemyTarget)
    {
        Vector3 center = GetEffectCenterPosition(enemyTarget, out float length, out Vector3 start, out Vector3 end);
        Singleton<EffectController>.Instance.CreateEffect(skillData.skillBuffName, end, skillData.skillDuaration);
        Singleton<Scheduler>.Instance.AddTimer(() =>
        {
            // Each laser lasts 0.9 of the interval, so it is gone before the next shot spawns
            // another. Only the newest laser is kept in effectObjectLaser.
            Singleton<EffectController>.Instance.CreateEffect(skillData.skillEffectName, center,interval * 0.9f, effectObj =>
            {
                this.effectObjectLaser = effectObj;
            });
        }, delay: 0.1f);
    }

    private Vector3 GetEffectCenterPosition(Hero enemyTarget,out float length,out Vector3 start,out Vector3 end)
    {
        Bone ownerHead = owner.spineAnimation.skeleton.FindBone("head");
        Bone enemyHead = enemyTarget.spineAnimation.skeleton.FindBone("head");
        start = ownerHead.GetWorldPosition(owner.spineAnimation.transform);
        end = enemyHead.GetWorldPosition(enemyTarget.spineAnimation.transform);
        // The start is raised 1.7 units before taking the midpoint, while length uses the unraised
        // heads. Start (0,0,0) and end (4,0,0) give a centre of (2,0.85,0) and a length of 4.
        Vector3 center = Vector3.Lerp(start + Vector3.up * 1.7f, end, 0.5f);
        length = (start - end).magnitude;
        return center;
    }
}
