/*
 * Static formulas for hero stats by level, plus random selection of a hit reaction's force and
 * angle from two configs that are loaded lazily from ConfigManager on first use.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using G.Model.Config;


public class HeroAtributeHelper
{
    static HitConfig hitCfg_;
    static HitConfig unhitCfg_;
    public static int GetHPByLevel(int baseHp, int level)
    {
        // HP rises by 18 every two levels from level 3. For example, with base 100, level 3 gives
        // 100+1*18=118, level 4 gives 100+(2-1)*18=118, and level 5 gives 136.
        if (level > 2)
        {
            if (level % 2 == 1)
            {
                return baseHp + (level / 2) * 18;
            }
            return baseHp + (level / 2 - 1) * 18;
        }
        return baseHp;
    }

    public static int GetAttackByLevel(int baseAttack, int level)
    {
        // Attack gains 16 per two levels: levels 2 and 3 both add 16, and level 4 adds 32.
        if (level > 1)
        {
            return baseAttack + (level / 2) * 16;
        }
        else
        {
            return baseAttack;
        }
    }
    public static int GetDeffendByLevel(int level)
    {
        // Level 1 gives 0 and each further level adds 2; levels below 1 give negative values.
        return (level - 1) * 2;
    }

    static HitConfig hitCfg
    {
        get
        {
            // Cached after the first non-null load; a null result is fetched again on the next
            // access.
            if (hitCfg_ == null)
            {
                hitCfg_ = Singleton<ConfigManager>.Instance.GetConfig<HitConfig>(ControlConfig.hitConfigName);
            }
            return hitCfg_;
        }
    }
    static HitConfig unhitCfg
    {
        get
        {
            if (unhitCfg_ == null)
            {
                unhitCfg_ = Singleton<ConfigManager>.Instance.GetConfig<HitConfig>(ControlConfig.unhitConfigName);
            }
            return unhitCfg_;
        }
    }

    public static bool GetHitedForceAndAngle(float heihtOffset, out float force, out float angle, float thredshold)
    {
        return GetHitRandomData(HeroAtributeHelper.hitCfg, heihtOffset, out force, out angle, thredshold);
    }

    public static bool GetUnHitedForceAndAngle(float heihtOffset, out float force, out float angle, float thredshold)
    {
        return GetHitRandomData(HeroAtributeHelper.unhitCfg, heihtOffset, out force, out angle, thredshold);
    }
    private static bool GetHitRandomData(HitConfig cfg, float heihtOffset, out float force, out float angle, float thredshold)
    {
        force = 0;
        angle = 0;
        if (cfg != null && cfg.hitItems != null && cfg.hitItems.Length > 0)
        {
            int count = cfg.hitItems.Length;
            var tempDatas = new List<HitItem>(cfg.hitItems.Length);
            for (int i = 0; i < count; ++i)
            {
                HitItem item = cfg.hitItems[i];
                // Keeps entries whose heightOffset lies strictly within thredshold of the
                // requested offset, then picks one uniformly. For example, offset 1.0 with
                // threshold 0.3 matches 0.8 and 1.2 but not 1.5.
                if (Math.Abs(item.heightOffset - heihtOffset) < thredshold)
                {
                    tempDatas.Add(item);
                }
            }

            if (tempDatas.Count > 0)
            {
                int idx = UnityEngine.Random.Range(0, tempDatas.Count);
                HitItem item = tempDatas[idx];
                force = item.force;
                angle = item.angle;
                return true;
            }
        }
        // Returns false with force and angle zero when the config is missing or empty, or when
        // nothing matches.
        return false;
    }
}
