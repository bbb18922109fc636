using System.Linq;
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
            }
        }
    }
}
