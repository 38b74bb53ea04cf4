/*
 * Drives a thrown weapon that points along its velocity, or spins when isRotate is set, and
 * destroys itself after three seconds. On its first trigger hit against a hero whose root name
 * ends with the target type, it sticks to the struck collider, applies damage for that body part
 * and adds an optional buff. SetAttackValue sets the per-part damage before a hit; without that
 * call each value is zero. Collisions with weapons of another target type, or with the target
 * hero's sphere collider, play a clash sound and a short-lived effect.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using DG.Tweening;
using Debug = UnityEngine.Debug;
using F;
using G.Model.Config;

public class Weapon : MonoBehaviour
{
    public Hero.HeroType attackTargetType;
    public Hero fromTarget;
    public BuffType buffType;
    public float buffTime = 5;
    public string additionalBuffEffectName;
    public float rotateSpeed = 360f;

    Rigidbody rig;
    /// <summary>
    /// Set once the weapon sticks; after that, triggers and orientation updates are ignored.
    /// </summary>
    bool isHited = false;

    int attackValueHead;
    int attackValueTop;
    int attackValueBottom;

    public bool isRotate;
    
    /// <summary>
    /// Last trigger collider entered; StopOn parents the weapon to it and requires it to be set.
    /// </summary>
    Collider other;

    void Start()
    {
        rig = base.gameObject.GetComponent<Rigidbody>();
        Destroy(gameObject, 3f);
        base.transform.eulerAngles = new Vector3(0, 90, 0);
    }

    void OnTriggerEnter(Collider other)
    {
        if (isHited)
        {
            return;
        }
        this.other = other;
        // Looks up the hero on the root of the entered collider's hierarchy, so body-part
        // colliders on child objects count.
        HeroMono heroCmp = other.transform.root.GetComponent<HeroMono>();
        if(heroCmp)
        {
            OnTriggerHit(other, heroCmp.hero);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        var otherWeapon = collision.transform.GetComponent<Weapon>();
        var otherSphereCollider = collision.gameObject.GetComponent<SphereCollider>();
        var otherMeshCollider = collision.gameObject.GetComponent<MeshCollider>();
        // && binds tighter than ||. The effect plays for a weapon with a different target type, or
        // for a sphere collider whose hero has the targeted type.
        if (otherWeapon && otherWeapon.attackTargetType != attackTargetType || 
            otherSphereCollider && otherSphereCollider.GetComponent<HeroMono>().hero.GetHeroType() == attackTargetType)
        {
            AudioManager.Instance.playSound("wuqipengzhuang");
            AssetLoader.InstantiateAsync("effect_wuqipengzhuang", (GameObject effectObj) => {
                // The first contact point places the effect, which is released 0.3 seconds later
                // if it still exists.
                ContactPoint cp = collision.GetContact(0);
                effectObj.transform.position = cp.point;

                Singleton<Scheduler>.Instance.AddTimer(() => {
                    if (effectObj) {
                        AssetLoader.ReleaseInstance(effectObj);
                    }
                }, 0.3f);
            });
        }
    }
    void FixedUpdate()
    {
        if (isHited)
        {
            return;
        }
        if(isRotate)
        {
            base.transform.rotation *= Quaternion.Euler(Time.deltaTime * rotateSpeed, 0, 0);
            return;
        }
        // Aligns the local forward axis with the reverse of the velocity; the zero check avoids a
        // look rotation with no direction.
        Vector3 veloc = rig.velocity;
        if(veloc != Vector3.zero)
            base.transform.rotation = Quaternion.LookRotation(-veloc);
    }

    public void StopOn()
    {
        if(other && rig)
        {
            isHited = true;
            rig.velocity = Vector3.zero;
            rig.useGravity = false;
            rig.isKinematic = false;
            rig.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
            // Parenting makes the weapon follow the struck body part, and disabling its collider
            // stops further trigger events.
            base.transform.SetParent(other.transform);
            base.gameObject.GetComponent<Collider>().enabled = false;
        }
    }
    public void SetAttackValue(int head, int top, int bottom)
    {
        attackValueHead = head; attackValueTop = top; attackValueBottom = bottom;
    }
    int GetAttackValue(Hero.BodyPart bp)
    {
        switch (bp)
        {
            case Hero.BodyPart.Head:
                return attackValueHead;
            case Hero.BodyPart.Body_Top:
                return attackValueTop;
            case Hero.BodyPart.Body_Bottom:
                return attackValueBottom;
            default:
                // Any other body part value falls back to the top-body damage.
                return attackValueTop;
        }
    }
    void OnTriggerHit(Collider target, Hero hero)
    {
        // A hit counts only when the struck object's root name ends with the target type's enum
        // name; other heroes are passed through.
        if (target.transform.root.name.EndsWith(attackTargetType.ToString()))
        {
            StopOn();
            Hero.BodyPart bp = GetBodyPart(target);
            hero.OnHited(bp, GetAttackValue(bp), target);
            if (buffType != BuffType.None) {
                hero.AddBuff(buffType, buffTime, additionalBuffEffectName);
            }            
        }
    }
    Hero.BodyPart GetBodyPart(Collider target)
    {
        // A BodyPartSignal component takes priority. Otherwise the collider name decides, and any
        // name other than head or body_top counts as the bottom body.
        Hero.BodyPart bp = Hero.BodyPart.Head;
        var bodyPart = target.GetComponent<BodyPartSignal>();
        if(bodyPart)
        {
            bp = bodyPart.bodyPart;
        }
        else
        {
            string name = target.name;
            if(name.Equals("head"))
            {
                bp = Hero.BodyPart.Head;
            }
            else if (name.Equals("body_top"))
            {
                bp = Hero.BodyPart.Body_Top;
            }
            else
            {
                bp = Hero.BodyPart.Body_Bottom;
            }
        }
        return bp;
    }

    void OnTriggerExit(Collider other)
    {
        // The exact-type check ignores SphereCollider subclasses. The weapon is a trigger while
        // inside a sphere volume and turns solid again on leaving it.
        if (other.GetType() == typeof(SphereCollider))
        {
            base.gameObject.GetComponent<Collider>().isTrigger = false;
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.GetType() == typeof(SphereCollider))
        {
            base.gameObject.GetComponent<Collider>().isTrigger = true;
        }
    }
}
