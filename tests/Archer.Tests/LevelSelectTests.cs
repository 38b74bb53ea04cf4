/*
 * Drives the level-select flow, from the home screen's level button to a loaded fight, through the
 * host's text commands. Checks search the host's text dump of the screen with substring and regex
 * matches on node paths and their text. Home boots a new save without asserting, and OpenLevels
 * opens LevelSelectView and returns the dump. Between those calls, tests set progress, gold and
 * heroes through PlayerInfo and HeroDataMgr. Expected costs, rewards and names come from the level
 * group and hero configs at run time.
 */
using System.Text.RegularExpressions;
using G.Model;
using G.UI;
using Host;
using UnityEngine;
using Xunit;

namespace Archer.Tests
{
    // Issue 5: choosing a level from the home screen's level button and starting a fight.
    public class LevelSelectTests
    {
        /// <summary>
        /// Path prefixes for the group list, the level list of the selected group, and the cost
        /// page's start button.
        /// </summary>
        const string Groups = "LevelSelectView/scrollViewLevelGroup/Viewport/Content/";
        const string Levels = "LevelSelectView/scrollViewLevelSub/Viewport/Content/";
        const string Start = "LevelSelectView/preStartPanel/bottom/start_game";

        static LevelGroupConfig Group(int id) => LevelController.Instance.GetLevelGroupConfigById(id);
        static string Hero(int id) => HeroDataMgr.Instance.GetHeroConfig(id).name;

        // A new player at home, the sign-in pop-up closed.
        static void Home()
        {
            // Every step uses Game.Run directly, so a refused tap does not fail the test here. The
            // agree button is always tapped, which suits the new save folder each call gets.
            GameFixture.Boot();
            Game.Run("click EntryView/agreeView/btnAgree");
            Game.Run("wait 4");
            if (Game.Run("show").Contains("SevenDaySignInView")) Game.Run("click SevenDaySignInView/btnClose");
        }

        static string OpenLevels()
        {
            // Only the level button's tap is asserted; the returned dump is what most checks below
            // search.
            Assert.DoesNotContain("refused", Game.Run("click MainView/btnCheckpoint"));
            return Game.Run("show");
        }

        [Fact]
        public void LevelsShowUnlockStateStarsNewestAndHeroCard_NewGroupWindowOnce()
        {
            Home();
            string s = OpenLevels();
            Assert.Contains("group1/Image_bg/Image_out_line/Text: \"已选中\"", s);
            Assert.Contains("group1/Text_cross_info: \"0/3\"", s);
            Assert.Contains("group2/Image_bg_try/tip: \"未解锁\"", s);
            Assert.Contains("level1/Offset/effect/Text: \"最新\"", s);
            Assert.Contains("level1/Offset/Image_star_node/star1", s);
            Assert.DoesNotContain("level1/Offset/Image_star_node/star2", s);   // level 1-1 has one star
            Assert.Contains("level2/Offset/Image_bg/Image_lock/Text: \"未解锁\"", s);
            Assert.Contains("Image_anchor_hero/Image_name/Text: \"" + Hero(HeroDataMgr.Instance.CurFightHeroId) + "\"", s);
            Assert.DoesNotContain("unlockSceneWindow", s);

            // what the checkout does when group 1's last level is passed (LevelController.TryUnUnLockNewLevel)
            PlayerPrefs.SetInt("isUnlockNewScene", 2);
            // Group 2 is unlocked and group 1's third level marked passed. Reopening the list must
            // then show the unlock window naming group 2, select group 2 and count group 1 as 3/3.
            PlayerInfo.Instance.SetUnlockGroupLevel(2);
            PlayerInfo.Instance.SetUnlockSubLevel(1, 3);
            Game.Run("click LevelSelectView/btnReturn");
            s = OpenLevels();
            Assert.Contains("unlockSceneWindow/tip_bg/up_tip/scene_name: \"" + Group(2).groupName + "\"", s);
            Assert.Contains("group2/Image_bg/Image_out_line/Text: \"已选中\"", s);
            Assert.Contains("group1/Text_cross_info: \"3/3\"", s);
            // Once the window has been closed, a later visit must not show it again.
            Game.Run("click LevelSelectView/unlockSceneWindow/Button_Close");
            Game.Run("click LevelSelectView/btnReturn");
            Assert.DoesNotContain("unlockSceneWindow", OpenLevels());
        }

        [Fact]
        public void UnlockedLevelOpensCostPage_LockedOneShowsTip()
        {
            Home();
            PlayerInfo.Instance.SetUnlockSubLevel(1, 1);   // 1-1 passed: 1-2 is the newest
            var sub = Group(1).subLevel;
            string s = OpenLevels();
            // With 1-1 passed, the cost page opens on the newest level, 1-2 (subLevel index 1),
            // with its first-pass reward. Tapping the passed level1 switches the reward to
            // levelReward, while the cost stays levelPlayCost.
            Assert.Contains("reward_number: \"" + sub[1].levelRewardFirstPass + "\"", s);
            Assert.Contains("expend_numbel: \"" + sub[1].levelPlayCost + "\"", s);
            Game.Run("click " + Levels + "level1");
            s = Game.Run("show");
            Assert.Contains("reward_number: \"" + sub[0].levelReward + "\"", s);
            Assert.Contains("expend_numbel: \"" + sub[0].levelPlayCost + "\"", s);
            Assert.DoesNotContain("unlockTipsWindow", s);
            // level3 is still locked, so the tap opens the tip window instead of changing the cost
            // page.
            Game.Run("click " + Levels + "level3");
            Assert.Contains("unlockTipsWindow/tip", Game.Run("show"));
            Game.Run("click LevelSelectView/unlockTipsWindow/Button_know");
            Assert.DoesNotContain("unlockTipsWindow", Game.Run("show"));
        }

        [Fact]
        public void StartWithEnoughGold_PaysAtLoadingAndLoadsTheFight()
        {
            Home();
            // Hero 3 is added and made the fighter, so the fight header later reads its name with
            // level 4. The opponent is the first AI_HeroID of level 1-1.
            HeroDataMgr.Instance.AddHero(3, RewardHeroGetWayType.Receive, 4);
            HeroDataMgr.Instance.ChangeFightHeroId(3);
            var sub = Group(1).subLevel[0];
            int ai = sub.aiData.AI_HeroID[0], gold = PlayerInfo.Instance.Gold;
            OpenLevels();
            Game.Run("click " + Start);
            string s = Game.Run("show");
            Assert.Contains("goldPayShow/title/CardNumber: \"第1关\"", s);
            Assert.Contains("hero_head_bg/hero_name: \"" + Hero(3) + "\"", s);
            Assert.Contains("hero_head_bg_ai/hero_name: \"" + Hero(ai) + "\"", s);
            Assert.Equal(gold, PlayerInfo.Instance.Gold);
            Game.Run("wait 0.3");
            Game.Run("click " + Start);   // a second tap before the loading screen: one loading, one fight, one charge

            Game.Run("wait 1.5");
            s = Game.Run("show");
            Assert.Contains("LoadingView\n  Text_title: \"" + Group(1).groupName + "\"\n  Text_order: \"第1关\"", s.Replace("\r", ""));
            // Despite two start taps, after 1.5 s the loading screen shows the group and level,
            // and the cost has been taken once.
            Assert.Equal(gold - sub.levelPlayCost, PlayerInfo.Instance.Gold);
            // Two more seconds end loading: LevelSelectView is gone, the fight's damage-number
            // view exists, and the timer reads between 02:50 and 02:59.
            Game.Run("wait 2");
            s = Game.Run("show");
            Assert.DoesNotContain("LoadingView", s);
            Assert.Null(UIManager.Instance.GetUiView<LevelSelectView>());
            Assert.NotNull(UIManager.Instance.GetUiView<FloatHurtNumView>());
            Assert.Matches("Panel_info_time/Text_time: \"02:5\\d\"", s);
            Assert.Contains("Panel_info_hero/Text_hero_grade: \"" + Hero(3) + "   等级4\"", s);
            Assert.Contains("Panel_info_hero_ai/Text_hero_grade: \"" + Hero(ai) + "   等级" + sub.aiData.aiHeroLevel + "\"", s);

            // The controller's hero configs, the scene prefab clone and both heroes' spine
            // animations confirm the fight loaded hero 3 against the AI hero. Gold is checked
            // again so that no second charge came during loading.
            var lc = LevelController.Instance;
            Assert.Equal(3, lc.GetCurrentHeroConfig(global::Hero.HeroType.Player).id);
            Assert.Equal(ai, lc.GetCurrentHeroConfig(global::Hero.HeroType.AI).id);
            Assert.NotNull(GameObject.Find(Group(1).scenePrefabName + "(Clone)"));
            Assert.NotNull(HeroController.Instance.heroPlayer.spineAnimation);
            Assert.NotNull(HeroController.Instance.heroAI.spineAnimation);
            Assert.Equal(gold - sub.levelPlayCost, PlayerInfo.Instance.Gold);
        }

        [Fact]
        public void TooLittleGold_GetButtonGrants10000AndReturnsToCostPage()
        {
            Home();
            // Leaves 500 gold, below level 1-1's cost, so start opens the gold-short window
            // instead of the pay panel. btnGet then gives 500 + 10000 = 10500 and returns to the
            // cost page, where start now reaches the pay panel.
            PlayerInfo.Instance.MinusGold(PlayerInfo.Instance.Gold - 500, -1);
            OpenLevels();
            Game.Run("click " + Start);
            string s = Game.Run("show");
            Assert.Contains("goldNotEnoughTipWindow/tip_bg/bottom_tip/mid_text: \"" + Group(1).subLevel[0].levelPlayCost + "\"", s);
            Assert.DoesNotContain("preStartPanel", s);
            Assert.DoesNotContain("goldPayShow", s);

            Game.Run("click LevelSelectView/goldNotEnoughTipWindow/btnGet");
            Assert.Equal(10500, PlayerInfo.Instance.Gold);
            s = Game.Run("show");
            Assert.DoesNotContain("goldNotEnoughTipWindow", s);
            Assert.Contains("click " + Start, s);
            Game.Run("click " + Start);
            Assert.Contains("goldPayShow/title/CardNumber", Game.Run("show"));
        }

        [Fact]
        public void UpgradeButtonOpensHeroSelectOnFightingHero_BackCloses()
        {
            Home();
            // With hero 2 owned and fighting, the hero card names it, and the upgrade button must
            // open HeroSelectView with hero 2's entry selected.
            HeroDataMgr.Instance.AddHero(2, RewardHeroGetWayType.Receive);
            HeroDataMgr.Instance.ChangeFightHeroId(2);
            Assert.Contains("Image_anchor_hero/Image_name/Text: \"" + Hero(2) + "\"", OpenLevels());
            Game.Run("click LevelSelectView/Image_anchor_hero/Button_upgrade");
            string s = Game.Run("show").Replace("\r", "");
            Assert.Contains("HeroSelectView", s);
            Assert.Matches("selectBg/txt: \"已选中\"\n.*txtName: \"" + Regex.Escape(Hero(2)) + "\"", s);
            if (s.Contains("TreasureHuntView")) Game.Run("click TreasureHuntView/btnClose");   // HeroSelectView's own daily pop-up
            Game.Run("click HeroSelectView/LeftTop/btnClose");
            // Closing the hero list returns to LevelSelectView. Its return button then closes it,
            // and the dump starts with MainView.
            Assert.Contains("click LevelSelectView/btnReturn", Game.Run("show"));

            Game.Run("click LevelSelectView/btnReturn");
            Assert.Null(UIManager.Instance.GetUiView<LevelSelectView>());
            Assert.StartsWith("> show\nMainView", Game.Run("show").Replace("\r", ""));
        }
    }
}
