/*
 * Drives the game through Game.Run text commands and checks what follows a fight: the result
 * screen's texts, gold, level and group unlocking, reward heroes, the result screen's hero list,
 * the buttons that lead on, and the lottery and treasure-hunt pop-ups after a pass. Each test
 * boots a new player with Home, starts a level with StartNewest and forces the outcome with End.
 * Retry then reruns the same level. Results are read both from PlayerInfo and HeroDataMgr state
 * and from the screen text that `show` prints. Text assertions are built from the Sub, Heroes and
 * Text path constants.
 */
using G.Model;
using G.UI;
using Host;
using UnityEngine.EventSystems;
using Xunit;

namespace Archer.Tests
{
    // Issue 7: after the fight: the result screen (CheckoutView), rewards, unlocking, reward heroes, what next.
    public class CheckoutTests
    {
        /// <summary>
        /// Path prefix of the result screen under the fight screen; click commands and the hero
        /// list path build on it.
        /// </summary>
        const string Sub = "FightingView/CheckoutView_sub/";
        const string Heroes = Sub + "heroList/Content/";
        const string Text = " CheckoutView_sub/";   // a text's path as `show` prints it

        /// <summary>
        /// Looks the group up on each call; expected rewards and costs come from this config, so
        /// the assertions follow the data rather than fixed numbers.
        /// </summary>
        static LevelGroupConfig Group(int id) => LevelController.Instance.GetLevelGroupConfigById(id);

        // A new player at home, the sign-in pop-up closed.
        static void Home()
        {
            // The agreement must be accepted, and the 4-second wait lets the home screen come up
            // before anything else is clicked.
            GameFixture.Boot();
            Game.Run("click EntryView/agreeView/btnAgree");
            Game.Run("wait 4");
            // The sign-in pop-up is closed only when the printed screen lists it.
            if (Game.Run("show").Contains("SevenDaySignInView")) Game.Run("click SevenDaySignInView/btnClose");
        }

        // The level screen's newest level, started and loaded; the screen as it started.
        static string StartNewest()
        {
            Game.Run("click MainView/btnCheckpoint");
            Game.Run("click LevelSelectView/preStartPanel/bottom/start_game");
            // The screen is captured before the 4-second load, so callers can check the pre-start
            // panel, such as its level card, which the load replaces.
            string s = Game.Run("show");
            Game.Run("wait 4");
            return s;
        }

        // The fight ends the way LevelController ends it (a loss: the revive offer declined); what was printed until
        // the result screen shows, and the screen then.
        static string End(LevelController.GameOverState state)
        {
            // Despite its name, TestToGameOverWin is called for every outcome; the state argument
            // picks it.
            LevelController.Instance.TestToGameOverWin(state);
            string log = "";
            // On a loss the revive offer opens first: one second lets it appear, then closing it
            // declines. A win or a draw goes straight on.
            if (state == LevelController.GameOverState.Fail)
            {
                log += Game.Run("wait 1");
                log += Game.Run("click ResumeView/Button_close");
            }
            // The waits' printed logs are kept because events such as the gameLevelPass call and
            // the pop-up buttons show up there.
            log += Game.Run("wait 4.5");
            return log + Game.Run("show");
        }

        static void Retry()
        {
            // Retry starts the same level again and charges levelPlayCost again.
            Game.Run("click " + Sub + "btnRetry");
            Game.Run("wait 4");
        }

        [Fact]
        public void Win_PaysFirstPassOnceThenRepeatReward_UnlocksNextLevel_LossPaysNothing()
        {
            Home();
            // subLevel[0] is level 1-1, the level that StartNewest opens for a new player.
            var sub = Group(1).subLevel[0];
            int gold = PlayerInfo.Instance.Gold;
            StartNewest();
            string s = End(LevelController.GameOverState.Win);
            Assert.Contains(Text + "txtResult: \"胜利\"", s);
            Assert.Contains(Text + "txtScore: \"1:0\"", s);
            Assert.Contains(Text + "reward/txtReward: \"+" + sub.levelRewardFirstPass + "\"", s);
            // Gold = start − play cost + first-pass reward; for example, 100 − 10 + 50 = 140.
            Assert.Equal(gold - sub.levelPlayCost + sub.levelRewardFirstPass, PlayerInfo.Instance.Gold);
            // Only the next level unlocks: 1-2 but not 1-3.
            Assert.True(PlayerInfo.Instance.IsSubLevelUnlock(1, 2));
            Assert.False(PlayerInfo.Instance.IsSubLevelUnlock(1, 3));
            Assert.Contains("[android] gameLevelPass(1)", s);

            // Gold is read again before each retry, so each check covers only that fight's cost
            // and reward.
            gold = PlayerInfo.Instance.Gold;
            Retry();
            s = End(LevelController.GameOverState.Win);
            // A repeated win pays levelReward rather than the first-pass reward.
            Assert.Contains(Text + "reward/txtReward: \"+" + sub.levelReward + "\"", s);
            Assert.Equal(gold - sub.levelPlayCost + sub.levelReward, PlayerInfo.Instance.Gold);
            // Passing 1-1 again unlocks nothing more, so the group's unlock count stays 2.
            Assert.Equal(2, PlayerInfo.Instance.GetGroupMaxUnlockCount(1));

            gold = PlayerInfo.Instance.Gold;
            Retry();
            // A loss shows no reward text, reports no pass and only charges the play cost.
            s = End(LevelController.GameOverState.Fail);
            Assert.Contains(Text + "txtResult: \"失败\"", s);
            Assert.DoesNotContain(Text + "reward/txtReward", s);
            Assert.DoesNotContain("gameLevelPass", s);
            Assert.Equal(gold - sub.levelPlayCost, PlayerInfo.Instance.Gold);
        }

        [Fact]
        public void WinAtAGroupsLastLevel_UnlocksTheNextGroup()
        {
            Home();
            PlayerInfo.Instance.SetUnlockSubLevel(1, 2);   // 1-1 and 1-2 passed: 1-3, the group's last, is the newest
            // StartNewest returns the pre-start screen, whose card shows the level that opened.
            Assert.Contains("goldPayShow/title/CardNumber: \"第3关\"", StartNewest());
            Assert.False(PlayerInfo.Instance.IsGroupLevelUnlock(2));
            // The reported number follows the level passed: 1 for 1-1 above, 3 here.
            Assert.Contains("[android] gameLevelPass(3)", End(LevelController.GameOverState.Win));
            Assert.True(PlayerInfo.Instance.IsGroupLevelUnlock(2));
            Assert.True(PlayerInfo.Instance.IsSubLevelUnlock(2, 1));

            // After a group's last level, Continue opens the unlock window for the next group,
            // which is shown as selected with its first level's first-pass reward.
            Game.Run("click " + Sub + "btnContinue");
            string s = Game.Run("show");
            Assert.Contains("unlockSceneWindow/tip_bg/up_tip/scene_name: \"" + Group(2).groupName + "\"", s);
            Assert.Contains("group2/Image_bg/Image_out_line/Text: \"已选中\"", s);
            Assert.Contains("reward_number: \"" + Group(2).subLevel[0].levelRewardFirstPass + "\"", s);
        }

        [Fact]
        public void RewardHero_FirstLossGivesNotPassHero_WinGivesRewardHero_ReceiveOrUse()
        {
            Home();
            var sub = Group(1).subLevel[0];
            // The config object is changed in place, so finally puts the original ids back for the
            // tests that follow.
            int heroWin = sub.rewardHeroID, heroLoss = sub.rewardHeroIDNotPass;
            try
            {
                sub.rewardHeroID = 4;
                sub.rewardHeroIDNotPass = 5;
                StartNewest();
                // A first loss gives the not-pass hero, 5, and its pop-up offers Receive and Use
                // but not Get.
                string s = End(LevelController.GameOverState.Fail);
                Assert.True(HeroDataMgr.Instance.GetIsHasHero(5));
                Assert.Contains("click GetNewHeroView/Canvas/btnReceive", s);
                Assert.Contains("click GetNewHeroView/Canvas/btnUse", s);
                Assert.DoesNotContain("click GetNewHeroView/Canvas/btnGet", s);
                // Receive closes the pop-up and keeps hero 1 fighting; hero 5 joins the list with
                // a Change button.
                Game.Run("click GetNewHeroView/Canvas/btnReceive");
                s = Game.Run("show");
                Assert.DoesNotContain("GetNewHeroView", s);
                Assert.Equal(1, HeroDataMgr.Instance.CurFightHeroId);
                Assert.Contains("click " + Heroes + "hero5/btnChange", s);

                // A second loss: hero 5 is owned by now.
                Retry();
                Assert.DoesNotContain("GetNewHeroView", End(LevelController.GameOverState.Fail));   // owned now

                Retry();
                // The win gives hero 4; Use makes it the fighting hero, and its entry then shows
                // btnFighting instead of btnChange.
                s = End(LevelController.GameOverState.Win);
                Assert.True(HeroDataMgr.Instance.GetIsHasHero(4));
                Game.Run("click GetNewHeroView/Canvas/btnUse");
                Assert.Equal(4, HeroDataMgr.Instance.CurFightHeroId);
                Assert.Contains("click " + Heroes + "hero4/btnFighting", Game.Run("show"));
            }
            finally
            {
                sub.rewardHeroID = heroWin;
                sub.rewardHeroIDNotPass = heroLoss;
            }
        }

        [Fact]
        public void HeroList_ChangeToAnOwnedHero_TryOneThroughItsAd()
        {
            Home();
            // Hero 3 is owned before the fight, so the result screen's list offers a Change button
            // for it.
            HeroDataMgr.Instance.AddHero(3, RewardHeroGetWayType.Receive);
            StartNewest();
            End(LevelController.GameOverState.Win);
            Game.Run("click " + Heroes + "hero3/btnChange");
            Assert.Equal(3, HeroDataMgr.Instance.CurFightHeroId);
            string s = Game.Run("show");
            Assert.Contains("click " + Heroes + "hero3/btnFighting", s);
            Assert.Contains("click " + Heroes + "hero1/btnChange", s);

            Game.Run("click " + Heroes + "hero2/btnTry");   // the ad stand-in: no ad watched
            // Try without a finished ad sets no trial hero, which stays 0.
            Assert.Equal(0, HeroDataMgr.Instance.TryHeroId);
            Assert.Null(EventSystem.Click(Game.Find(Heroes + "hero2/btnTry")));
            DataStatistics.Instance.AdResultSuccess_A2U("402103");   // watched
            Assert.Equal(2, HeroDataMgr.Instance.CurFightHeroId);
            Assert.Contains("click " + Heroes + "hero2/btnFighting", Game.Run("show"));

            Retry();
            // The retried fight's player is the trial hero, 2.
            Assert.Equal(2, LevelController.Instance.GetCurrentHeroConfig(global::Hero.HeroType.Player).id);
            Assert.Equal(3, HeroDataMgr.Instance.CurFightHeroId);   // the trial is for one fight
        }

        [Fact]
        public void WhatNext_ContinueOpensTheNewestLevel_RetryRestartsThisLevel_HomeAndThePhonesGotoGameReturnHome()
        {
            Home();
            StartNewest();
            End(LevelController.GameOverState.Win);
            // Continue leaves the fight and opens the level screen on the newest level, which is
            // 1-2 once 1-1 is passed.
            Game.Run("click " + Sub + "btnContinue");
            string s = Game.Run("show");
            Assert.Null(UIManager.Instance.GetUiView<FightingView>());
            Assert.Contains("level2/Offset/effect/Text: \"最新\"", s);
            Assert.Contains("reward_number: \"" + Group(1).subLevel[1].levelRewardFirstPass + "\"", s);

            Game.Run("click LevelSelectView/preStartPanel/bottom/start_game");
            Game.Run("wait 4");
            // The old fight screen is kept so that, after Retry, Unity's bool conversion can show
            // it was destroyed.
            var fight = UIManager.Instance.GetUiView<FightingView>();
            End(LevelController.GameOverState.Draw);
            // After a draw, Retry shows the level 2 pre-start panel again before the load.
            Game.Run("click " + Sub + "btnRetry");
            Assert.Contains("goldPayShow/title/CardNumber: \"第2关\"", Game.Run("show"));
            Game.Run("wait 4");
            Assert.False(fight);   // destroyed: the new fight has a fresh screen
            Assert.NotNull(UIManager.Instance.GetUiView<FightingView>());
            Assert.DoesNotContain("CheckoutView_sub", Game.Run("show"));

            End(LevelController.GameOverState.Win);
            // Home closes the fight screen and shows the main view.
            Game.Run("click " + Sub + "btnHome");
            Assert.Null(UIManager.Instance.GetUiView<FightingView>());
            string s2 = Game.Run("show");
            Assert.DoesNotContain("FightingView", s2);
            Assert.Contains("click MainView/btnCheckpoint", s2);

            StartNewest();
            End(LevelController.GameOverState.Win);
            DataStatistics.Instance.GotoGame_A2U();   // the phone, back from its lottery screen
            Assert.DoesNotContain("FightingView", Game.Run("show"));
            // A fight started after GotoGame carries over no result screen.
            StartNewest();
            Assert.DoesNotContain("CheckoutView_sub", Game.Run("show"));
        }

        [Fact]
        public void AfterAPass_LotteryChanceThenTreasureHunt_AHeroWonThereJoinsTheList_FiveTimesADay()
        {
            Home();
            // With four shows counted, this pass makes the fifth.
            for (int i = 0; i < 4; i++) TreasureHuntDataMgr.Instance.ShowFightHeroView();   // shown four times today
            StartNewest();
            string s = End(LevelController.GameOverState.Win);
            Assert.Contains("Windows_bg/upgrade: \"恭喜通关成功\"", s);
            Assert.DoesNotContain("TreasureHuntView", s);
            Game.Run("click LotteryChance/Windows_bg/Open");   // no ad watched
            Assert.DoesNotContain("congratulation_chance", Game.Run("show"));
            Assert.Null(EventSystem.Click(Game.Find("LotteryChance/Windows_bg/Open")));
            DataStatistics.Instance.AdResultSuccess_A2U("402020");   // watched
            Assert.Contains("click LotteryChance/congratulation_chance/Button_get", Game.Run("show"));

            Game.Run("click LotteryChance/congratulation_chance/Button_get");
            s = Game.Run("show");
            Assert.DoesNotContain("LotteryChance", s);
            Assert.Contains("click TreasureHuntView/btnHunt", s);
            UIManager.Instance.GetUiView<TreasureHuntView>().OnTreasureHuntTest(4);   // hero 5
            // Get adds the won hero to the list, where Change then makes it the fighting hero.
            Game.Run("click GetNewHeroView/Canvas/btnGet");
            Game.Run("click TreasureHuntView/btnClose");
            Game.Run("click " + Heroes + "hero5/btnChange");
            Assert.Equal(5, HeroDataMgr.Instance.CurFightHeroId);

            Retry();
            End(LevelController.GameOverState.Fail);
            // One second after the loss lets any pop-up appear before the check that none does.
            s = Game.Run("wait 1") + Game.Run("show");
            Assert.DoesNotContain("LotteryChance", s);
            Assert.DoesNotContain("TreasureHuntView", s);   // the fifth was today's last
        }
    }
}
