using System;

/// <summary>
/// None is 0, the value an unset field holds.
/// </summary>
public enum BuffType{
    None,
    /// <summary>
    /// 眩晕
    /// </summary>
    Vertigo,
    /// <summary>
    /// 效果     
    /// </summary>
    Effect,
    /// <summary>
    /// 直接伤害
    /// </summary>
    DirectHurt,

    /// <summary>
    /// 无敌
    /// </summary>
    Invincible,
    /// <summary>
    /// 恢复hp
    /// </summary>
    ResumeHP
}

/// <summary>
/// Buff driven from outside through Enter, Update and Exit. IsEnd reports when it has finished.
/// </summary>
public interface IBuff{
    bool IsNeedControllAnimation();
    void Update();
    void SetText(String str);
    void Enter();
    void Exit();
    bool IsEnd();
    float BuffTimer{get;set;}
    float buffFactor{get;set;}
}
