/*
 * Plays fights with simulated drags, taps and waits, and checks the combat rules against
 * config-derived numbers. These rules cover spawning, aiming, damage by body part, scoring, lives,
 * revive, weapon refill, leaving, the guide, hand choice, host calls, level-two cards, each hero's
 * skill, and props and barriers. Fight boots a player, sets hero, unlocks and guide state, starts
 * the chosen level and stores its SubLevelConfig in the static Sub. Later helpers and assertions
 * read Sub, so every test calls Fight first. Readings come from the fight screen's UI (HP texts,
 * life and weapon icons) through Text, Hp and Icons, so the checks follow what the player sees.
 */
using System.Linq;
using System.Text.RegularExpressions;
using G.Model;
using G.Model.Config;
using G.UI;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Archer.Tests
{
    // Issue 6: the fight, from the level screen's start button to its result, driven as a player would.
    public class FightTests
    {
        // Left-hand drags (the default): pull back and down from the press point; the release throws.
        const string HeadShot = "drag 600 400 493 272.5";
        /// <summary>
        /// Each drag is press x y, then release x y, in screen pixels. The head and body end points
        /// lie a few pixels apart yet hit different parts, and the short one pulls too little to
        /// reach the AI.
        /// </summary>
        const string BodyShot = "drag 600 400 497.2 277.4";
        const string ShortShot = "drag 600 400 520 300";

        /// <summary>
        /// Read through HeroController on each access, so they follow the current fight's heroes
        /// after a reload.
        /// </summary>
        static Hero Player => HeroController.Instance.heroPlayer;
        static Hero Ai => HeroController.Instance.heroAI;
        /// <summary>
        /// Static and set only by Fight, so it holds the last started level's config.
        /// </summary>
        static SubLevelConfig Sub;
        static HeroConfig Cfg(Hero.HeroType t) => LevelController.Instance.GetCurrentHeroConfig(t);
        static string Text(string path) => Game.Find("FightingView/" + path).GetComponent<Text>().text;
        /// <summary>
        /// side is "" for the player's panel and "_ai" for the enemy's; the text reads
        /// "current/max".
        /// </summary>
        static string Hp(string side = "") => Text("Panel_info_hero" + side + "/Slider_HP/Text_hp");
        /// <summary>
        /// Counts active children of an icon row. When icon is given, a child counts only if its
        /// named sub-image is active too, so a shown but empty weapon slot is not counted; Lives
        /// passes null.
        /// </summary>
        static int Icons(string side, string root, string icon) =>
            Game.Find("FightingView/Panel_info_hero" + side + "/" + root).transform.Cast<Transform>()
                .Count(t => t.gameObject.activeSelf && (icon == null || t.Find(icon).gameObject.activeSelf));
        static int Weapons(string side = "") => Icons(side, "Image_Weapon_number", "Image_Weapon");
        static int Lives(string side = "") => Icons(side, "Image_life_count", null);
        /// <summary>
        /// Find is checked first so that a missing object gives false; activeInHierarchy also needs
        /// every parent to be active.
        /// </summary>
        static bool Active(string path) => Game.Find(path) && Game.Find(path).activeInHierarchy;

        // A player at home, then the fight of that level with that hero; the first-fight guide done unless asked for.
        static void Fight(int group = 1, int level = 1, int hero = 1, bool guide = false)
        {
            GameFixture.Boot();
            Game.Run("click EntryView/agreeView/btnAgree");
            Game.Run("wait 4");
            if (Game.Run("show").Contains("SevenDaySignInView")) Game.Run("click SevenDaySignInView/btnClose");
            // Caches 3 under the guide key, the value the guide test reads after three throws, so
            // the guide counts as done.
            if (!guide) DataSaver.Instance.CacheData(3, GuideConstants.FightGuide1, "player");
            // Hero 1 is the starting hero; any other hero is added and made the fighting hero.
            if (hero != 1)
            {
                HeroDataMgr.Instance.AddHero(hero, RewardHeroGetWayType.Receive);
                HeroDataMgr.Instance.ChangeFightHeroId(hero);
            }
            // For group 2, level 1: group 2 is unlocked and 1-3 is marked passed. For level > 1,
            // the levels before it are marked passed so that it can be selected.
            if (group > 1) { PlayerInfo.Instance.SetUnlockGroupLevel(group); PlayerInfo.Instance.SetUnlockSubLevel(group - 1, 3); }
            if (level > 1) PlayerInfo.Instance.SetUnlockSubLevel(group, level - 1);
            Game.Run("click MainView/btnCheckpoint");
            Game.Run("click LevelSelectView/scrollViewLevelGroup/Viewport/Content/group" + group);
            Game.Run("click LevelSelectView/scrollViewLevelSub/Viewport/Content/level" + level);
            Game.Run("click LevelSelectView/preStartPanel/bottom/start_game");
            Game.Run("wait 4");
            // subLevel is zero-based, so level 2 reads index 1.
            Sub = LevelController.Instance.GetLevelGroupConfigById(group).subLevel[level - 1];
            // Confirms the fight loaded the level's first AI hero and the chosen player hero.
            Assert.Equal(Sub.aiData.AI_HeroID[0], Cfg(Hero.HeroType.AI).id);
            Assert.Equal(hero, Cfg(Hero.HeroType.Player).id);
        }

        [Fact]
        public void Spawn_HeroesStandAtTheScenePointsWithTheirStats()
        {
            Fight();
            var player = GameObject.Find("Hero1_Player");
            var ai = GameObject.Find("Hero" + Sub.aiData.AI_HeroID[0] + "_AI");
            var scene = GameObject.Find("Scene_1(Clone)").transform;
            Assert.Equal(scene.Find("left_point/offset").position, player.transform.position);
            Assert.Equal(scene.Find("right_point/offset").position, ai.transform.position);
            Assert.Same(Player, player.GetComponent<HeroMono>().hero);
            Assert.Same(Ai, ai.GetComponent<HeroMono>().hero);
            // The AI carries exactly these three hit colliders, in this order.
            Assert.Equal(new[] { "head", "body_top", "body_bottom" }, ai.GetComponentsInChildren<BoxCollider>().Select(c => c.name));
            // Player HP comes from the base value scaled to level 1, while the AI's comes straight
            // from the level's AI data.
            int hp = HeroAtributeHelper.GetHPByLevel(Cfg(Hero.HeroType.Player).hpValue, 1);
            Assert.Equal(hp + "/" + hp, Hp());
            Assert.Equal(Sub.aiData.hp + "/" + Sub.aiData.hp, Hp("_ai"));
            Assert.Equal(Sub.playerRebornCount, Lives());
            Assert.Equal(Sub.win4KillCount, Lives("_ai"));
            Assert.Equal(Cfg(Hero.HeroType.Player).bulletCount, Weapons());
        }

        [Fact]
        public void DragShowsAimLineAndForceBar_ReleaseThrowsOneWeapon()
        {
            Fight();
            // Press, then move across two frames; the aim shows only on a frame with the button
            // held at a new point.
            Input.SetMouse(true, new Vector3(600, 400, 0));
            EngineLoop.Frame();
            Input.SetMouse(true, new Vector3(497.2f, 277.4f, 0));
            EngineLoop.Frame();
            var line = GameObject.Find("line_tip").GetComponent<LineRenderer>();
            Assert.True(line.gameObject.activeSelf);
            // The aim line's second point is the drag's current point in world space.
            Assert.Equal(Camera.main.ScreenToWorldPoint(new Vector3(497.2f, 277.4f, 0)), line.GetPosition(1));
            Assert.True(Active("FightingView/bg/Image_force_bg"));
            // This drag length fills the force bar to 0.625; nothing is thrown before release, so
            // 3 weapons remain.
            Assert.Equal(0.625f, Game.Find("FightingView/bg/Image_force_bg/Image_force").GetComponent<Image>().fillAmount, 2);
            Assert.Equal(3, Weapons());

            // Release throws one weapon, hides the line and the bar, and takes one weapon from the
            // counter.
            Input.SetMouse(false, new Vector3(497.2f, 277.4f, 0));
            EngineLoop.Frame();
            Assert.False(line.gameObject.activeSelf);
            Assert.False(Active("FightingView/bg/Image_force_bg"));
            Assert.Single(Object.FindObjectsOfType<Weapon>());
            Assert.Equal(2, Weapons());

            Input.SetMouse(true, new Vector3(600, 400, 0));   // a tap released with no drag frame
            EngineLoop.Frame();
            Input.SetMouse(false, new Vector3(600, 400, 0));
            EngineLoop.Frame();
            Assert.Equal(2, Weapons());
        }

        [Fact]
        public void ThrowsHitTheAiByBodyPartAndMissWhenShort()
        {
            Fight();
            // hp keeps a running total, so each hit is checked cumulatively as the part's attack
            // less the AI's defence.
            int hp = Sub.aiData.hp, def = Cfg(Hero.HeroType.AI).defendValue;
            Game.Run(HeadShot);
            Game.Run("wait 2");
            hp -= Player.GetHeroAttackValue(Hero.BodyPart.Head) - def;
            Assert.Equal(hp + "/" + Sub.aiData.hp, Hp("_ai"));
            // A reused hurt number may carry a #n suffix, hence the optional group in the pattern.
            Assert.Matches("head_hit(#\\d)?/Text: \"" + (Player.GetHeroAttackValue(Hero.BodyPart.Head) - def) + "\"", Game.Run("show"));
            Game.Run(BodyShot);
            Game.Run("wait 2");
            hp -= Player.GetHeroAttackValue(Hero.BodyPart.Body_Top) - def;
            Assert.Equal(hp + "/" + Sub.aiData.hp, Hp("_ai"));
            // The short throw leaves HP unchanged.
            Game.Run(ShortShot);
            Game.Run("wait 2");
            Assert.Equal(hp + "/" + Sub.aiData.hp, Hp("_ai"));
        }

        [Fact]
        public void Damage_IsThePartsAttackLessDefence_AtLeastOne()
        {
            Fight();
            int attack = HeroAtributeHelper.GetAttackByLevel(Cfg(Hero.HeroType.Player).attack, 1);
            // Head hits deal 3/2 of the attack and lower-body hits 4/5, with integer division:
            // attack 25 gives 37, 25 and 20.
            Assert.Equal(new[] { attack * 3 / 2, attack, attack * 4 / 5 },
                new[] { Hero.BodyPart.Head, Hero.BodyPart.Body_Top, Hero.BodyPart.Body_Bottom }.Select(Player.GetHeroAttackValue));
            // The AI's per-part attack comes straight from the level's AI data.
            Assert.Equal(Sub.aiData.attackBodyBottom, Ai.GetHeroAttackValue(Hero.BodyPart.Body_Bottom));
            int def = Cfg(Hero.HeroType.AI).defendValue, hp = Sub.aiData.hp;
            // 40 to the lower body costs 40 − defence, and 2 to the head still costs 1. For
            // example, hp 100 and defence 5 give 100 − 35 − 1 = 64.
            Ai.OnHited(Hero.BodyPart.Body_Bottom, 40);
            Ai.OnHited(Hero.BodyPart.Head, 2);
            Assert.Equal(hp - (40 - def) - 1 + "/" + hp, Hp("_ai"));
        }

        [Fact]
        public void AiThrowsHitThePlayerAsItsHitFactorSays()
        {
            Fight();
            // hurt is the AI's upper-body attack less the player's defence.
            int hp = Player.GetHeroMaxHp(), hurt = Sub.aiData.attackBodyTop - Cfg(Hero.HeroType.Player).defendValue;
            // At factor 0 the AI lands nothing in 12 s. At factor 1 at least three hits land, and
            // the loss is a whole number of hurts.
            Ai.SetHitFactor(0);
            Game.Run("wait 12");
            Assert.Equal(hp + "/" + hp, Hp());
            Ai.SetHitFactor(1);
            Game.Run("wait 12");
            int now = int.Parse(Hp().Split('/')[0]);
            Assert.True(now <= hp - 3 * hurt, Hp());
            Assert.Equal(0, (hp - now) % hurt);
        }

        [Fact]
        public void KillsScoreAndLivesCount_ThreeKillsWinAndShowTheResult()
        {
            Fight();
            // Head shots repeat, at most 30 times, until the score reads 1:0; the 1.8 s wait lets
            // each throw land.
            for (int i = 0; i < 30 && Text("Panel_info_time/Text_score") != "1:0"; i++) { Game.Run(HeadShot); Game.Run("wait 1.8"); }
            Assert.Equal(Sub.win4KillCount - 1, Lives("_ai"));
            Game.Run("wait 2");
            Assert.Equal(Sub.aiData.hp + "/" + Sub.aiData.hp, Hp("_ai"));   // back after the reborn delay
            string log = "";
            // The logs are collected because the game-over line is printed during a wait.
            for (int i = 0; i < 30 && !log.Contains("game over"); i++) { log += Game.Run(HeadShot) + Game.Run("wait 1.8"); }
            Assert.Contains("recive game over message:Win", log);
            Assert.Equal("3:0", Text("Panel_info_time/Text_score"));
            Assert.Equal(0, Lives("_ai"));
            Game.Run("wait 2");
            Assert.Contains("CheckoutView_sub/txtResult: \"胜利\"", Game.Run("show"));
        }

        [Fact]
        public void PlayerOutOfLives_OffersTheRevive_DecliningLosesOnKills()
        {
            Fight();
            // Each 9999 hit kills outright, and 2.5 s covers the reborn delay. After the last
            // life, the revive offer pauses the game.
            for (int i = 0; i < Sub.playerRebornCount; i++) { Player.OnHited(Hero.BodyPart.Head, 9999); Game.Run("wait 2.5"); }
            Assert.Equal("0:" + Sub.playerRebornCount, Text("Panel_info_time/Text_score"));
            Assert.Equal(0, Lives());
            Assert.Equal(LevelController.GameState.Pause, LevelController.gameState);
            // Closing the offer declines it; the Fail message follows within 2 s and the lose
            // panel shows.
            Game.Run("click ResumeView/Button_close");
            Assert.Null(UIManager.Instance.GetUiView<ResumeView>());
            Assert.Contains("recive game over message:Fail", Game.Run("wait 2"));
            Assert.True(Active("FightingView/Panel_lose_bg"));
        }

        [Fact]
        public void TimeUpWithEqualKills_IsADrawOnceTheReviveIsDeclined()
        {
            Fight();
            // Nobody hits, so the kills stay 0:0 when the time runs out, and the revive offer
            // comes before the draw.
            Ai.SetHitFactor(0);
            Game.Run("wait " + Sub.levelTime);
            Assert.NotNull(UIManager.Instance.GetUiView<ResumeView>());
            Game.Run("click ResumeView/Button_close");
            Assert.Contains("recive game over message:Draw", Game.Run("wait 2"));
            Assert.True(Active("FightingView/Panel_draw_bg"));
        }

        [Fact]
        public void Revive_CountsDown_ResumeBringsThePlayerBackWithALifeAndTheLevelTime()
        {
            Fight();
            // 20 s into the fight the clock is no longer full, so the 03:00 after resume shows
            // that the level time was restored.
            Game.Run("wait 20");
            // The wait comes before each kill, so 0.1 s after the last one the offer's countdown
            // starts at 5.
            for (int i = 0; i < Sub.playerRebornCount; i++) { Game.Run("wait 2.5"); Player.OnHited(Hero.BodyPart.Head, 9999); }
            Game.Run("wait 0.1");
            Assert.Contains("Effect_offset/Text_time: \"5\"", Game.Run("show"));
            Game.Run("wait 1");
            Assert.Contains("Effect_offset/Text_time: \"4\"", Game.Run("show"));
            // Resume clears the dead state, gives one life and full HP, and the next throw hurts
            // the AI.
            Game.Run("click ResumeView/Button_resume");
            Assert.Null(UIManager.Instance.GetUiView<ResumeView>());
            Assert.False(Player.isDead);
            Assert.Equal(1, Lives());
            Assert.Equal(Player.GetHeroMaxHp() + "/" + Player.GetHeroMaxHp(), Hp());
            Assert.Equal("03:00", Text("Panel_info_time/Text_time"));
            Game.Run(BodyShot);
            Game.Run("wait 2");
            Assert.NotEqual(Sub.aiData.hp + "/" + Sub.aiData.hp, Hp("_ai"));
        }

        [Fact]
        public void Revive_TimingOutEndsTheFight()
        {
            Fight();
            for (int i = 0; i < Sub.playerRebornCount; i++) { Player.OnHited(Hero.BodyPart.Head, 9999); Game.Run("wait 2.5"); }
            Assert.NotNull(UIManager.Instance.GetUiView<ResumeView>());
            // Left unanswered, the offer times out within 8 s and the fight ends as a loss.
            Assert.Contains("recive game over message:Fail", Game.Run("wait 8"));
            Assert.Null(UIManager.Instance.GetUiView<ResumeView>());
        }

        [Fact]
        public void WeaponsRefillOneEveryIntervalUpToTheMax_ShownOnFightingView()
        {
            Fight();
            // Three short throws spend all three weapons, which shows the reload panel with a
            // one-decimal countdown under 2 s.
            for (int i = 0; i < 3; i++) Game.Run(ShortShot);
            Assert.Equal(0, Weapons());
            Assert.True(Active("FightingView/Panel_info_hero/Image_bullet_cd"));
            Assert.Matches("^[01]\\.\\d$", Text("Panel_info_hero/Image_bullet_cd/Text"));
            Assert.Contains("武器冷却中", Game.Run("show"));   // the second guide, on the first reload
            // A drag with no weapon throws nothing.
            int thrown = Object.FindObjectsOfType<Weapon>().Length;
            Game.Run(ShortShot);
            Assert.Equal(thrown, Object.FindObjectsOfType<Weapon>().Length);
            // After 1 s one weapon is back and the cooldown hides. Two intervals later there are
            // three, and 5 s more reach bulletMaxCount.
            Game.Run("wait 1");
            Assert.Equal(1, Weapons());
            Assert.False(Active("FightingView/Panel_info_hero/Image_bullet_cd"));
            Game.Run("wait " + Cfg(Hero.HeroType.Player).bulletMakeInterval * 2);
            Assert.Equal(3, Weapons());
            Game.Run("wait 5");
            Assert.Equal(Cfg(Hero.HeroType.Player).bulletMaxCount, Weapons());
        }

        [Fact]
        public void ReturnButtonAsks_CancelGoesOn_EnsureGoesHomeAndUnloads_NextFightShowsItAfter1_5s()
        {
            Fight();
            Game.Run("click FightingView/Panel_return");
            Assert.True(Active("FightingView/Panel_back_ensure"));
            // Asking to leave sets time scale to 0; cancel sets it back to 1.
            Assert.Equal(0, Time.timeScale);
            Game.Run("click FightingView/Panel_back_ensure/Button_cancel");
            Assert.Equal(1, Time.timeScale);
            Assert.False(Active("FightingView/Panel_back_ensure"));
            Game.Run("click FightingView/Panel_return");
            // Ensure removes the fight screen, the scene and the heroes. Stripping \r lets the
            // MainView line match with either newline style.
            Game.Run("click FightingView/Panel_back_ensure/Button_ensure");
            Assert.Null(UIManager.Instance.GetUiView<FightingView>());
            Assert.Null(GameObject.Find("Scene_1(Clone)"));
            Assert.Null(GameObject.Find("Hero1_Player"));
            Assert.Contains("\nMainView\n", Game.Run("show").Replace("\r", ""));

            Game.Run("click MainView/btnCheckpoint");
            Game.Run("click LevelSelectView/preStartPanel/bottom/start_game");
            string s = "";
            // Polls every 0.1 s, up to 6 s, until the fight screen shows; the return button is
            // absent then and appears 1.5 s later.
            for (int i = 0; i < 60 && !s.Contains("FightingView"); i++) s = Game.Run("wait 0.1") + Game.Run("show");
            Assert.DoesNotContain("click FightingView/Panel_return", s);
            Game.Run("wait 1.5");
            Assert.Contains("click FightingView/Panel_return", Game.Run("show"));
        }

        [Fact]
        public void FirstFightGuide_ShowsTheDragHintWithTheAiPaused_EndsAfterThreeShots()
        {
            Fight(guide: true);
            // Without the cached guide value the toast shows, and the AI lands nothing in 10 s
            // even at factor 1.
            Assert.Contains("Toast/txtToast: \"向人物后方拖动武器，瞄准射击\"", Game.Run("show"));
            Ai.SetHitFactor(1);
            Game.Run("wait 10");
            Assert.Equal(Player.GetHeroMaxHp() + "/" + Player.GetHeroMaxHp(), Hp());
            Game.Run(ShortShot);
            Game.Run(ShortShot);
            Assert.Contains("向人物后方拖动武器", Game.Run("show"));
            Game.Run(ShortShot);
            Assert.DoesNotContain("向人物后方拖动武器", Game.Run("show"));
            // The third throw ends the guide: the toast goes, the saved value is 3, and the AI
            // starts landing hits.
            Assert.Equal(3, DataSaver.Instance.FetchIntData(GuideConstants.FightGuide1, "player"));
            Game.Run("wait 10");
            Assert.NotEqual(Player.GetHeroMaxHp() + "/" + Player.GetHeroMaxHp(), Hp());
        }

        [Fact]
        public void RightHandOption_MirrorsTheAimingDrag()
        {
            Fight();
            // IsDir is true for the right hand. The left-hand body shot then misses, while its
            // mirror about the press point (600 + 102.8, 400 + 122.6) hits the upper body.
            Game.Run("click FightingView/SelectionDir/right");
            Assert.True(PlayerInfo.Instance.IsDir);
            Game.Run(BodyShot);
            Game.Run("wait 2");
            Assert.Equal(Sub.aiData.hp + "/" + Sub.aiData.hp, Hp("_ai"));
            Game.Run("drag 600 400 702.8 522.6");
            Game.Run("wait 2");
            int hurt = Player.GetHeroAttackValue(Hero.BodyPart.Body_Top) - Cfg(Hero.HeroType.AI).defendValue;
            Assert.Equal(Sub.aiData.hp - hurt + "/" + Sub.aiData.hp, Hp("_ai"));
            Game.Run("click FightingView/SelectionDir/left");
            Assert.False(PlayerInfo.Instance.IsDir);
        }

        [Fact]
        public void PhoneCalls_FromTheHost_RewardCoinAddsGold_GotoGameClosesTheFightToHome()
        {
            Fight();
            int gold = PlayerInfo.Instance.Gold;
            // Host calls go through the phone command; RewardCoin adds its amount to the gold.
            Game.Run("phone RewardCoin_A2U 500");
            Assert.Equal(gold + 500, PlayerInfo.Instance.Gold);
            Assert.Contains("refused", Game.Run("phone AdResultSuccess_A2U 402103"));   // ads stay unwatched
            // GotoGame closes the fight and its scene within a second, and a fight started
            // afterwards still takes hits.
            Game.Run("phone GotoGame_A2U");
            Game.Run("wait 1");
            Assert.Null(UIManager.Instance.GetUiView<FightingView>());
            Assert.Null(GameObject.Find("Scene_1(Clone)"));
            Assert.Contains("\nMainView\n", Game.Run("show").Replace("\r", ""));

            Game.Run("click MainView/btnCheckpoint");
            Game.Run("click LevelSelectView/preStartPanel/bottom/start_game");
            Game.Run("wait 4");
            Game.Run(BodyShot);
            Game.Run("wait 2");
            Assert.NotEqual(Sub.aiData.hp + "/" + Sub.aiData.hp, Hp("_ai"));
        }

        [Fact]
        public void TimerText_ShowsMinutesAndTwoDigitSeconds()
        {
            Fight();
            Ai.SetHitFactor(0);
            // Waits one second at a time, up to 130 times, for 01:05, which checks minutes and
            // two-digit seconds.
            for (int i = 0; i < 130 && Text("Panel_info_time/Text_time") != "01:05"; i++) Game.Run("wait 1");
            Assert.Equal("01:05", Text("Panel_info_time/Text_time"));
        }

        [Fact]
        public void ReusedHurtNumbersAreVisibleAgain()
        {
            Fight();
            Game.Run(HeadShot);
            Game.Run("wait 5");
            var view = UIManager.Instance.GetUiView<FloatHurtNumView>().transform;
            // After 5 s every hurt number is hidden; the next hit reuses one, and all its graphics
            // must be back at full alpha.
            Assert.DoesNotContain(view.Cast<Transform>(), t => t.gameObject.activeSelf);
            Game.Run(HeadShot);
            Game.Run("wait 1.5");
            var shown = view.Cast<Transform>().Single(t => t.gameObject.activeSelf);
            Assert.All(shown.GetComponentsInChildren<Graphic>(), g => Assert.Equal(1f, g.color.a));
        }

        /// <summary>
        /// Checks a card against the stats from before any card. Attack and HP cards add CulAbsData
        /// of the roll, and a weapon card adds the roll to the counter. A defence card cuts a 100
        /// head hit further by the roll, so defence 5 and roll 3 cost 92. Other types check
        /// nothing.
        /// </summary>
        static void CheckCardApplied(SkillSelectConfig c, int attack, int hp, int weapons)
        {
            switch (c.enhanceType)
            {
                case EnhanceType.Attack: Assert.Equal(attack + LevelController.Instance.CulAbsData(c, c.randomResult, 0), Player.GetHeroAttackValue(Hero.BodyPart.Body_Top)); break;
                case EnhanceType.Hp: Assert.Equal(hp + LevelController.Instance.CulAbsData(c, c.randomResult, 0), Player.GetHeroMaxHp()); break;
                case EnhanceType.WeaponCount: Assert.Equal(weapons + c.randomResult, Weapons()); break;
                case EnhanceType.Deffend:
                    int before = int.Parse(Hp().Split('/')[0]);
                    Player.OnHited(Hero.BodyPart.Head, 100);
                    Assert.Equal(before - (100 - Cfg(Hero.HeroType.Player).defendValue - c.randomResult), int.Parse(Hp().Split('/')[0]));
                    break;
            }
        }

        // Quits this fight and starts level 2 again.
        static void Refight()
        {
            // Leaves through the return button and starts level 2; after the 4-second load the
            // card choice has paused the game.
            Game.Run("click FightingView/Panel_return");
            Game.Run("click FightingView/Panel_back_ensure/Button_ensure");
            Game.Run("click MainView/btnCheckpoint");
            Game.Run("click LevelSelectView/scrollViewLevelSub/Viewport/Content/level2");
            Game.Run("click LevelSelectView/preStartPanel/bottom/start_game");
            Game.Run("wait 4");
            Assert.Equal(LevelController.GameState.Pause, LevelController.gameState);
        }

        static void TakeAll(int attack, int hp)
        {
            // All takes every card and Double confirms; the view closes and three cards apply,
            // checked against 3 weapons.
            Game.Run("click SkillSelectView/Panel_skill_list/Button_all");
            Game.Run("click SkillSelectView/Panel_double_chance/Button_double");
            Game.Run("wait 1");
            Assert.Null(UIManager.Instance.GetUiView<SkillSelectView>());
            Assert.Equal(3, SkillSelectController.Instance.selectedSkills.Count);
            foreach (var c in SkillSelectController.Instance.selectedSkills) CheckCardApplied(c, attack, hp, 3);
        }

        [Fact]
        public void CardsOpen1_2sIntoLevelTwoPausingTheFight_AndWorkInEachFightAsInTheFirst()
        {
            Fight(level: 2);
            string s = Game.Run("show");
            // Three cards are offered, and the fight waits paused.
            Assert.Equal(3, Regex.Matches(s, "click SkillSelectView/Panel_skill_list/skill_list/card").Count);
            Assert.Equal(LevelController.GameState.Pause, LevelController.gameState);
            int attack = Player.GetHeroAttackValue(Hero.BodyPart.Body_Top), hp = Player.GetHeroMaxHp();
            TakeAll(attack, hp);

            Refight();
            // Taking one card offers double or normal; normal applies only that card and resumes
            // the fight.
            Game.Run("click SkillSelectView/Panel_skill_list/skill_list/card");
            s = Game.Run("show");
            Assert.Single(Regex.Matches(s, "Panel_get_list_des/des[^/]*/Text_title"));
            Assert.Contains("click SkillSelectView/Panel_double_chance/Button_double", s);
            Assert.Contains("click SkillSelectView/Panel_double_chance/Text_normal", s);
            Game.Run("click SkillSelectView/Panel_double_chance/Text_normal");
            Assert.Null(UIManager.Instance.GetUiView<SkillSelectView>());
            Assert.Equal(LevelController.GameState.Gaming, LevelController.gameState);
            var card = SkillSelectController.Instance.selectedSkills.Single();
            // The card's description was on screen before the view closed.
            Assert.Contains(card.enhanceDes, s);
            Game.Run("wait 1");
            // Checked against the first fight's stats, so a card taken earlier does not carry
            // over.
            CheckCardApplied(card, attack, hp, 3);

            Refight();
            TakeAll(attack, hp);
        }

        // Waits out the skill's cool-down (the AI missing meanwhile), then taps the skill button.
        static void Cast()
        {
            Ai.SetHitFactor(0);
            // Half a second past the cooldown, the button is ready; the AI is kept from hitting so
            // that HP checks stay exact.
            Game.Run("wait " + (Cfg(Hero.HeroType.Player).skillData.skillCDInterval + 0.5f));
            Assert.Contains("click FightingView/Image_skill_bg", Game.Run("show"));
            Game.Run("click FightingView/Image_skill_bg");
        }

        [Fact]
        public void SkillButton_CastsOnlyAfterTheCoolDown_ForItsDuration()
        {
            Fight();
            var data = Cfg(Hero.HeroType.Player).skillData;
            Game.Run("wait 5");
            var cd = Game.Find("FightingView/Image_skill_bg/Image_skill_cd").GetComponent<Image>();
            // At 5 s the cooldown is still partly filled, so a tap casts nothing and the throw
            // deals plain damage.
            Assert.InRange(cd.fillAmount, 0.2f, 0.5f);
            Game.Run("click FightingView/Image_skill_bg");
            Game.Run(BodyShot);
            Game.Run("wait 2");
            int hurt = Player.GetHeroAttackValue(Hero.BodyPart.Body_Top) - Cfg(Hero.HeroType.AI).defendValue;
            Assert.Equal(Sub.aiData.hp - hurt + "/" + Sub.aiData.hp, Hp("_ai"));
            Game.Run("wait " + data.skillCDInterval);
            // When ready, the icon effect shows. Casting hides it and greys the icon for
            // skillDuaration; a tap right after is still in cooldown, so the next hit adds only
            // plain damage.
            Assert.True(Active("FightingView/Image_skill_bg/Effect/" + Cfg(Hero.HeroType.Player).skillIconEffect));
            Game.Run("click FightingView/Image_skill_bg");
            Assert.False(Active("FightingView/Image_skill_bg/Effect/" + Cfg(Hero.HeroType.Player).skillIconEffect));
            Assert.Equal(Color.gray, Game.Find("FightingView/Image_skill_bg/Image_skill").GetComponent<Image>().color);
            Game.Run("wait " + data.skillDuaration);
            Assert.Equal(Color.white, Game.Find("FightingView/Image_skill_bg/Image_skill").GetComponent<Image>().color);
            Game.Run("click FightingView/Image_skill_bg");
            Game.Run(BodyShot);
            Game.Run("wait 2");
            Assert.Equal(Sub.aiData.hp - 2 * hurt + "/" + Sub.aiData.hp, Hp("_ai"));
        }

        [Fact]
        public void Skill_Attack_NextThrowHitsHarderWithAnEffectThatEnds()
        {
            Fight();
            Cast();
            Game.Run(BodyShot);
            Game.Run("wait 2");
            // The attack skill adds attackEnhance to the next upper-body hit.
            int hurt = Player.GetHeroAttackValue(Hero.BodyPart.Body_Top) + Cfg(Hero.HeroType.Player).skillData.attackEnhance - Cfg(Hero.HeroType.AI).defendValue;
            Assert.Equal(Sub.aiData.hp - hurt + "/" + Sub.aiData.hp, Hp("_ai"));
            string buff = Cfg(Hero.HeroType.Player).skillData.skillBuffName;
            // The buff object may or may not carry (Clone), so both names are tried.
            Assert.NotNull(GameObject.Find(buff + "(Clone)") ?? GameObject.Find(buff));
            Game.Run("wait " + Cfg(Hero.HeroType.Player).skillData.skillBuffDuration);
            Assert.Null(GameObject.Find(buff + "(Clone)") ?? GameObject.Find(buff));
        }

        [Fact]
        public void Skill_MultiWeapon_OneDragThrowsThree()
        {
            Fight(hero: 3);
            Cast();
            Game.Run(BodyShot);
            // Hero 3's skill throws three weapons from one drag, while only one leaves the
            // counter.
            Assert.Equal(3, Object.FindObjectsOfType<Weapon>().Count(w => w.fromTarget == Player));
            Assert.Equal(Cfg(Hero.HeroType.Player).bulletCount - 1, Weapons());
        }

        [Fact]
        public void Skill_Defend_RaisesDefenceAndSizeUntilItEnds()
        {
            Fight(hero: 4);
            Cast();
            var data = Cfg(Hero.HeroType.Player).skillData;
            int def = Cfg(Hero.HeroType.Player).defendValue, hp = Player.GetHeroMaxHp();
            Player.OnHited(Hero.BodyPart.Head, 100);
            // A 100 hit during the skill costs 100 − defence − deffendEnhance at scale 1.5, and
            // 100 − defence at scale 1 after it; defence 5 and enhance 10 give 85, then 95.
            Assert.Equal(hp - (100 - def - data.deffendEnhance) + "/" + hp, Hp());
            Assert.Equal(1.5f, Player.spineAnimation.transform.localScale.y, 3);
            Game.Run("wait " + data.skillDuaration);
            Player.OnHited(Hero.BodyPart.Head, 100);
            Assert.Equal(hp - (100 - def - data.deffendEnhance) - (100 - def) + "/" + hp, Hp());
            Assert.Equal(1f, Player.spineAnimation.transform.localScale.y, 3);
        }

        [Fact]
        public void Skill_Hide_TakesTheBodyOutOfReachAndHealsUntilItEnds()
        {
            Fight(hero: 5);
            // Hero 5 is hurt first so that healing can show; the skill disables every collider on
            // the body until it ends.
            Player.OnHited(Hero.BodyPart.Head, 200);
            Cast();
            var player = Player.spineAnimation.gameObject;
            Assert.All(player.GetComponentsInChildren<Collider>(), c => Assert.False(c.enabled));
            Game.Run("wait " + Cfg(Hero.HeroType.Player).skillData.skillDuaration);
            Assert.All(player.GetComponentsInChildren<Collider>(), c => Assert.True(c.enabled));
            string healed = Hp();
            // HP differs from the value right after the hit, max − (200 − defence), so some
            // healing happened.
            Assert.NotEqual(Player.GetHeroMaxHp() - 200 + Cfg(Hero.HeroType.Player).defendValue + "/" + Player.GetHeroMaxHp(), healed);
            Game.Run("wait 3");
            Assert.Equal(healed, Hp());   // the healing buff ended with the skill
        }

        [Fact]
        public void Skill_ChangeHero_ThrowsTheEnemysWeaponInItsSkin()
        {
            Fight(hero: 6);
            Cast();
            // Hero 6 wears the AI's skeleton and throws the AI's weapon prefab until the skill
            // ends, then gets its own skeleton back.
            Assert.Equal(Cfg(Hero.HeroType.AI).skeletonDataAssetAddress, Player.spineAnimation.skeletonDataAsset.name);
            Game.Run(BodyShot);
            Assert.NotNull(GameObject.Find(Cfg(Hero.HeroType.AI).weaponPrefabName + "(Clone)"));
            Game.Run("wait " + Cfg(Hero.HeroType.Player).skillData.skillDuaration);
            Assert.Equal(Cfg(Hero.HeroType.Player).skeletonDataAssetAddress, Player.spineAnimation.skeletonDataAsset.name);

            Cfg(Hero.HeroType.Player).skeletonDataAssetAddress = "";   // a hero wearing its prefab's own spine data
            Cast();
            Game.Run("wait " + Cfg(Hero.HeroType.Player).skillData.skillDuaration);
            Assert.Null(Player.spineAnimation.skeletonDataAsset);   // Hero_6.prefab's (none), not the enemy's
        }

        [Fact]
        public void Skill_Nezha_InvincibleWhileTheWheelsTurn()
        {
            Fight(hero: 2);
            Cast();
            var root = Player.spineAnimation.gameObject;
            // Hero 2 gains a SphereCollider and plays Track on animation track 1; hits cost
            // nothing until skillBuffDuration, when the sphere goes and the other colliders are
            // enabled.
            Assert.NotNull(root.GetComponent<SphereCollider>());
            Assert.Equal("Track", Player.spineAnimation.state.GetCurrent(1).Animation.Name);
            Player.OnHited(Hero.BodyPart.Head, 100);
            Assert.Equal(Player.GetHeroMaxHp() + "/" + Player.GetHeroMaxHp(), Hp());
            Game.Run("wait " + Cfg(Hero.HeroType.Player).skillData.skillBuffDuration);
            Assert.Null(root.GetComponent<SphereCollider>());
            Assert.All(root.GetComponentsInChildren<Collider>(), c => Assert.True(c.enabled));
            Player.OnHited(Hero.BodyPart.Head, 100);
            Assert.NotEqual(Player.GetHeroMaxHp() + "/" + Player.GetHeroMaxHp(), Hp());
        }

        [Fact]
        public void Skill_Jiangziya_SelfInvincibleAndTheEnemyHurtDirectly()
        {
            Fight(hero: 7);
            Cast();
            System.Action once = null;   // a one-shot timer that unregisters itself as it fires, beside the skill's timer
            once = () => Singleton<Scheduler>.Instance.UnRegTimer(once);
            Singleton<Scheduler>.Instance.AddTimer(once, 0.1f, false, 1);
            Assert.NotNull(Player.spineAnimation.GetComponent<SphereCollider>());
            // No error may be logged while both timers fire.
            Assert.DoesNotContain("[error]", Game.Run("wait 1.5"));
            var data = Cfg(Hero.HeroType.Player).skillData;
            // The enemy loses its max HP times skillBuffFactor, truncated, less defence: hp 200
            // and factor 0.3 give 60 − defence.
            int hurt = (int)(Sub.aiData.hp * data.skillBuffFactor) - Cfg(Hero.HeroType.AI).defendValue;
            Assert.Equal(Sub.aiData.hp - hurt + "/" + Sub.aiData.hp, Hp("_ai"));
            Game.Run("wait " + data.skillBuffDuration);
            Assert.Null(Player.spineAnimation.GetComponent<SphereCollider>());
            Assert.Equal("idle", Player.spineAnimation.state.GetCurrent(0).Animation.Name);
        }

        [Fact]
        public void Skill_Vertigo_TheHitEnemyIsStunnedForTheBuffTime()
        {
            Fight(hero: 8);
            Cast();
            Game.Run(BodyShot);
            Game.Run("wait 2");
            // A hit from hero 8 sets the AI's track 0 time scale to 0, and it throws nothing until
            // the buff ends.
            Assert.Equal(0, Ai.spineAnimation.state.GetCurrent(0).TimeScale);
            int weapons = Weapons("_ai");
            Game.Run("wait 1");
            Assert.Equal(weapons, Weapons("_ai"));   // no throw while stunned
            Game.Run("wait " + Cfg(Hero.HeroType.Player).skillData.skillBuffDuration);
            Assert.Equal(1, Ai.spineAnimation.state.GetCurrent(0).TimeScale);

            Ai.AddBuff(BuffType.Vertigo, 3, null);   // killed while stunned, by a stunning hit: the death plays
            Ai.OnHited(Hero.BodyPart.Head, 9999);
            Ai.AddBuff(BuffType.Vertigo, 3, null);
            Game.Run("wait 0.5");
            Assert.Equal("die", Ai.spineAnimation.state.GetCurrent(0).Animation.Name);
            Assert.Equal(1, Ai.spineAnimation.state.GetCurrent(0).TimeScale);
        }

        [Fact]
        public void Skill_MultiLaser_FivePulsesHurtTheEnemy()
        {
            Fight(hero: 9);
            Cast();
            var data = Cfg(Hero.HeroType.Player).skillData;
            // One second past the duration lets all five pulses land, each costing max HP times
            // the factor, truncated, less defence.
            Game.Run("wait " + (data.skillDuaration + 1));
            int hurt = (int)(Sub.aiData.hp * data.skillBuffFactor) - Cfg(Hero.HeroType.AI).defendValue;
            Assert.Equal(Sub.aiData.hp - 5 * hurt + "/" + Sub.aiData.hp, Hp("_ai"));
        }

        static GameObject WaitFor(string name, float seconds)
        {
            // Polls every half second up to the limit and returns null if the object never
            // appears.
            for (float t = 0; t < seconds && !GameObject.Find(name); t += 0.5f) Game.Run("wait 0.5");
            return GameObject.Find(name);
        }

        // Throws, then puts the thing in the flying weapon's way.
        static void HitWithAThrow(GameObject thing)
        {
            Game.Run(BodyShot);
            // Puts the object on the player's first flying weapon, so the hit does not depend on
            // where the object drifts; 0.1 s lets the collision register.
            thing.transform.position = Object.FindObjectsOfType<Weapon>().First(w => w.fromTarget == Player).transform.position;
            Game.Run("wait 0.1");
        }

        [Fact]
        public void LifeProp_RisesThroughTheField_AHitGivesTheThrowerALife()
        {
            Fight(level: 2);
            // Closing the cards starts the fight; the life prop must appear within 25 s and rise.
            Game.Run("click SkillSelectView/Panel_skill_list/Button_close");
            Ai.SetHitFactor(0);
            var prop = WaitFor("Prop_life(Clone)", 25);
            float y = prop.transform.position.y;
            Game.Run("wait 1");
            Assert.True(prop.transform.position.y > y);
            HitWithAThrow(prop);
            // Unity's bool conversion is false once the prop is destroyed; the hit adds one life
            // to the starting count.
            Assert.False(prop);
            Assert.Equal(Sub.playerRebornCount + 1, Lives());
        }

        [Fact]
        public void ShieldAndBombProps_AHitShieldsTheThrowerAndBlastsTheEnemy()
        {
            Fight(group: 2, level: 1);
            Game.Run("click SkillSelectView/Panel_skill_list/Button_close");
            Ai.SetHitFactor(0);
            // Group 2, level 1: a shield hit gives the player a SphereCollider that is gone 5 s
            // later.
            HitWithAThrow(WaitFor("Prop_shield(Clone)", 20));
            var root = Player.spineAnimation.gameObject;
            Assert.NotNull(root.GetComponent<SphereCollider>());
            Game.Run("wait 5");
            Assert.Null(root.GetComponent<SphereCollider>());

            var bomb = WaitFor("Prop_boom(Clone)", 15);
            HitWithAThrow(bomb);
            Assert.False(bomb);
            // The bomb costs the AI 70% of its max HP, truncated, less defence: hp 200 and defence
            // 5 give 135.
            int blast = (int)(Sub.aiData.hp * 0.7f) - Cfg(Hero.HeroType.AI).defendValue;
            Assert.Matches("head_hit(#\\d)?/Text: \"" + blast + "\"", Game.Run("wait 0.5") + Game.Run("show"));
        }

        [Fact]
        public void BarrierLevel_DropsBarriersThatHurtHeroesOrBreakOnAThrow()
        {
            Fight(group: 2, level: 1);
            Game.Run("click SkillSelectView/Panel_skill_list/Button_close");
            Ai.SetHitFactor(0);
            // A barrier appears within barrierTime + 1 s and falls; a throw breaks it, and the
            // weapon goes with it.
            var barrier = WaitFor(Sub.barrierName + "(Clone)", Sub.barrierTime + 1);
            Assert.NotNull(barrier);
            float y = barrier.transform.position.y;
            Game.Run("wait 0.2");
            Assert.True(barrier.transform.position.y < y);
            HitWithAThrow(barrier);
            Assert.False(barrier);
            Assert.DoesNotContain(Object.FindObjectsOfType<Weapon>(), w => w.fromTarget == Player);

            string hp = Hp() + Hp("_ai");
            // Waits in barrierTime steps, up to ten, until either hero's HP changes; the player
            // should then have lost barrierDamage less defence.
            for (int i = 0; i < 10 && Hp() + Hp("_ai") == hp; i++) Game.Run("wait " + Sub.barrierTime);
            int hurt = Sub.barrierDamage - Cfg(Hero.HeroType.Player).defendValue;
            Assert.Equal(Player.GetHeroMaxHp() - hurt + "/" + Player.GetHeroMaxHp(), Hp());   // this run's barrier homed on the player
        }
    }
}
