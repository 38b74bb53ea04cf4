/// <summary>
/// Gold is 0, the value of an unset field.
/// </summary>
public enum SignRewardType{
    Gold,
    Lottery,
    Hero
}
public enum GetSignRewardViewType{
    /// <summary>
    /// 签到领取抽奖券
    /// </summary>
    SignLottery,
    /// <summary>
    /// 英雄碎片
    /// </summary>
    SignShard,
    /// <summary>
    /// 补偿领取我
    /// </summary>
    Compensate,
    /// <summary>
    /// 广告奖励
    /// </summary>
    Vide,
}
public enum GetWayType{
    GoldBuy,
    Level,
    SignIn,
    TreasureHunt,
    None
}
/// <summary>
/// Explicit values start at 1, so 0 is not a defined member.
/// </summary>
public enum TreasureHuntType{
    Gold=1,
    Lottory=2,
    hero=3
}
