/*
 * Keeps the player's owned heroes in memory and mirrors them in DataSaver's persistent store under
 * "player" keys. Init seeds a default hero when no id list is stored, so it must run before
 * LoadHeroData, which rebuilds the dictionary from that list and the per-hero level keys and also
 * reads the try and fight hero ids. Acquiring, upgrading, changing the fight hero and starting or
 * ending a trial each write to the store, Flush it, update the in-memory state and raise a
 * Notification. A positive TryHeroId temporarily overrides the saved fight hero until
 * ChangeFightHeroId or OverTryHeroId clears it.
 */
using System;
using System.Collections.Generic;
using F;
using G.Model.Config;
using G.UI;

namespace G.Model
{
    /// <summary>
    /// In-memory record of one owned hero; Level mirrors the stored "level" key under "heros" and
    /// "hero" plus Id.
    /// </summary>
    public class HeroInfo
    {
        public int Id { get; set; }

        public int Level { get; set; }
    }

    public class HeroDataMgr : Singleton<HeroDataMgr>
    {
        public Dictionary<int, HeroInfo> DicHeroes
        {
            get { return mDicHeroes; }
        }

        /// <summary>
        /// A positive trial id wins over the saved fight hero: with a saved fight hero of 2 and a
        /// trial hero of 5 this returns 5, and after the trial is cleared to 0 it returns 2.
        /// </summary>
        public int CurFightHeroId
        {
            get
            {
                if (TryHeroId > 0)
                {
                    return TryHeroId;
                }
                return m_curFightHeroId;
            }
        }
        /// <summary>
        /// Set true on load or by UseTryHeroId whenever a trial is active; ChangeFightHeroId resets
        /// it to false.
        /// </summary>
        public bool IsShowTryHeroToast { get; set; }
        public int TryHeroId { get; private set; }

        private int m_curFightHeroId = 0;

        /// <summary>
        /// Keyed by hero id; Dictionary.Add throws on a duplicate key, so CreateHeroInfo must run
        /// once per id, which AddHero ensures through GetIsHasHero.
        /// </summary>
        private readonly Dictionary<int, HeroInfo> mDicHeroes =
            new Dictionary<int, HeroInfo>();


        public void Init()
        {
            // A null, empty or whitespace-only id list all count as a first launch.
            if (string.IsNullOrWhiteSpace(DataSaver.Instance.FetchStringData("heroIds", "player")))
            {
                CreateDefaultHeroData();
            }
        }

        /// <summary>
        /// Seeds hero 1 at level 1 as the only owned hero and the fight hero, with no trial;
        /// nothing is flushed here.
        /// </summary>
        private void CreateDefaultHeroData()
        {
            int heroId = 1;
            DataSaver.Instance.CacheData(1, "level", "player", "heros", "hero" + heroId);
            DataSaver.Instance.CacheData(heroId.ToString(), "heroIds", "player");
            DataSaver.Instance.CacheData(heroId, "fightHeroId", "player");
            DataSaver.Instance.CacheData(0, "tryHeroId", "player");
        }

        public void LoadHeroData()
        {
            // The id list is comma-separated, so "1,3,4" yields three ids; each is read with
            // int.Parse, which throws on a non-numeric entry.
            string[] heroIds = DataSaver.Instance.FetchStringData("heroIds", "player").Split(',');
            for (int i = 0; i < heroIds.Length; i++)
            {
                string id = heroIds[i];
                int level = DataSaver.Instance.FetchIntData("level", "player", "heros", "hero" + id);
                CreateHeroInfo(int.Parse(id), level);
            }

            // Read after the heroes are built; a trial id stored in an earlier session is restored
            // and takes effect through CurFightHeroId.
            TryHeroId = DataSaver.Instance.FetchIntData("tryHeroId", "player");
            m_curFightHeroId = DataSaver.Instance.FetchIntData("fightHeroId", "player");

            IsShowTryHeroToast = TryHeroId > 0;
        }
        /// <summary>
        /// An already-owned hero only logs an error and returns, so neither callback is invoked.
        /// </summary>
        public void AddHero(int heroId, RewardHeroGetWayType rewardHeroGetWayType, int level = 1, System.Action okAction = null, System.Action cancelAction = null)
        {
            if (GetIsHasHero(heroId))
            {
                UnityEngine.Debug.LogError("已经获得了这个英雄");
                return;
            }
            CreateHero(heroId, rewardHeroGetWayType, level, okAction, cancelAction);
        }


        /// <summary>
        /// Persists first, then adds to memory, notifies listeners, and reports statistics with the
        /// count that already includes the new hero.
        /// </summary>
        private void CreateHero(int heroId, RewardHeroGetWayType rewardHeroGetWayType, int level, System.Action okAction = null, System.Action cancelAction = null)
        {
            CreateHeroData(heroId, level);
            CreateHeroInfo(heroId, level);
            NotifyAddHero(heroId, rewardHeroGetWayType, okAction, cancelAction);
            MonoSingleton<DataStatistics>.Instance.GetHero_U2A(mDicHeroes.Count);
        }

        /// <summary>
        /// Appends ",id" to the stored list, so "1" plus hero 3 becomes "1,3", then flushes.
        /// </summary>
        private static void CreateHeroData(int heroId, int level)
        {
            string heroIdHead = "hero";
            string heroIdAll = heroIdHead + heroId;
            DataSaver.Instance.CacheData(level, "level", "player", "heros", heroIdAll);
            string heroIds = DataSaver.Instance.FetchStringData("heroIds", "player");
            heroIds += "," + heroId;
            DataSaver.Instance.CacheData(heroIds, "heroIds", "player");
            DataSaver.Instance.Flush();
        }

        private void CreateHeroInfo(int heroId, int level)
        {
            HeroInfo heroInfo = new HeroInfo
            {
                Id = heroId,
                Level = level
            };
            mDicHeroes.Add(heroId, heroInfo);
        }

        private static void NotifyAddHero(int heroId, RewardHeroGetWayType rewardHeroGetWayType, System.Action okAction, System.Action cancelAction)
        {
            // The ok and cancel callbacks travel with the "AddHero" notification; only its
            // listeners decide when to call them.
            Notification.Instance.Notify("AddHero", heroId, rewardHeroGetWayType, okAction, cancelAction);
        }

        /// <summary>
        /// 英雄升级
        /// </summary>
        /// <param name="heroId"></param>
        public void UpgradeHero(int heroId)
        {
            // Cost comes from the current level, so a level 3 hero costs 30000 gold; with too
            // little gold it returns without a message, and the max-level check is done only in
            // GetIsUpgrade.
            int playerGold = Singleton<PlayerInfo>.Instance.Gold;
            int level = GetHeroInfo(heroId).Level;
            int upgradeConsumption = GetUpgradeConsumption(level);
            if (playerGold<upgradeConsumption)
            {
                return;
            }
            PlayerInfo.Instance.MinusGold(upgradeConsumption, (int)PanelDef.HeroSelectView);
            // The store is written and flushed before the in-memory level changes, then
            // "UpgradeHero" is raised with the id.
            DataSaver.Instance.CacheData(level + 1, "level", "player", "heros", "hero" + heroId);
            DataSaver.Instance.Flush();
            mDicHeroes[heroId].Level = level + 1;
            Notification.Instance.Notify("UpgradeHero", heroId);
        }

        /// <summary>
        /// 改变战斗中的英雄
        /// </summary>
        /// <param name="heroId"></param>
        public void ChangeFightHeroId(int heroId)
        {
            // Clears any active trial first so CurFightHeroId falls back to the newly chosen hero.
            SetTryHeroId();
            IsShowTryHeroToast = false;
            DataSaver.Instance.CacheData(heroId, "fightHeroId", "player");
            var heroConfig = GetHeroConfig(heroId);
            //同步角色名称
            Singleton<PlayerInfo>.Instance.SetName(heroConfig.name);
            m_curFightHeroId = heroId;
            DataSaver.Instance.Flush();
            //通知游戏切换对应英雄
            Notification.Instance.Notify("ChangeHero", null);
        }


        /// <summary>
        /// Scans configs linearly by id; an unknown id falls back to the first config entry, and an
        /// empty array gives null.
        /// </summary>
        public HeroConfig GetHeroConfig(int heroId)
        {
            HeroConfigs hcs = ConfigManager.Instance.GetConfig<HeroConfigs>(ControlConfig.heroConfigName);
            HeroConfig retHc = null;
            if (null != hcs)
            {
                for (int i = 0; i < hcs.heroConfigs.Length; i++)
                {
                    if (hcs.heroConfigs[i].id == heroId)
                    {
                        return hcs.heroConfigs[i];
                    }
                }
            }
            if (hcs.heroConfigs.Length > 0)
            {
                retHc = hcs.heroConfigs[0];
            }
            return retHc;
        }

        public HeroConfig GetCurFightHeroConfig()
        {
            return GetHeroConfig(CurFightHeroId);
        }
        public int GetCurFightHeroLevel()
        {
            // During a trial this returns the level of the saved fight hero, not the trial hero:
            // owning hero 1 at level 4 with trial hero 7 gives 4. A hero that is not owned gives
            // 1.
            var heroInfo = GetHeroInfo(CurFightHeroId);
            if (TryHeroId > 0)
            {
                heroInfo = GetHeroInfo(m_curFightHeroId);
            }
            if (heroInfo == null)
            {
                return 1;
            }
            return heroInfo.Level;
        }


        /// <summary>
        /// Compares each value's Id and returns null when the hero is not owned.
        /// </summary>
        public HeroInfo GetHeroInfo(int heroId)
        {
            foreach (var heroInfo in DicHeroes.Values)
            {
                if (heroInfo.Id == heroId)
                {
                    return heroInfo;
                }
            }
            return null;
        }

        public bool GetIsHasHero(int heroId)
        {
            return GetHeroInfo(heroId) != null;
        }

        /// <summary>
        /// 获取英雄升级所需求的金额
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public int GetUpgradeConsumption(int level)
        {
            //升级公式
            return level * 10000;
        }
        /// <summary>
        /// Checks in order: owned, below the config maxLevel, enough gold for the current level's
        /// cost; errCod receives the message of the first failed check and is left untouched on
        /// success.
        /// </summary>
        public bool GetIsUpgrade(int heroId, ref string errCod)
        {
            var heroInfo = GetHeroInfo(heroId);
            //判断是否已拥有英雄
            if (heroInfo != null)
            {
                var heroLevel = heroInfo.Level;
                var heroConfig = GetHeroConfig(heroId);
                if (heroLevel >= heroConfig.maxLevel)
                {
                    errCod = "已达到最大等级！无法升级！";
                    return false;
                }
                int playerGold = Singleton<PlayerInfo>.Instance.Gold;
                var heroLevelupCost = GetUpgradeConsumption(heroLevel);
                if (playerGold < heroLevelupCost)
                {
                    errCod = "金钱不够!";
                    return false;
                }
                return true;
            }
            errCod = "未拥有该英雄!";
            return false;
        }

        /// <summary>
        /// A hero that is not owned counts as full level.
        /// </summary>
        public bool GetIsFullLevel(int heroId)
        {
            var heroInfo = GetHeroInfo(heroId);
            if (heroInfo != null)
            {
                var heroLevel = heroInfo.Level;
                var heroConfig = GetHeroConfig(heroId);
                return heroLevel >= heroConfig.maxLevel;
            }
            return true;
        }

        /// <summary>
        /// 判断所有英雄是否已满级;
        /// </summary>
        /// <returns></returns>
        public bool GetIsAllHeroFullLevel()
        {
            // Because unowned heroes count as full, this is true once every owned hero with a
            // config entry is at its maxLevel.
            var heroConfigs = ConfigManager.Instance.GetConfig<HeroConfigs>(ControlConfig.heroConfigName);
            HeroConfig[] hcs = heroConfigs.heroConfigs;
            for (int i = 0; i < hcs.Length; i++)
            {
                if (!GetIsFullLevel(hcs[i].id))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Starts a trial without changing the saved fight hero and without raising "ChangeHero";
        /// passing 0 ends the toast flag but does not rename back.
        /// </summary>
        public void UseTryHeroId(int heroId)
        {
            TryHeroId = heroId;
            IsShowTryHeroToast = TryHeroId > 0;
            var heroConfig = GetHeroConfig(heroId);
            //同步角色名称
            Singleton<PlayerInfo>.Instance.SetName(heroConfig.name);
            DataSaver.Instance.CacheData(TryHeroId, "tryHeroId", "player");
            DataSaver.Instance.Flush();
        }

        public int OverTryHeroId()
        {
            // Captured before clearing, so the caller gets the trial id that was active, or 0 when
            // none was.
            int tryHeroId = TryHeroId;
            SetTryHeroId();
            // Restores the player name from the saved fight hero's config, flushes the cleared
            // trial id and tells the game to switch back.
            var heroConfig = GetHeroConfig(m_curFightHeroId);
            Singleton<PlayerInfo>.Instance.SetName(heroConfig.name);
            DataSaver.Instance.Flush();
            Notification.Instance.Notify("ChangeHero", null);
            return tryHeroId;
        }

        /// <summary>
        /// Writes 0 to the store only when a trial is active; callers flush afterwards.
        /// </summary>
        private void SetTryHeroId()
        {
            if (TryHeroId > 0)
            {
                TryHeroId = 0;
                DataSaver.Instance.CacheData(0, "tryHeroId", "player");
            }
        }

        public string GetSkillIcon(int heroId)
        {
            // Icon key is the id appended to the prefix, so hero 3 gives "skill_icon3".
            return "skill_icon" + heroId;
        }

        /// <summary>
        /// 返回已拥有的英雄id
        /// </summary>
        /// <returns>拥有的英雄id</returns>
        private List<int> GetOwnHeroIds()
        {
            List<int> resultHeroIds = new List<int>();
            foreach (var item in DicHeroes.Values)
            {
                resultHeroIds.Add(item.Id);
            }
            return resultHeroIds;
        }

        /// <summary>
        /// 返回未拥有的英雄ids
        /// </summary>
        /// <returns>未拥有的英雄ids</returns>
        public List<int> GetUnOwnHeroIds()
        {
            // Results follow config order; List.Contains makes each check a linear scan of the
            // owned ids.
            List<int> resultHeroIds = new List<int>();
            var ownHeroIds = GetOwnHeroIds();

            HeroConfigs hcs = ConfigManager.Instance.GetConfig<HeroConfigs>(ControlConfig.heroConfigName);
            for (int i = 0; i < hcs.heroConfigs.Length; i++)
            {
                var heroId = hcs.heroConfigs[i].id;
                if (!ownHeroIds.Contains(heroId))
                {
                    resultHeroIds.Add(heroId);
                }
            }
            return resultHeroIds;
        }
    }
}
