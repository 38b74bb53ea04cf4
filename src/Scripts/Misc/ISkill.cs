/*
 * Skill lifecycle types: a cooldown state enum, numbered enhancement kinds, special-skill kinds,
 * and an interface whose Reg methods take callbacks for cooldown progress, cooldown ready,
 * skilling progress and skill end.
 */
using System;
public enum SkillState{
    CD,
    CD_OK,
    Skilling
}

// 增强属性
public enum EnhanceType
{
    // 武器数量
    WeaponCount = 1,
    // 生命值
    Hp = 2,
    // 攻击力
    Attack = 3,
    // 防御力
    Deffend = 4
}
public enum SpeSkillType{
    None,
    Attack,
    Hide,
    Defend,
    MultiWeapon,
    //眩晕
    Vertigo,
    // 英雄
    ChangeHero,
    //带动画防御
    DefendWithAnimation,
    //直接伤害
    DirectHurt,
    //激光特化
    MultiLaser

}

public interface ISkill{
    void OnEnterSkill();
    void OnSkill(float time,float length);
    void OnExitSkill();
    void OnUpdate();
    void RegOnSkillCd(Action<float,float> onCDAction);
    void RegOnSkillCdOK(Action cdOk);
    void RegOnSkilling(Action<float,float> onSkill);
    void RegOnSkillEnd(Action onSkill);
    void OnDestroy();
}
