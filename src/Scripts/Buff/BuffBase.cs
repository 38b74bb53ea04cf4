/*
 * Base timed buff on a Hero. The constructors store the owner, the duration, an effect name and a
 * factor, then call the virtual Enter hook; the duration-only constructor does not call it. Update
 * counts BuffTimer down by frame time and calls Exit when the timer first drops below zero, after
 * which IsEnd returns true. Subclasses override Enter, Update, Exit and SetText.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class BuffBase : IBuff
{
    protected Hero owner;
    protected string addtionalBuffName;

    //buff存在时间
    public float buffTimer_;

    public float BuffTimer
    {
        get
        {
            return buffTimer_;
        }
        set
        {
            buffTimer_ = value;
        }
    }
    public float buffFactor { get; set; }

    public BuffBase()
    {
        Enter();
    }

    public BuffBase(float duration)
    {
        BuffTimer = duration;
    }

    public BuffBase(Hero owner)
    {
        this.owner = owner;
        Enter();
    }

    public BuffBase(Hero owner, float duration, string addtionalBuffName, float buffFactor = 0)
    {
        this.addtionalBuffName = addtionalBuffName;
        this.buffFactor = buffFactor;
        this.BuffTimer = duration;
        this.owner = owner;

        // Enter runs inside the base constructor, so an override already sees owner, duration,
        // name and factor, but any derived constructor body has not run yet.
        Enter();
    }

    public virtual void Enter()
    {
    }


    public virtual void Exit()
    {
    }

    public bool IsEnd()
    {
        // The test is strictly below zero, so a timer sitting at exactly 0 is not treated as
        // ended.
        return BuffTimer < 0;
    }

    public virtual bool IsNeedControllAnimation()
    {
        return false;
    }

    public virtual void Update()
    {
        // Counting only happens while the timer is positive, so Exit is called at most once from
        // here, and a buff created with duration 0 never counts down or ends.
        if (BuffTimer > 0.0f)
        {
            BuffTimer -= UnityEngine.Time.deltaTime;
            if (BuffTimer < 0)
            {
                Exit();
            }
        }
    }

    public virtual void SetText( string str )
    {
    }
}
