/// <summary>
/// Values follow declaration order from 0. Inserting or reordering members shifts every later
/// value, including any that are stored or sent as numbers.
/// </summary>
public enum PanelDef{
    /// <summary>
    /// 主界面
    /// </summary>
    MainView,

    /// <summary>
    /// 英雄选择界面
    /// </summary>
    HeroSelectView,

    /// <summary>
    /// 英雄解锁
    /// </summary>
    GetNewHeroView,

    /// <summary>
    /// 关卡选择界面
    /// </summary>
    LevelSelectView,

    /// <summary>
    /// 战斗界面
    /// </summary>
    FightingView,
        
    /// <summary>
    /// 设置界面
    /// </summary>
    OptionView,
        
    /// <summary>
    /// 加载界面
    /// </summary>
    LoadingView,
        
    /// <summary>
    /// 升级界面
    /// </summary>
    LevelUpView,
        
    /// <summary>
    /// 用户获得奖励界面
    /// </summary>
    UserRewardView,
        
    /// <summary>
    /// 升级界面
    /// </summary>
    UpgradeUnsuccessfulView,
        
    /// <summary>
    /// 伤害数字漂浮
    /// </summary>
    FloatHurtNumView,
    /// <summary>
    /// 隐私协议界面
    /// </summary>
    PrivacyAgreementView,
    /// <summary>
    /// 七天签到界面
    /// </summary>
    SevenDaySignInView,
    /// <summary>
    /// 抽奖次数
    /// </summary>
    LotteryChance,   
    /// <summary>
    /// 联网提示
    /// </summary>
    Panel_toast_tip,

    /// <summary>
    /// 获得签到奖励界面
    /// </summary>
    GetSignRewardView,

    /// <summary>
    /// 夺宝
    /// </summary>
    TreasureHuntView,

    /// <summary>
    /// 领取夺宝奖励界面
    /// </summary>
    GetTreasureHuntView,
    
    /// <summary>
    /// 领取金币界面
    /// </summary>
    GetGoldView,
    
    /// <summary>
    /// 技能选择界面
    /// </summary>
    SkillSelectView,
    
    /// <summary>
    /// 复活界面
    /// </summary>
    ResumeView,
    
    /// <summary>
    /// 暂停界面
    /// </summary>
    PauseView
}
