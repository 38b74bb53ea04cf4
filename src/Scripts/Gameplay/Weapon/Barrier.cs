/*
 * Drives a falling obstacle that either homes in on a named player or AI object, or drifts
 * sideways and down at speeds derived in SetDamageData, and destroys itself after 3 seconds. When
 * an object carrying Weapon enters its trigger, it loads a hit effect through Addressables, shows
 * it, and destroys both objects. When it touches a collider whose parent has HeroMono, it damages
 * that hero once. Callers set the damage data first and the targets second.
 */
using F;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

/// <summary>
/// 可动态可控的移动障碍物
/// </summary>
public class Barrier : MonoBehaviour
{
    private float g = 9.81f;    //模拟重力加速度
    private float offesetDistance = 2;    //25关的特殊情况偏移
    private float playHeight = 3.4f;    //玩家的起始高度
    private Vector2 safeArea = new Vector2(1.27f, 6);    //攻击攻击范围系数
    private int damageValue;    //操作障碍物对象的伤害值
    private float horizontalSpeed_play;    //玩家障碍物的移动速度
    private float horizontalSpeed_AI;    //AI障碍物的移动速度
    private float horizontalSpeed;    //不论players还是AI
    private float fallSpeed;    //模拟重力和初始的向下速度
    private Vector3 spwanPos;    //射击生成的位置
    private GameObject player;    //侦测的玩家对象
    private GameObject AI;    //侦测的AI玩家对象
    private Transform Target;
    private bool isHitPlay;
    private bool isHitAi;
    private bool isHurtHero;    //已伤害过英雄：一次接触可能同时碰到几个部位的碰撞体
    private List<AsyncOperationHandle> loadHandles = new List<AsyncOperationHandle>(2);

    void Start()
    {
        Destroy(gameObject, 3);    //设置对象销毁
    }
    private void OnTriggerEnter(Collider other)
    {
        Weapon weapon = other.gameObject.GetComponent<Weapon>();
        HeroMono heroMono = null;
        if (other.transform.parent)
        {
            heroMono = other.transform.parent.GetComponent<HeroMono>();
        }

        // 箭矢的障碍物实现
        if (weapon != null)
        {
            MonoSingleton<AssetLoader>.Instance.LoadAssetASyncByAddressable<GameObject>("huoqiushouji", (shoujiEffect, loadHandle) =>
            {
                // this tests false once the barrier is destroyed, which can happen before the load
                // finishes. Handles kept in loadHandles are released in OnDestroy.
                if (this) loadHandles.Add(loadHandle);
                else MonoSingleton<AssetLoader>.Instance.ReleaseLoadedHandle(loadHandle);    //障碍物已销毁，OnDestroy 不会再释放
                // The effect appears at the point on the arrow's collider closest to the arrow's
                // own position and is removed after 1 second.
                Destroy(Instantiate(shoujiEffect, other.ClosestPoint(other.transform.position), Quaternion.identity), 1);
                Destroy(other.gameObject);
                if (gameObject)
                {
                    Destroy(gameObject);
                }
            });
        }
        else if (heroMono != null && !isHurtHero)
        {
            // The flag is set before dealing damage because Destroy is deferred to the end of the
            // frame, so other body-part colliders of the same hero can still enter during this
            // frame.
            isHurtHero = true;
            heroMono.hero.OnHited(Hero.BodyPart.Body_Bottom, damageValue, other);
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// 可动态可控障碍物的参数分析
    /// </summary>
    public void SetDamageData(int damage, float speed, Vector3 spawnPosition, Vector3 pointRight, Vector3 pointLeft, bool isHitPlayer, bool isHitAI)
    {
        damageValue = damage;    //设置伤害值
        fallSpeed = speed;    //向下的速度有随机性（去深度分析）
        spwanPos = spawnPosition;   //标记当前的出生点位置
        isHitPlay = isHitPlayer;    //操作对象障碍物是否会侦测玩家对象
        isHitAi = isHitAI;    //操作对象障碍物是否会侦测AI玩家对象

        #region
        ///************************************************雕像拆分动态控制代码**************************************************** ///
        ///*移动的垂直距离（此处是由相对高度差计算而来，并不是传入传出的绝对高度差，具体的计算公式h=1/2*g*t²）*///
        float playerDirectionHeight = spawnPosition.y - 1.2f - playHeight;    //计算玩家目标的峰值高度
        // Example: spawn (0, 10), pointLeft.x -3, pointRight.x 3. playerDirectionHeight = 10 - 1.2
        // - 3.4 = 5.4, and this one = 10 - 1.2 + 6 = 14.8; divided by g these give 0.550 and
        // 1.509. leftDistance = 3 + 0.635 = 3.635 and rightDistance = -3.635. The spawn lies
        // between the points, so the speeds are ±3.635 / 1.509 ≈ ±2.41.
        float aiDirectionHeight = spawnPosition.y - 1.2f + safeArea.y;     //计算AI玩家目标的峰值高度
        float playerDirectionHeight_SearchTime = playerDirectionHeight / g;    //计算玩家目标障碍物移动所需时间
        float aiDirectionHeight_SearchTime = aiDirectionHeight / g;    //计算AI玩家目标障碍物移动所需时间

        ///*//移动的水平距离（此处是由相对距离差（相对于边界）计算而来，并不是传入传出的绝对高度差，具体的计算公式x = voy.t）*///
        float leftDistance = spawnPosition.x - pointLeft.x + safeArea.x / 2;    //计算玩家目标的边界距离并对其矫正修饰
        float rightDistance = spawnPosition.x - pointRight.x - safeArea.x / 2;   //计算AI玩家目标的边界距离并对其矫正修饰

        ///*//水平速度控制对应值（此处是由水平移动距离与垂直位移时间计算而来，计算公式vox=s/t）*///
        if (spwanPos.x > pointRight.x)   //箭矢射击的位置在最左端
        {
            horizontalSpeed_play = leftDistance / aiDirectionHeight_SearchTime;     //计算当玩家目标位置左偏移给到的相应水平速度
            horizontalSpeed_AI = rightDistance / playerDirectionHeight_SearchTime;    //计算当AI玩家目标位置右偏移给到的相应水平速度
        }
        else if (spwanPos.x <= pointRight.x && spwanPos.x > pointLeft.x)    //箭矢射击的位置在中端
        {
            horizontalSpeed_play = leftDistance / aiDirectionHeight_SearchTime;    //计算当玩家目标位置左偏移给到的相应水平速度
            horizontalSpeed_AI = rightDistance / aiDirectionHeight_SearchTime;    //计算当AI玩家目标位置右偏移给到的相应水平速度
        }
        else    //箭矢射击的位置在最右端
        {
            horizontalSpeed_play = leftDistance / playerDirectionHeight_SearchTime;     //计算当玩家目标位置左偏移给到的相应水平速度
            horizontalSpeed_AI = rightDistance / aiDirectionHeight_SearchTime;    //计算当AI玩家目标位置右偏移给到的相应水平速度
        }
        horizontalSpeed = Random.Range(horizontalSpeed_AI, horizontalSpeed_play);    //水平速度是动态随机不固定的
        #endregion
    }

    /// <summary>
    /// 侦测对象设定
    /// </summary>
    public void SetTargetName(string playeName, string AIName)
    {
        player = GameObject.Find(playeName);    //侦测玩家对象
        AI = GameObject.Find(AIName);       //侦测AI玩家对象
        // Must run after SetDamageData, which sets both flags. The player is chosen when both
        // flags are set, and the chosen name must exist in the scene.
        if (isHitPlay || isHitAi)    //满足某种条件触发动态杀戮障碍物，追击玩家对象
        {
            Target = isHitPlay ? player.transform : AI.transform;
        }
    }

    void Update()
    {
        //杀戮障碍对象为动态可控的对象
        if (Target != null)
        {
            transform.LookAt(Target.transform);    //面向玩家对象
            // Homes at a fixed 5 units per second, re-aimed every frame.
            transform.Translate(transform.forward * Time.deltaTime * 5, Space.World);    //朝着玩家对象飞行    
        }
        else
        {
            //对象障碍物常规运动
            transform.Translate(transform.right * -horizontalSpeed * Time.deltaTime * fallSpeed, Space.World);    //障碍物向左右水平飞行
            // Both moves are constant per-second rates scaled by fallSpeed, so g here gives a
            // fixed downward speed: fallSpeed 1 means 9.81 units per second. A positive
            // horizontalSpeed moves along -right.
            transform.Translate(transform.up * -g * Time.deltaTime * fallSpeed, Space.World);    //障碍物垂直向下移动
        }
    }
    void OnDestroy()
    {
        // Releases every hit-effect handle that was collected while the barrier was alive.
        foreach (var loadHandle in loadHandles)
        {
            MonoSingleton<AssetLoader>.Instance.ReleaseLoadedHandle(loadHandle);
        }
    }
}
