/*
 * Holds one sub-level's settings as its own ScriptableObject asset, and AIData is serialized
 * inline for the enemy side. It repeats most LevelConfig fields. It adds a barrier setup (prefab
 * name, spawn interval, fall speed, damage), hit probabilities against the player and the AI, and
 * a star difficulty. AIData groups the enemy hero ids, damage for each hit zone, HP, min/max
 * ranges for attack interval, angle and force, a hit probability, and the fixed hit-count values
 * that its tooltips link to useFixHitFactor.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "SubLevelConfig", menuName = "Config/SubLevelConfig")]
public class SubLevelConfig : ScriptableObject
{
    [Tooltip("关卡索引(大关卡的ID)")]
    public int levelGroupID;

    [Tooltip("关卡索引(小关卡的ID)")]
    public int levelID;

    [Tooltip("关卡进入消耗金币")]
    public int levelPlayCost;

    [Tooltip("关卡通关奖励金币")]
    public int levelReward;

    [Tooltip("首次通关奖励金币")]
    public int levelRewardFirstPass;

    [Tooltip("玩家可以重生的次数")]
    public int playerRebornCount;

    [Tooltip("关卡胜利需要杀死对方次数")]
    public int win4KillCount;

    [Tooltip("首次通过关卡时奖励的英雄")]
    public int rewardHeroID;

    [Tooltip("首次通过关卡失败时奖励的英雄")]
    public int rewardHeroIDNotPass;

    [Tooltip("玩家重生是否随机位置（玩家）")]
    public bool isRandomRebornPos;

    [Tooltip("运动曲线（玩家）")]
    public AnimationCurve playerMoveCurve;

    [Tooltip("运动曲线（机器人）")]
    public AnimationCurve aiMoveCurve;

    [Tooltip("关卡障碍物预制名称，空为没有")]
    public string barrierName;

    [Tooltip("击中玩家概率（0-1）")]
    public float hitWithPlayer;

    [Tooltip("击中AI概率（0-1）")]
    public float hitWithAI;

    [Tooltip("当前关卡ai攻击数据")]
    public AIData aiData;

    [Tooltip("当前关卡持续时间")]
    public float levelTime = 500;
    [Tooltip("障碍物生成时间间隔")]
    public float barrierTime = 5;

    [Tooltip("下落的速度")]
    public float barrierSpeed = 0.5f;

    [Tooltip("伤害值")]
    public int barrierDamage = 50;

    [Tooltip("星级难度")] 
    public int starMode = 1;
}

[Serializable]
public class AIData
{
    [Tooltip("索引对应关卡,导表工具使用")]
    public string keyIndex;

    [Tooltip("要上场的AI英雄ID")]
    public int[] AI_HeroID;

    [Tooltip("击中头部伤害")]
    public int attackHead;

    [Tooltip("击中上身伤害")]
    public int attackBodyTop;

    [Tooltip("击中下身伤害")]
    public int attackBodyBottom;

    [Tooltip("AI血量")]
    public int hp;

    /// <summary>
    /// Nothing in this class checks that each Min value is not above its matching Max.
    /// </summary>
    [Tooltip("攻击间隔最小等待时间")]
    public float intervalMin;

    [Tooltip("攻击最大间隔时间")]
    public float intervalMax;

    [Tooltip("攻击最小角度")]
    public float angleMin;

    [Tooltip("攻击最大角度")]
    public float angleMax;

    [Tooltip("武器发射的最小力度")]
    public float forceMin;

    [Tooltip("武器发射的最大力度")]
    public float forceMax;

    [Tooltip("使用固定击中次数算法")]
    public bool useFixHitFactor;

    [Tooltip("敌方角色配置的显示等级")]
    public int aiHeroLevel;

    /// <summary>
    /// Range(0,1) limits only the Inspector slider; values assigned from code are not clamped.
    /// </summary>
    [Tooltip("命中概率(0~1)"),Range(0,1)]
    public float hitFactor = 0.33f;
    [Tooltip("武器击中弹道阈控制")]
    public float hitThresholdRange = 0.126f;
    [Tooltip("武器未击中弹道阈控制")]
    public float unHitThresholdRange = 0.126f;

    /// <summary>
    /// Nothing here keeps hitCount at or below hitTotal.
    /// </summary>
    [Tooltip("击中次数")]
    public int hitCount = 5;

    [Tooltip("总的发射次数")]
    public int hitTotal = 10;
}
