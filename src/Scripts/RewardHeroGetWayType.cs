/// <summary>
/// Ways a reward hero is obtained: receive, continue fighting, sign-in or exchange.
/// </summary>
public enum RewardHeroGetWayType{
    Receive,
    ContinueFight,
    SignIn,
    Exchange
}
