/*
 * Invincibility buff. Enter spawns an effect at the owner's root bone, adds a solid sphere
 * collider of radius 1.6 and a frozen, gravity-free Rigidbody to the Spine object, and calls
 * ReSetColliderSize(0) on the owner. Update keeps the effect on the bone and recentres the sphere
 * on the effect's first child, or on the root bone when there is none. Exit destroys the Rigidbody
 * and the sphere, calls ReSetColliderSize(5) and releases the effect.
 */
using UnityEngine;
using System;
using Spine.Unity;
using Spine;

//无敌，禁用碰撞，特效等
public class BuffImplInvincible : BuffBase
{
    private Bone sbBonePoint;
    private GameObject effectTarget;
    private SphereCollider sphereCollider;
    private Rigidbody rig;

    public BuffImplInvincible(Hero owner, float duration, string effectName) : base(owner, duration, effectName)
    {
    }

    public override void Enter()
    {
        base.Enter();
        sbBonePoint = owner.spineAnimation.skeleton.FindBone("root");
        Singleton<EffectController>.Instance.CreateEffect(addtionalBuffName,
            owner.spineAnimation.transform.position, BuffTimer, (g)
            => {
                // The spawn position passed above is the object's transform; here it is replaced
                // by the root bone's world position once the effect exists.
                effectTarget = g;
                effectTarget.transform.position = sbBonePoint.GetWorldPosition(owner.spineAnimation.transform);
            }
        );

        //无敌碰撞区
        sphereCollider = owner.spineAnimation.gameObject.AddComponent<SphereCollider>();
        sphereCollider.radius = 1.6f;
        // isTrigger is false, so the sphere physically blocks other colliders instead of only
        // reporting overlaps.
        sphereCollider.isTrigger = false;
        rig = owner.spineAnimation.gameObject.GetComponent<Rigidbody>();
        if (rig== null)
        {
            rig = owner.spineAnimation.gameObject.AddComponent<Rigidbody>();
        }
        rig.useGravity = false;
        // FreezeAll stops physics from moving or rotating the hero's object while the Rigidbody is
        // attached.
        rig.constraints = RigidbodyConstraints.FreezeAll;
        rig.interpolation = RigidbodyInterpolation.Extrapolate;
        owner.ReSetColliderSize(0);
    }

    public override void Update()
    {
        base.Update();
        if (effectTarget && owner != null && owner.spineAnimation!=null)
        {
            effectTarget.transform.position = sbBonePoint.GetWorldPosition(owner.spineAnimation.transform);
        }

        if (sphereCollider)
        {
            Vector3 worldPos = Vector3.zero;
            if (effectTarget && effectTarget.transform.childCount > 0)
            {
                //获取身体特效点的坐标
                worldPos = effectTarget.transform.GetChild(0).position;
            }
            else
            {
                worldPos = sbBonePoint.GetWorldPosition(owner.spineAnimation.transform);
            }
            // A collider's center is in the object's local space, so the world point is converted
            // first.
            sphereCollider.center = sphereCollider.transform.InverseTransformPoint(worldPos);
        }
    }

    public override void Exit()
    {
        base.Exit();
        if(rig)
            UnityEngine.Object.Destroy(rig);
        if (sphereCollider)
            UnityEngine.Object.Destroy(sphereCollider);


        owner.ReSetColliderSize(5f);

        if (effectTarget)
        {
            F.AssetLoader.ReleaseInstance(effectTarget);
        }

    }
}
