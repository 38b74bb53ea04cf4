/*
 * Runs a floating pickup in the scene. SetData places it at a random point inside a box, gives it
 * a random uniform scale, and registers trigger and collision callbacks on its child object named
 * collider. Update then drifts it upward until its stay time runs out and releases it. A weapon
 * entering the trigger applies the pickup's effect through the weapon's hero (an extra life,
 * invincibility, or damage to the opposing hero) and releases the pickup. A physical collision
 * only plays a hit sound and a short hit effect.
 */
using F;
using System;
using UnityEngine;

public class InteractiveObject : MonoBehaviour
{
    /// <summary>
    /// SetData sets this field and must run before the first Update, because Update reads stayTime
    /// and moveSpeed from it.
    /// </summary>
    private InteractiveObjectParam param;
    private float timer = 0;
    private bool isOver = false;
    private void Update()
    {
        if (isOver)
        {
            return;
        }
        timer += Time.deltaTime;
        // Once stayTime is passed, the instance is released and isOver stops any further updates.
        // The upward move still happens on that last frame.
        if (timer > param.stayTime)
        {
            AssetLoader.ReleaseInstance(gameObject);
            isOver = true;
        }
        transform.Translate(Vector3.up * Time.deltaTime * param.moveSpeed);
    }

    internal void SetData(InteractiveObjectParam data)
    {
        param = data;
        transform.position = RandomPos(param.posStart, param.posEnd);
        float min = Mathf.Min(param.startScale, param.endScale);
        float max = Mathf.Max(param.startScale, param.endScale);
        transform.localScale = UnityEngine.Vector3.one * UnityEngine.Random.Range(min, max);
        // The prefab needs a child named collider. The action component is added there if it is
        // missing, so the callbacks can always be registered.
        ColliderTriggerAction col = transform.Find("collider").gameObject.GetComponent<ColliderTriggerAction>();
        if (!col)
        {
            col = transform.Find("collider").gameObject.AddComponent<ColliderTriggerAction>();
        }
        col.SetOnTriggerAction(OnTriggerEnter4Prop);
        col.SetOnCollisionAction(OnCollisionEnter4Prop);
    }

    private void OnCollisionEnter4Prop(Collision other)
    {
        // The first contact point is captured now, because the effect is positioned inside an
        // async callback that runs later.
        var cp = other.GetContact(0);
        F.MonoSingleton<AudioManager>.Instance.playSound(param.hitSound);
        AssetLoader.InstantiateAsync(param.hitEffect, go =>
           {
               go.transform.position = cp.point;
               // The effect is released 0.3 s after it spawns. The check skips the release if the
               // object is already gone.
               Singleton<Scheduler>.Instance.AddTimer(() =>
               {
                   if (go)
                   {
                       AssetLoader.ReleaseInstance(go);
                   }

               }, 0.3f);
           });
    }

    private void OnTriggerEnter4Prop(Collider other)
    {
        Weapon weapon = other.gameObject.GetComponent<Weapon>();
        {
            if (!weapon)
            {
                weapon = other.gameObject.GetComponent<Weapon>();
            }
            if (!weapon)
            {
                // If the hit object has no Weapon, its children are searched, then its parents.
                weapon = other.gameObject.GetComponentInChildren<Weapon>();
            }
            if (!weapon)
            {
                weapon = other.gameObject.GetComponentInParent<Weapon>();
            }
            if (weapon && weapon.fromTarget != null)
            {
                switch (param.objType)
                {
                    case ObjectType.Prop_life:
                        weapon.fromTarget.AddBuff(BuffType.Effect, 2f, "renshengguo", 0f);
                        weapon.fromTarget.AddLife();
                        AssetLoader.ReleaseInstance(gameObject);
                        break;
                    case ObjectType.Prop_shield:
                        float duration = 5f;
                        // For a shield, factor holds the duration in seconds. Empty or unparsable
                        // text keeps the default of 5.
                        if (!string.IsNullOrEmpty(param.factor))
                        {
                            if (float.TryParse(param.factor, out float parsedDuration)) duration = parsedDuration;
                        }
                        weapon.fromTarget.AddBuff(BuffType.Invincible, duration, "hudundaoju");
                        AssetLoader.ReleaseInstance(gameObject);
                        break;
                    case ObjectType.Prop_boom:
                        float factor = 0.7f;
                        if (!string.IsNullOrEmpty(param.factor))
                        {
                            if (float.TryParse(param.factor, out float parsedFactor)) factor = parsedFactor;
                        }
                        // The damage goes to the opposing hero of whoever fired the weapon, with
                        // factor taken from the data or 0.7 by default.
                        HeroController.Instance.GetEnemyHero(weapon.fromTarget.GetHeroType()).AddBuff(BuffType.DirectHurt, 2, "zhadanbaozha", factor);
                        AssetLoader.ReleaseInstance(gameObject);
                        break;
                    default:
                        break;
                }
            }
        }
    }
    /// <summary>
    /// Picks a uniform point in the axis-aligned box spanned by two corners given in either order.
    /// For example, (0,2,0) and (4,0,0) give x in 0–4, y in 0–2 and z of 0.
    /// </summary>
    private Vector3 RandomPos(Vector3 pos1, Vector3 pos2)
    {
        float x1 = Mathf.Min(pos1.x, pos2.x);
        float y1 = Mathf.Min(pos1.y, pos2.y);
        float z1 = Mathf.Min(pos1.z, pos2.z);

        float x2 = Mathf.Max(pos1.x, pos2.x);
        float y2 = Mathf.Max(pos1.y, pos2.y);
        float z2 = Mathf.Max(pos1.z, pos2.z);

        return new Vector3(UnityEngine.Random.Range(x1, x2), UnityEngine.Random.Range(y1, y2), UnityEngine.Random.Range(z1, z2));
    }
}
