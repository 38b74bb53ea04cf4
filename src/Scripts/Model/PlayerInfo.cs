/*
 * Stores the player's profile in the "player" section of DataSaver: name, gold, two toggles, the
 * daily user-reward count and the privacy flag. Level unlocks are kept in "unlock_data" as one
 * integer per group, where 0 means locked and n means sub-levels up to n are open. On a fresh
 * install Init must run before LoadPlayerData so the keys that LoadPlayerData parses exist.
 * LoadPlayerData copies the stored values into properties, and on a new calendar day it rewrites
 * the stored date and refills the reward count. Gold changes go through SetGold, which flushes and
 * raises "UpdateGold".
 */
using F;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace G.Model
{
    public class PlayerInfo : Singleton<PlayerInfo>
    {
        /// <summary>
        /// ResetUserReward refills to this value each new day. CreateData seeds the first day with
        /// its own literal.
        /// </summary>
        private const int MaxUserRewardCount = 10;
        public string Name { get; private set; }
        public int Gold { get; private set; }
        /// <summary>
        /// Gold as it was before the latest SetGold, or equal to Gold just after loading, so code
        /// reacting to "UpdateGold" can compare the old and new amounts.
        /// </summary>
        public int PreGold { get; private set; }
        public bool IsShock { get; private set; }
        public bool IsDir { get; private set; }
        /// <summary>
        /// Midnight of the date stored under "toDay". CheckDate compares it with the current time.
        /// </summary>
        public DateTime toDay;
        public int UserRewardCount { get; private set; }
        public bool IsPrivacyAgreement { get; private set; }
        /// <summary>
        /// A blank stored name is treated as a first run. The defaults are only cached here, and
        /// Init does not call Flush.
        /// </summary>
        public void Init()
        {
            if (string.IsNullOrWhiteSpace(DataSaver.Instance.FetchStringData("name", "player")))
            {
                CreatePlayerData();
            }
        }

        private void CreatePlayerData()
        {
            CreateData();
            CreateDate();
        }
        private void CreateData()
        {
            DataSaver.Instance.CacheData("this my name", "name", "player");
            DataSaver.Instance.CacheData(100000, "gold", "player");
            DataSaver.Instance.CacheData(true, "isShock", "player");
            DataSaver.Instance.CacheData(false, "isDir", "player");
            // Group 1 starts with count 1, so IsSubLevelUnlock(1, 1) is true and
            // IsSubLevelUnlock(1, 2) is false.
            DataSaver.Instance.CacheData(1, $"group_level_{1}", "unlock_data");
            DataSaver.Instance.CacheData(10, "userRewardCount", "player");
        }
        private void CreateDate()
        {
            // Stored as unpadded comma-separated "year,month,day", which is the layout LoadDate
            // splits on commas.
            var today = $"{DateTime.Now.Year},{DateTime.Now.Month},{DateTime.Now.Day}";
            DataSaver.Instance.CacheData(today, "toDay", "player");
        }

        /// <summary>
        /// LoadDate must run before CheckDate, because CheckDate measures elapsed time from toDay.
        /// </summary>
        public void LoadPlayerData()
        {
            LoadData();
            LoadDate();
            CheckDate();
        }
        private void LoadData()
        {
            Name = DataSaver.Instance.FetchStringData("name", "player");
            Gold = DataSaver.Instance.FetchIntData("gold", "player");
            PreGold = Gold;
            IsShock = DataSaver.Instance.FetchBoolData("isShock", "player");
            IsDir = DataSaver.Instance.FetchBoolData("isDir", "player");
            UserRewardCount = DataSaver.Instance.FetchIntData("userRewardCount", "player");
            IsPrivacyAgreement = DataSaver.Instance.FetchBoolData("IsPrivacyAgreement", "player");
        }
        private void LoadDate()
        {
            var str = DataSaver.Instance.FetchStringData("toDay", "player");
            // int.Parse throws if the stored text is not three comma-separated integers.
            var t = str.Split(',');
            var year = int.Parse(t[0]);
            var month = int.Parse(t[1]);
            var day = int.Parse(t[2]);
            toDay = new DateTime(year, month, day, 0, 0, 0);
        }
        private void CheckDate()
        {
            // Because toDay is a midnight, Days becomes 1 once the clock passes the next midnight.
            // At 23:59 on the same day it is still 0.
            TimeSpan timeSpan = DateTime.Now- toDay;
            if (timeSpan.Days > 0)
            {
                // CreateDate only caches the new date, ResetUserReward's Flush then saves both,
                // and LoadDate rereads the date so toDay becomes today's midnight.
                CreateDate();
                ResetUserReward();
                LoadDate();
            }
        }

        /// <summary>
        /// Passing isFlush false lets a caller batch several cached writes before a single Flush.
        /// </summary>
        public void SetName(string _name, bool isFlush = true)
        {
            DataSaver.Instance.CacheData(_name, "name", "player");
            Name = _name;
            if (isFlush)
            {
                DataSaver.Instance.Flush();
            }
        }
        private void SetGold(int _gold)
        {
            // PreGold is captured before Gold changes. The flush happens before the notification,
            // so listeners see the saved value.
            PreGold = Gold;
            DataSaver.Instance.CacheData(_gold, "gold", "player");
            Gold = _gold;
            DataSaver.Instance.Flush();
            Notification.Instance.Notify("UpdateGold");
        }
        public void SetShock(bool isShock)
        {
            DataSaver.Instance.CacheData(isShock, "isShock", "player");
            IsShock = isShock;
            DataSaver.Instance.Flush();
        }
        public void SetDir(bool isDir)
        {
            DataSaver.Instance.CacheData(isDir, "isDir", "player");
            IsDir = isDir;
            DataSaver.Instance.Flush();
        }
        public bool IsGroupLevelUnlock(int group)
        {
            var cnt = DataSaver.Instance.FetchIntData($"group_level_{group}", "unlock_data");
            return cnt != 0;
        }

        public int GetGroupMaxUnlockCount(int group)
        {
            return DataSaver.Instance.FetchIntData($"group_level_{group}", "unlock_data");
        }

        public bool IsSubLevelUnlock(int group, int sub)
        {
            if (!IsGroupLevelUnlock(group))
            {
                return false;
            }

            // A sub-level is open when sub is at or below the group's count. With count 3,
            // sub-levels up to 3 pass.
            var cnt = DataSaver.Instance.FetchIntData($"group_level_{group}", "unlock_data");
            return cnt >= sub;
        }

        /// <summary>
        /// Only raises a count of zero or less to 1, so an existing higher count is kept.
        /// </summary>
        public void SetUnlockGroupLevel(int group)
        {
            if (DataSaver.Instance.FetchIntData($"group_level_{group}", "unlock_data") <= 0)
            {
                DataSaver.Instance.CacheData(1, $"group_level_{group}", "unlock_data");
                DataSaver.Instance.Flush();
            }
        }

        /// <summary>
        /// Completing sub stores sub + 1, which opens the next sub-level, and never lowers the
        /// count. With count 3, sub 2 leaves it at 3 and sub 3 makes it 4. Flush runs even when
        /// nothing changed.
        /// </summary>
        public void SetUnlockSubLevel(int group, int sub)
        {
            var curUnlockCount = DataSaver.Instance.FetchIntData($"group_level_{group}", "unlock_data");
            if (sub + 1 > curUnlockCount)
            {
                DataSaver.Instance.CacheData(sub + 1, $"group_level_{group}", "unlock_data");
            }

            DataSaver.Instance.Flush();
        }

        /// <summary>
        /// The statistics event is sent only when a DataStatistics instance exists. viewId defaults
        /// to -1 when no view is given.
        /// </summary>
        public void AddGold(int gold, int viewId = -1)
        {
            SetGold(Gold + gold);
            if (DataStatistics.Instance != null)
            {
                DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client",
                    "event", "get_gold", "price", $"{gold}", "viewId", $"{viewId}");
            }
        }

        public void MinusGold(int gold, int viewId)
        {
            SetGold(Gold - gold);
            if (DataStatistics.Instance != null)
            {
                DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client",
                    "event", "consume_gold", "price", $"{gold}", "viewId", $"{viewId}");
            }
        }

        /// <summary>
        /// True when levelID is at or past the group's count. With count 4, level 4 counts as
        /// newest.
        /// </summary>
        public bool CheckIsNewestLevel(int levelGroupID, int levelID)
        {
            var count = DataSaver.Instance.FetchIntData($"group_level_{levelGroupID}", "unlock_data");
            return levelID >= count;
        }

        /// <summary>
        /// Only acts while rewards remain. The decremented count is only cached here, and the Flush
        /// inside AddGold's SetGold saves it together with the gold.
        /// </summary>
        public void ReceivedUserReward()
        {
            if (UserRewardCount > 0)
            {
                UserRewardCount -= 1;
                DataSaver.Instance.CacheData(UserRewardCount, "userRewardCount", "player");
                AddGold(10000, (int)PanelDef.UserRewardView);
                Notification.Instance.Notify("UserRewardUpdate");
            }
        }

        private void ResetUserReward()
        {
            UserRewardCount = MaxUserRewardCount;
            DataSaver.Instance.CacheData(UserRewardCount, "userRewardCount", "player");
            DataSaver.Instance.Flush();
        }
        /// <summary>
        /// The property is set before the notification, so "PrivacyAgreement" listeners read true.
        /// </summary>
        public void AgreePrivacyAgreement()
        {
            IsPrivacyAgreement = true;
            DataSaver.Instance.CacheData(true, "IsPrivacyAgreement", "player");
            DataSaver.Instance.Flush();
            Notification.Instance.Notify("PrivacyAgreement");
        }
    }

}
