/*
 * Checks the app's starts: a fresh save shows the privacy prompt and, once it is accepted,
 * MainView with the current hero's name. A second start on the same save skips the prompt. A
 * truncated save file brings the prompt back.
 */
using G.Model;
using Host;
using UnityEngine;
using Xunit;

namespace Archer.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Looked up on each read, so after every Boot it finds that start's agree button.
        /// </summary>
        static string AgreePath => Game.PathOf(Object.FindObjectOfType<EntryView>().btnAgree.gameObject);

        [Fact]
        public void FirstStartShowsPrivacyThenHome()
        {
            GameFixture.Boot();
            string agree = AgreePath;
            // "show" lists clickable targets as "click <path>", so the prompt's presence is
            // checked through that text.
            Assert.Contains("click " + agree, Game.Run("show"));
            Assert.DoesNotContain("refused", Game.Run("click " + agree));
            Game.Run("wait 4");
            string screen = Game.Run("show");
            Assert.Contains("MainView", screen);
            Assert.Contains(HeroDataMgr.Instance.GetHeroConfig(HeroDataMgr.Instance.CurFightHeroId).name, screen);
            Assert.Contains("\"10万\"", screen);
            // An unknown wait argument makes the host print its command list.
            Assert.Contains("commands:", Game.Run("wait x"));
        }

        [Fact]
        public void SecondStartSkipsPrivacy()
        {
            string save = GameFixture.NewSaveDir();
            GameFixture.Boot(save);
            Game.Run("click " + AgreePath);
            Game.Run("wait 4");
            GameFixture.Boot(save);
            Assert.DoesNotContain("click " + AgreePath, Game.Run("show"));
            Game.Run("wait 4");
            Assert.Contains("MainView", Game.Run("show"));

            // The cut-short JSON cannot be read, so the next start behaves as a first start.
            System.IO.File.WriteAllText(System.IO.Path.Combine(save, "player_data_cache.json"), "{\n  \"player\": {");   // a write cut short
            GameFixture.Boot(save);
            Game.Run("click " + AgreePath);   // the lost save asks again, as a first start does
            Game.Run("wait 4");
            Assert.Contains("MainView", Game.Run("show"));
        }
    }
}
