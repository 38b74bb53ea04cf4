/*
 * Stealth skill. On entry, it rescales the hero's body by scaleChange, plays a one-off effect,
 * attaches a buff effect that follows the hero, and turns off the colliders under the body. It
 * also adds a configured buff when one is set. Exit restores the scale and colliders, plays the
 * one-off effect again, and releases the following effect.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
/// <summary>
/// 隐身
/// </summary>
public class SkillImplHide : SkillBase
{
    private UnityEngine.GameObject effectObject;
    private float scaleChange;
    private Vector3 originalScale;

    public SkillImplHide(Hero owner, SkillData skillData) : base(owner, skillData)
    {
        originalScale = owner.spineAnimation.transform.localScale;
    }

    public override void OnEnterSkill()
    {
        if (skillState != SkillState.CD_OK) return;
        base.OnEnterSkill();
        // Entry multiplies the current scale, while exit assigns the stored originalScale
        // directly.
        owner.spineAnimation.transform.localScale *= scaleChange;
        CreateHideEffect();
        // Colliders stay off until exit turns them back on, so the body takes part in no contacts
        // while hidden.
        SetColliderState(false);
        if (skillData.adddtionalBuff != BuffType.None)
        {
            owner.AddBuff(skillData.adddtionalBuff, skillData.skillBuffDuration, string.Empty, skillData.skillBuffFactor);
        }
    }
    public override void OnExitSkill()
    {
        base.OnExitSkill();
        owner.spineAnimation.transform.localScale = originalScale;
        SetColliderState(true);
        Singleton<EffectController>.Instance.CreateEffect(skillData.skillEffectName, owner.spineAnimation.transform.position, 2, null);
        if (effectObject)
        {
            F.AssetLoader.ReleaseInstance(effectObject);
        }
    }

    public override void OnSkill(float time, float length)
    {
        base.OnSkill(time, length);
        if (effectObject)
        {
            effectObject.transform.position = owner.spineAnimation.transform.position;
        }
    }

    private void SetColliderState(bool enableState)
    {
        // GetComponentsInChildren without arguments collects colliders on the body and its active
        // children.
        Collider[] cols = owner.spineAnimation.gameObject.GetComponentsInChildren<Collider>();
        if (cols != null && cols.Length != 0)
        {
            for (int i = 0; i < cols.Length; i++)
            {
                cols[i].enabled = enableState;
            }
        }
    }

    private void CreateHideEffect()
    {
        Singleton<EffectController>.Instance.CreateEffect(skillData.skillEffectName, owner.spineAnimation.transform.position, 2, null);
        // This effect lasts for the skill duration. Its object is kept so that OnSkill can move it
        // and exit can release it.
        Singleton<EffectController>.Instance.CreateEffect(skillData.skillBuffName, owner.spineAnimation.transform.position, skillData.skillDuaration, (effctObj) => 
        {
            effectObject = effctObj;
        });
    }
}
