/*
 * Holds one level group as its own asset: names, image names for the selection screen, a scene
 * prefab, music, the group's sub-levels and UI text colors. subLevel holds references to separate
 * SubLevelConfig assets instead of inline data, so each sub-level is edited in its own asset file.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "LevelGroupConfig", menuName = "Config/LevelGroupConfig")]
public class LevelGroupConfig : ScriptableObject
{
    [Tooltip("大关卡名称")]
    public string groupName;

    [Tooltip("大关卡ID")]
    public int levelGroupID;

    [Tooltip("当前关卡在选择关卡界面显示的图片（大关卡标题）")]
    public string bgSelectLevelTitleIconName;

    [Tooltip("当前关卡在选择关卡界面显示的图片（大关卡）")]
    public string bgSelectGroupLevelIconName;

    [Tooltip("当前关卡在选择关卡界面显示的图片（小关卡）")]
    public string bgSelectLevelSubIconName;

    [Tooltip("当前关卡显示的场景物体")]
    public string scenePrefabName;

    [Tooltip("当前关卡背景音乐")]
    public string levelBGMusic;

    [Tooltip("当前大关卡中小关卡配置")]
    public SubLevelConfig[] subLevel;
    [Tooltip("是否开启")]
    public bool isGroupOpen = true;

    [Tooltip("大关卡战斗英雄文本颜色设置")]
    public Color heroNameColor = new Color(0.333f, 0.164f, 0.015f, 1);
    
    [Tooltip("大关卡战斗计时文本颜色设置")]
    public Color fightInfoColor = new Color(1, 0.91f, 0.77f, 1);
    
    [Tooltip("大关卡战斗玩家文本颜色设置")]
    public Color heroLevelColor = new Color(1, 0.88f, 0.44f, 1);
}
