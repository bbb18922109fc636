using System;
using System.Collections.Generic;
using System.IO;
using AppStore;
using Facebook.Unity;
using Host;
using Xunit;

namespace Tests
{
    [CollectionDefinition("InProcessGame", DisableParallelization = true)]
    public class InProcessGameCollection { }

    /// <summary>
    /// J19 (paid) and J20: runs that need a test's own call on a stand-in (a paid subscription, a
    /// Facebook user), so the game runs in this process, started once from the splash into the lobby.
    /// </summary>
    [Collection("InProcessGame")]
    public class ExtrasInProcessTests
    {
        private static readonly object gate = new object();
        private static StringWriter output;
        private static GameHost host;

        /// <summary>Starts the game once, past the tutorial, and brings it to the lobby.</summary>
        private static GameHost Lobby()
        {
            lock (gate)
            {
                if (host != null) return host;
                string dir = Path.Combine(Path.GetTempPath(), "game-inproc-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dir);
                File.WriteAllText(Path.Combine(dir, "playerprefs.json"), "{\"IsPlayedTutorial\": 1}");
                Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
                output = new StringWriter();
                // The engine's log goes to the console; both are read as one.
                Console.SetOut(output);
                host = new GameHost(output);
                host.Start();
                Run("wait 8; tap; wait 3");
                return host;
            }
        }

        /// <summary>Runs the commands and returns what they printed.</summary>
        private static string Run(string commands)
        {
            int from = output.GetStringBuilder().Length;
            foreach (string line in commands.Split("; ")) host.Execute(line);
            return output.ToString().Substring(from);
        }

        // J19: with the subscription paid, buying it pays SubscribeReward at once, and the top
        // item's daily gift pays its coins.
        [Fact]
        public void PaidSubscriptionPaysItsRewardAndTheDailyGift()
        {
            Lobby();
            int gold = Player.Instance.Gold;
            Billing.SetPaidForTest("tripeaks.subscription");
            string bought = Run("show Shop; click Shop/animator/root/Subscribe/Button; wait 2");
            Assert.Contains("Billing: purchase tripeaks.subscription Purchased", bought);
            Assert.Equal(gold + 500, Player.Instance.Gold);
            Assert.Equal(1, Assets.Scripts.Data.LocalDynamicData.GetInstance().IsSubscriber);
            Assert.Equal(1, Player.Instance.SubscribeCounts);
            Assert.Equal(0, Player.Instance.SubCltNums);
            // The top list gained the subscription item (code 3), lit: it pops the daily gift.
            Run("click CommonFront/ScorllList/Board/2; wait 1");
            string gift = Run("show SubReward");
            Assert.Contains("Text_coin [text: 100]", gift);
            Run("click SubReward/Button_ok; wait 2");
            Assert.Equal(gold + 600, Player.Instance.Gold);
            Assert.Equal(1, Player.Instance.SubCltNums);
            Assert.NotEqual("0", Player.Instance.SubscribeTime);
        }

        // J20: with a Facebook user set, the level board's Facebook button signs in; the next
        // press lists the friends, and a request sends them lives.
        [Fact]
        public void FacebookUserSignsInAndListsFriends()
        {
            Lobby();
            FB.SetTestUser("fb-1", "Ann", new Dictionary<string, string> { ["fb-2"] = "Bob", ["fb-3"] = "Cy" });
            string board = Run("click Planet/PlanetScroll/Panel/Item_chapter(Clone); wait 6; click Planet/MapCanvas/MapScroll/Panel/Item/LevelMap/Maps/game_level(Clone); wait 1; " +
                "click PlayBoard/animator/Level_Info/Button_FaceBook; wait 2; click PlayBoard/animator/Level_Info/Button_FaceBook; wait 2; show Friends");
            Assert.Contains("FB: logged in as fb-1", board);
            string friends = board.Substring(board.LastIndexOf("> show Friends", StringComparison.Ordinal));
            Assert.Contains("Text_name [text: Bob]", friends);
            Assert.Contains("Text_name [text: Cy]", friends);
            int lives = Player.Instance.Life;
            string sent = Run("click Friends/animator/Button_inviteall; wait 1");
            Assert.Contains("FB: app request 'Here is a life for you!' to fb-2,fb-3", sent);
            // One life a friend invited.
            Assert.Equal(lives + 2, Player.Instance.Life);
        }
    }
}
