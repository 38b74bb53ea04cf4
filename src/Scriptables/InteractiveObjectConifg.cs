/*
 * Describes timed scene objects for one level group. Each InteractiveObjectSingleLevel lists the
 * level ids it applies to and the objects to spawn. Each InteractiveObjectItem carries timing,
 * speed, a spawn start and end position, scaling and collision feedback. The lists start empty
 * rather than null, so a new asset can be iterated without null checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "InteractiveObjectConifg", menuName = "Config/InteractiveObjectConifg")]
public class InteractiveObjectConifg : ScriptableObject
{
    [Tooltip("大关id")] 
    public int groupID;

    public List<InteractiveObjectSingleLevel> levelConfigs = new List<InteractiveObjectSingleLevel>();
}

[Serializable]
public class InteractiveObjectSingleLevel
{
    [Tooltip("小关id")] 
    public List<int> levelID;

    public List<InteractiveObjectItem> objectItems = new List<InteractiveObjectItem>();
}

[Serializable]
public class InteractiveObjectItem
{
    [Tooltip("物体名称")]
    public string name;

    [Tooltip("开始时间")]
    public float startTime;

    [Tooltip("产生间隔")]
    public float interval;

    [Tooltip("持续总时间")]
    public float duration;

    [Tooltip("运动速度")]
    public float moveSpeed;
    [Tooltip("持续存在时间")]
    public float stayTime;

    [Tooltip("产生开始位置")]
    public Vector3 posStart;

    [Tooltip("产生结束位置")]
    public Vector3 posEnd;

    [Tooltip("预制名称")]
    public string prefabName;

    /// <summary>
    /// The value is kept as a string, so any numeric use depends on how the reader parses it.
    /// </summary>
    [Tooltip("通用系数")]
    public string factor;

    [Tooltip("物体类型（None/Objstacle/Prop）")]
    public ObjectType objType = ObjectType.Objstacle;
    [Tooltip("初始缩放大小")]
    public float startScale = 1;
    [Tooltip("结束缩放大小")]
    public float endScale = 1;
    [Tooltip("碰撞音效")]
    public string hitSound = "wuqipengzhuang";

    [Tooltip("预制名称")]
    public string hitEffect = "effect_wuqipengzhuang";
}
