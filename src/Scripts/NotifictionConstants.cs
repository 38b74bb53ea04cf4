/*
 * String keys for game notifications such as hero changes, gold updates, sign-in and compensation
 * results, and reward refreshes. Each value equals its constant's name.
 */
using UnityEngine;

public static class NotifictionConstants{
    //    添加英雄通知
    public const string AddHero = "AddHero";

    public const string ChangeHero = "ChangeHero"; //换英雄 

    public const string UpdateGold = "UpdateGold";

    public const string UpgradeHero = "UpgradeHero";
    public const string PrivacyAgreement = "PrivacyAgreement";
    public const string AddDay = "AddDay";
    public const string SignInSuccess = "SignInSuccess"; //签到成功
    public const string CompensateSuccess = "CompensateSuccess"; //补偿成功
    public const string UserRewardUpdate = "UserRewardUpdate"; //用户统一奖励刷新
}
