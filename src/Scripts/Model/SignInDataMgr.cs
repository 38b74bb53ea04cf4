/*
 * Tracks a seven-day sign-in cycle in the "signInData" section of DataSaver. It stores the cycle
 * start date, the last sign-in date, an optional make-up date, flags singIn1 to singIn7, and the
 * popup and shard flags. InitSignInTime must be given the current date before any query; it either
 * starts a cycle or loads stored state and checks whether the cycle must restart. The current day
 * index is (toDay - beginTime).Days, which is 0 on the first day, while dictionary keys are
 * 1-based, so day index i uses key i + 1. Sign-in, make-up and AddDay write, flush, then notify.
 */
using F;
using G.Model.Config;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace G.Model
{
    public class SignInDataMgr : Singleton<SignInDataMgr>
    {
        public bool IsVide { get; set; }
        public bool IsReceieveShard { get; private set; }
        private DateTime beginTime;
        public bool IsPopUped { get; private set; }
        private DateTime lastSignInTime;
        private DateTime compensateTime;
        private DateTime toDay;
        public bool IsVideOk { get; set; }
        /// <summary>
        /// Keys 1 to 7 are created in the constructor, so indexing with any day of the cycle never
        /// throws.
        /// </summary>
        private readonly Dictionary<int, bool> dicSignInDate = new Dictionary<int, bool>();
        private const int SevenDay = 7;
        public SignInDataMgr()
        {
            IsVide = true;
            IsReceieveShard = false;
            // These hold Utils.BasicTime until stored values are loaded. A blank stored string
            // leaves them unchanged.
            lastSignInTime = Utils.BasicTime;
            compensateTime = Utils.BasicTime;

            for (int i = 1; i <= SevenDay; i++)
            {
                dicSignInDate.Add(i, false);
            }
        }

        /// <summary>
        /// A blank "signInBeginTime" is treated as a first run, and the current date starts a new
        /// cycle.
        /// </summary>
        public void InitSignInTime(DateTime dateTime)
        {
            toDay = dateTime;
            if (string.IsNullOrWhiteSpace(DataSaver.Instance.FetchStringData("signInBeginTime","signInData")))
            {
                var str = $"{dateTime.Year},{dateTime.Month},{dateTime.Day}";
                DataSaver.Instance.CacheData(str, "today", "signInData");
                CreateData();
            }
            else
            {
                LoadSignInTime();
            }
        }
        private void CreateData()
        {
            beginTime = toDay;
            var str = $"{beginTime.Year},{beginTime.Month},{beginTime.Day}";
            DataSaver.Instance.CacheData(str, "signInBeginTime", "signInData");
            // Setting the last sign-in to the day before the start makes GetToDaySignIned false
            // and lets SetLastSignInTime accept day 1.
            lastSignInTime = beginTime.AddDays(-1);
            str = $"{lastSignInTime.Year},{lastSignInTime.Month},{lastSignInTime.Day}";
            DataSaver.Instance.CacheData(str, "lastSignInTime", "signInData");
            for (int i = 1; i <= SevenDay; i++)
            {
                dicSignInDate[i] = false;
                DataSaver.Instance.CacheData(false, $"singIn{i}", "signInData");
            }
            // compensateTime is not cleared here. GetIsCompensateSignIn ignores any make-up date
            // that falls before the new beginTime.
            DataSaver.Instance.CacheData(false, "popUped", "signInData");
            DataSaver.Instance.Flush();
        }

        private void LoadSignInTime()
        {
            // LoadToDay must come before LoadBeginTime, because on a changed date it clears the
            // stored "popUped" flag that LoadBeginTime then reads.
            LoadToDay();
            LoadBeginTime();
            LoadLastSignInTime();
            LoadCompensateTime();
            CheckRestSignTime();
        }

        private void LoadToDay()
        {
            var str = DataSaver.Instance.FetchStringData("today", "signInData");
            var t = str.Split(',');
            var year = int.Parse(t[0]);
            var month = int.Parse(t[1]);
            var day = int.Parse(t[2]);
            var tmpToday = new DateTime(year, month, day, 0, 0, 0);
            // A different date from the stored one means a new day, so the date is updated and the
            // popup is allowed to show again.
            if(toDay != tmpToday)
            {
                var tmpStr = $"{toDay.Year},{toDay.Month},{toDay.Day}";
                DataSaver.Instance.CacheData(tmpStr, "today", "signInData");
                DataSaver.Instance.CacheData(false, "popUped", "signInData");
                DataSaver.Instance.Flush();
            }
        }

        private void LoadBeginTime()
        {
            IsReceieveShard = DataSaver.Instance.FetchBoolData("receieveShard", "signInData");
            IsPopUped = DataSaver.Instance.FetchBoolData("popUped", "signInData");
            var str = DataSaver.Instance.FetchStringData("signInBeginTime", "signInData");
            var t = str.Split(',');
            var year = int.Parse(t[0]);
            var month = int.Parse(t[1]);
            var day = int.Parse(t[2]);
            beginTime = new DateTime(year, month, day, 0, 0, 0);
        }

        private void LoadLastSignInTime()
        {
            for (int i = 1; i <= SevenDay; i++)
            {
                var isSignIn = DataSaver.Instance.FetchBoolData($"singIn{i}", "signInData");
                dicSignInDate[i] = isSignIn;
            }
            var str = DataSaver.Instance.FetchStringData("lastSignInTime", "signInData");
            if (string.IsNullOrWhiteSpace(str)) return;
            var t = str.Split(',');
            var year = int.Parse(t[0]);
            var month = int.Parse(t[1]);
            var day = int.Parse(t[2]);
            lastSignInTime = new DateTime(year, month, day, 0, 0, 0);
        }
        private void LoadCompensateTime()
        {
            var str = DataSaver.Instance.FetchStringData("compensateTime", "signInData");
            if (string.IsNullOrWhiteSpace(str)) return;
            var t = str.Split(',');
            var year = int.Parse(t[0]);
            var month = int.Parse(t[1]);
            var day = int.Parse(t[2]);
            compensateTime = new DateTime(year, month, day, 0, 0, 0);
        }

        public void CheckRestSignTime()
        {
            if (GetIsResetSignInTime())
            {
                CreateData();
            }
        }

        /// <summary>
        /// Restarts once seven days have passed since the start. A used make-up allows only a
        /// one-day gap: two days since the last sign-in resets. Otherwise keys 1 to interval - 1
        /// (days before yesterday) are checked. Example with start D and today D+3: if keys 1 and 2
        /// are signed and the last sign-in is D+1, the gap is 2 and there is no reset, so D+2 can
        /// still be made up; if key 1 is unsigned, the same gap resets.
        /// </summary>
        private bool GetIsResetSignInTime()
        {
            if (toDay >= beginTime.AddDays(SevenDay))
            {
                return true;
            }
            var sinceLastSignIn = toDay - lastSignInTime;
            if (GetIsCompensateSignIn()) return sinceLastSignIn.Days >= 2;
            var cnt = 0;
            var interval = toDay - beginTime;
            for (int i = 1; i < interval.Days; i++)
            {
                if (!dicSignInDate[i])
                {
                    cnt ++;
                }
            }
            if (cnt > 0)
            {
                return sinceLastSignIn.Days >= 2;
            }
            return sinceLastSignIn.Days >= 3;
        }
        /// <summary>
        /// The make-up counts only if it was stored and is dated inside the current cycle.
        /// </summary>
        private bool GetIsCompensateSignIn()
        {
            if (string.IsNullOrWhiteSpace(DataSaver.Instance.FetchStringData("compensateTime", "signInData")))
                return false;
            return compensateTime >= beginTime;
        }

        /// <summary>
        /// index is 0-based. Example with interval 2 and all days unsigned: index 0 gives 2, index
        /// 2 gives 3 and index 4 gives 0. An index outside the seven days returns 1.
        /// </summary>
        public int GetSignInState(int index)
        {
            if (dicSignInDate.ContainsKey(index + 1))
            {
                if (dicSignInDate[index + 1])
                {
                    return 1; //已签到
                }
                var interval = toDay - beginTime;
                if (interval.Days == index)
                {
                    return 3; //补签
                }
                else if (interval.Days <= index)
                {
                    return 0; //正常签到中
                }
                return 2; //未补签
            }
            return 1;
        }

        /// <summary>
        /// Returns true while today is unsigned. Otherwise, within the cycle, it returns true if
        /// any past day is unsigned and no make-up has been used yet.
        /// </summary>
        public bool GetIsOnMainViewJump()
        {
            if (lastSignInTime < toDay) return true;
            var interval = toDay - beginTime;
            if (interval.Days > SevenDay) return false;
            for (int i = 0; i < interval.Days; i++)
            {
                if (!dicSignInDate[i+1])
                {
                    return !GetIsCompensateSignIn();
                }
            }
            return false;
        }
        
        public bool GetToDaySignIned()
        {
            return lastSignInTime >= toDay;
        }

        /// <summary>
        /// Takes effect once per day. dayIndex is the 1-based key, and a value outside 1 to 7 adds
        /// a new key rather than throwing. The action runs before Flush and the "SignInSuccess"
        /// notification.
        /// </summary>
        public void SetLastSignInTime(int dayIndex, Action action)
        {
            if (lastSignInTime < toDay)
            {
                lastSignInTime = toDay;
                var str = $"{lastSignInTime.Year},{lastSignInTime.Month},{lastSignInTime.Day}";
                DataSaver.Instance.CacheData(str, "lastSignInTime", "signInData");
                dicSignInDate[dayIndex] = true;
                DataSaver.Instance.CacheData(true, $"singIn{dayIndex}", "signInData");
                if (action != null) action();
                DataSaver.Instance.Flush();
                Notification.Instance.Notify("SignInSuccess");
            }
        }

        /// <summary>
        /// The ContainsKey check makes any integer safe to pass.
        /// </summary>
        public bool GetIsReceieved(int dayIndex)
        {
            return dicSignInDate.ContainsKey(dayIndex) && dicSignInDate[dayIndex];
        }

        /// <summary>
        /// dayIndex receives the 1-based current day. The method returns true only on day 7, when
        /// interval is 6, and only if the shard is not yet received.
        /// </summary>
        public bool GetIsRewardShard(ref int dayIndex)
        {
            dayIndex = -1;
            var interval = toDay - beginTime;
            dayIndex = interval.Days + 1;
            return interval.Days + 1 == SevenDay && !IsReceieveShard;
        }

        public void SetReceieveShardData()
        {
            IsReceieveShard = true;
            DataSaver.Instance.CacheData(true, "receieveShard", "signInData");
            DataSaver.Instance.Flush();
        }

        /// <summary>
        /// Scans all seven keys, not only past days, and returns the first unsigned one, or -1 when
        /// all are signed.
        /// </summary>
        public int GetCompensateSignInDay()
        {
            for (int i = 1; i <= SevenDay; i++)
            {
                if (!dicSignInDate[i])
                {
                    return i;
                }
            }
            return -1;
        }

        public void SetCompensateSignIn(int day)
        {
            if (!dicSignInDate.ContainsKey(day))
                return;
            dicSignInDate[day] = true;
            // The make-up date is the calendar date of that day in the cycle, for example
            // beginTime + 2 days for day 3. GetIsCompensateSignIn tests this date.
            compensateTime = beginTime.AddDays(day - 1);
            var str = $"{compensateTime.Year},{compensateTime.Month},{compensateTime.Day}";
            DataSaver.Instance.CacheData(str, "compensateTime", "signInData");
            DataSaver.Instance.CacheData(true, $"singIn{day}", "signInData");
            DataSaver.Instance.Flush();
            var config = GetSignInConfig(day);
            // Gold and lottery rewards are granted here only for configs whose type is not Hero.
            if (config.type != SignRewardType.Hero)
            {
                PlayerInfo.Instance.AddGold(config.RewardGold, (int)PanelDef.SevenDaySignInView);
                if(config.RewadLottery > 0)
                    DataStatistics.Instance.AddExchangeCount(config.RewadLottery);
            }
            Notification.Instance.Notify("CompensateSuccess");
        }

        public void ReceievedHero(SignInConfig config)
        {
            
        }

        /// <summary>
        /// Searches linearly for a matching Day and otherwise falls back to the first entry. It
        /// returns null only when the list is empty.
        /// </summary>
        public SignInConfig GetSignInConfig(int day)
        {
            var config = ConfigManager.Instance.GetConfig<SignInConfigs>(ControlConfig.SignInConfig);
            var cfgDatas = config.signInConfigs;
            for (int i = 0; i < cfgDatas.Length; i++)
            {
                if (cfgDatas[i].Day == day)
                {
                    return cfgDatas[i];
                }
            }

            if (cfgDatas.Length == 0) return null;
            return cfgDatas[0];
        }

        /// <summary>
        /// The flag is cleared again by LoadToDay on a new date or by AddDay.
        /// </summary>
        public void OnPopUp()
        {
            IsPopUped = true;
            DataSaver.Instance.CacheData(true, "popUped", "signInData");
            DataSaver.Instance.Flush();
        }

        /// <summary>
        /// Advances the tracked date by one day without reading the clock. It clears the popup,
        /// re-runs the reset check on the new date, and then raises "AddDay".
        /// </summary>
        public void AddDay()
        {
            toDay = toDay.AddDays(1);
            var str = $"{toDay.Year},{toDay.Month},{toDay.Day}";
            DataSaver.Instance.CacheData(str, "today", "signInData");
            IsPopUped = false;
            DataSaver.Instance.CacheData(false, "popUped", "signInData");
            DataSaver.Instance.Flush();
            CheckRestSignTime();
            Notification.Instance.Notify("AddDay");
        }
    }

}
