using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AppStore;
using Assets.PeltaLor.FireBaseManager;
using Assets.Scripts.UIController.popwind;
using Facebook.Unity;
using Firebase.Auth;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace Tests
{
    [CollectionDefinition("InProcessGame", DisableParallelization = true)]
    public class InProcessGameCollection { }

    /// <summary>Runs a class's tests in the order of their method names.</summary>
    public class ByMethodName : ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
        {
            return testCases.OrderBy(t => t.TestMethod.Method.Name, StringComparer.Ordinal);
        }
    }

    /// <summary>
    /// J19 (paid) and J20: runs that need a test's own call on a stand-in (a paid subscription, a
    /// Facebook user), so the game runs in this process, started once from the splash into the lobby.
    /// The daily chain of that one lobby offers the Facebook reward only when its shop is closed
    /// unbought, so the tests run by name: the reward first, then the friends, then the purchase
    /// (which opens the shop itself).
    /// </summary>
    [Collection("InProcessGame")]
    [TestCaseOrderer("Tests.ByMethodName", "Tests")]
    public class ExtrasInProcessTests
    {
        private static readonly object gate = new object();
        private static StringWriter output;
        private static GameHost host;
        /// <summary>The data folder, whose player's database the game saves to.</summary>
        private static GameRun data;

        /// <summary>Starts the game once, past the tutorial and past FBLevel, and brings it to the lobby, whose daily chain shows the shop.</summary>
        private static GameHost Lobby()
        {
            lock (gate)
            {
                if (host != null) return host;
                // A first start in a process of its own writes the player's database; the player
                // is then past the Facebook reward's level (FBLevel 10010005).
                data = ExtrasTests.PastTutorial(seenLobby: true);
                data.Scalar("player.db", "UPDATE PlayerInfo SET stage = $0 WHERE ID = 1", 10010006);
                AppDomain.CurrentDomain.ProcessExit += (sender, e) => data.Dispose();
                Environment.SetEnvironmentVariable("GAME_DATA_DIR", data.DataDir);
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
            string bought = Run("click CommonFront/Button_Gold; wait 1; click Shop/animator/root/Tab_sub; click Shop/animator/root/Subscribe/Button; wait 2");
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

        // J18: the wheel's designs take their art from the collection window's folders, and the
        // turn stops with the paid sector (45 degrees apiece, clockwise from the top) at the top.
        [Fact]
        public void WheelStopsWithThePaidSectorAtTheTop()
        {
            Lobby();
            Run("click Planet/PlanetScroll/Panel/Item_chapter(Clone); wait 6; click Planet/MapCanvas/MapScroll/Panel/Item/LevelMap/MileStone/Item_stone(Clone); wait 1");
            WheelController wheel = UnityEngine.Object.FindObjectOfType<WheelController>();
            Transform sectors = wheel.transform.Find("animator/root/Wheel");
            Assert.Same(Resources.Load<Sprite>("Texture/figure/figure_1"), sectors.Find("Sector_3/Image_item").GetComponent<Image>().sprite);
            Assert.Same(Resources.Load<Sprite>("Texture/Card/front_2"), sectors.Find("Sector_5/Image_item").GetComponent<Image>().sprite);
            Run("click Wheel/animator/root/Button_spin; wait 5");
            Assert.Equal(45f * wheel.Result, sectors.localEulerAngles.z, 1f);
        }

        // J23: a signed-in player's level logs its play time (here a level given up); without a
        // user none is logged.
        [Fact]
        public void WhileSignedInALevelLogsItsPlayTime()
        {
            Lobby();
            FirebaseAuth.SetTestUser("fb-7", "Eve");
            try
            {
                LoginController.Instance.StartLogin();
                string played = Run("wait 1; click Planet/MapCanvas/MapScroll/Panel/Item/LevelMap/Maps/game_level(Clone); wait 2; click PlayBoard/animator/Level_Info/Button_Play; wait 5; " +
                    "click Canvas/UIAboveTheCard/TopRight/Exit; wait 2; click QuitTool/animator/root/Quit/Button_yes; wait 5");
                Assert.Contains("LoginManager: signed in as fb-7", played);
                Assert.Contains("PeltaLorLog: GameTime", played);
            }
            finally
            {
                FirebaseAuth.SetTestUser(null, null);
                LoginManager.Instance.SignOut();
            }
        }

        // J20: closing the daily chain's shop offers the Facebook reward (the level is past
        // FBLevel); with a user set and the ping host answering, Connect signs in and shows
        // Collect, which pays the reward once and saves EverBindFB.
        [Fact]
        public void FacebookRewardConnectSignsInAndPaysOnce()
        {
            Lobby();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() => StartTests.Answer200(listener)) { IsBackground = true }.Start();
            Environment.SetEnvironmentVariable("GAME_HOST_MAP", "console.firebase.google.com=127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            FB.SetTestUser("fb-9", "Dee");
            try
            {
                int gold = Player.Instance.Gold;
                string offered = Run("click Shop/animator/root/Button_close; wait 2; show FBReward");
                Assert.Contains("Button_connect", offered);
                Assert.DoesNotContain("Button_collect", offered);
                string connected = Run("click FBReward/animator/root/Button_connect; wait 3; show FBReward");
                Assert.Contains("connect server ok 200", connected);
                Assert.Contains("FB: logged in as fb-9", connected);
                Assert.Contains("Button_collect", connected.Substring(connected.LastIndexOf("> show FBReward", StringComparison.Ordinal)));
                Assert.Equal(gold, Player.Instance.Gold);
                Assert.Equal(0L, data.Scalar("player.db", "SELECT EverBindFB FROM PlayerInfo WHERE ID = 1"));

                // Collect pays 500 coins and hides itself; a second tap finds nothing to press.
                string paid = Run("click FBReward/animator/root/Button_collect; wait 3; click FBReward/animator/root/Button_collect; wait 3; show FBReward");
                Assert.Contains("Bonus itemId,20000001,count,500,from,FBReward", paid);
                Assert.DoesNotContain("Button_collect", paid.Substring(paid.LastIndexOf("> show FBReward", StringComparison.Ordinal)));
                Assert.Equal(gold + 500, Player.Instance.Gold);
                Assert.Equal(1L, data.Scalar("player.db", "SELECT EverBindFB FROM PlayerInfo WHERE ID = 1"));
                Run("click FBReward/animator/root/Button_close; wait 1");
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_HOST_MAP", null);
                FB.SetTestUser(null, null);
                listener.Stop();
            }
        }
    }
}
