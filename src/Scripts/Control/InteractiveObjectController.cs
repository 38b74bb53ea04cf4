/*
 * Spawns timed obstacles and other interactive objects for the current level from local config.
 * InitInteractiveObject copies the level's entries into runtime parameters. During Gaming, Update
 * ticks each parameter; a parameter calls CreateInteractiveObject when a spawn is due and is
 * dropped once its duration is over. Spawned instances are tracked so that Release can free them
 * when the level changes.
 */
using System.Collections.Generic;
using UnityEngine;
using G.Model;
using G.Model.Config;
using System;

[MonoSingletonPath("[controller]/InteractiveObjectController(互动对象控制)")]
public class InteractiveObjectController : Singleton<InteractiveObjectController>
{
    List<InteractiveObjectParam> currentLevelInteractiveObjects;
    List<GameObject> createdObject = new List<GameObject>();   //销毁时使用
    private float heroPosZ;

    /// <summary>
    /// 例 障碍物可破碎等拖尾粒子选用
    /// </summary>
    /// <param name="data"></param>
    public void CreateInteractiveObject(InteractiveObjectParam data)
    {
        F.AssetLoader.InstantiateAsync(data.prefabName, (instance) =>
        {
            var comp = instance.GetComponent<InteractiveObject>();
            if (!comp)
            {
                comp = instance.AddComponent<InteractiveObject>();
            }
            //设置z轴像主角靠近，不用改预设
            data.posStart.z = heroPosZ;
            data.posEnd.z = heroPosZ;
            comp.SetData(data);
            createdObject.Add(instance);

        });
    }

    public void SetHeroPosZ(float z)
    {
        heroPosZ = z;
    }
    List<InteractiveObjectConifg> cfgCache_;
    /// <summary>
    /// Loaded once on first access and kept. A null result means there is no local config, which
    /// leaves the level with no objects.
    /// </summary>
    List<InteractiveObjectConifg> localCfgCache
    {
        get
        {
            if (cfgCache_ == null)
                cfgCache_ = ConfigManager.Instance.GetListConfigByLabel<InteractiveObjectConifg>(ControlConfig.interactiveObjectConfig);
            return cfgCache_;
        }
    }

    public void InitInteractiveObject(int groupId, int levelId)
    {
        // Cleared first, so a level without a matching entry spawns nothing instead of reusing the
        // previous level's list.
        currentLevelInteractiveObjects = null;
        if (localCfgCache != null)  //优先用本地配置
            InitFromLocalConfig(groupId, levelId);
    }

    void InitFromLocalConfig(int groupId, int levelId)
    {
        // The first group with a matching ID, and within it the first level config listing
        // levelId, wins; later matches are ignored.
        for (int i = 0; i < localCfgCache.Count; i++)
        {
            var current = localCfgCache[i];
            if (current.groupID == groupId)
            {
                for (int j = 0; j < current.levelConfigs.Count; j++)
                {
                    var currentLevelConfig = current.levelConfigs[j];
                    if (currentLevelConfig.levelID.Contains(levelId))  //这个关卡有配置
                    {
                        currentLevelInteractiveObjects = CreateCurrentLevelInteractiveParamByCfg(currentLevelConfig.objectItems);
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Copies each config item into a fresh parameter, so runtime timers and z changes never touch
    /// the cached config.
    /// </summary>
    List<InteractiveObjectParam> CreateCurrentLevelInteractiveParamByCfg(List<InteractiveObjectItem> listCfg)
    {
        var result = new List<InteractiveObjectParam>(listCfg.Count);
        for (int i = 0; i < listCfg.Count; i++)
        {
            var inParam = new InteractiveObjectParam();
            var cfg = listCfg[i];
            inParam.objType = cfg.objType;
            inParam.name = cfg.name;
            inParam.startTime = cfg.startTime;
            inParam.interval = cfg.interval;
            inParam.duration = cfg.duration;
            inParam.moveSpeed = cfg.moveSpeed;
            inParam.stayTime = cfg.stayTime;
            inParam.posStart = cfg.posStart;
            inParam.posEnd = cfg.posEnd;
            inParam.startScale = cfg.startScale;
            inParam.endScale = cfg.endScale;
            inParam.prefabName = cfg.prefabName;
            //新增的3个
            inParam.hitSound = cfg.hitSound;
            inParam.hitEffect = cfg.hitEffect;
            inParam.factor = cfg.factor;
            result.Add(inParam);
        }
        return result;
    }

    public void Release()  //切换关卡时清空
    {
        currentLevelInteractiveObjects = null;

        foreach (var item in createdObject)
            F.AssetLoader.ReleaseInstance(item);
        createdObject.Clear();
    }

    public void Update()
    {
        if (currentLevelInteractiveObjects != null && LevelController.gameState == LevelController.GameState.Gaming)
            for (int i = currentLevelInteractiveObjects.Count - 1; i >= 0; i--)
            {
                var current = currentLevelInteractiveObjects[i];
                current.Update(CreateInteractiveObject);
                if (current.isOver)
                    currentLevelInteractiveObjects.RemoveAt(i);
            }
    }
}

/// <summary>
/// 会损坏，拦截英雄的物体在这里处理
/// </summary>
public class InteractiveObjectParam
{
    public ObjectType objType = ObjectType.Objstacle;

    public string name;
    public float startTime;  //处于计数中
    public float interval;  //每种创建的间隔时间
    public float duration;  //持续栓时间

    public float moveSpeed;
    public float stayTime;

    public Vector3 posStart;
    public Vector3 posEnd;
    public float startScale;
    public float endScale;

    public string prefabName;

    //新加的几个
    public string hitEffect = "";
    public string hitSound = "";
    public string factor;

    public float timer;   //计数
    public float totalTimer;  //总计数，如果超过 持续事件duration 就不再生成

    public bool isOver;  // 不再生成

    /// <summary>
    /// A positive startTime is a delay that spawns once as it drops below zero. After that,
    /// totalTimer runs and spawns repeat until it exceeds duration; timer counts up to interval,
    /// the spawn happens on the following frame, and then timer resets.
    /// </summary>
    public void Update(Action<InteractiveObjectParam> actionCreate)
    {
        if (startTime > 0f)
        {
            startTime -= Time.deltaTime;
            // A startTime that starts at 0, or lands exactly on 0, skips this one-off spawn.
            if (startTime < 0f)  //从正数0变到负数，触发
            {
                if (actionCreate != null) actionCreate(this);
            }
        }
        else
        {
            totalTimer += Time.deltaTime;
            // Once isOver is set, the controller removes this parameter, so no more spawns occur.
            if (totalTimer > duration)   //总时间到了，不再产形
                isOver = true;
            if (!isOver)
            {
                // With an interval of 2, timer passes 2 on some frame and the spawn follows on the
                // next frame, so the gaps are about the interval plus one frame.
                if (timer < interval)
                {
                    timer += Time.deltaTime;
                }
                else
                {
                    if (actionCreate != null) actionCreate(this);
                    timer = 0;
                }
            }
        }
    }
}
