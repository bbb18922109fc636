using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>J3, J6-J9: the tutorial and a level in the Main scene, reached from the start as a player goes.</summary>
    public class PlayTests
    {
        private const string Cards = "Canvas/Card/CardsRoot(Clone)/";

        /// <summary>Clicks on cards by name: the stock cards (Sub) or the peaks (Upper), a second apart.</summary>
        private static string ClickCards(string parent, params int[] names)
        {
            return string.Join("; ", names.Select(n => "click " + Cards + parent + "/" + n + "; wait 1"));
        }

        [Fact]
        public void TheTutorialRefusesAWrongCardTakesTheGuidedMovesAndEndsInTheLobby()
        {
            using (var run = new GameRun())
            {
                // The waste card is the six of diamonds; the king (3) is refused, the five (1) is taken.
                // The waste card is the six of diamonds: the king (3) is refused, the five (1) is taken; the stock hint
                // shows once a drawn card (18) leaves no card to play, and the next match shows the last line.
                const string hint = "show Canvas/UIAboveTheCard/TopCenter; ";
                string output = run.Play("wait 8; tap; wait 3; " + ClickCards("Upper", 3) + "; " + hint
                    + ClickCards("Upper", 1) + "; " + hint + ClickCards("Upper", 0, 5, 6) + "; " + ClickCards("Sub", 19) + "; "
                    + ClickCards("Upper", 2) + "; " + ClickCards("Sub", 18) + "; " + hint + ClickCards("Sub", 17, 16, 15, 14, 13) + "; "
                    + ClickCards("Upper", 3) + "; " + hint + ClickCards("Upper", 4) + "; " + ClickCards("Sub", 12) + "; " + ClickCards("Upper", 8, 7));
                string[] hints = output.Split('\n').Where(l => l.Contains("Text [text:")).ToArray();
                Assert.Equal(new[] { "Tap any card one higher or one lower", "Awesome! Keep on please",
                    "If it don't have playable cards, click your stock pile to open one new card", "Well done! Please complete this level to open you fantastic journey!" },
                    hints.Select(l => l.Substring(l.IndexOf("[text: ") + 7).TrimEnd(']', '\r')).ToArray());
                Assert.Contains("finishType=Win cardNum=3 UpperCardNum=0", output);
                Assert.Equal(1, (int)run.Prefs["IsPlayedTutorial"]);
                Assert.Contains("Host: scene Lobby", output);
                // The longest streak (achievement 6): the cards 1, 0, 5 and 6 played in a row.
                Assert.Equal(4L, run.Scalar("player.db", "SELECT Count FROM AchievementData WHERE ID = 6"));
            }
        }

        [Fact]
        public void ACopiedCardKeepsItsLayer()
        {
            var info = new CardInfo(true, CardType.Normal, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity, UnityEngine.Vector3.one, 0) { Level = 2 };
            Assert.Equal(2, info.Clone().Level);
        }

        /// <summary>From the start through the lobby: the map of the first planet, the level's stone, Play.</summary>
        internal static LevelBoard EnterLevel(GameRun run, int number = 1, string popups = "")
        {
            run.SetPref("IsPlayedTutorial", 1);
            run.Send("wait 8; tap; wait 3; " + popups + "click EmailBox/animator/root/Button_close; wait 1; click Planet/PlanetScroll/Panel/Item_chapter(Clone); wait 2; "
                + "click Planet/MapCanvas/MapScroll/Panel/Item/LevelMap/Maps/game_level(Clone)#" + (number - 1) + "; wait 2; click PlayBoard/animator/Level_Info/Button_Play; wait 5");
            return LevelBoard.Read(run);
        }

        internal static string Text(string shown, string name)
        {
            Match m = Regex.Match(shown, Regex.Escape(name) + @" \[text: ([^\]]*)\]");
            return m.Success ? m.Groups[1].Value : null;
        }

        [Fact]
        public void ARightCardGoesOntoTheWasteAWrongOneIsRefusedAndTheStockDealsANewCard()
        {
            using (var run = new GameRun())
            {
                LevelBoard board = EnterLevel(run);
                Assert.Equal(18 + 10, board.Upper.Count);
                Assert.Equal(20, board.Sub.Count);
                LevelBoard.Card wrong = board.Unplayable, right = board.Playable;

                run.Send("click " + wrong.Path + "; wait 1");
                LevelBoard after = LevelBoard.Read(run);
                Assert.Equal(board.Upper.Count, after.Upper.Count);
                Assert.Equal(board.Waste.Rank, after.Waste.Rank);

                string shown = run.Send("click " + right.Path + "; wait 1; show Canvas/UIAboveTheCard");
                after = LevelBoard.Read(run);
                Assert.Equal(right.Rank, after.Waste.Rank);
                Assert.Equal(board.Upper.Count - 1, after.Upper.Count);
                Assert.Equal("100", Text(shown, "ScoreText"));

                shown = run.Send("click " + after.Sub.Last().Path + "; wait 1; show Canvas/UIAboveTheCard/BottomCenter/Cards");
                LevelBoard drawn = LevelBoard.Read(run);
                Assert.Equal(19, drawn.Sub.Count);
                Assert.Equal(after.Main.Count + 1, drawn.Main.Count);
                Assert.True(drawn.Waste.Rank > 0);
                Assert.Equal("19", Text(shown, "Text"));
            }
        }
    
        /// <summary>Plays greedily: an open card that fits, else the stock, else more cards for gold; true once the peaks are clear.</summary>
        internal static bool ClearTheBoard(GameRun run, LevelBoard board)
        {
            for (int moves = 0; moves < 80 && board.Upper.Count > 0; moves++)
            {
                LevelBoard.Card card = board.Playable ?? board.Sub.LastOrDefault(c => c.Name.StartsWith("Card"));
                run.Send(card != null ? "click " + card.Path + "; wait 1" : "click Canvas/UIAboveTheCard/BottomLeft/MoreCards; wait 2");
                board = LevelBoard.Read(run);
            }
            return board.Upper.Count == 0;
        }

        [Fact]
        public void AWonLevelSavesItsScoreAndStarsPaysGoldAndUnlocksTheNext()
        {
            using (var run = new GameRun())
            {
                Assert.True(ClearTheBoard(run, EnterLevel(run)));
                string shown = run.Send("wait 10; show Success");
                Match paid = Regex.Match(shown, @"\[text: LEVEL 1\]\s+Text_Score \[text: (\d+)\]\s+Text_All \[text: (\d+)\]");
                Assert.True(paid.Success, shown);
                int score = int.Parse(paid.Groups[1].Value), gold = int.Parse(paid.Groups[2].Value);
                // Level 1's stars are at 3500, 6500 and 10000 points.
                int stars = score >= 10000 ? 3 : score >= 6500 ? 2 : score >= 3500 ? 1 : 0;
                Assert.Equal(stars, Regex.Matches(shown, @"Stars\s+(\s+Star_\d)+").Cast<Match>().Sum(m => Regex.Matches(m.Value, "Star_").Count));
                string lobby = run.Send("click Success/animator/root/Level_Info/Button_Close; wait 3");
                Assert.Contains("Host: scene Lobby", lobby);
                // Play time is logged only for a signed-in player.
                Assert.DoesNotContain("PeltaLorLog: GameTime", run.Output);
                run.Quit();
                Assert.Equal((long)score, run.Scalar("player.db", "SELECT highscore FROM Highscore WHERE stage_id = 10010001"));
                Assert.Equal(1L, run.Scalar("player.db", "SELECT SuccessTime FROM LevelInfo WHERE ID = 10010001"));
                Assert.Equal(10010002L, run.Scalar("player.db", "SELECT stage FROM PlayerInfo"));
                Assert.Equal(10010002, (int)run.Prefs["LDD_CurrentLevel"]);
                // The level cost 100, the one purchase of more cards (if any) 100 each; the win paid Text_All.
                long left = (long)run.Scalar("player.db", "SELECT Gold FROM PlayerInfo");
                Assert.Equal(0, (25000 - 100 + gold - left) % 100);
            }
        }

        [Fact]
        public void GivingUpShowsTheQuitAndFailWindowsAndPlayingAgainCostsTheLevelsGold()
        {
            using (var run = new GameRun())
            {
                LevelBoard board = EnterLevel(run);
                run.Send(string.Join("; ", board.Sub.Select(c => "click " + LevelBoard.Root + "/Sub/CardBack(Clone); wait 1")));
                // Outside a festival level every quit window is of the normal kind; "no" goes back to the level.
                string shown = run.Send("click Canvas/UIAboveTheCard/BottomLeft/EndGame; wait 2; show QuitTool; click QuitTool/animator/root/Quit/Button_no; wait 1");
                Assert.Contains("Button_yes", shown);
                shown = run.Send("show Fail; click Canvas/UIAboveTheCard/BottomLeft/EndGame; wait 2; click QuitTool/animator/root/Quit/Button_yes; wait 5; show Fail");
                Assert.Equal("LEVEL 1", Text(shown, "Text_Level"));
                Assert.Equal("100", Text(shown, "Text"));
                long gold = (long)run.Scalar("player.db", "SELECT Gold FROM PlayerInfo");
                Assert.Equal(1L, run.Scalar("player.db", "SELECT FailTime FROM LevelInfo WHERE ID = 10010001"));

                run.Send("click Fail/animator/root/Level_Info/Button_Play; wait 5");
                Assert.Equal(20, LevelBoard.Read(run).Sub.Count);
                run.Quit();
                Assert.Equal(gold - 100, run.Scalar("player.db", "SELECT Gold FROM PlayerInfo"));
                // The board's Play spent one life; the fail window's retry pays gold only.
                Assert.Equal(4L, run.Scalar("player.db", "SELECT Life FROM PlayerInfo"));
            }
        }

        [Fact]
        public void UndoTakesBackAMoveForGoldAndALevelToolIsUsedOnceItsCountDrops()
        {
            using (var run = new GameRun())
            {
                LevelBoard board = EnterLevel(run);
                run.Send("click " + board.Playable.Path + "; wait 1");
                long gold = (long)run.Scalar("player.db", "SELECT Gold FROM PlayerInfo");
                run.Send("click Canvas/UIAboveTheCard/BottomCenter/Back; wait 2");
                LevelBoard back = LevelBoard.Read(run);
                Assert.Equal(board.Upper.Count, back.Upper.Count);
                Assert.Equal(board.Waste.Rank, back.Waste.Rank);

                string shown = run.Send("show Canvas/UIAboveTheCard/RightCenter/20300003; click Canvas/UIAboveTheCard/RightCenter/20300003; wait 1; "
                    + "click Canvas/UIAboveTheCard/RightCenter/20300003; wait 1; show Canvas/UIAboveTheCard/RightCenter/20300003");
                Assert.Equal(new[] { "2", "1" }, Regex.Matches(shown, @"Num \[text: (\d+)\]").Cast<Match>().Select(m => m.Groups[1].Value).ToArray());
                run.Quit();
                // Undo costs BackoutCost (50); the tool's second click is refused (once a level).
                Assert.Equal(gold - 50, run.Scalar("player.db", "SELECT Gold FROM PlayerInfo"));
                Assert.Equal(1L, run.Scalar("player.db", "SELECT Count FROM ItemData WHERE itemID = 20300003"));
            }
        }
    }
}
