/*
 * Healing buff. Enter immediately adds 10% of the owner's max HP. Update adds the same amount
 * again each time about one second has built up in timer.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class BuffImplResumeHP : BuffBase
{
    private float timer;
    private float hpAdd;

    //间隔
    private float intervall = 1f;

    public BuffImplResumeHP(Hero owner, float duration, string effectName, float buffFactor) : base(owner, duration, effectName, buffFactor)
    {
    }


    public override void Enter()
    {
        base.Enter();
        hpAdd = owner.GetHeroMaxHp() * 0.1f;
        owner.AddHP(hpAdd);
    }

    public override void Update()
    {
        base.Update();

        // A heal only happens on the frame after timer reaches intervall, and timer then restarts
        // from 0, so each gap is slightly longer than one second.
        if (timer < intervall)
        {
            timer += Time.deltaTime;
        }
        else
        {
            timer = 0;
            ResumeHP();
        }
    }

    private void ResumeHP()
    {
        owner.AddHP(hpAdd);
    }

    public override void Exit()
    {
        base.Exit();
    }
}
