/*
 * Holds a skill's timed cycle. It starts in cooldown and moves to ready once the cooldown elapses.
 * It then waits until OnEnterSkill is called, stays active for the skill duration, and returns to
 * cooldown. OnUpdate must be called every frame to advance one timer, which is shared by the
 * cooldown and active phases and reset at each change. Subclasses add behaviour by overriding the
 * enter, per-frame, exit and destroy hooks.
 */
using System;
using UnityEngine;

public class SkillBase : ISkill
{
    protected SkillData skillData;
    protected Hero owner;
    private float timer;

    public SkillState skillState;

    public SkillBase(Hero owner, SkillData skillData)
    {
        this.owner = owner;
        this.skillData = skillData;
        skillState = SkillState.CD;
    }

    private Action<float, float> onCDAction;
    /// <summary>
    /// Each Reg method stores a single callback, replacing any earlier one.
    /// </summary>
    public void RegOnSkillCd(Action<float, float> onCDAction)
    {
        this.onCDAction = onCDAction;
    }
    private Action cdOK;
    public void RegOnSkillCdOK(Action cdOk)
    {
        this.cdOK = cdOk;
    }

    private Action<float, float> onSkill;
    public void RegOnSkilling(Action<float, float> onSkill)
    {
        this.onSkill = onSkill;
    }

    private Action onSkillEnd;
    public void RegOnSkillEnd(Action actionEnd)
    {
        this.onSkillEnd = actionEnd;
    }

    public void OnUpdate()
    {
        switch (skillState)
        {
            case SkillState.CD:
                timer += Time.deltaTime;
                // Reports elapsed and total time each frame, for example (4.2, 10) during a 10 s
                // cooldown.
                onCDAction?.Invoke(timer, skillData.skillCDInterval);
                if (timer > skillData.skillCDInterval)
                {
                    timer = 0;
                    cdOK?.Invoke();
                    skillState = SkillState.CD_OK;
                }
                break;
            case SkillState.Skilling:
                timer += Time.deltaTime;
                OnSkill(timer, skillData.skillDuaration);
                // OnExitSkill runs after the state is already set to CD. It repeats the reset
                // before raising onSkillEnd, and any subclass cleanup runs from here.
                if (timer > skillData.skillDuaration)
                {
                    timer = 0;
                    skillState = SkillState.CD;
                    OnExitSkill();
                }
                break;
            case SkillState.CD_OK:
                break;
            default:
                break;
        }
    }

    private Action onSkillEnter;
    public virtual void OnEnterSkill()
    {
        skillState = SkillState.Skilling;
        onSkillEnter?.Invoke();
    }

    public virtual void OnExitSkill()
    {
        timer = 0;
        skillState = SkillState.CD;
        onSkillEnd?.Invoke();
    }

    public virtual void OnSkill(float time, float length)
    {
        onSkill?.Invoke(time, length);
    }

    public virtual void OnDestroy()
    {
        // Exit cleanup runs only when the skill is destroyed while still active.
        if (skillState == SkillState.Skilling)
        {
            OnExitSkill();
        }
    }
}
