/*
 * Freezes a hero's Spine animation while the buff lasts and shows an effect over its head. Enter
 * stops track 0 and spawns the effect at the head bone. Update freezes the track again and moves
 * the loaded effect onto the head each frame. Exit restores normal speed and releases the effect.
 */
using UnityEngine;
using Spine.Unity;
public class BuffImplVertigo : BuffBase
{
    GameObject buffEffectObj;
    Spine.Bone spineHeadBone;
    public BuffImplVertigo(Hero owner, float duration, string effectName) : base(owner, duration, effectName, 0)
    {
    }

    public override bool IsNeedControllAnimation()
    {
        return true;
    }

    public override void Enter()
    {
        base.Enter();
        owner.spineAnimation.state.GetCurrent(0).TimeScale = 0;

        spineHeadBone = owner.spineAnimation.skeleton.FindBone("head");
        // A stay time of -1 turns off auto-release, so Exit releases the instance itself.
        Singleton<EffectController>.Instance.CreateEffect(addtionalBuffName, spineHeadBone.GetWorldPosition(owner.spineAnimation.transform), -1, (go) =>
        {
            buffEffectObj = go;
            //特效的坐标系并不会随着父节点变化，所以在更新里单独控制
        });
    }

    public override void Exit()
    {
        base.Exit();
        owner.spineAnimation.state.GetCurrent(0).TimeScale = 1;
        if (buffEffectObj)
            F.AssetLoader.ReleaseInstance(buffEffectObj);
    }

    public override void Update()
    {
        base.Update();
        owner.spineAnimation.state.GetCurrent(0).TimeScale = 0;    //有的状态，会重新开启动画，这里持续更新
        if (buffEffectObj && spineHeadBone != null)
        {
            buffEffectObj.transform.position = spineHeadBone.GetWorldPosition(owner.spineAnimation.transform);
        }
    }
}
