/*
 * Drives the game through GameRun scripts of clicks, waits and show commands to check the props
 * used in a level, the stock and its paid refills, the clock and bomb of planet 2's timed levels,
 * and streak scoring. Each test first seeds a player with Player, which sets prefs and player.db
 * rows, then walks from the lobby into a level with Enter and reads the dealt cards through
 * LevelBoard. UI values come from show output, parsed by Text. Item counts and gold are read from
 * player.db only after run.Quit, so they show what the game saved on exit, and every test asserts
 * that the output held no "Exception".
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>J7, J9, J6: the props in a level, the timer and the bomb of planet 2, time up, an empty stock.</summary>
    public class PropTests
    {
        /// <summary>
        /// Both prop roots end with a slash so that a button name such as RabbitJoker or an item id
        /// can be appended directly.
        /// </summary>
        private const string Right = "Canvas/UIAboveTheCard/RightCenter/", Bottom = "Canvas/UIAboveTheCard/RightBottom/";
        /// <summary>
        /// The clock's label and the stock counter both appear as a "Text" entry in show output, so
        /// which one Text returns depends on show order and its nth argument.
        /// </summary>
        private const string Timer = "Canvas/UIAboveTheCard/TopCenter/Time";
        private const string Stock = "Canvas/UIAboveTheCard/BottomCenter/Cards";

        /// <summary>
        /// A player past the tutorial who has reached level <paramref name="stage"/> and seen the joker and laser gun
        /// guides (their levels are behind), owning the given items (id, count, id, count, ...).
        /// </summary>
        internal static void Player(GameRun run, int stage, params int[] items)
        {
            // The game is run once before the prefs and the database are edited.
            run.Play("wait 8");
            run.SetPref("IsPlayedTutorial", 1);
            run.SetPref("10010004_Guide", 1);
            run.SetPref("10010006_Guide", 1);
            // stage takes a level id as the tests pass it, such as 10010007 for the joker test.
            run.Scalar("player.db", "UPDATE PlayerInfo SET stage = $0", stage);
            // items must hold id and count pairs: with an odd length, items[i + 1] throws
            // IndexOutOfRangeException on the last id, and an empty list adds no rows.
            for (int i = 0; i < items.Length; i += 2)
                run.Scalar("player.db", "INSERT INTO ItemData (itemID, Count, isTemp) VALUES ($0, $1, 0)", items[i], items[i + 1]);
        }

        /// <summary>From the lobby to a level: the planet (a second click opens one not shown first), its stone, the clicks on its board, Play.</summary>
        internal static LevelBoard Enter(GameRun run, int planet, int number, string onBoard = "")
        {
            // Chapter items are numbered from zero in the hierarchy path, so planet 2 clicks
            // Item_chapter(Clone)#1.
            string chapter = "click Planet/PlanetScroll/Panel/Item_chapter(Clone)#" + (planet - 1) + "; wait 3; ";
            // The script taps past the start screen and closes the mail box before the planet
            // list. For a planet past the first, the chapter click is sent twice. Level number 3
            // becomes game_level(Clone)#2, and the onBoard clicks run on the level info board
            // before Play.
            run.Send("wait 8; tap; wait 3; click EmailBox/animator/root/Button_close; wait 1; " + chapter + (planet > 1 ? chapter : "")
                + "click Planet/MapCanvas/MapScroll/Panel/Item/LevelMap/Maps/game_level(Clone)#" + (number - 1) + "; wait 2; "
                + onBoard + "click PlayBoard/animator/Level_Info/Button_Play; wait 5");
            // The board is read after the five-second wait.
            return LevelBoard.Read(run);
        }

        /// <summary>
        /// Returns the bracketed text of the nth (zero-based) "name [text: ...]" entry, or null
        /// when there are fewer matches. The name is escaped so that path characters match
        /// literally. For example, "Num [text: 1]" with name "Num" gives "1", and nth 1 picks the
        /// second "Text" entry, such as the stock counter shown after the timer.
        /// </summary>
        private static string Text(string shown, string name, int nth = 0)
        {
            Match m = Regex.Matches(shown, Regex.Escape(name) + @" \[text: ([^\]]*)\]").Cast<Match>().ElementAtOrDefault(nth);
            return m != null ? m.Groups[1].Value : null;
        }

        /// <summary>
        /// The item must have a row: Scalar then yields null, and unboxing null to long throws
        /// NullReferenceException.
        /// </summary>
        private static long Count(GameRun run, int item)
        {
            return (long)run.Scalar("player.db", "SELECT Count FROM ItemData WHERE itemID = $0", item);
        }

        private static long Gold(GameRun run)
        {
            return (long)run.Scalar("player.db", "SELECT Gold FROM PlayerInfo");
        }

        /// <summary>
        /// The player owns two of each prop. Using each once must leave one of each in player.db.
        /// </summary>
        [Fact]
        public void TheJokerTakesAnyCardAndTheLaserGunClearsThreeOpenCardsEachSpendingOne()
        {
            using (var run = new GameRun())
            {
                Player(run, 10010007, 20300001, 2, 20300002, 2);
                LevelBoard board = Enter(run, 1, 1);
                // The card saved here does not fit the waste card of the fresh board, so it only
                // becomes playable once the joker lies on the waste.
                LevelBoard.Card wrong = board.Unplayable;

                // The joker adds one card to Main and lies on the waste without a rank.
                run.Send("click " + Bottom + "RabbitJoker; wait 2");
                LevelBoard joker = LevelBoard.Read(run);
                Assert.Equal(board.Main.Count + 1, joker.Main.Count);
                Assert.Equal(0, joker.Waste.Rank); // the wild card shows no rank
                // A card that did not fit the old waste card goes onto the wild one.
                run.Send("click " + wrong.Path + "; wait 1");
                LevelBoard after = LevelBoard.Read(run);
                Assert.Equal(wrong.Rank, after.Waste.Rank);
                // One fewer Upper card shows that the wrong card left the board.
                Assert.Equal(board.Upper.Count - 1, after.Upper.Count);

                // The laser gun fires ItemSkill 40000002's three rounds, each at a random open card.
                string shown = run.Send("click " + Bottom + "LaserGun; wait 4; show " + Bottom.TrimEnd('/'));
                Assert.Equal(after.Upper.Count - 3, LevelBoard.Read(run).Upper.Count);
                // Both counters fell from 2 to 1, one use each, listed in the order the panel
                // shows them.
                Assert.Equal(new[] { "1", "1" }, Regex.Matches(shown, @"Num \[text: (\d+)\]").Cast<Match>().Select(m => m.Groups[1].Value).ToArray());
                Assert.DoesNotContain("Exception", run.Output);
                // Quitting first makes the counts below the ones the game saved.
                run.Quit();
                Assert.Equal(1L, Count(run, 20300001));
                Assert.Equal(1L, Count(run, 20300002));
            }
        }

        [Fact]
        public void AStarPickedOnTheBoardTurnsEveryCardUpAtTheLevelsStart()
        {
            using (var run = new GameRun())
            {
                // The only star the player owns is picked as Prop_3 on the level info board before
                // Play, and it must be used up by the level's start.
                Player(run, 10010002, 20300012, 1);
                LevelBoard board = Enter(run, 1, 2, "click PlayBoard/animator/Level_Info/Props/Prop_3; wait 1; ");
                Assert.Equal(board.Upper.Count, board.Open.Count());
                Assert.DoesNotContain("Exception", run.Output);
                run.Quit();
                Assert.Equal(0L, Count(run, 20300012));
            }
        }

        [Fact]
        public void LevelFourPlaysTheRabbitJokersGuideOnceAndItsButtonStays()
        {
            using (var run = new GameRun())
            {
                // No items are seeded. The joker counted at the end comes from the guide alone.
                Player(run, 10010004);
                run.SetPref("10010004_Guide", 0);
                run.SetPref("10010006_Guide", 0); // a player who has not reached 1-6 yet
                Enter(run, 1, 4);
                string shown = run.Send("show Canvas/UIAboveTheCard/RightBottom");
                Assert.Contains("RabbitJoker", shown);
                // The laser gun's button stays hidden while its own guide pref is 0.
                Assert.DoesNotContain("LaserGun", shown);
                Assert.DoesNotContain("Exception", run.Output);
                run.Quit();
                // The guide pref is set back to 1 after the guide plays, which keeps it from
                // playing again.
                Assert.Equal(1, (int)run.Prefs["10010004_Guide"]);
                Assert.Equal(1L, Count(run, 20300002)); // the guide's joker
            }
        }

        [Fact]
        public void AnEmptyStockOffersMoreCardsWhosePriceRisesAndTheEndOfTheGame()
        {
            using (var run = new GameRun())
            {
                // Level 1-3 holds a backup slot (NewCardSpace 1); its stock is only cards the game plays.
                Player(run, 10010003);
                LevelBoard board = Enter(run, 1, 3);
                const string more = "Canvas/UIAboveTheCard/BottomLeft/MoreCards";
                string shown = run.Send("show " + more);
                // While the stock still holds cards, the MoreCards button is inactive.
                Assert.Contains("no active object", shown);
                // No moves: the stock drawn to its end, the buttons come up with the level's ExtraCardCost (100).
                shown = run.Send(string.Join("; ", board.Sub.Select(c => "click " + LevelBoard.Root + "/Sub/CardBack(Clone); wait 1")) + "; show Canvas/UIAboveTheCard/BottomLeft");
                // The first "Text" entry under BottomLeft is the MoreCards price.
                Assert.Equal("100", Text(shown, "Text"));
                Assert.Contains("EndGame", shown);
                // Gold is read after the buttons appear and before anything is bought, so the
                // final check covers only the two purchases.
                long gold = Gold(run);

                // ExtraCardNum (5) cards for 100, then the price rises by CostInterval (50).
                shown = run.Send("click " + more + "; wait 2; show " + Stock);
                Assert.Equal("5", Text(shown, "Text"));
                Assert.Equal(5, LevelBoard.Read(run).Sub.Count);
                // Drawing the five bought cards empties the stock again, and the price is now 100
                // + 50 = 150.
                shown = run.Send(string.Join("; ", Enumerable.Repeat("click " + LevelBoard.Root + "/Sub/CardBack(Clone); wait 1", 5)) + "; show Canvas/UIAboveTheCard/BottomLeft");
                Assert.Equal("150", Text(shown, "Text"));
                run.Send("click " + more + "; wait 2");
                Assert.DoesNotContain("Exception", run.Output);
                run.Quit();
                // The two purchases cost 100 and then 150, so 250 gold in all.
                Assert.Equal(gold - 100 - 150, Gold(run));
            }
        }

        [Fact]
        public void OnATimedLevelTheClockRunsTheBombTakesThreeStockCardsAndATimeCardAddsTime()
        {
            using (var run = new GameRun())
            {
                Player(run, 10020003);
                LevelBoard board = Enter(run, 2, 2);
                string shown = run.Send("show " + Timer + "; show " + LevelBoard.Root + "/Bomb");
                // A 180-second countdown a few seconds after the start reads between 02:50 and
                // 02:59.
                Assert.StartsWith("02:5", Text(shown, "Text")); // CountdownTime 180
                Assert.Contains("Bomb(Clone)", shown);
                // HandCardBombTime (10 s) on, the bomb takes BombRemoveCardNum (3) cards off the stock.
                shown = run.Send("wait 10; show " + Stock + "; show " + LevelBoard.Root + "/Bomb");
                // The stock counter drops to 17 after the bomb, three below the 20 it still shows
                // in the defuse test.
                Assert.Equal("17", Text(shown, "Text"));
                Assert.DoesNotContain("Bomb(Clone)", shown);

                // Level 2's open cards are time cards: the first that fits adds 10, 20 or 30 seconds (AddTimePsb).
                board = LevelBoard.Read(run);
                // Up to 17 draws are made, and the loop stops at the first board that has a
                // playable card.
                for (int i = 0; i < 17 && board.Playable == null; i++)
                {
                    run.Send("click " + LevelBoard.Root + "/Sub/CardBack(Clone); wait 1");
                    board = LevelBoard.Read(run);
                }
                string before = Text(run.Send("show " + Timer), "Text");
                shown = run.Send("click " + board.Playable.Path + "; wait 0.7; show " + Timer);
                // AddTime is the popup text naming the seconds gained, such as "+20s".
                string added = Text(shown, "AddTime");
                Assert.Contains(added, new[] { "+10s", "+20s", "+30s" });
                // Converts "mm:ss" to seconds: "02:41" gives 2 * 60 + 41 = 161.
                int Seconds(string t) => int.Parse(t.Split(':')[0]) * 60 + int.Parse(t.Split(':')[1]);
                // The clock keeps running through the 0.7-second wait and the reads, so the gain
                // may be up to two seconds short. A "+20s" card must move the clock by 18 to 20
                // seconds.
                Assert.InRange(Seconds(Text(shown, "Text")) - Seconds(before), int.Parse(added.Trim('+', 's')) - 2, int.Parse(added.Trim('+', 's')));
                Assert.DoesNotContain("Exception", run.Output);
            }
        }

        [Fact]
        public void TheLevelsOwnPropsTurnEveryCardUpFreezeTheClockAndDefuseTheBomb()
        {
            using (var run = new GameRun())
            {
                Player(run, 10020003, 20300012, 1, 20300004, 1, 20300007, 2);
                LevelBoard board = Enter(run, 2, 3);
                // Level 2-3 deals ten open cards before any prop is used.
                Assert.Equal(10, board.Open.Count());
                // The three props are used in order from the right panel. 20300007 was seeded with
                // two, so one is left.
                run.Send("click " + Right + "20300012; wait 1; click " + Right + "20300004; wait 1; click " + Right + "20300007; wait 1");
                Assert.Equal(board.Upper.Count, LevelBoard.Read(run).Open.Count());
                string frozen = Text(run.Send("show " + Timer), "Text");
                // Twelve seconds passes the ten-second bomb time, so a running clock or a live
                // bomb would show here.
                string shown = run.Send("wait 12; show " + Timer + "; show " + Stock + "; show " + LevelBoard.Root + "/Bomb");
                Assert.Equal(frozen, Text(shown, "Text"));
                Assert.Contains("FX_ice_time", shown);
                // The second "Text" entry is the stock counter, still 20, so the bomb took no
                // cards.
                Assert.Equal("20", Text(shown, "Text", 1));
                Assert.DoesNotContain("Bomb(Clone)", shown);
                Assert.DoesNotContain("Exception", run.Output);
                run.Quit();
                // The counts are compared in the same order as the ids listed.
                Assert.Equal(new[] { 0L, 0L, 1L }, new[] { 20300012, 20300004, 20300007 }.Select(id => Count(run, id)));
            }
        }

        [Fact]
        public void TimeUpFailsTheLevelAndInAFestivalLevelContinueCostsTwoHundredForTwentySeconds()
        {
            using (var run = new GameRun())
            {
                Player(run, 10020003);
                Enter(run, 2, 2);
                // 185 seconds runs past the 180-second countdown.
                string shown = run.Send("wait 185; show Fail; show QuitTool");
                Assert.Equal("LEVEL 2", Text(shown, "Text_Level"));
                // A plain level fails at once, without the QuitTool prompt.
                Assert.Contains("no active object at QuitTool", shown);
                Assert.Equal(1L, run.Scalar("player.db", "SELECT FailTime FROM LevelInfo WHERE ID = 10020002"));
                Assert.DoesNotContain("Exception", run.Output);
                run.Quit();

                // In a festival level that still holds its gift, time up asks first.
                ExtrasTests.SetFestival(run, GameRun.Now - 3600, GameRun.Now + 86400, GameRun.Now + 86400);
                run.Scalar("player.db", "INSERT INTO Festival (ID, Levels, State, IsFinish) VALUES (10020000, $0, '0|0|0', 0)", "10020001|10020002|10020003");
                Enter(run, 2, 2);
                long gold = Gold(run);
                // Answering yes buys 20 seconds, so the clock restarts at 00:20.
                shown = run.Send("wait 185; show QuitTool/animator/root; click QuitTool/animator/root/AddTime/Button_yes; wait 1; show " + Timer);
                Assert.Contains("AddTime", shown);
                Assert.Equal("00:20", Text(shown, "Text"));
                // After 25 more seconds time is up again, and answering no leads to the Fail
                // screen.
                shown = run.Send("wait 25; click QuitTool/animator/root/AddTime/Button_no; wait 3; show Fail");
                Assert.Equal("LEVEL 2", Text(shown, "Text_Level"));
                Assert.DoesNotContain("Exception", run.Output);
                run.Quit();
                // Only the one continue was paid, 200 gold.
                Assert.Equal(gold - 200, Gold(run));
                // The FailTime row kept from the first part counts on, so it reaches 3 over both
                // parts.
                Assert.Equal(3L, run.Scalar("player.db", "SELECT FailTime FROM LevelInfo WHERE ID = 10020002"));
            }
        }

        [Fact]
        public void EachPlayInAStreakScoresFiftyMoreAndAStockDrawStartsAgainAtTheBase()
        {
            using (var run = new GameRun())
            {
                Player(run, 10010001);
                LevelBoard board = Enter(run, 1, 1);
                // score is the last shown score, streak counts plays since the last draw, and
                // longest is the best streak so far. The loop ends after 30 moves or at a streak
                // of three.
                int score = 0, streak = 0, longest = 0;
                for (int i = 0; i < 30 && longest < 3; i++)
                {
                    if (board.Playable == null)
                    {
                        run.Send("click " + LevelBoard.Root + "/Sub/CardBack(Clone); wait 1");
                        // A draw resets the streak, so the next play scores the base 100 again.
                        streak = 0;
                    }
                    else
                    {
                        int now = int.Parse(Text(run.Send("click " + board.Playable.Path + "; wait 1.5; show Canvas/UIAboveTheCard/TopCenter/Score"), "ScoreText"));
                        // CardRemoveBasePoint (100) plus StreakPointInterval (50) for each play before it in the streak.
                        Assert.Equal(100 + 50 * streak, now - score);
                        score = now;
                        // The third play in a row scores 100 + 50 * 2 = 200 before streak becomes
                        // 3.
                        longest = System.Math.Max(longest, ++streak);
                    }
                    board = LevelBoard.Read(run);
                }
                Assert.True(longest >= 3, "no streak of three in 30 moves");
                Assert.DoesNotContain("Exception", run.Output);
            }
        }
    }
}
