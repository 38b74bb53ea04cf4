/*
 * Lists the sign-in rewards for each day as an array of SignInConfig entries; each entry gives
 * gold, a reward type and a count of lottery chances.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "SignInConfig", menuName = "Config/SignInConfig")]
public class SignInConfigs : ScriptableObject
{
    public SignInConfig[] signInConfigs;
}

[Serializable]
public class SignInConfig
{
    [Tooltip("签到天数")]
    public int Day;

    [Tooltip("奖励金币")]
    public int RewardGold;

    [Tooltip("签到奖励类型")]
    public SignRewardType type;

    [Tooltip("奖励抽奖机会")]
    public int RewadLottery;
}
