/*
 * Spawns named effect prefabs asynchronously at a world position. Once an instance loads, it is
 * placed and activated, and it is scheduled for release after stayDuration seconds when that is
 * positive. Only then is it handed to onLoad. With a stayDuration of zero or less, the caller
 * releases it.
 */
using System;
using UnityEngine;
using F;
using DG.Tweening;

/// <summary>
/// 特效管理
/// </summary>
public class EffectController : Singleton<EffectController>
{
    /// <summary>
    /// 特效创建
    /// </summary>
    /// <param name="effectName">特效名</param>
    /// <param name="position">创建位置</param>
    /// <param name="stayDuration">显示时间 后回收 <= 0 则不自动回收</param>
    public void CreateEffect(string effectName, Vector3 position, float stayDuration, Action<GameObject> onLoad = null)
    {
        F.AssetLoader.InstantiateAsync(effectName, (go) =>
        {
            go.transform.position = position;
            go.gameObject.SetActive(true);

            if (stayDuration > 0)
            {
                Scheduler.Instance.AddTimer(delegate
                {
                    F.AssetLoader.ReleaseInstance(go);
                }, stayDuration, false, 0);
            }
            onLoad?.Invoke(go);
        });
    }
}
