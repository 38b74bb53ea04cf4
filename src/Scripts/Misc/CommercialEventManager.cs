using System;
using System.Collections.Generic;
using F;
using UnityEngine;

namespace F.Commercial
{
    /// <summary>
    /// Ad placement ids. Each is TuPrefix plus an offset; for example, 402005 is 402000 + 5.
    /// </summary>
    public class AdConstant
    {
        private const int TuPrefix = 402000;
        /// <summary>
        /// 新手奖励双倍
        /// </summary>
        public const int TU_NEW_BEE_REWARD = 402005;
        /// <summary>
        /// 推荐英雄解锁
        /// </summary>
        public const int TU_RECOMEND_REWARD = 402014;
        /// <summary>
        /// 金币不足
        /// </summary>
        public const int TU_COIN_NOT_ENOUGH = 402001;
        /// <summary>
        /// 签到广告奖励
        /// </summary>
        public const int TuSignInVide = 402012;
        /// <summary>
        /// 签到补偿广告奖励
        /// </summary>
        public const int TuCompensateVide = 402013;
        /// <summary>
        /// 夺宝奖励双倍
        /// </summary>
        public const int TU_TREASURE_HUNT = 402057;
        /// <summary>
        /// 夺宝奖励增幅1.5
        /// </summary>
        public const int TU_TREASURE_HUNT_DOUBLE_REWARD = 402058;
        /// <summary>
        /// 关卡结束领取奖励
        /// </summary>
        public const int TU_GAME_OVER_REWARD = 402004;
        /// <summary>
        /// 通关双倍奖励
        /// </summary>
        public const int TU_GAME_PASS_DOUBLE_REWARD = 402002;
        /// <summary>
        /// 试用英雄
        /// </summary>
        public const int TU_TRY_HERO = 402103;
        /// <summary>
        /// 金币购买英雄
        /// </summary>
        public const int TU_BUY_HEOR_COIN_NOT_ENOUGH = 402007;
        /// <summary>
        /// 关卡开启
        /// </summary>
        public const int TU_LEVEL_COIN_NOT_ENOUGH = 402008;
        /// <summary>
        /// 通关开启抽奖次数
        /// </summary>
        public const int TU_GAME_PASS_OPEN_LOTTERY = 402020;
        /// <summary>
        /// 试炼关卡广告增幅1.5
        /// </summary>
        public const int TU_LEVEL_TRY = 402054;
        /// <summary>
        /// 关卡结束技能双倍
        /// </summary>
        public const int TU_SKILL_SELECT_ALL = 402016;
        /// <summary>
        /// 通关技能双倍
        /// </summary>
        public const int TU_SKILL_SELECT_DOUBLE = 402021;
        /// <summary>
        /// 复活
        /// </summary>
        public const int TU_RESUME = 402017;
        /// <summary>
        /// 暂停技能选择界面
        /// </summary>
        public const int TU_SKILL_SELECT_PAUSE = 402019;
        /// <summary>
        /// 试用并保留英雄
        /// </summary>
        public const int TU_HERO_TRY_NEW = 402018;
    }
    /// <summary>
    /// Holds at most one result callback per placement key.
    /// </summary>
    public class CommercialEventManager : MonoSingleton<CommercialEventManager>
    {
        /// <summary>
        /// 添加监听事件，当原来有同名的事件则替换为新的事件
        /// </summary>
        /// <param name="tu"></param>
        /// <param name="action"></param>
        public void RegisterAdListener(string tu, Action<bool> action)
        {
            mListeners[tu] = action;
        }

        public void UnRegisterAdListener(string tu){
            mListeners.Remove(tu);
        }
        
        /// <summary>
        /// Does nothing for an unregistered key. With autoRemove the listener is removed after it
        /// runs. A listener that re-registers the same key from inside its own callback is
        /// therefore removed too.
        /// </summary>
        public void NotifyAdResult(string tu, bool isOk,bool autoRemove = true){
            if (mListeners.ContainsKey(tu)){
                // A key registered with a null action is still consumed; the call itself is
                // skipped.
                mListeners[tu]?.Invoke(isOk);
                if (autoRemove)
                {
                    mListeners.Remove(tu);
                }
            }
            
        }
        private readonly OrderedDictionary<string, Action<bool>> mListeners
            = new OrderedDictionary<string, Action<bool>>();
    }
}
