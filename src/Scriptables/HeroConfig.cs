/*
 * Defines the per-hero data as a Unity ScriptableObject asset. HeroConfigs wraps an array of
 * serializable HeroConfig entries, and each entry nests one SkillData for the hero's special
 * skill. The values are set in the Inspector and read by other code; nothing here computes or
 * checks them. Sounds, effects, prefabs and icons are stored as asset names in strings, not as
 * asset references.
 */
using System;
using UnityEngine;

/// <summary>
/// The attribute adds this asset type to the Create menu under Config.
/// </summary>
[CreateAssetMenu(fileName = "HeroConfig", menuName = "Config/CreateHeroConfig")]
public class HeroConfigs : ScriptableObject
{
    /// <summary>
    /// Nothing in this type keeps the id fields of these entries unique or sorted.
    /// </summary>
    public HeroConfig[] heroConfigs;
}

[Serializable]
public class HeroConfig
{
    public string name;

    [Tooltip("角色ID")]
    public int id;

    [Tooltip("基础攻击力")]
    public int attack;

    [Tooltip("生命值")]
    public int hpValue;

    [Tooltip("防御值")]
    public int defendValue;

    [Tooltip("当前子弹数量")]
    public int bulletCount;

    [Tooltip("子弹产生时间间隔")]
    public float bulletMakeInterval;

    [Tooltip("当前子弹最大存储数量")]
    public int bulletMaxCount;

    [Tooltip("攻击音效")]
    public string soundAttack;

    [Tooltip("受击音效(头部)")]
    public string soundHeadHited;

    [Tooltip("受击音效(身体)")]
    public string soundBodyHited;

    [Tooltip("受死亡音效")]
    public string soundDie;

    [Tooltip("武器发射亡音效")]
    public string soundShoot;
    [Tooltip("武器预发射亡音效")]
    public string soundPreShoot;

    [Tooltip("技能音效")]
    public string soundSkill;
    [Tooltip("购买需要金币")]
    public int buyCost;

    [Tooltip("英雄最大等级")]
    public int maxLevel;

    [Tooltip("英雄台词")]
    public string voice;

    [Tooltip("特殊技能")]
    public SkillData skillData;

    [Tooltip("英雄左右偏移(英雄选择界面)")]
    public float horiontalOffset;

    [Tooltip("英雄左右偏移（主页）")]
    public float horiontalOffsetMainView;
    [Tooltip("来源途径类型")]
    public GetWayType getWayType;
    [Tooltip("来源途径描述")]
    public string getWayTypeDes;
    /// <summary>
    /// A field initializer like this applies only to entries created after it exists; entries
    /// already serialized keep their stored value.
    /// </summary>
    [Tooltip("武器重量")]
    public float weaponMass = 0.1f;

    [Tooltip("英雄预制")]
    public string heroPrefabName;

    [Tooltip("武器预制名称")]
    public string weaponPrefabName;

    [Tooltip("英雄缩放比例")]
    public float scale = 1f;

    [Tooltip("spin动画SkeletonDataAsset地址")]
    public string skeletonDataAssetAddress = string.Empty;
    
    [Tooltip("普通受击特效")]
    public string bodyHitedEffectName;
    
    [Tooltip("头部受击特效")]
    public string headHitedEffectName;

    [Tooltip("技能cd完成显示的特效名称")]
    public string skillIconEffect = "jinengtishi_huangse";
    [Tooltip("技能cd显示图标名称")]
    public string skillIcon = "skill_icon1";

    /// <summary>
    /// The tooltip describes a bind point and an effect name joined by '|'. This class stores them
    /// as one unsplit string.
    /// </summary>
    [Tooltip("英雄UI界面特效绑点|特效名称")]
    public string bindEffectName = string.Empty;
    [Tooltip("英雄战斗场景特效绑点|特效名称")]
    public string bindEffectNameFight = string.Empty;

    [Tooltip("技能cd圈的颜色")]
    public Color skillCdCircleColor = Color.yellow;
}

/// <summary>
/// SkillData is serialized inline in each HeroConfig, so every hero holds its own copy of these
/// values instead of sharing a skill asset.
/// </summary>
[Serializable]
public class SkillData
{
    [Tooltip("特殊技能名称")]
    public string skillName;

    [Tooltip("技能描述")]
    public string skillDes;

    [Tooltip("技能类型")]
    public SpeSkillType skillType;

    /// <summary>
    /// The default asset names below fill only newly created entries.
    /// </summary>
    [Tooltip("技能特效")]
    public string skillEffectName = "honghaier_skill_yubei";

    [Tooltip("技能使用武器")]
    public string skillWeaponName = "honghaier_skill_dandao01";

    [Tooltip("特殊技能cd时间间隔")]
    public float skillCDInterval;

    [Tooltip("技能持续时间")]
    public float skillDuaration;

    [Tooltip("技能攻击加成")]
    public int attackEnhance;

    [Tooltip("技能防御加成")]
    public int deffendEnhance;

    [Tooltip("技能击中后buff效果")]
    public BuffType adddtionalBuff;

    [Tooltip("技能buff系数")]
    public float skillBuffFactor;

    [Tooltip("技能buff特效")]
    public string skillBuffName = "tudigong_skill_buff";

    [Tooltip("技能buff特效持续时间（如果有）")]
    public float skillBuffDuration = 5;
}
