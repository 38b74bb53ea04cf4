/*
 * Runs one side of a duel as a plain object that an outside caller drives through Update. The
 * constructor sets stats from the player's level or from the sub-level's AI data, then starts
 * loading the weapon and hero prefabs. Only when the spine skeleton is ready does it apply any
 * pause and render settings stored meanwhile, create the skill and report its first info. Until
 * then Update does nothing. After that it moves the hero along its curve, ticks buffs and the
 * skill, counts down rebirth while dead, refills bullets and fires for the AI. Hits, deaths, kills
 * and game over go out through the callbacks set by the Set...Event methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using Spine.Unity;
using F;
using G.Model;
using G.UI;

/// <summary>
/// 对战中的一方（玩家或AI）：生成spine角色，沿运动曲线移动，子弹（武器）的恢复与发射，
/// 按部位受击、血量与生命数，buff 与特殊技能，并通过事件把分数、血量、结束状态报给 LevelController。
/// </summary>
public class Hero
{
    public enum HeroType { Player, AI }      // ToString() 会和角色根节点的名字比较，不可改名
    /// <summary>
    /// GetHeroAttackValue uses these values as indexes into partAttackFactor, so the order Head,
    /// Body_Top, Body_Bottom must match that array.
    /// </summary>
    public enum BodyPart { Head, Body_Top, Body_Bottom }

    const float RebornDelay = 2f;            // 死亡后到重生的时间
    const float ShootImpulse = 2f;           // 力度1时的冲量，出手速度 = 冲量 * 力度 / 武器重量
    const float MultiShootSpread = 8f;       // 多重射击相邻两发的角度差
    /// <summary>
    /// For a player whose enhanced attack is 100, the results after flooring are 150 for the head,
    /// 100 for the upper body and 80 for the lower body.
    /// </summary>
    static readonly float[] partAttackFactor = { 1.5f, 1f, 0.8f };   // 玩家按部位的伤害系数：头，上身，下身

    /// <summary>
    /// Public so other code can read it. UpdateAI skips firing at an enemy whose flag is set.
    /// </summary>
    public bool isDead;
    public SkeletonAnimation spineAnimation;

    HeroConfig cfg;
    HeroType heroType;
    Vector3 bornPos;
    AIData aiData;                           // 只有AI有：攻击、血量、出手参数
    float facing;                            // 1 朝右（玩家），-1 朝左（AI）

    GameObject heroObj;
    HeroMono heroMono;
    Collider[] bodyColliders;
    GameObject bindEffectObj;
    string bindBoneName;
    /// <summary>
    /// Set once by Relsease and never cleared. Load callbacks that finish later check it and free
    /// what they loaded instead of using it.
    /// </summary>
    bool isReleased;
    /// <summary>
    /// isPause and renderQueue are stored even before the skeleton exists. The skeleton-ready
    /// callback applies them then.
    /// </summary>
    bool isPause;
    int renderQueue;
    /// <summary>
    /// Loaded prefabs are cached by address, so weapons are not reloaded on every shot. Their
    /// handles collect in loadHandles, and Relsease frees them all at once.
    /// </summary>
    readonly Dictionary<string, GameObject> prefabCache = new Dictionary<string, GameObject>();
    readonly List<AsyncOperationHandle> loadHandles = new List<AsyncOperationHandle>();

    // 属性
    int baseAttack, baseMaxHp, baseDeffend;
    int hp, lives, kills;
    float rebornTimer;
    int attackEnhance, attackEnhancePause;   // 百分比（选技能 / 暂停界面）
    int hpEnhance, hpEnhancePause;           // 百分比
    int deffendSelect, deffendPause;         // 选技能 / 暂停界面得到的防御（绝对值）
    int deffendSkill;                        // 技能期间的防御，技能结束时由技能清零

    // 子弹
    int bulletCount, bulletMaxBase, weaponCountEnhance, weaponCountEnhancePause;
    float bulletFillTimer;
    bool isBulletCdShown;

    // 运动曲线
    AnimationCurve moveCurve;
    Transform moveNode;
    Vector3 nodeStartLocalPos, offsetToNode;
    float moveTime;
    bool isRebornRandomPos;

    // AI 出手
    float hitFactor, aiAttackTimer;
    /// <summary>
    /// These count the shots and hits left in the current fixed-hit window that UpdateAI uses.
    /// </summary>
    int fixShotsLeft, fixHitsLeft;

    // 技能与buff
    SkillBase skill;
    bool isInSkillCall;                      // 正在执行技能的进入/更新/销毁，用来区分技能防御与选技能防御
    readonly List<IBuff> buffs = new List<IBuff>();
    /// <summary>
    /// Attack only peeks at the front of this queue; DequeWeaponDescriber removes it. While it is
    /// empty, shots use the config weapon, one at a time.
    /// </summary>
    readonly Queue<WeaponDescriber> weaponDescribers = new Queue<WeaponDescriber>();

    // 事件
    Action<int, HeroType> refreshScore;
    Action<int, int, int, HeroType> refreshInfo;
    Action<LevelController.GameOverState> gameOver;
    Action<float, float> onSkillCd, onSkilling;
    Action onSkillCdOk;

    public Hero(HeroConfig cfg, HeroType type, Vector3 bornPos, int level)
    {
        this.cfg = cfg;
        this.bornPos = bornPos;
        heroType = type;
        // facing also sets the sign of the x scale and of the launch velocity's x.
        facing = type == HeroType.Player ? 1 : -1;

        SubLevelConfig sub = LevelController.Instance.GetCurrentLevelConfig();
        if (type == HeroType.Player)
        {
            baseAttack = HeroAtributeHelper.GetAttackByLevel(cfg.attack, level);
            baseMaxHp = HeroAtributeHelper.GetHPByLevel(cfg.hpValue, level);
            baseDeffend = cfg.defendValue + HeroAtributeHelper.GetDeffendByLevel(level);
            // A player's lives come from the sub-level's reborn count. Attack and HP scale with
            // the hero's level.
            lives = sub.playerRebornCount;
        }
        else
        {
            aiData = sub.aiData;
            // For the AI this base value only feeds GetBaseAttackValue. Its real per-part damage
            // is read from aiData in GetHeroAttackValue. Its lives equal win4KillCount.
            baseAttack = aiData.attackBodyTop;
            baseMaxHp = aiData.hp;
            baseDeffend = cfg.defendValue;
            lives = sub.win4KillCount;
            hitFactor = aiData.hitFactor;
            // The first AI shot waits a random interval, just like every later shot.
            aiAttackTimer = UnityEngine.Random.Range(aiData.intervalMin, aiData.intervalMax);
        }
        hp = baseMaxHp;
        bulletCount = cfg.bulletCount;
        bulletMaxBase = Mathf.Max(cfg.bulletMaxCount, cfg.bulletCount);

        LoadPrefab(cfg.weaponPrefabName, null);    // 预加载武器，第一次出手不用等
        // Building the hero continues in OnHeroPrefabLoad once the prefab arrives.
        LoadPrefab(cfg.heroPrefabName, OnHeroPrefabLoad);
    }

    #region 生成与释放

    void OnHeroPrefabLoad(GameObject prefab)
    {
        heroObj = UnityEngine.Object.Instantiate(prefab, bornPos, Quaternion.identity);
        heroObj.name = "Hero" + cfg.id + "_" + heroType;     // 结尾必须是 Player / AI：Weapon、Barrier 靠名字认目标
        // A facing of -1 mirrors the AI so it looks left.
        heroObj.transform.localScale = new Vector3(facing * cfg.scale, cfg.scale, cfg.scale);
        heroMono = heroObj.GetComponent<HeroMono>();
        if (!heroMono) heroMono = heroObj.AddComponent<HeroMono>();
        heroMono.hero = this;
        // The body colliders are collected once here. ReSetColliderSize later turns them on and
        // off.
        bodyColliders = heroObj.GetComponentsInChildren<Collider>();
        LevelController.Instance.SavePlayerName(heroObj.name);
        SetSkeleton(cfg.skeletonDataAssetAddress, sa =>
        {
            spineAnimation = sa;
            // Pause and render order may have been set while the skeleton was loading. Their
            // stored values are applied now.
            SetHeroPauseState(isPause);
            SetHeroRenderQueue(renderQueue);
            PlayIdle();
            // The skill and the first info report wait for the skeleton, so anything they do can
            // use spineAnimation.
            skill = CreateSkill(cfg.skillData);
            BindFightEffect();
            NotifyInfo();
            LevelController.Instance.NotifyBulletCountChange(bulletCount, heroType);
        });
    }

    /// <summary>换spine数据（地址为空则用预制里自带的），完成后回调</summary>
    void SetSkeleton(string address, Action<SkeletonAnimation> onReady)
    {
        SkeletonAnimation sa = heroObj.GetComponent<SkeletonAnimation>();
        // With an empty address the prefab's own skeleton is used and onReady runs at once,
        // synchronously.
        if (string.IsNullOrEmpty(address))
        {
            onReady(sa);
            return;
        }
        AssetLoader.LoadAddressableAsync<SkeletonDataAsset>(address, handle =>
        {
            // If the hero was released during the load, the handle is freed and onReady never
            // runs.
            if (isReleased)
            {
                AssetLoader.ReleaseHandle(handle);
                return;
            }
            loadHandles.Add(handle);
            sa.skeletonDataAsset = handle.Result;
            sa.Initialize(true);
            onReady(sa);
        });
    }

    void LoadPrefab(string address, Action<GameObject> onLoad)
    {
        if (string.IsNullOrEmpty(address)) return;
        // A cached prefab calls back synchronously, so after the first load of a weapon, later
        // shots spawn immediately.
        if (prefabCache.TryGetValue(address, out GameObject cached))
        {
            onLoad?.Invoke(cached);
            return;
        }
        AssetLoader.Instance.LoadAssetASyncByAddressable<GameObject>(address, (prefab, handle) =>
        {
            if (isReleased)
            {
                AssetLoader.ReleaseHandle(handle);
                return;
            }
            loadHandles.Add(handle);
            prefabCache[address] = prefab;
            onLoad?.Invoke(prefab);
        });
    }

    /// <summary>战斗场景里跟随骨骼的特效，格式为 骨骼名|特效名</summary>
    void BindFightEffect()
    {
        // A value such as "bone_a|fx_b" gives bone "bone_a" and effect "fx_b". An empty value, or
        // any other number of parts, binds nothing.
        string[] parts = string.IsNullOrEmpty(cfg.bindEffectNameFight) ? new string[0] : cfg.bindEffectNameFight.Split('|');
        if (parts.Length != 2) return;
        bindBoneName = parts[0];
        AssetLoader.InstantiateAsync(parts[1], go =>
        {
            // An effect that arrives after release is freed at once instead of being kept.
            if (isReleased) AssetLoader.ReleaseInstance(go);
            else bindEffectObj = go;
        });
    }

    public void Relsease()
    {
        // isReleased is set first, so any load that completes later frees itself.
        isReleased = true;
        // The skill's OnDestroy runs with isInSkillCall set. Any defence it resets goes to
        // deffendSkill and leaves the value chosen on the select screen alone.
        isInSkillCall = true;
        skill?.OnDestroy();
        isInSkillCall = false;
        foreach (IBuff buff in buffs)
        {
            buff.Exit();
        }
        buffs.Clear();
        if (bindEffectObj) AssetLoader.ReleaseInstance(bindEffectObj);
        if (heroObj) UnityEngine.Object.Destroy(heroObj);
        AssetLoader.ReleaseLoadedHandle(loadHandles);
        prefabCache.Clear();
        spineAnimation = null;
        heroObj = null;
    }

    #endregion

    #region 每帧更新

    public void Update()
    {
        if (isPause || !spineAnimation) return;

        UpdateMove();
        // The loop runs backwards so RemoveAt doesn't skip the next buff. A buff is removed after
        // the Update in which it reports that it ended.
        for (int i = buffs.Count - 1; i >= 0; i--)
        {
            buffs[i].Update();
            if (buffs[i].IsEnd()) buffs.RemoveAt(i);
        }
        isInSkillCall = true;
        skill?.OnUpdate();
        isInSkillCall = false;
        if (bindEffectObj)
        {
            // Each frame the bound effect is moved to the bone's current world position, so it
            // follows the animation.
            bindEffectObj.transform.position = spineAnimation.skeleton.FindBone(bindBoneName).GetWorldPosition(spineAnimation.transform);
        }

        // While dead, movement, buffs and the skill still tick, but bullets don't refill and the
        // AI doesn't fire. Rebirth happens once the timer passes zero, and only if a life remains.
        // With no lives left the hero stays dead.
        if (isDead)
        {
            rebornTimer -= Time.deltaTime;
            if (lives > 0 && rebornTimer < 0) Reborn();
            return;
        }
        UpdateBullet();
        if (heroType == HeroType.AI) UpdateAI();
    }

    /// <summary>曲线值是节点（left_point / right_point）相对初始位置的高度，角色跟着节点走</summary>
    void UpdateMove()
    {
        if (!moveNode) return;
        if (moveCurve != null && moveCurve.length > 0)
        {
            moveTime += Time.deltaTime;
            // The curve loops at its last key's time. With a last key at 4 s, a moveTime of 9 is
            // evaluated at 1. A curve whose last key is at time 0 stays at its value at 0.
            float length = moveCurve[moveCurve.length - 1].time;
            float y = moveCurve.Evaluate(length > 0 ? moveTime % length : 0);
            if (DebugTool.isUseDebugAiDataS)
            {
                y = heroType == HeroType.Player ? DebugTool.posPlayerY : DebugTool.posAiY;
            }
            // 移动的是场景节点本身，LevelController.TryGetPlayerAIHeightOffset 才能拿到实时高度差
            moveNode.localPosition = nodeStartLocalPos + Vector3.up * y;
        }
        // The hero keeps the offset from the node captured in SetMovementCurve. It follows the
        // node even when there is no curve.
        heroObj.transform.position = moveNode.position + offsetToNode;
    }

    /// <summary>每 bulletMakeInterval 秒补一发，直到上限；打空时把剩余冷却报给界面</summary>
    void UpdateBullet()
    {
        if (bulletCount >= GetMaxBulletCount())
        {
            // While full the timer stays at zero, so after a shot the next refill takes a whole
            // interval.
            bulletFillTimer = 0;
            return;
        }
        bulletFillTimer += Time.deltaTime;
        // One bullet is added per interval. With an interval of 2 s, an empty hero gets a bullet 2
        // s after the timer starts, then another 2 s later.
        if (bulletFillTimer >= cfg.bulletMakeInterval)
        {
            bulletFillTimer = 0;
            SetBulletCount(bulletCount + 1);
        }
        else if (bulletCount == 0)
        {
            // Only while empty is the remaining cooldown reported, every frame, as a fraction and
            // in seconds. At 0.5 s into a 2 s interval it reports 0.75 and 1.5.
            float left = cfg.bulletMakeInterval - bulletFillTimer;
            isBulletCdShown = true;
            LevelController.Instance.NotifyBulletFillState(left / cfg.bulletMakeInterval, left, heroType);
        }
    }

    void SetBulletCount(int count)
    {
        // The count never drops below zero. If the cooldown display was shown, it is cleared as
        // soon as a bullet is available again.
        bulletCount = Mathf.Max(0, count);
        LevelController.Instance.NotifyBulletCountChange(bulletCount, heroType);
        if (isBulletCdShown && bulletCount > 0)
        {
            isBulletCdShown = false;
            LevelController.Instance.NotifyBulletFillState(0, 0, heroType);
        }
    }

    int GetMaxBulletCount()
    {
        return bulletMaxBase + weaponCountEnhance + weaponCountEnhancePause;
    }

    /// <summary>AI：每 intervalMin~intervalMax 秒出手一次，按命中率从击中/未击中表里取角度和力度</summary>
    void UpdateAI()
    {
        aiAttackTimer -= Time.deltaTime;
        if (aiAttackTimer > 0) return;
        // The timer restarts even when no shot follows, so a skipped turn waits a full new
        // interval.
        aiAttackTimer = UnityEngine.Random.Range(aiData.intervalMin, aiData.intervalMax);
        Hero enemy = HeroController.Instance.GetEnemyHero(heroType);
        if (enemy == null || enemy.isDead || !CanShoot()) return;

        bool isHit;
        if (aiData.useFixHitFactor && aiData.hitTotal > 0)
        {
            // 每 hitTotal 次出手里正好命中 hitCount 次
            if (fixShotsLeft <= 0)
            {
                fixShotsLeft = aiData.hitTotal;
                fixHitsLeft = aiData.hitCount;
            }
            // The draw is taken from what is left in the window, so the window has exactly
            // hitCount hits. With hitTotal 5 and hitCount 2, the first shot hits with chance 2/5.
            // Once fixHitsLeft is 0 nothing hits, and when fixHitsLeft equals fixShotsLeft every
            // shot hits.
            isHit = UnityEngine.Random.Range(0, fixShotsLeft) < fixHitsLeft;
            fixShotsLeft--;
            if (isHit) fixHitsLeft--;
        }
        else
        {
            isHit = UnityEngine.Random.value < hitFactor;
        }

        // The angle and force come from the helper's hit or miss lookup for the current height
        // difference. If the lookup finds nothing, they are drawn at random within aiData's angle
        // and force ranges.
        float heightOffset = LevelController.Instance.TryGetPlayerAIHeightOffset();
        float force, angle;
        bool found = isHit
            ? HeroAtributeHelper.GetHitedForceAndAngle(heightOffset, out force, out angle, aiData.hitThresholdRange)
            : HeroAtributeHelper.GetUnHitedForceAndAngle(heightOffset, out force, out angle, aiData.unHitThresholdRange);
        if (!found)
        {
            angle = UnityEngine.Random.Range(aiData.angleMin, aiData.angleMax);
            force = UnityEngine.Random.Range(aiData.forceMin, aiData.forceMax);
        }
        if (DebugTool.isUseDebugAiDataS)
        {
            angle = DebugTool.angleS;
            force = DebugTool.forceS;
        }
        Attack(angle, force);
    }

    #endregion

    #region 射击

    bool CanShoot()
    {
        return spineAnimation && !isDead && !isPause && bulletCount > 0 && !IsAnimationLocked();
    }

    public void OnPreShootStart()
    {
        if (CanShoot()) AudioManager.Instance.playSound(cfg.soundPreShoot);
    }

    /// <summary>拖动瞄准中：保持蓄力动作</summary>
    public void SetPreShootState(float angle, float force)
    {
        if (CanShoot()) PlayAnimation("attack_ready", true, false, 0.1f, 0);
    }

    /// <summary>出手：angle 为朝向敌方的仰角（度），force 为力度（玩家 0~1）</summary>
    public void Attack(float angle, float force)
    {
        // A player's shot is dropped while the pointer is over UI.
        if (!CanShoot() || heroType == HeroType.Player && DebugTool.isMouseOnUI) return;

        // The bullet is spent before the weapon prefab is loaded. The attack animation then queues
        // idle to follow it.
        SetBulletCount(bulletCount - 1);
        if (heroType == HeroType.Player && GuideMgr.Instance)
        {
            GuideMgr.Instance.CompleteFightGuideStep();
        }
        PlayAnimation("attack", false, true, 0.05f, 0);
        spineAnimation.state.AddAnimation(0, "idle", true, 0);
        AudioManager.Instance.playSound(cfg.soundAttack);
        AudioManager.Instance.playSound(cfg.soundShoot);

        // 技能期间用队列里的武器
        WeaponDescriber desc = weaponDescribers.Count > 0 ? weaponDescribers.Peek() : null;
        string weaponName = desc != null && !string.IsNullOrEmpty(desc.weaponName) ? desc.weaponName : cfg.weaponPrefabName;
        // With a describer, its weapon name is used when it has one, and its shot count is used,
        // at least 1. Without one, the config weapon is fired once.
        int count = desc != null ? Mathf.Max(1, desc.shootCount) : 1;
        // The launch point is read from the weapon_point bone now, so a shot whose prefab loads
        // later still starts where the attack began.
        Vector3 pos = spineAnimation.skeleton.FindBone("weapon_point").GetWorldPosition(spineAnimation.transform);
        LoadPrefab(weaponName, prefab =>
        {
            for (int i = 0; i < count; i++)
            {
                // The shots fan out around the aim angle. For count 3 at 30 degrees they go at 22,
                // 30 and 38. For count 2 they go at 26 and 34.
                ShootWeapon(prefab, pos, angle + (i - (count - 1) * 0.5f) * MultiShootSpread, force, desc);
            }
        });
    }

    void ShootWeapon(GameObject prefab, Vector3 pos, float angle, float force, WeaponDescriber desc)
    {
        GameObject go = UnityEngine.Object.Instantiate(prefab, pos, Quaternion.identity);
        Weapon weapon = go.GetComponent<Weapon>();
        // The weapon is told which side to hit and which hero fired it.
        weapon.attackTargetType = GetEnemyType();
        weapon.fromTarget = this;
        int enhance = desc != null ? desc.enhance : 0;
        // Each body part's attack gets the describer's flat bonus added.
        weapon.SetAttackValue(GetHeroAttackValue(BodyPart.Head) + enhance,
            GetHeroAttackValue(BodyPart.Body_Top) + enhance,
            GetHeroAttackValue(BodyPart.Body_Bottom) + enhance);
        if (desc != null && desc.additionalBuffEffectType != BuffType.None)
        {
            weapon.buffType = desc.additionalBuffEffectType;
            weapon.buffTime = desc.additionalBuffDuration;
            weapon.additionalBuffEffectName = desc.additionalBuffEffectName;
        }

        float rad = angle * Mathf.Deg2Rad;
        Rigidbody rig = go.GetComponent<Rigidbody>();
        rig.mass = cfg.weaponMass;
        // The launch speed is force times 2 divided by mass. Force 0.5 with mass 0.25 gives 4. The
        // divisor is at least 0.01. The x direction follows facing, so the AI fires leftward.
        rig.velocity = new Vector3(Mathf.Cos(rad) * facing, Mathf.Sin(rad), 0) * (force * ShootImpulse / Mathf.Max(cfg.weaponMass, 0.01f));
    }

    public void EnqueWeaponDescriber(WeaponDescriber describer)
    {
        weaponDescribers.Enqueue(describer);
    }

    public void DequeWeaponDescriber()
    {
        if (weaponDescribers.Count > 0) weaponDescribers.Dequeue();
    }

    public string GetAnemyWeaponName()
    {
        return LevelController.Instance.GetCurrentHeroConfig(GetEnemyType()).weaponPrefabName;
    }

    #endregion

    #region 受击与生命

    public void OnHited(BodyPart bp, int damage, Collider hit = null)
    {
        // A hit is ignored before the skeleton is ready, while dead, for damage of zero or less,
        // and while invincible.
        if (!spineAnimation || isDead || damage <= 0 || IsInvincible()) return;

        // Defence is subtracted, but every hit does at least 1. Damage 10 against defence 15 still
        // takes 1 HP.
        int hurt = Mathf.Max(1, damage - GetDeffend());
        hp -= hurt;
        bool isHead = bp == BodyPart.Head;
        // The number and effect appear at the collider that was hit, or at the head bone when no
        // collider is given.
        Vector3 pos = hit ? hit.transform.position : spineAnimation.skeleton.FindBone("head").GetWorldPosition(spineAnimation.transform);
        FloatHurtNumView hurtView = UIManager.Instance.GetUiView<FloatHurtNumView>();
        if (hurtView) hurtView.ShowHp(pos, hurt, isHead);
        AudioManager.Instance.playSound(isHead ? cfg.soundHeadHited : cfg.soundBodyHited);
        Singleton<EffectController>.Instance.CreateEffect(isHead ? cfg.headHitedEffectName : cfg.bodyHitedEffectName, pos, 1f);
        if (heroType == HeroType.Player && PlayerInfo.Instance.IsShock)
        {
            Handheld.Vibrate();
        }

        // HP is clamped to 0 before Die runs. NotifyInfo comes after, so the UI shows 0 HP and the
        // reduced lives together.
        if (hp <= 0)
        {
            hp = 0;
            Die();
        }
        NotifyInfo();
    }

    /// <summary>死一次少一条命，对方击杀数+1；命用完则结束（玩家输 / AI输）</summary>
    void Die()
    {
        isDead = true;
        lives--;
        rebornTimer = RebornDelay;
        // FindAll returns a separate list, so removing from buffs inside this loop is allowed.
        foreach (IBuff buff in buffs.FindAll(b => b.IsNeedControllAnimation()))   // 眩晕随死亡结束，死亡动作不被锁住
        {
            buff.Exit();
            buffs.Remove(buff);
        }
        PlayAnimation("die", false, true, 0.1f, 0);
        AudioManager.Instance.playSound(cfg.soundDie);

        Hero enemy = HeroController.Instance.GetEnemyHero(heroType);
        if (enemy != null)
        {
            // The kill is counted on the enemy and reported through the enemy's own score
            // callback.
            enemy.kills++;
            enemy.refreshScore?.Invoke(enemy.kills, enemy.heroType);
        }
        if (lives <= 0)
        {
            // Game over fires when the last life is lost: the player running out gives Fail, the
            // AI running out gives Win.
            gameOver?.Invoke(heroType == HeroType.Player ? LevelController.GameOverState.Fail : LevelController.GameOverState.Win);
        }
    }

    void Reborn()
    {
        isDead = false;
        // HP is restored to the full maximum, enhancements included.
        hp = GetHeroMaxHp();
        heroMono.ClearColliderChild();    // 清掉插在身上的武器
        // With the random flag, the hero restarts at a random point along the curve, so it doesn't
        // come back at the same height.
        if (isRebornRandomPos && moveCurve != null && moveCurve.length > 0)
        {
            moveTime = UnityEngine.Random.Range(0, moveCurve[moveCurve.length - 1].time);
        }
        PlayIdle();
        NotifyInfo();
    }

    /// <summary>复活界面确认后立即复活（之前已 AddLife）</summary>
    public void ResumePlayer()
    {
        if (isDead && spineAnimation) Reborn();
    }

    public void AddLife()
    {
        lives++;
        NotifyInfo();
    }

    public void AddHP(float hpAdd)
    {
        if (isDead) return;
        // The amount is truncated toward zero and capped at the maximum. Nothing is added while
        // dead.
        hp = Mathf.Min(hp + (int)hpAdd, GetHeroMaxHp());
        NotifyInfo();
    }

    void NotifyInfo()
    {
        refreshInfo?.Invoke(hp, GetHeroMaxHp(), lives, heroType);
    }

    /// <summary>0：关掉身体部位碰撞体（无敌护盾球代替受击），其他值：恢复</summary>
    public void ReSetColliderSize(float size)
    {
        if (bodyColliders == null) return;
        foreach (Collider c in bodyColliders)
        {
            // Any size above zero turns the colliders back on.
            if (c) c.enabled = size > 0;
        }
    }

    #endregion

    #region 属性

    public HeroType GetHeroType()
    {
        return heroType;
    }

    HeroType GetEnemyType()
    {
        return heroType == HeroType.Player ? HeroType.AI : HeroType.Player;
    }

    /// <summary>与 LevelController.CulAbsData 一致：暂停界面的百分比加在第一次加成之后</summary>
    static int Enhance(int value, int percent1, int percent2)
    {
        // The second percentage applies to the already-raised value. With value 100, 20% and then
        // 10%: 100 + 20 = 120, and 120 + 12 = 132, not 130.
        int temp = value + Mathf.FloorToInt(percent1 * 0.01f * value);
        return temp + Mathf.FloorToInt(percent2 * 0.01f * temp);
    }

    public int GetBaseAttackValue()
    {
        return baseAttack;
    }

    public int GetHeroAttackValue(BodyPart bp)
    {
        if (aiData != null)
        {
            // The AI's per-part values come straight from aiData, with no enhancement or part
            // factor.
            return bp == BodyPart.Head ? aiData.attackHead : bp == BodyPart.Body_Top ? aiData.attackBodyTop : aiData.attackBodyBottom;
        }
        // With a base of 100, attackEnhance 20 and no pause bonus, the enhanced attack is 120.
        // That gives 180 for the head, 120 for the upper body and floor(96) = 96 for the lower
        // body.
        return Mathf.FloorToInt(Enhance(baseAttack, attackEnhance, attackEnhancePause) * partAttackFactor[(int)bp]);
    }

    public int getBaseHeroMaxHp()
    {
        return baseMaxHp;
    }

    public int GetHeroMaxHp()
    {
        return Enhance(baseMaxHp, hpEnhance, hpEnhancePause);
    }

    int GetDeffend()
    {
        // Defence sums four independent sources, so setting one never overwrites the others.
        return baseDeffend + deffendSelect + deffendPause + deffendSkill;
    }

    public void SetAttackEnhance(int percent)
    {
        attackEnhance = percent;
    }

    public void SetAttackEnhanceWhenPause(int percent)
    {
        attackEnhancePause = percent;
    }

    /// <summary>技能进入/结束时和选技能界面都调用它：技能调用时记为技能防御，否则记为选技能防御，互不覆盖</summary>
    public void SetDeffendSkillEnhance(int value)
    {
        if (isInSkillCall) deffendSkill = value;
        else deffendSelect = value;
    }

    public void SetDeffendSkillEnhanceWhenPause(int value)
    {
        deffendPause = value;
    }

    public void SetMaxHp(int percent)
    {
        ChangeMaxHp(ref hpEnhance, percent);
    }

    public void SetMaxHpWhenPause(int percent)
    {
        ChangeMaxHp(ref hpEnhancePause, percent);
    }

    void ChangeMaxHp(ref int enhance, int percent)
    {
        int oldMax = GetHeroMaxHp();
        enhance = percent;
        // HP moves by the change in maximum. Raising the maximum from 100 to 120 at 50 HP gives
        // 70. Lowering it from 120 to 100 at 10 HP gives 1 instead of -10.
        if (!isDead) hp = Mathf.Max(1, hp + GetHeroMaxHp() - oldMax);   // 上限降低不致死
        NotifyInfo();
    }

    public void SetMaxWeaponCount(int count)
    {
        // The current count changes by the difference from the previous bonus. A bonus going from
        // 0 to 2 adds two bullets; going back to 0 removes two, stopping at zero.
        SetBulletCount(bulletCount + count - weaponCountEnhance);
        weaponCountEnhance = count;
    }

    public void SetMaxWeaponCountWhenPause(int count)
    {
        SetBulletCount(bulletCount + count - weaponCountEnhancePause);
        weaponCountEnhancePause = count;
    }

    #endregion

    #region 设置

    public void SetMovementCurve(AnimationCurve curve, Transform node)
    {
        moveCurve = curve;
        moveNode = node;
        if (node)
        {
            nodeStartLocalPos = node.localPosition;
            // The node's start position and the hero's offset from it are captured once here.
            // Curve heights are applied relative to that start.
            offsetToNode = bornPos - node.position;
        }
    }

    public void SetRebornRandomPositonFlag(bool isRandom)
    {
        isRebornRandomPos = isRandom;
    }

    public void SetHitFactor(float factor)
    {
        hitFactor = factor;
    }

    public void SetHeroPauseState(bool pause)
    {
        isPause = pause;
        // A time scale of 0 freezes the spine animation. If the skeleton isn't ready yet, the
        // stored flag is applied when it loads.
        if (spineAnimation) spineAnimation.timeScale = pause ? 0 : 1;
    }

    /// <summary>引导时把角色画在遮罩之上（160），之后还原（0）</summary>
    public void SetHeroRenderQueue(int queue)
    {
        renderQueue = queue;
        Renderer renderer = spineAnimation ? spineAnimation.GetComponent<Renderer>() : null;
        if (renderer) renderer.sortingOrder = queue;
    }

    public void SetRefreshScoreEvent(Action<int, HeroType> action)
    {
        refreshScore = action;
    }

    public void SetRefreshInfoEvent(Action<int, int, int, HeroType> action)
    {
        refreshInfo = action;
    }

    public void SetGameOverEvent(Action<LevelController.GameOverState> action)
    {
        gameOver = action;
    }

    public void SetRefreshSkillInfoEvent(Action<float, float> action)
    {
        onSkillCd = action;
    }

    public void SetSkillCdOkEvent(Action action)
    {
        onSkillCdOk = action;
    }

    public void SetSkillingEvent(Action<float, float> action)
    {
        onSkilling = action;
    }

    #endregion

    #region 技能

    SkillBase CreateSkill(SkillData data)
    {
        // 只有玩家放技能（LevelController.PlaySkill 只转给玩家）
        if (heroType != HeroType.Player || data == null) return null;
        SkillBase s;
        switch (data.skillType)
        {
            case SpeSkillType.Attack: s = new SkillImplAttackEnhance(this, data); break;
            case SpeSkillType.Hide: s = new SkillImplHide(this, data); break;
            case SpeSkillType.Defend: s = new SkillImplDeffendEnhance(this, data); break;
            case SpeSkillType.MultiWeapon: s = new SkillImplMultiWeapon(this, data); break;
            case SpeSkillType.Vertigo: s = new SkillImplVertigo(this, data); break;
            case SpeSkillType.ChangeHero: s = new SkillImplSunwukong(this, data); break;
            case SpeSkillType.DefendWithAnimation: s = new SkillImplNezha(this, data); break;
            case SpeSkillType.DirectHurt: s = new SkillImplJiangziya(this, data); break;
            case SpeSkillType.MultiLaser: s = new SkillImplMultiLaser(this, data); break;
            default: return null;
        }
        // The callbacks read the event fields when they fire, so events set after the skill was
        // created still reach their listeners.
        s.RegOnSkillCd((t, d) => onSkillCd?.Invoke(t, d));
        s.RegOnSkillCdOK(() => onSkillCdOk?.Invoke());
        s.RegOnSkilling((t, d) => onSkilling?.Invoke(t, d));
        s.RegOnSkillEnd(() =>
        {
            // After release, the skill's end changes nothing.
            if (isReleased) return;
            if (!isDead) PlayIdle();    // 姜子牙的 "skill" 循环动作在这里收回
            LevelController.Instance.NotifySkillend();
        });
        return s;
    }

    public bool PlaySkill()
    {
        // Returns false without side effects unless the skill is ready (CD_OK) and the hero is
        // alive and not paused.
        if (skill == null || isDead || isPause || skill.skillState != SkillState.CD_OK) return false;
        // OnEnterSkill runs with isInSkillCall set, so any defence it sets is stored as skill
        // defence.
        isInSkillCall = true;
        skill.OnEnterSkill();
        isInSkillCall = false;
        AudioManager.Instance.playSound(cfg.soundSkill);
        return true;
    }

    /// <summary>孙悟空：变成敌方的样子</summary>
    public void ChangeHeroSkin()
    {
        // If the enemy config has no skeleton address, the current skeleton is kept and only idle
        // is replayed.
        SetSkeleton(LevelController.Instance.GetCurrentHeroConfig(GetEnemyType()).skeletonDataAssetAddress, sa => PlayIdle());
    }

    public void ResumeHeroSkin()
    {
        if (string.IsNullOrEmpty(cfg.skeletonDataAssetAddress))   // 没有地址：换回预制里自带的
        {
            // The prefab's original skeleton data is taken from the cached hero prefab.
            // SetSkeleton then sees the empty address and only replays idle.
            spineAnimation.skeletonDataAsset = prefabCache[cfg.heroPrefabName].GetComponent<SkeletonAnimation>().skeletonDataAsset;
            spineAnimation.Initialize(true);
        }
        SetSkeleton(cfg.skeletonDataAssetAddress, sa => PlayIdle());
    }

    #endregion

    #region buff

    public void AddBuff(BuffType type, float duration, string effectName)
    {
        AddBuff(type, duration, effectName, 0);
    }

    public void AddBuff(BuffType type, float duration, string effectName, float factor)
    {
        if (!spineAnimation) return;
        switch (type)
        {
            case BuffType.Vertigo: if (!isDead) buffs.Add(new BuffImplVertigo(this, duration, effectName)); break;   // 死后（如致命一击带眩晕）不再眩晕
            case BuffType.Effect: buffs.Add(new BuffImplEffect(this, duration, effectName)); break;
            case BuffType.DirectHurt: buffs.Add(new BuffImplDirectHurt(this, duration, effectName, factor)); break;
            case BuffType.Invincible: buffs.Add(new BuffImplInvincible(this, duration, effectName)); break;
            case BuffType.ResumeHP: buffs.Add(new BuffImplResumeHP(this, duration, effectName, factor)); break;
        }
    }

    /// <summary>眩晕等buff接管动画时：不播动画，也不能出手</summary>
    bool IsAnimationLocked()
    {
        // Only buffs that control animation and haven't ended lock it.
        return buffs.Exists(b => b.IsNeedControllAnimation() && !b.IsEnd());
    }

    bool IsInvincible()
    {
        return buffs.Exists(b => b is BuffImplInvincible && !b.IsEnd());
    }

    #endregion

    #region 动画

    void PlayIdle()
    {
        PlayAnimation("idle", true, true, 0.1f, 0);
    }

    /// <summary>在 track 上播放动画；isForce 为 false 时同名动画正在播就不重播</summary>
    public void PlayAnimation(string name, bool loop, bool isForce, float mix, int track)
    {
        // While a buff controls animation, requests on track 0 are dropped. Other tracks still
        // play.
        if (!spineAnimation || track == 0 && IsAnimationLocked()) return;
        Spine.TrackEntry current = spineAnimation.state.GetCurrent(track);
        // Without force, a repeated request doesn't restart an animation already playing.
        // SetPreShootState can be called every drag update and "attack_ready" keeps looping
        // smoothly.
        if (!isForce && current != null && current.Animation.Name == name) return;
        spineAnimation.state.SetAnimation(track, name, loop).MixDuration = mix;
    }

    #endregion
}
