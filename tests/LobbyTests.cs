/*
 * End-to-end tests of the lobby. Each one starts a GameRun, sets up the player's save through SQL
 * and prefs, and plays a command script separated by semicolons. It then checks both the printed
 * output and the saved database. ToMap leads from the start to the first planet's map by closing
 * the mail box that opens on login. NewPlayerPastTheTutorial must run first so that the save
 * exists and the next start skips the tutorial. The helpers Blocks and Between pull the output of
 * one show command apart, so that an assertion reads only that part of the log.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>J4 and J5: the planet map with its level stones, the level board, its tools and Play.</summary>
    public class LobbyTests
    {
        /// <summary>
        /// Parent of the game_level(Clone) stones of the map shown at the moment.
        /// </summary>
        private const string Stones = "Planet/MapCanvas/MapScroll/Panel/Item/LevelMap/Maps";
        private const string Board = "PlayBoard/animator/Level_Info";
        /// <summary>
        /// Each step ends with a wait so the next click finds its window already open.
        /// </summary>
        private const string ToMap = "wait 8; tap; wait 2; click EmailBox/animator/root/Button_close; wait 1; "
            + "click Planet/PlanetScroll/Panel/Item_chapter(Clone); wait 2; ";

        /// <summary>A first short run makes the player; the tutorial is marked played, so the next start goes to the lobby.</summary>
        private static void NewPlayerPastTheTutorial(GameRun run, int gold = -1)
        {
            // This first run is what creates the player's save. The tutorial pref and the Gold
            // update below change that save.
            run.Play("wait 8");
            run.SetPref("IsPlayedTutorial", 1);
            // A negative gold, which is the default, leaves the starting gold as it is.
            if (gold >= 0) run.Scalar("player.db", "UPDATE PlayerInfo SET Gold = $0", gold);
        }

        [Fact]
        public void ANewPlayerSeesTheFirstPlanetsStonesWithTheFirstOpenAndTheRestLocked()
        {
            using (var run = new GameRun())
            {
                NewPlayerPastTheTutorial(run);
                // The drag scrolls the planet's map before its stones are shown.
                string output = run.Play(ToMap + "show Planet/PlanetScroll/Panel; drag Planet/MapCanvas/MapScroll -200 0; "
                    + "show " + Stones);
                Assert.DoesNotContain("Exception", output);
                Assert.Contains("Text_star [text: 0/21]", output); // the first planet: seven levels, no stars yet
                // Each item is the text of one stone, from its game_level(Clone) line down to the
                // next stone's line.
                List<string> stones = Blocks(output, "show " + Stones, "game_level(Clone)");
                Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "7" }, stones.Select(s => Between(s, "Text_Level [text: ", "]")));
                // Only the first stone may lack a Lock child, so only level 1 is open to a new
                // player.
                Assert.DoesNotContain("Lock", stones[0]);
                Assert.All(stones.Skip(1), s => Assert.Contains("Lock", s));
            }
        }

        [Fact]
        public void TheMapButtonGoesBackToThePlanetListWhereAnotherPlanetCanBeChosen()
        {
            using (var run = new GameRun())
            {
                NewPlayerPastTheTutorial(run);
                // The saved stage is changed before the start; the second planet's map is then
                // expected to list 10 stones.
                run.Scalar("player.db", "UPDATE PlayerInfo SET stage = $0", 10020001);
                const string second = "click Planet/PlanetScroll/Panel/Item_chapter(Clone)#1; wait 2; ";
                string output = run.Play(ToMap + "show " + Stones + "; click CommonFront/Menu/Button_Map; wait 2; show " + Stones + "; "
                    + second + second + "show " + Stones);
                Assert.DoesNotContain("Exception", output);
                // The first planet's map, none once back on the planet list, then the second planet's map.
                IEnumerable<string> maps = output.Split("> show " + Stones).Skip(1).Select(m => m.Substring(0, m.IndexOf("\n> ")));
                // Counts the stones in each map as the number of pieces minus one: 7 on the first
                // planet, none on the planet list and 10 on the second planet.
                Assert.Equal(new[] { 7, 0, 10 }, maps.Select(m => m.Split("game_level(Clone)").Length - 1));
            }
        }

        [Fact]
        public void AToolBoughtOnTheBoardCostsItsGoldIsSavedAndPlaySpendsALifeAndLoadsTheLevel()
        {
            using (var run = new GameRun())
            {
                NewPlayerPastTheTutorial(run);
                // Prop_1 is clicked twice: first to open the Props window and buy, then again
                // after the buy to pick the tool before Play.
                string output = run.Play(ToMap + "click " + Stones + "/game_level(Clone); wait 2; show " + Board + "; "
                    + "click " + Board + "/Props/Prop_1; wait 1; show Props; click Props/animator/root/Button_buy; wait 1; "
                    + "show " + Board + "/Props/Prop_1; click " + Board + "/Props/Prop_1; click " + Board + "/Button_Play; wait 2");
                Assert.DoesNotContain("Exception", output);
                Assert.Contains("Text_Level [text: 1]", output);
                Assert.Contains("gold [text: 100]", output);      // the level's cost
                Assert.Contains("Image [image: star]", output); // its three tools
                Assert.Contains("Text_coin [text: 250]", output); // the first tool's price
                // Looks only after the show of Prop_1 that follows the purchase, where the slot is
                // expected to show the one tool now owned.
                Assert.Contains("Text [text: 1]", output.Substring(output.IndexOf("show " + Board + "/Props/Prop_1")));
                // Takes the output up to the wait that follows the Play click. It must end with
                // the host's scene change, so Main loads from the click itself.
                Assert.EndsWith("Host: scene Main", output.Substring(0, output.IndexOf("> wait 2", output.IndexOf("Button_Play"))).Trim());
                Assert.Equal(1L, run.Scalar("player.db", "SELECT Count FROM ItemData WHERE ItemId = 20300003"));
                Assert.Equal(1L, run.Scalar("player.db", "SELECT State FROM PropInfo WHERE ID = 20300003"));
                // The new player starts with 25000 gold. The tool's 250 and the level's 100 are
                // both taken off, so 24650 should remain.
                Assert.Equal(25000L - 250 - 100, run.Scalar("player.db", "SELECT Gold FROM PlayerInfo"));
                Assert.Equal(4L, run.Scalar("player.db", "SELECT Life FROM PlayerInfo")); // Play spends one of five lives
                // Play stores the chosen level in the prefs under this key.
                Assert.Equal(10010001, (int)run.Prefs["LDD_CurrentLevel"]);
            }
        }

        [Fact]
        public void WithoutTheGoldNeitherTheToolNorThePlayIsPaidAndTheBuyGoldWindowOpens()
        {
            using (var run = new GameRun())
            {
                // 50 gold is less than both the tool's 250 and the level's 100, so both payments
                // must fail.
                NewPlayerPastTheTutorial(run, 50);
                string output = run.Play(ToMap + "click " + Stones + "/game_level(Clone); wait 2; "
                    + "click " + Board + "/Props/Prop_1; wait 1; click Props/animator/root/Button_buy; wait 1; show NeedGold; "
                    + "click NeedGold/animator/root/Button_no; wait 1; click " + Board + "/Button_Play; wait 2; show NeedGold");
                Assert.DoesNotContain("Exception", output);
                Assert.Contains("Status=PopNeedGold", output);
                Assert.Contains("Status=OnHeartPurchaseClick", output);
                Assert.DoesNotContain("Host: scene Main", output);
                // Both NeedGold windows, one after the buy and one after Play, are expected to
                // show a yes button, and the output should hold two of them.
                Assert.Equal(2, output.Split("Button_yes").Length - 1);
                // No ItemData row should be written for the tool, so Scalar returns null.
                Assert.Null(run.Scalar("player.db", "SELECT Count FROM ItemData WHERE ItemId = 20300003"));
                Assert.Equal(50L, run.Scalar("player.db", "SELECT Gold FROM PlayerInfo"));
                Assert.Equal(5L, run.Scalar("player.db", "SELECT Life FROM PlayerInfo"));
            }
        }

        [Fact]
        public void APickOnTheNextLevelsBoardGoesToThatLevelsOwnTool()
        {
            using (var run = new GameRun())
            {
                NewPlayerPastTheTutorial(run);
                run.Scalar("player.db", "UPDATE PlayerInfo SET stage = $0", 10020001);
                // The player is given one of each second-slot tool, so the pick on either board
                // can be saved without buying.
                run.Scalar("player.db", "INSERT INTO ItemData (itemID, Count, isTemp) VALUES (20300009, 1, 0), (20300004, 1, 0)");
                const string second = "click Planet/PlanetScroll/Panel/Item_chapter(Clone)#1; wait 2; ";
                // The second slot holds 20300009 on level 1-1 and 20300004 on level 2-1.
                string output = run.Play(ToMap + "click " + Stones + "/game_level(Clone); wait 2; click " + Board + "/Props/Prop_2; click PlayBoard/animator/Button_close; wait 1; "
                    + "click CommonFront/Menu/Button_Map; wait 2; " + second + second + "click " + Stones + "/game_level(Clone); wait 2; show " + Board + "/Props/Prop_2; "
                    + "click " + Board + "/Props/Prop_2; click PlayBoard/animator/Button_close; wait 1");
                Assert.DoesNotContain("Exception", output);
                // Looks only at the output from the show of level 2-1's board on. The pick made on
                // level 1-1 must not show as checked there.
                Assert.DoesNotContain("Image_check", output.Substring(output.IndexOf("> show " + Board)));
                // Both picks are saved, each under its own tool id, so neither pick overwrites the
                // other.
                Assert.Equal(1L, run.Scalar("player.db", "SELECT State FROM PropInfo WHERE ID = 20300009"));
                Assert.Equal(1L, run.Scalar("player.db", "SELECT State FROM PropInfo WHERE ID = 20300004"));
            }
        }

        [Fact]
        public void AfterTheFestivalsEndItsIconAloneFillsTheTopStripAndOpensOnlyItsWindow()
        {
            using (var run = new GameRun())
            {
                NewPlayerPastTheTutorial(run);
                // Past its end, within its last day: the festival's icon replaces the mail's.
                ExtrasTests.SetFestival(run, GameRun.Now - 7200, GameRun.Now - 3600, GameRun.Now + 86400);
                string output = run.Play("wait 8; tap; wait 3; click EmailBox/animator/root/Button_close; wait 1; click CommonFront/ScorllList/Board/1; wait 1");
                // Checks only the log from the click on the strip's first icon, so earlier button
                // events cannot satisfy the assertions.
                string click = output.Substring(output.IndexOf("> click CommonFront/ScorllList/Board/1"));
                Assert.Contains("ButtonClick=HolidayOpen", click);
                Assert.DoesNotContain("ButtonClick=OnEmailClick", click);
            }
        }

        /// <summary>The blocks of a show's output that start with the named object, each with its lines below.</summary>
        private static List<string> Blocks(string output, string command, string name)
        {
            // The command must appear in the output as an echoed prompt line; otherwise IndexOf
            // gives -1 and Substring throws.
            string shown = output.Substring(output.IndexOf("> " + command));
            // Ends at the next prompt. When the command is the last one in the script, IndexOf
            // gives -1 and Substring throws, so some command must follow it.
            shown = shown.Substring(0, shown.IndexOf("\n> ", 1));
            // Skip(1) drops the header text before the first name, so each item starts just after
            // one match of name.
            return shown.Split(name).Skip(1).ToList();
        }

        private static string Between(string text, string start, string end)
        {
            // Returns the text from the first start marker up to the first end marker after it.
            // For "Text_Level [text: 3]" with start "Text_Level [text: " and end "]", it returns
            // "3".
            int at = text.IndexOf(start) + start.Length;
            return text.Substring(at, text.IndexOf(end, at) - at);
        }
    }
}
