/*
 * Implements a skill that, on entry, queues on its owner a single-shot weapon carrying a Vertigo
 * buff, with the buff's name and duration taken from the skill data. Entry also spawns a fire
 * effect asynchronously. While the skill runs, each OnSkill call moves and rotates that effect
 * onto the owner's weapon_point Spine bone. Exit releases the effect and dequeues the weapon
 * describer, and destruction releases the effect as well.
 */
using F;
using G.Model;
using Spine;
using Spine.Unity;
using UnityEngine;

public class SkillImplVertigo : SkillBase
{
    private Bone sbFireBonePoint;    //射击点骨骼
    private GameObject effectWeaponObj;   //喷火特效
    public SkillImplVertigo(Hero owner, SkillData skillData) : base(owner, skillData)
    {
    }

    public override void OnEnterSkill()
    {
        // Entry does nothing unless the skill is in CD_OK, so base setup, bone lookup and weapon
        // queueing are all skipped otherwise.
        if (skillState != SkillState.CD_OK) return;
        base.OnEnterSkill();

        //拿到射击点的骨骼信息
        sbFireBonePoint = owner.spineAnimation.skeleton.FindBone("weapon_point");

        // 定义眩晕武器的行为
        var weaponDesc = new WeaponDescriber(skillData.skillWeaponName, 1, 0, WeaponAdddtionalEffect.SingleShoot);
        weaponDesc.additionalBuffEffectType = BuffType.Vertigo;
        weaponDesc.additionalBuffEffectName = skillData.skillBuffName;
        weaponDesc.additionalBuffDuration = skillData.skillBuffDuration;
        owner.EnqueWeaponDescriber(weaponDesc);

        //喷火特效
        Singleton<EffectController>.Instance.CreateEffect(skillData.skillEffectName, Vector3.zero, -1, (g) =>
        {
            effectWeaponObj = g;
        });
    }

    public override void OnExitSkill()
    {
        base.OnExitSkill();
        if (effectWeaponObj) //销毁缓存中已经释放的特效实例化对象，释放缓存池资源
        {
            AssetLoader.ReleaseInstance(effectWeaponObj, -1);
            effectWeaponObj = null;
        }
        owner.DequeWeaponDescriber();
    }

    public override void OnSkill(float time, float length)
    {
        base.OnSkill(time, length);
        BindFireEffectToWeapon();    //特效创建与定位
    }

    ///<summary>
    /// 神器创建特效
    ///</summary>
    private void BindFireEffectToWeapon()
    {
        //喷火特效与神器特效绑定
        if (sbFireBonePoint != null && effectWeaponObj)
        {
            if (!effectWeaponObj.activeSelf)
            {
                effectWeaponObj.gameObject.SetActive(true);    //把特效激活
            }
            effectWeaponObj.transform.position = sbFireBonePoint.GetWorldPosition(owner.spineAnimation.transform);
            // Only the Z angle is set, from the bone's world X-axis rotation, which keeps the
            // effect in the 2D plane.
            effectWeaponObj.transform.eulerAngles = new Vector3(0, 0, sbFireBonePoint.WorldRotationX);    //x轴角度
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        if (effectWeaponObj)
        {
            AssetLoader.ReleaseInstance(effectWeaponObj, -1);
        }
    }
}
