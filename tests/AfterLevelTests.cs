using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// What follows a level: achievements counted from play (J8/J16), the holiday tools collected
    /// in festival levels and the collection's rewards (J17), the interstitial's spacing (J21),
    /// the music switch, the rate window (J22), the Facebook connect reward offered (J20),
    /// restoring purchases (J11) and the AlgorithmTest button in Main (J24).
    /// </summary>
    public class AfterLevelTests
    {
        private const string Map = "Planet/MapCanvas/MapScroll/Panel/Item/LevelMap/Maps/game_level(Clone)#";
        private const string SetMenu = "CommonFront/Menu/Set/Button/skeletonRoot/root/All/button";

        private static long Achievement(GameRun run, int row)
        {
            return (long)run.Scalar("player.db", "SELECT Count FROM AchievementData WHERE ID = $0", row);
        }

        private static long Count(GameRun run, int item)
        {
            return (long)(run.Scalar("player.db", "SELECT Count FROM ItemData WHERE itemID = $0", item) ?? 0L);
        }

        private static string After(string output, string command)
        {
            return output.Substring(output.LastIndexOf("> " + command, StringComparison.Ordinal));
        }

        [Fact]
        public void WithTheInterstitialSwitchOffNoInterstitialShows()
        {
            using (GameRun run = ExtrasTests.PastTutorial())
            {
                run.SetPref("video_ad_show", 0);
                run.Play("wait 8; tap; wait 3; key F1; gui 星球; gui 开启全部关卡; key F1");
                run.Send("wait 8; tap; wait 3; click EmailBox/animator/root/Button_close; wait 1; click Shop/animator/root/Button_close; wait 2; "
                    + "click FBReward/animator/root/Button_close; wait 1; click Planet/PlanetScroll/Panel/Item_chapter(Clone); wait 2; click " + Map + "0; wait 2; "
                    + "click PlayBoard/animator/Level_Info/Button_Play; wait 5");
                LevelBoard board = LevelBoard.Read(run);
                run.Send(string.Join("; ", board.Sub.Select(c => "click " + LevelBoard.Root + "/Sub/CardBack(Clone); wait 1")));
                string quit = run.Send("click Canvas/UIAboveTheCard/BottomLeft/EndGame; wait 2; click QuitTool/animator/root/Quit/Button_yes; wait 5");
                run.Quit();
                Assert.Contains("Host: scene Main", run.Output);
                Assert.Contains("Status=False", quit); // the first end shows one under rule 1 when the switch is on
                Assert.DoesNotContain("IronSource: interstitial", quit);
            }
        }

        /// <summary>Wins the dealt level greedily and goes back to the map; returns the success window as shown.</summary>
        private static string Win(GameRun run, LevelBoard board)
        {
            Assert.True(PlayTests.ClearTheBoard(run, board));
            string shown = run.Send("wait 10; show Success");
            run.Send("click Success/animator/root/Level_Info/Button_Close; wait 5");
            return shown;
        }

        // J17 and J8/J16: in the festival's window each level of planet 1 hides the planet's tool on
        // a card; a won level takes it (Festival's state, the tool's count). With two, the holiday
        // box pays its rewards once, shown by the collection window. A win counts the streak, the
        // sub cards used, the planets and the stars into AchievementData.
        [Fact]
        public void FestivalLevelsGiveTheirToolTheBoxPaysOnceAndAWinCountsAchievements()
        {
            using (var run = new GameRun())
            {
                run.Play("wait 1");
                long now = GameRun.Now;
                ExtrasTests.SetFestival(run, now - 3600, now + 86400, now + 172800);
                LevelBoard board = PlayTests.EnterLevel(run, 1, "click Holiday/animator/root/Button_go; wait 2; click HolidayPanel/animator/Button_close; wait 2; ");
                Assert.Equal("10010001|10010002|10010003|10010004|10010005|10010006|10010007", run.Scalar("player.db", "SELECT Levels FROM Festival WHERE ID = 10010000"));
                // Card Saver (ID 16, row 12) counts down from 100, the value the lobby gives it.
                Assert.Equal(100L, Achievement(run, 12));

                string shown = Win(run, board);
                int score = int.Parse(Regex.Match(shown, @"Text_Score \[text: (\d+)\]").Groups[1].Value);
                // The tool showed on a card of the board (once that card was turned up).
                Assert.Contains("Gift(Clone)", run.Output);
                Assert.Equal("1|0|0|0|0|0|0", run.Scalar("player.db", "SELECT State FROM Festival WHERE ID = 10010000"));
                Assert.Equal(1L, Count(run, 30000002));
                // Longest streak (row 6), sub cards used of the level's 20 (row 12), planets (row 1),
                // stars (row 2); level 1 has no timer, so Speed Runner (row 10) keeps its 100.
                Assert.InRange(Achievement(run, 6), 2L, 28L);
                Assert.InRange(Achievement(run, 12), 1L, 20L);
                Assert.Equal(1L, Achievement(run, 1));
                Assert.Equal(score >= 10000 ? 3L : score >= 6500 ? 2L : score >= 3500 ? 1L : 0L, Achievement(run, 2));
                Assert.Equal(100L, Achievement(run, 10));

                // A second festival level: two tools, the task of planet 1 is done.
                run.Send("click " + Map + "1; wait 2; click PlayBoard/animator/Level_Info/Button_Play; wait 5");
                Win(run, LevelBoard.Read(run));
                Assert.Equal("1|1|0|0|0|0|0", run.Scalar("player.db", "SELECT State FROM Festival WHERE ID = 10010000"));
                Assert.Equal(2L, Count(run, 30000002));

                long gold = ExtrasTests.Gold(run);
                string box = run.Send("click CommonFront/ScorllList/Board/2; wait 2; click HolidayPanel/animator/Button_1; wait 1; show Collection; wait 4; show Collection");
                string collection = After(box, "show Collection");
                Assert.Contains("Text_count [text: x300]", box);
                Assert.Contains("Text_count [text: x1]", box);
                // The collection window closes itself after three seconds.
                Assert.DoesNotContain("Text_count", collection);
                run.Send("click HolidayPanel/animator/Button_1; wait 1");
                run.Quit();
                Assert.Equal(gold + 300, ExtrasTests.Gold(run));
                Assert.Equal(1L, Count(run, 20300001));
                Assert.Equal(1L, run.Scalar("player.db", "SELECT IsFinish FROM Festival WHERE ID = 10010000"));
                Assert.DoesNotContain("Exception", run.Output);
            }
        }

        // J21, J22, J20, J11, J24: with every level open (the debug window) and the music off,
        // restore finds nothing bought; the Facebook reward is offered in the daily chain and its
        // Connect fails offline; the music stays silent in the game; the interstitial shows after
        // the first two level ends, skips two and shows again; AlgorithmTest's button deals; a won
        // level brings the rate window, whose Rate goes to the store and pays 20 gold once.
        [Fact]
        public void InterstitialsFollowTheirSpacingTheMusicObeysAndAWinAsksForARating()
        {
            using (GameRun run = ExtrasTests.PastTutorial())
            {
                string restore = run.Play("wait 8; tap; wait 3; key F1; gui 星球; gui 开启全部关卡; key F1; click CommonFront/Menu/Set; wait 1; click " + SetMenu + "/1/Button_1music; "
                    + "click " + SetMenu + "/3/Button_3set; wait 1; click ServicePanel/animator/root/RestpreBTN; wait 1");
                Assert.Contains("FirebaseAnalytics: RestorePurchase", restore);
                Assert.DoesNotContain(" bought", restore);
                Assert.Equal(10070060L, run.Scalar("player.db", "SELECT stage FROM PlayerInfo"));
                long gold = ExtrasTests.Gold(run);

                // The daily chain: the shop, then the Facebook reward (the level is past FBLevel).
                string fb = run.Send("wait 8; tap; wait 3; click EmailBox/animator/root/Button_close; wait 1; click Shop/animator/root/Button_close; wait 2; show FBReward; "
                    + "click FBReward/animator/root/Button_connect; wait 3; show NetworkLost; click NetworkLost/animator/root/Button_ok; click FBReward/animator/root/Button_close; wait 1");
                Assert.Contains("Text_count [text: x500]", After(fb, "show FBReward"));
                Assert.Contains("Button_ok", After(fb, "show NetworkLost"));

                string level = run.Send("click Planet/PlanetScroll/Panel/Item_chapter(Clone); wait 2; click " + Map + "0; wait 2; click PlayBoard/animator/Level_Info/Button_Play; wait 5; gui <-->");
                Assert.Contains("AudioManager: music MainBGM4 silent", level);
                Assert.DoesNotContain("MainBGM4 playing", level);
                // AlgorithmTest's first button deals 8000 times through DynamicAlgorithm and logs the pooled array.
                Assert.Matches(@"Error: <Length = \d+>(<\d+><\w+, \d+>)+", After(level, "gui <-->"));

                // Rule 1: from level 10010003 on, two in a row, then two skipped.
                var shown = new System.Collections.Generic.List<bool>();
                for (int end = 1; end <= 5; end++)
                {
                    LevelBoard board = LevelBoard.Read(run);
                    run.Send(string.Join("; ", board.Sub.Select(c => "click " + LevelBoard.Root + "/Sub/CardBack(Clone); wait 1")));
                    string quit = run.Send("click Canvas/UIAboveTheCard/BottomLeft/EndGame; wait 2; click QuitTool/animator/root/Quit/Button_yes; wait 5; "
                        + "click Fail/animator/root/Level_Info/Button_Play; wait 5");
                    shown.Add(quit.Contains("IronSource: interstitial 10010001"));
                }
                Assert.Equal(new[] { true, true, false, false, true }, shown.ToArray());
                Assert.Equal(1, (int)run.Prefs["LDD_SeriesCount"]);
                Assert.Equal(0, (int)run.Prefs["LDD_AdSpaceCount"]);

                Win(run, LevelBoard.Read(run));
                string rate = run.Send("wait 3; show Rate; click Rate/animator/root/Button_rate; wait 1");
                Assert.Contains("Button_rate", After(rate, "show Rate"));
                Assert.Contains("Application.OpenURL market://details?id=", rate);
                // Back in the lobby its music stays silent too.
                Assert.Contains("AudioManager: music MainBGM silent", run.Output);
                Assert.DoesNotContain("MainBGM playing", run.Output);
                run.Quit();
                Assert.Equal(1, (int)run.Prefs["isRate"]);
                // Five replays from the fail window at 100 gold, the 20 gold of the rating, and the won level's coins.
                Assert.True(ExtrasTests.Gold(run) > gold - 500 + 20);
                Assert.DoesNotContain("Exception", run.Output);
            }
        }
    }
}
