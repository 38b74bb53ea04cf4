/*
 * Buff that hurts its owner once. Enter looks up the owner's body_top bone and schedules two
 * callbacks: an effect spawn after 0.1 s and a hit after 0.4 s. Update keeps the spawned effect on
 * that bone. Exit releases the effect and unregisters both scheduled callbacks.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class BuffImplDirectHurt : BuffBase
{
    private GameObject buffEffectObj;
    private Bone spineBodyTopBone;

    public BuffImplDirectHurt(Hero owner, float duration, string effectName, float buffFactor) : base(owner, duration, effectName, buffFactor)
    {
    }

    public override void Enter()
    {
        base.Enter();
        spineBodyTopBone = owner.spineAnimation.skeleton.FindBone("body_top");
        Singleton<Scheduler>.Instance.AddTimer(CreateBuffEffect, 0.1f);
        Singleton<Scheduler>.Instance.AddTimer(EffectHurt, 0.4f);
    }

    void CreateBuffEffect()
    {
        // The effect lifetime is the BuffTimer left when this callback runs, which is about 0.1 s
        // after Enter.
        Singleton<EffectController>.Instance.CreateEffect(addtionalBuffName, spineBodyTopBone.GetWorldPosition(owner.spineAnimation.transform), BuffTimer, (e) =>
        {
            buffEffectObj = e;
        });
    }

    private void EffectHurt()
    {
        // Damage is a fraction of the owner's own max HP; for example, max HP 1000 with factor 0.2
        // gives 200. A factor above 1 switches to a multiple of the enemy's head attack instead;
        // for example, attack 80 with factor 1.5 gives 120. Both results are truncated to int.
        int hurt = (int)(owner.GetHeroMaxHp() * buffFactor);
        if( buffFactor > 1 )
        {
            hurt = (int)(Singleton<HeroController>.Instance.GetEnemyHero(owner.GetHeroType()).GetHeroAttackValue(Hero.BodyPart.Head) * buffFactor);
        }
        owner.OnHited(Hero.BodyPart.Head, Mathf.FloorToInt(hurt));
    }

    public override void Update()
    {
        base.Update();

        if (buffEffectObj && spineBodyTopBone != null)
        {
            buffEffectObj.transform.position = spineBodyTopBone.GetWorldPosition(owner.spineAnimation.transform);
        }
    }

    public override void Exit()
    {
        base.Exit();

        if (buffEffectObj)
        {
            F.AssetLoader.ReleaseInstance(buffEffectObj);
        }
        Singleton<Scheduler>.Instance.UnRegTimer(CreateBuffEffect);
        Singleton<Scheduler>.Instance.UnRegTimer(EffectHurt);
    }
}
