/*
 * Buff that shows an effect on the owner's body_top bone for the buff's duration, labelled with
 * text given through SetText. Enter requests the effect. Its callback activates it, schedules its
 * destruction after the remaining BuffTimer, and writes the stored text into a child TextMesh if
 * there is one. Update keeps the effect on the bone.
 */
using UnityEngine;
using System;
using Spine.Unity;
using Spine;

public class BuffImplEffect : BuffBase
{
    private string text;
    private GameObject buffEffectObj;
    private Bone spineBodyTopBone;
    public BuffImplEffect(Hero owner, float duration, string effectName) : base(owner, duration, effectName)
    {
    }

    public override void Enter()
    {
        base.Enter();
        spineBodyTopBone = owner.spineAnimation.skeleton.FindBone("body_top");
        Singleton<EffectController>.Instance.CreateEffect(addtionalBuffName, spineBodyTopBone.GetWorldPosition(owner.spineAnimation.transform), BuffTimer, (e) =>
        {
            buffEffectObj = e;
            buffEffectObj.gameObject.SetActive(true);
            // Destruction is timed by the effect's own clock, separately from the buff's Update
            // countdown.
            UnityEngine.Object.Destroy(buffEffectObj, BuffTimer);
            buffEffectObj.gameObject.SetActive(true);
            TextMesh tm = buffEffectObj.GetComponentInChildren<TextMesh>();
            if( tm )
            {
                tm.text = text;
            }
        });
    }

    public override void Update()
    {
        base.Update();

        if (buffEffectObj && spineBodyTopBone != null)
        {
            buffEffectObj.transform.position = spineBodyTopBone.GetWorldPosition(owner.spineAnimation.transform);
        }
    }

    public override void SetText(string str)
    {
        base.SetText(str);
        // This only stores the string. It reaches the TextMesh when the creation callback runs,
        // and a later call does not change an effect that is already labelled.
        this.text = str;
    }
}
