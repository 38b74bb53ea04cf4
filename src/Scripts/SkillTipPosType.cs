/*
 * Screen side for placing a skill tip, numbered from one.
 */
using UnityEngine;

public enum SkillTipPosType{
    // 左侧位置坐标
    Left = 1,
    // 右侧位置坐标
    Right = 2,    
}
