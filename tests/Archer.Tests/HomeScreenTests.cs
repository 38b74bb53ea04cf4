/*
 * Drives the home screen through the host's text commands the way a player would. Each test boots
 * a fresh game with GameFixture.Boot, taps nodes by path, and checks both the visible UI text and
 * the model singletons such as PlayerInfo and HeroDataMgr. Home gets past the entry agreement and
 * the sign-in pop-up to MainView, and OpenHeroes then reaches the hero list; most tests call them
 * in that order. Gold starts at 100000 on a new save, and the expected numbers below are worked
 * from that. Tests that pass the same save folder to Home twice check what survives a restart.
 */
using F;
using G.Model;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Archer.Tests.GameFixture;

namespace Archer.Tests
{
    // The home screen's jobs (issue 3), played through the host as a player would.
    public class HomeScreenTests
    {
        /// <summary>
        /// Path of the hero list's content node; its children are the hero entries, in the order
        /// the browse test checks.
        /// </summary>
        const string Items = "HeroSelectView/Left/Scroll View/Viewport/Content";

        /// <summary>
        /// Boot resets the engine and the game's static state first, so each call starts from
        /// nothing but what the save folder holds; with null a new empty folder is used. The agree
        /// button is tapped only when it is active, so the helper works whether or not it shows on
        /// that start. The 4-second wait lets the game reach the home screen before the sign-in
        /// pop-up is checked.
        /// </summary>
        static void Home(string save = null)
        {
            GameFixture.Boot(save);
            var agree = Object.FindObjectOfType<EntryView>().btnAgree.gameObject;
            if (agree.activeInHierarchy) Click(Game.PathOf(agree));
            Game.Run("wait 4");
            if (Shown("SevenDaySignInView")) Click("SevenDaySignInView/btnClose");
            Assert.True(Shown("MainView"));
        }

        /// <summary>
        /// Opens the hero list from the home screen and asserts it is on top, so callers can tap
        /// inside HeroSelectView by path.
        /// </summary>
        static void OpenHeroes()
        {
            Click("MainView/BottomLeft/btnHero");
            if (Shown("TreasureHuntView")) Click("TreasureHuntView/btnClose");   // it pops up on the first 3 visits a day
            Assert.True(Shown("HeroSelectView"));
        }

        static HeroConfig Config(int id) => HeroDataMgr.Instance.GetHeroConfig(id);
        static int Gold => PlayerInfo.Instance.Gold;

        /// <summary>
        /// The list has 11 entries, and entry i names the hero with config id i+1, so list order
        /// follows id. The #3 suffix picks the third clone, child index 2. btnLeft then moves the
        /// selection to index 1, hero 2. Its level-1 stats must match what the attribute helper
        /// derives from its config, with defence being the level-1 base plus the hero's own
        /// defendValue.
        /// </summary>
        [Fact]
        public void BrowseHeroes_ListsAllAndShowsTheSelectedHerosStats()
        {
            Home();
            OpenHeroes();
            var content = Game.Find(Items).transform;
            Assert.Equal(11, content.childCount);
            for (int i = 0; i < 11; i++)
                Assert.Equal(Config(i + 1).name, content.GetChild(i).Find("root/txtName").GetComponent<Text>().text);

            Click(Items + "/HeroSelectViewItem(Clone)#3");
            Assert.True(content.GetChild(2).Find("root/selectBg").gameObject.activeSelf);
            Click("HeroSelectView/btnLeft");
            var hero2 = Config(2);
            Assert.True(content.GetChild(1).Find("root/selectBg").gameObject.activeSelf);
            Assert.Equal(HeroAtributeHelper.GetAttackByLevel(hero2.attack, 1).ToString(), Text("HeroSelectView/Right/txtAttack"));
            Assert.Equal(HeroAtributeHelper.GetHPByLevel(hero2.hpValue, 1).ToString(), Text("HeroSelectView/Right/txtHP"));
            Assert.Equal((HeroAtributeHelper.GetDeffendByLevel(1) + hero2.defendValue).ToString(), Text("HeroSelectView/Right/txtDef"));
            Assert.Equal(hero2.bulletCount.ToString(), Text("HeroSelectView/Right/txtWeaponCount"));
            Assert.Equal(hero2.bulletMakeInterval.ToString(), Text("HeroSelectView/Right/txtCdNum"));
            // Hero 2's price label; the buy test shows it costs 30000, since 100000 minus its cost
            // leaves 70000.
            Assert.Equal("3万", content.GetChild(1).Find("root/txtCost").GetComponent<Text>().text);
            Click("HeroSelectView/btnLeft");
            // A second btnLeft reaches hero 1, the owned starting hero, at level 1 of 10; its
            // level-up price is 1 × 10000.
            Assert.Equal("等级 1/<color=#D1FF93>10</color>", Text("HeroSelectView/Right/txtLevel"));
            Assert.Equal("1万", Text("HeroSelectView/Right/btnLevelUp/txtPrice"));
        }

        [Fact]
        public void ChooseHero_MakesAnOwnedHeroTheFighterAndHomeShowsItsName()
        {
            Home();
            OpenHeroes();
            // btnRight moves from hero 1 to hero 2, which must be bought and its reward view
            // closed before btnChange can make it the fighter; the home header then shows hero 2's
            // name.
            Click("HeroSelectView/btnRight");
            Click("HeroSelectView/btnBuy");
            Click("GetNewHeroView/Canvas/btnClose");
            Click("HeroSelectView/btnChange");
            Assert.Equal(2, HeroDataMgr.Instance.CurFightHeroId);
            Assert.True(Shown("HeroSelectView/imgFighting"));
            Click("HeroSelectView/LeftTop/btnClose");
            Assert.Equal(Config(2).name, Text("MainView/imgHeadBg/txtName"));
        }

        [Fact]
        public void BuyHero_TakesItsPriceAndTheHeroStaysOwnedAfterARestart()
        {
            // The same folder is booted twice: the second Home is the player's next start. The
            // purchase and the gold left, 100000 − 30000 = 70000, must both come back from the
            // save.
            string save = GameFixture.NewSaveDir();
            Home(save);
            OpenHeroes();
            Click("HeroSelectView/btnRight");
            Click("HeroSelectView/btnBuy");
            Assert.Equal(100000 - Config(2).buyCost, Gold);
            Assert.True(Shown("GetNewHeroView"));
            Assert.True(HeroDataMgr.Instance.GetIsHasHero(2));

            Home(save);
            Assert.True(HeroDataMgr.Instance.GetIsHasHero(2));
            Assert.Equal(70000, Gold);
        }

        [Fact]
        public void BuyHero_WithTooLittleGold_SaysSoAndTakesNothing()
        {
            Home();
            OpenHeroes();
            for (int i = 0; i < 3; i++) Click("HeroSelectView/btnRight");   // hero 4: 80000
            Click("HeroSelectView/btnBuy");                                   // 100000 left
            Click("GetNewHeroView/Canvas/btnClose");
            Click("HeroSelectView/btnLeft");                                  // hero 3: 50000
            Click("HeroSelectView/btnBuy");
            // Hero 4 at 80000 leaves 20000, short of hero 3's 50000, so the second buy changes
            // neither gold nor ownership. Instead the refusal view opens, and closing it leaves
            // the hero list on top.
            Assert.Equal(20000, Gold);
            Assert.False(HeroDataMgr.Instance.GetIsHasHero(3));
            Assert.Equal("金币不足，无法购买该英雄", Text("UpgradeUnsuccessfulView/txtTip"));
            Click("UpgradeUnsuccessfulView/btnClose");
            Assert.False(Shown("UpgradeUnsuccessfulView"));
            Assert.True(Shown("HeroSelectView"));
        }

        [Fact]
        public void LevelUp_TakesLevelTimes10000AndShowsTheGains()
        {
            Home();
            OpenHeroes();
            // Level-up costs the current level × 10000: going from 1 to 2 takes 10000 and leaves
            // 90000. The HP row is hidden for this step, tapping the view closes it, and the price
            // then reads 2 × 10000.
            Click("HeroSelectView/Right/btnLevelUp");
            Assert.Equal(2, HeroDataMgr.Instance.GetHeroInfo(1).Level);
            Assert.Equal(90000, Gold);
            Assert.Equal("攻击力   +16", Text("LevelUpView/Image/ImageAttack/txtAttack"));
            Assert.Equal("防御力   +2", Text("LevelUpView/Image/ImageDef/txtDef"));
            Assert.False(Shown("LevelUpView/Image/ImageHP"));
            Click("LevelUpView");
            Assert.False(Shown("LevelUpView"));
            Assert.Equal("2万", Text("HeroSelectView/Right/btnLevelUp/txtPrice"));
        }

        [Fact]
        public void LevelUp_ShortOfGold_OpensUpgradeUnsuccessfulView()
        {
            Home();
            OpenHeroes();
            for (int i = 0; i < 3; i++) Click("HeroSelectView/btnRight");
            Click("HeroSelectView/btnBuy");                                   // hero 4: 20000 left
            Click("GetNewHeroView/Canvas/btnClose");
            for (int i = 0; i < 3; i++) Click("HeroSelectView/btnLeft");
            Click("HeroSelectView/Right/btnLevelUp");                         // level 2: 10000 left
            Click("LevelUpView");
            Click("HeroSelectView/Right/btnLevelUp");                         // level 3 costs 20000
            // Gold is 20000 after hero 4 and 10000 after taking hero 1 to level 2. Level 3 needs 2
            // × 10000 = 20000, so the tap changes neither level nor gold and shows the shared
            // refusal text.
            Assert.Equal(2, HeroDataMgr.Instance.GetHeroInfo(1).Level);
            Assert.Equal(10000, Gold);
            Assert.Equal("无法升级：已达最高等级或金币不足", Text("UpgradeUnsuccessfulView/txtTip"));
        }

        [Fact]
        public void LevelUp_AtMaxLevel_TheButtonIsGoneAndATapIsRefused()
        {
            Home();
            PlayerInfo.Instance.AddGold(350000);                              // 450000: levels 1..9 cost 10000 x (1+..+9)
            OpenHeroes();
            // Nine rounds take hero 1 through levels 1 to 9, each closing LevelUpView, which would
            // otherwise cover the button. This spends gold to exactly 0, matching the 100000 +
            // 350000 available.
            for (int level = 1; level < 10; level++)
            {
                Click("HeroSelectView/Right/btnLevelUp");
                Click("LevelUpView");
            }
            Assert.Equal(10, HeroDataMgr.Instance.GetHeroInfo(1).Level);
            Assert.Equal(0, Gold);
            // At level 10 the button is hidden and the host refuses the tap. Game.Run is called
            // directly because Click would fail on that refusal, and the level is checked again to
            // show the refused tap changed nothing.
            Assert.Contains("refused: HeroSelectView/Right/btnLevelUp: hidden", Game.Run("click HeroSelectView/Right/btnLevelUp"));
            Assert.Equal("10/<color=#D1FF93><size=26>10</size></color>", Text("HeroSelectView/Right/imgLevel/txtLevel"));
            Assert.Equal(10, HeroDataMgr.Instance.GetHeroInfo(1).Level);
        }

        [Fact]
        public void SkillIcon_ShowsTheSkillTextForTenSecondsOrUntilTapped()
        {
            Home();
            OpenHeroes();
            Click("HeroSelectView/Right/imgSkillIcon");
            const string tip = "HeroSelectView/Right/imgSkillIcon/SkillTipView(Clone)";
            Assert.Equal(Config(1).skillData.skillDes, Text(tip + "/Text"));
            Assert.Contains(Config(1).skillData.skillDes, Game.Run("show"));
            // After ten seconds the tip has left the host's dump on its own; the next steps open
            // it again and close it by tapping the tip itself.
            Game.Run("wait 10");
            Assert.DoesNotContain(Config(1).skillData.skillDes, Game.Run("show"));
            Click("HeroSelectView/Right/imgSkillIcon");
            Click(tip);
            Assert.DoesNotContain(Config(1).skillData.skillDes, Game.Run("show"));
        }

        [Fact]
        public void UpgradeHint_After20IdleSeconds_LeadsToTheLevelUpButton()
        {
            Home();
            for (int i = 0; i < 3; i++)   // the first 3 visits a day pop up TreasureHuntView, which ends the hint
            {
                OpenHeroes();
                Click("HeroSelectView/LeftTop/btnClose");
            }
            // 21 idle seconds, just past the 20 named in the test, set GuideMgr's upgrade hint.
            // Its mask holds clones of the hero and level-up buttons, and tapping them in turn
            // levels hero 1 to 2, ends the hint and hides the guide.
            Game.Run("wait 21");
            Assert.True(GuideMgr.Instance.IsUpGradeGuid);
            Click("GuideMaskView(Clone)/imgMaskBox/btnHero(Clone)");
            Assert.True(Shown("HeroSelectView"));
            Click("GuideMaskView(Clone)/imgMaskBox/btnLevelUp(Clone)");
            Assert.Equal(2, HeroDataMgr.Instance.GetHeroInfo(1).Level);
            Assert.False(GuideMgr.Instance.IsUpGradeGuid);
            Assert.False(GuideMgr.Instance.gameObject.activeSelf);
        }

        [Fact]
        public void Options_AreSavedAndHoldAfterARestart()
        {
            string save = GameFixture.NewSaveDir();
            Home(save);
            Click("MainView/RightTop/btnOption");
            var audio = MonoSingleton<AudioManager>.Instance;
            foreach (var toggle in new[] { "btnMusic", "btnSound", "btnDir", "btnShock" })
            {
                // Each toggle is tapped while a sound is playing, so the mute check also covers a
                // source that was already playing.
                audio.playSound("jinbi");   // a sound playing as the toggle is tapped
                Click("OptionView/" + toggle);
            }
            Assert.All(audio.GetComponents<AudioSource>(), s => Assert.True(s.mute));
            // The privacy button hands a URL to the Android side, which the host reports in the
            // click output.
            Assert.Contains("[android] openUrl(\"http://cdn.example/web_site/archers_war/privacy_policy.html\")", Click("OptionView/btnPrivacy"));
            Click("OptionView/btnClose");

            // After a restart on the same save, each option keeps its tapped state: music and
            // sound muted, IsDir set and IsShock cleared. The switch knobs sit at x −52 for music
            // and +52 for Dir.
            Home(save);
            Assert.True(MonoSingleton<AudioManager>.Instance.IsMusicMute);
            Assert.True(MonoSingleton<AudioManager>.Instance.IsSoundMute);
            Assert.True(PlayerInfo.Instance.IsDir);
            Assert.False(PlayerInfo.Instance.IsShock);
            Click("MainView/RightTop/btnOption");
            Assert.Equal(-52f, Game.Find("OptionView/btnMusic/Image").transform.localPosition.x);
            Assert.Equal(52f, Game.Find("OptionView/btnDir/Image").transform.localPosition.x);
        }

        [Fact]
        public void GiftBox_GivesTenBoxesOf10000GoldADay()
        {
            Home();
            Click("MainView/RightTop/btnRoot/btnReasureBox");
            Assert.Equal("今日还可领取 10 个宝箱", Text("UserRewardView/txtCount"));
            // Ten receives at 10000 each take gold from 100000 to 200000. An eleventh finds the
            // daily count at 0 and adds nothing, and the button's badge image is hidden once the
            // boxes run out.
            for (int i = 0; i < 10; i++) Click("UserRewardView/btnReceive");
            Assert.Equal(200000, Gold);
            Assert.Equal("今日宝箱已领完，请明天再来", Text("UserRewardView/txtCount"));
            Assert.False(Shown("MainView/RightTop/btnRoot/btnReasureBox/Image"));
            Click("UserRewardView/btnReceive");
            Assert.Equal(200000, Gold);
            Assert.Equal(0, PlayerInfo.Instance.UserRewardCount);
            Click("UserRewardView/btnClose");
            Assert.False(Shown("UserRewardView"));
        }

        [Fact]
        public void Coin_FollowsTheGold()
        {
            Home();
            Assert.Equal("10万", Text("MainView/RightTop/Coin/txtCoin"));
            Click("MainView/RightTop/btnRoot/btnReasureBox");
            Click("UserRewardView/btnReceive");
            Click("UserRewardView/btnClose");
            // The one-second waits give the coin label time to catch up. 100000 + 10000 shows as
            // 11万, and a level-up at 10000 brings the hero list's own coin label back to 10万.
            Game.Run("wait 1");
            Assert.Equal("11万", Text("MainView/RightTop/Coin/txtCoin"));
            OpenHeroes();
            Click("HeroSelectView/Right/btnLevelUp");
            Game.Run("wait 1");
            Assert.Equal("10万", Text("HeroSelectView/RightTop/Coin/txtCoin"));
        }

        [Fact]
        public void AViewWithoutBaseView_GetUiViewPassesOverIt_CloseWithDestroyRemovesIt()
        {
            Home();
            var ui = G.UI.UIManager.Instance;
            // A panel with no prefab opens as a bare node. GetUiView<MainView> must still find
            // MainView, and closing with destroy set removes the node, so Find returns null.
            ui.ShowUIViewByDef(PanelDef.Panel_toast_tip, G.UI.CanvasLayerOption.System);   // no prefab here: a bare node
            Game.Run("wait 0.1");
            Assert.True(Shown("Panel_toast_tip"));
            Assert.Equal("MainView", ui.GetUiView<MainView>().name);
            ui.CloseViewByDef(PanelDef.Panel_toast_tip, true);
            Assert.Null(Game.Find("Panel_toast_tip"));
        }

        [Fact]
        public void PhoneRewardAsksThePhone_RankOnlyLogs()
        {
            Home();
            // Both taps go through Click, so neither may be refused; each only leaves a line in
            // the host output, an Android call for the phone reward and a log line for the rank
            // button.
            Assert.Contains("[android] gotoLottery()", Click("MainView/phoneReward/btnReward"));
            Assert.Contains("[log] Rank 功能未开启", Click("MainView/btnRank"));
        }
    }
}
