/*
 * Drives the daily sign-in and treasure-hunt screens through the hosted game, clicking view paths
 * as a player would. Start boots a save and moves the server day with GameServer.DayOffset. It
 * then accepts the privacy prompt if it shows, waits for MainView and reports whether the sign-in
 * view opened by itself. Home and SignInDays build on Start to reach the main screen or a save
 * with several days already signed. Gold, RewardGold and Has read the singleton managers directly,
 * so assertions compare state before and after a click.
 */
using System;
using System.Collections.Generic;
using System.IO;
using G.Model;
using G.UI;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Archer.Tests.GameFixture;

namespace Archer.Tests
{
    // Daily sign-in and treasure hunt (issue 4), played through the host as a player would.
    public class SignInTreasureTests
    {
        // A start of the app on the server's day `day` (0 = today); true if the sign-in view opened by itself.
        static bool Start(string save, int day = 0)
        {
            GameFixture.Boot(save);
            // The offset is set after booting and before the four-second wait in which MainView
            // and the sign-in view come up.
            GameServer.DayOffset = day;
            var agree = UnityEngine.Object.FindObjectOfType<EntryView>().btnAgree.gameObject;
            // The prompt appears on a save's first start and again after its save is lost, so the
            // click is conditional.
            if (agree.activeInHierarchy) Click(Game.PathOf(agree));
            Game.Run("wait 4");
            Assert.True(Shown("MainView"));
            return Shown("SevenDaySignInView");
        }

        static void Home(string save = null)
        {
            // Closes the sign-in view only when it opened by itself, leaving MainView on top.
            if (Start(save ?? GameFixture.NewSaveDir())) Click("SevenDaySignInView/btnClose");
        }

        // Starts on days 0..days-1 and signs in on each, closing what the sign-in opens.
        static string SignInDays(int days)
        {
            string save = GameFixture.NewSaveDir();
            for (int d = 0; d < days; d++)
            {
                // Each start must open the sign-in by itself, because the previous day was signed
                // and the day moved on. SignInDays(2) signs offsets 0 and 1, so the next start on
                // offset 2 is the third sign-in.
                Assert.True(Start(save, d));
                Click("SevenDaySignInView/btnSignIn");
                CloseRewards();
            }
            return save;
        }

        static void CloseRewards()
        {
            // Each reward view is checked separately because a hero day shows GetNewHeroView and
            // not the gold view.
            if (Shown("GetSignRewardView")) Click("GetSignRewardView/btnClose");
            if (Shown("GetNewHeroView")) Click("GetNewHeroView/Canvas/btnGet");
            // The double-receive button is the one that dismisses this view.
            if (Shown("GetTreasureHuntView")) Click("GetTreasureHuntView/Canvas/btnDoubleReceive");
        }

        static TreasureHuntView OpenHunt()
        {
            Click("MainView/RightTop/btnRoot/btnTreasureHunt");
            Assert.True(Shown("TreasureHuntView"));
            // Tests use the live view to call OnTreasureHuntTest with a chosen prize index, not a
            // random hunt.
            return UIManager.Instance.GetUiView<TreasureHuntView>();
        }

        static int Gold => PlayerInfo.Instance.Gold;
        /// <summary>
        /// Config days count from 1 while Start's offset counts from 0, so offset 2 signs config
        /// day 3.
        /// </summary>
        static int RewardGold(int day) => SignInDataMgr.Instance.GetSignInConfig(day).RewardGold;
        static bool Has(int hero) => HeroDataMgr.Instance.GetIsHasHero(hero);

        [Fact]
        public void FirstDay_OpensByItself_SignInAddsTheDaysGold()
        {
            Assert.True(Start(GameFixture.NewSaveDir()));
            int gold = Gold;
            Click("SevenDaySignInView/btnSignIn");
            Assert.Equal(gold + RewardGold(1), Gold);
            // The gold text uses the same NumToAdvancedChinese formatting that turns 100000 into
            // "10万" on day 7.
            Assert.Equal("金币 x" + Utils.NumToAdvancedChinese(RewardGold(1)), Text("GetSignRewardView/txtGold"));
            Assert.True(Shown("SevenDaySignInView/Days/day1/received"));
            Assert.True(Shown("SevenDaySignInView/btnSignIned"));
        }

        [Fact]
        public void SignInView_OpensByItselfOnceADay()
        {
            string save = GameFixture.NewSaveDir();
            Assert.True(Start(save));
            // A second start on the same server day must not open the view again.
            Assert.False(Start(save));
            Assert.True(Start(save, 1));
        }

        [Fact]
        public void SecondTapTheSameDay_SaysAlreadySigned()
        {
            Start(GameFixture.NewSaveDir());
            Click("SevenDaySignInView/btnSignIn");
            Click("GetSignRewardView/btnClose");
            int gold = Gold;
            // After signing, btnSignIned takes the place of btnSignIn; tapping it only shows a
            // message, found in the "show" output, and adds no gold.
            Click("SevenDaySignInView/btnSignIned");
            Assert.Contains("\"今日已签到，请明天再来吧\"", Game.Run("show"));
            Assert.Equal(gold, Gold);
        }

        [Fact]
        public void HeroDay_GivesHero11ThroughGetNewHeroView()
        {
            string save = SignInDays(2);
            // Guards the premise that config day 3, reached on offset 2, is a hero reward.
            Assert.Equal(SignRewardType.Hero, SignInDataMgr.Instance.GetSignInConfig(3).type);
            Start(save, 2);
            int gold = Gold;
            Click("SevenDaySignInView/btnSignIn");
            Assert.True(Has(11));
            Assert.True(Shown("GetNewHeroView/Canvas/btnGet"));
            // A hero day adds no gold when the hero is new.
            Assert.Equal(gold, Gold);
            Click("GetNewHeroView/Canvas/btnGet");
            Assert.True(Shown("SevenDaySignInView/Days/day3/received"));
        }

        [Fact]
        public void HeroDay_HeroAlreadyOwned_GivesItsGold()
        {
            string save = SignInDays(2);
            // Owning hero 11 before the third start turns that day into its configured gold plus a
            // message, with no hero view.
            HeroDataMgr.Instance.AddHero(11, RewardHeroGetWayType.Receive);
            Start(save, 2);
            int gold = Gold;
            Click("SevenDaySignInView/btnSignIn");
            Assert.Equal(gold + RewardGold(3), Gold);
            Assert.False(Shown("GetNewHeroView"));
            Assert.Contains("已经拥有王母娘娘英雄", Game.Run("show"));
        }

        [Fact]
        public void Day7_GivesTheShardAnd100000GoldAndPostsTheAward()
        {
            string save = SignInDays(6);
            Assert.True(Start(save, 6));
            // The award count is taken first so that exactly one new post can be checked.
            int gold = Gold, awards = GameServer.Awards.Count;
            Click("SevenDaySignInView/btnSignIn");
            // The half-second wait gives the award post time to reach GameServer.
            Game.Run("wait 0.5");
            Assert.Equal(gold + 100000, Gold);
            Assert.Equal("金币 x10万", Text("GetSignRewardView/txtGold"));
            Assert.Equal(awards + 1, GameServer.Awards.Count);
            Assert.Contains("signin_price", GameServer.Awards[^1]);
            Assert.True(SignInDataMgr.Instance.IsReceieveShard);
        }

        [Fact]
        public void MakeUp_SignsTheMissedDayOncePerCycle()
        {
            string save = GameFixture.NewSaveDir();
            // This first start leaves offset 0 unsigned. On offset 1 the make-up button stays
            // hidden until today's sign-in is done.
            Start(save);   // day 1: not signed
            Assert.True(Start(save, 1));
            Assert.False(Shown("SevenDaySignInView/btnCompensate"));
            Click("SevenDaySignInView/btnSignIn");
            Click("GetSignRewardView/btnClose");
            int gold = Gold;
            // With day 2 signed, the missed day 1 shows its make-up marker, and making it up pays
            // day 1's gold.
            Assert.True(Shown("SevenDaySignInView/Days/day1/imgCompensate"));
            Click("SevenDaySignInView/btnCompensate");
            Assert.Equal(gold + RewardGold(1), Gold);
            Assert.Equal("金币 x" + Utils.NumToAdvancedChinese(RewardGold(1)), Text("GetSignRewardView/txtGold"));
            Assert.Equal("", Text("GetSignRewardView/txtLottery"));   // day 1 has no lottery chance (day 2 had one)
            Assert.True(Shown("SevenDaySignInView/Days/day1/received"));
            // The button disappears once used, so a cycle allows one make-up.
            Assert.False(Shown("SevenDaySignInView/btnCompensate"));
        }

        [Fact]
        public void Cycle_ResetsAfterMissedDays()
        {
            string save = SignInDays(1);
            Assert.True(Start(save, 3));   // days 2 and 3 missed
            int day = 0;
            // GetIsRewardShard writes the current cycle day into its ref argument. After two
            // missed days it is back at 1, with day 1 no longer marked received.
            SignInDataMgr.Instance.GetIsRewardShard(ref day);
            Assert.Equal(1, day);
            Assert.False(Shown("SevenDaySignInView/Days/day1/received"));
            Assert.True(Shown("SevenDaySignInView/btnSignIn"));
        }

        [Fact]
        public void HeroSelectSignInButton_OpensTheSignInView()
        {
            Home();
            Click("MainView/BottomLeft/btnHero");
            // The hunt may open by itself over the hero screen (three times a day, per the last
            // test), so it is closed first.
            if (Shown("TreasureHuntView")) Click("TreasureHuntView/btnClose");
            // Ten steps right reach the hero page that carries the sign-in button.
            for (int i = 1; i < 11; i++) Click("HeroSelectView/btnRight");
            Click("HeroSelectView/btnSignIn");
            Assert.True(Shown("SevenDaySignInView/btnSignIn"));
        }

        [Fact]
        public void Hunt_ShowsThePrizesAndAGoldPrizeAddsItsGold()
        {
            Home();
            var view = OpenHunt();
            // View slot n holds prize index n-1: slot 3 reads 50000 gold, and
            // OnTreasureHuntTest(2) pays exactly that.
            Assert.Equal("齐天大圣", Text("TreasureHuntView/Prizes/prize1/txtName"));
            Assert.Equal("金币x5万", Text("TreasureHuntView/Prizes/prize3/txtName"));
            int gold = Gold;
            view.OnTreasureHuntTest(2);
            Game.Run("wait 0.1");
            Assert.Equal(gold + 50000, Gold);
            Assert.Equal("金币x5万", Text("GetTreasureHuntView/Canvas/txtCoin"));
            // One hunt makes the shown count 1.
            Assert.Equal("已夺宝1次", Text("TreasureHuntView/txtHuntCount"));
            Click("GetTreasureHuntView/Canvas/btnDoubleReceive");
            Assert.False(Shown("GetTreasureHuntView"));
        }

        [Fact]
        public void Hunt_LotteryPrize_GoesToThePhone()
        {
            Home();
            var view = OpenHunt();
            int gold = Gold;
            view.OnTreasureHuntTest(1);
            string output = Game.Run("wait 0.1");
            // A lottery prize adds no gold; it reaches the Android bridge as addExchangeCount(1),
            // logged in the host output.
            Assert.Contains("[android] addExchangeCount(1)", output);
            Assert.Equal("抽奖机会x1", Text("GetTreasureHuntView/Canvas/txtCoin"));
            Assert.Equal(gold, Gold);
        }

        [Fact]
        public void Hunt_HeroPrize_OpensGetNewHeroView()
        {
            Home();
            var view = OpenHunt();
            // Prize index 4 is hero 5.
            view.OnTreasureHuntTest(4);
            Game.Run("wait 0.1");
            Assert.True(Has(5));
            Assert.True(Shown("GetNewHeroView/Canvas/btnGet"));
            Click("GetNewHeroView/Canvas/btnGet");
            Assert.True(Shown("TreasureHuntView"));
        }

        [Fact]
        public void Hunt_HeroPrizeOverHeroSelect_OpensGetNewHeroViewOnce()
        {
            Home();
            // On the first visit of the day the hunt opens over HeroSelectView, so the view is
            // taken from UIManager rather than opened.
            Click("MainView/BottomLeft/btnHero");   // the hunt opens by itself over the hero screen
            var view = UIManager.Instance.GetUiView<TreasureHuntView>();
            view.OnTreasureHuntTest(4);
            Game.Run("wait 0.1");
            Click("GetNewHeroView/Canvas/btnGet");
            // A second hero prize (index 0, hero 6) must again show GetNewHeroView, with no error
            // logged while the hero screen lies underneath.
            view.OnTreasureHuntTest(0);
            string output = Game.Run("wait 0.1");
            Assert.True(Has(6));
            Assert.True(Shown("GetNewHeroView/Canvas/btnGet"));
            Assert.DoesNotContain("[error]", output);
        }

        [Fact]
        public void Hunt_29thWithoutHero6_GivesHero6()
        {
            Home();
            OpenHunt();
            // Hunts run straight on the manager with a no-op callback, which moves the count
            // without opening views. The button press adds the last hunt, so the "29" text expects
            // TREASURE_HUNT_COUNT to be 29.
            for (int i = 1; i < TreasureHuntDataMgr.TREASURE_HUNT_COUNT; i++)
                TreasureHuntDataMgr.Instance.TreasureHunt((config, index) => { });
            Assert.False(Has(6));
            Click("TreasureHuntView/btnHunt");
            Assert.True(Has(6));
            Assert.True(Shown("GetNewHeroView"));
            Assert.Equal("已夺宝29次", Text("TreasureHuntView/txtHuntCount"));
        }

        [Fact]
        public void Hunt_CountSurvivesARestart()
        {
            string save = GameFixture.NewSaveDir();
            Home(save);
            // The no-op callback saves nothing, so a count of 1 after the restart can only come
            // from the manager's own saving.
            TreasureHuntDataMgr.Instance.TreasureHunt((config, index) => { });   // a prize that saves nothing itself
            Home(save);
            Assert.Equal(1, TreasureHuntDataMgr.Instance.HuntCount);
        }

        [Fact]
        public void Hunt_OwnedHeroPrizesTurnIntoGold()
        {
            Home();
            // With heroes 5 and 6 owned, 40 hunts must never return their prize indexes 4 and 0,
            // and index 6 must turn up.
            HeroDataMgr.Instance.AddHero(5, RewardHeroGetWayType.Receive);
            HeroDataMgr.Instance.AddHero(6, RewardHeroGetWayType.Receive);
            var prizes = new List<int>();
            for (int i = 0; i < 40; i++)
                TreasureHuntDataMgr.Instance.TreasureHunt((config, index) => prizes.Add(index));
            Assert.DoesNotContain(0, prizes);
            Assert.DoesNotContain(4, prizes);
            Assert.Contains(6, prizes);
        }

        [Fact]
        public void HeroSelect_OpensTheHuntByItselfThreeTimesADay_AndByItsButton()
        {
            Home();
            for (int visit = 1; visit <= 4; visit++)
            {
                Click("MainView/BottomLeft/btnHero");
                // Visits 1 to 3 open the hunt by itself; the fourth does not.
                Assert.Equal(visit <= 3, Shown("TreasureHuntView"));
                if (visit <= 3) Click("TreasureHuntView/btnClose");
                Click("HeroSelectView/LeftTop/btnClose");
            }
            Click("MainView/BottomLeft/btnHero");
            // Four steps right reach the page with the hunt button.
            for (int i = 1; i < 5; i++) Click("HeroSelectView/btnRight");
            Click("HeroSelectView/btnTreasureHunt");
            Assert.True(Shown("TreasureHuntView/btnHunt"));
        }
    }
}
