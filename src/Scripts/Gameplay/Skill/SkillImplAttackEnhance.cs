/*
 * Boosts attack for the skill's duration by queuing a single-shot weapon description that carries
 * the configured attack value and buff. It also shows an effect that follows the hero's
 * weapon_point bone each frame. Exiting releases the effect and dequeues the description, pairing
 * the enqueue done on entry.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
/// <summary>
/// 加攻
/// </summary>
public class SkillImplAttackEnhance : SkillBase
{
    private UnityEngine.GameObject effectWeaponObj;
    private Bone sbFireBonePoint;

    public SkillImplAttackEnhance(Hero owner, SkillData skillData) : base(owner, skillData)
    {
    }

    public override void OnEnterSkill()
    {
        // Entry only works from the ready state, so calls during cooldown or while the skill is
        // active do nothing.
        if (skillState != SkillState.CD_OK) return;
        base.OnEnterSkill();
        sbFireBonePoint = this.owner.spineAnimation.skeleton.FindBone("weapon_point");
        WeaponDescriber weaponDescriber = new WeaponDescriber(skillData.skillWeaponName, 1, skillData.attackEnhance, WeaponAdddtionalEffect.SingleShoot);
        weaponDescriber.additionalBuffEffectName = skillData.skillBuffName;
        weaponDescriber.additionalBuffEffectType = BuffType.Effect;
        weaponDescriber.additionalBuffDuration = skillData.skillBuffDuration;
        owner.EnqueWeaponDescriber(weaponDescriber);
        // The effect object arrives later through this callback and is positioned each frame by
        // BindFireEffectToWeapon. Until it arrives, the binding step does nothing.
        Singleton<EffectController>.Instance.CreateEffect(skillData.skillEffectName, Vector3.zero, -1, obj => 
        {
            this.effectWeaponObj = obj;
        });
    }

    public override void OnExitSkill()
    {
        base.OnExitSkill();
        if (effectWeaponObj)
        {
            F.AssetLoader.ReleaseInstance(effectWeaponObj);
            effectWeaponObj = null;
        }
        owner.DequeWeaponDescriber();
    }

    public override void OnSkill(float time, float length)
    {
        base.OnSkill(time, length);
        BindFireEffectToWeapon();
    }

    private void BindFireEffectToWeapon()
    {
        if (sbFireBonePoint != null && effectWeaponObj)
        {
            if (!effectWeaponObj.activeSelf)
            {
                effectWeaponObj.gameObject.SetActive(true);
            }
            effectWeaponObj.transform.position = sbFireBonePoint.GetWorldPosition(owner.spineAnimation.transform);
            // Only the z angle is set, taken from the bone's WorldRotationX.
            effectWeaponObj.transform.eulerAngles = new Vector3(0, 0, sbFireBonePoint.WorldRotationX);
        }
    }

    public override void OnDestroy()
    {
        // Base cleanup runs first; if the skill was still active, it exits and releases the
        // effect. Any effect left after that is released here.
        base.OnDestroy();
        if (effectWeaponObj)
        {
            F.AssetLoader.ReleaseInstance(effectWeaponObj);
        }
    }
}
