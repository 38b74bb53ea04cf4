/*
 * Multi-shot skill. On entry, it queues a weapon description for three shots with no extra attack
 * that carries the configured buff, and shows an effect pinned to the weapon_point bone each
 * frame. On exit, the effect is only hidden and the description is dequeued. The hidden effect is
 * released when the skill next starts or when the skill is destroyed.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// 多重能量
/// </summary>
public class SkillImplMultiWeapon : SkillBase
{
    private UnityEngine.GameObject effectWeaponObj;
    private Bone sbFireBonePoint;

    public SkillImplMultiWeapon(Hero owner, SkillData skillData) : base(owner, skillData)
    {

    }

    public override void OnEnterSkill()
    {
        if (skillState != SkillState.CD_OK) return;
        base.OnEnterSkill();
        sbFireBonePoint = this.owner.spineAnimation.skeleton.FindBone("weapon_point");
        // Uses three shots, attack 0 and the MultiShoot effect. The buff type comes from the data
        // rather than being fixed.
        WeaponDescriber weaponDescriber = new WeaponDescriber(skillData.skillWeaponName, 3, 0, WeaponAdddtionalEffect.MultiShoot);
        weaponDescriber.additionalBuffEffectType = skillData.adddtionalBuff;
        weaponDescriber.additionalBuffEffectName = skillData.skillBuffName;
        weaponDescriber.additionalBuffDuration = skillData.skillBuffDuration;
        owner.EnqueWeaponDescriber(weaponDescriber);
        if (effectWeaponObj)
        {
            F.AssetLoader.ReleaseInstance(effectWeaponObj);    // 上一次技能隐藏的特效
        }
        Singleton<EffectController>.Instance.CreateEffect(skillData.skillEffectName, Vector3.zero, -1, g =>
        {
            this.effectWeaponObj = g;
        });
    }

    public override void OnExitSkill()
    {
        base.OnExitSkill();
        if (effectWeaponObj)
        {
            effectWeaponObj.gameObject.SetActive(false);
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
            // The effect follows the bone's world position and uses WorldRotationX as its z angle.
            effectWeaponObj.transform.position = sbFireBonePoint.GetWorldPosition(owner.spineAnimation.transform);
            effectWeaponObj.transform.eulerAngles = new Vector3(0, 0, sbFireBonePoint.WorldRotationX);
        }
    }
    public override void OnDestroy()
    {
        // Releases the effect that exit leaves hidden, or one still active.
        base.OnDestroy();
        if (effectWeaponObj)
        {
            F.AssetLoader.ReleaseInstance(effectWeaponObj);
        }
    }
}
