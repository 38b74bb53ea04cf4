/*
 * Defines per-level settings as an array inside one ScriptableObject. Each entry is keyed by a
 * group id and a level id and holds the entry cost, rewards, reborn count, kill target, reward
 * heroes, music, movement curves and AI attack data. Nothing here keeps the id pairs unique.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "LevelConfig", menuName = "Config/CreateLevelConfig")]
public class LevelConfigs : ScriptableObject
{
    public LevelConfig[] levelConfigs;
}

[Serializable]
public class LevelConfig
{
    [Tooltip("关卡名称")]
    public string name;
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

    [Tooltip("当前关卡背景音乐")]
    public string levelBGMusic;

    [Tooltip("玩家重生是否随机位置（玩家）")]
    public bool isRandomRebornPos;

    [Tooltip("运动曲线（玩家）")]
    public AnimationCurve playerMoveCurve;

    [Tooltip("运动曲线（机器人）")]
    public AnimationCurve aiMoveCurve;

    [Tooltip("当前关卡ai攻击数据")] 
    public AIData aiData;

    [Tooltip("关卡是否开放")] 
    public bool isGroupOpen = true;

    /// <summary>
    /// The 500 default fills only newly created entries.
    /// </summary>
    [Tooltip("当前关卡持续时间")]
    public float levelTime = 500;
}
