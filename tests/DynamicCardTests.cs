using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>J6: the dynamic deck (DynamicTrigger, DynamicAlgorithm) and the streak bonus of a level.</summary>
    public class DynamicCardTests
    {
        /// <summary>Draws the whole stock and returns the waste pile, the first dealt card first.</summary>
        private static List<string> DrawAll(GameRun run, LevelBoard board)
        {
            run.Send(string.Join("; ", board.Sub.Select(c => "click " + LevelBoard.Root + "/Sub/CardBack(Clone); wait 1")));
            return LevelBoard.Read(run).Main.Select(c => c.Rank + " " + c.Suit).ToList();
        }

        [Fact]
        public void AfterAFailTheRuleDealsStockCardsOutOfTheDecksOrderAndEachFitsAnOpenCard()
        {
            using (var run = new GameRun())
            {
                // Level 2-4: two open cards, 24 in the stock; its rule opens once the level has failed (FailTime >= 1).
                PropTests.Player(run, 10020004);
                LevelBoard first = PropTests.Enter(run, 2, 4);
                List<string> deck = DrawAll(run, first);
                run.Send("click Canvas/UIAboveTheCard/BottomLeft/EndGame; wait 2; click QuitTool/animator/root/Quit/Button_yes; wait 5");
                run.Quit();
                Assert.Equal(1L, run.Scalar("player.db", "SELECT FailTime FROM LevelInfo WHERE ID = 10020004"));

                // The same seed shuffles the same deck: the same open cards, and the cards dealt from the deck keep its order.
                LevelBoard again = PropTests.Enter(run, 2, 4);
                Assert.Equal(first.Open.Select(c => c.Rank + " " + c.Suit), again.Open.Select(c => c.Rank + " " + c.Suit));
                List<string> dealt = DrawAll(run, again);
                Assert.Equal(deck.Count, dealt.Count);
                var used = new HashSet<string>();
                int next = 0, picked = 0;
                foreach (string card in dealt)
                {
                    while (next < deck.Count && used.Contains(deck[next])) next++;
                    if (next < deck.Count && deck[next] == card) next++;
                    else
                    {
                        // DynamicAlgorithm's pick: one rank above or below an open card.
                        int rank = int.Parse(card.Split(' ')[0]);
                        Assert.Contains(again.Open, c => LevelBoard.Fits(c.Rank, rank));
                        picked++;
                    }
                    used.Add(card);
                }
                Assert.True(picked >= 4, picked + " picks");
                Assert.DoesNotContain("Exception", run.Output);
            }
        }

        /// <summary>The longest run of plays that the open cards allow from the waste card (cards they cover left out).</summary>
        private static int Chain(int waste, List<LevelBoard.Card> open)
        {
            return open.Where(c => LevelBoard.Fits(c.Rank, waste)).Select(c => 1 + Chain(c.Rank, open.Where(o => o != c).ToList())).DefaultIfEmpty(0).Max();
        }

        [Fact]
        public void AStreakAsLongAsTheGoldBonusAsksPaysFiftyPlusATenthOfTheLevelsCostDoubledForOneColour()
        {
            using (var run = new GameRun { Seed = "2" }) // a seed whose deal draws the gold bonus first
            {
                PropTests.Player(run, 10010002);
                LevelBoard board = PropTests.Enter(run, 1, 2);
                const string reward = "Canvas/UIAboveTheCard/TopRight/Reward";
                string shown = run.Send("wait 5; show " + reward);
                // Level 1-2's first bonus is gold (StreakBonus 1): a streak of Streak (5) + SuccessTime (0) x Correction.
                Assert.Matches(@"Right\s+0\s+RewardGold\(Clone\)", shown);
                Assert.Equal(5, Regex.Matches(shown, @"RewardBg\(Clone\)").Count);
                long gold = 0;
                var suits = new List<string>();
                for (int moves = 0; moves < 40 && suits.Count < 5; moves++)
                {
                    List<LevelBoard.Card> open = board.Open.ToList();
                    LevelBoard.Card card = open.Where(c => LevelBoard.Fits(c.Rank, board.Waste.Rank))
                        .OrderByDescending(c => Chain(c.Rank, open.Where(o => o != c).ToList())).FirstOrDefault();
                    if (card == null)
                    {
                        card = board.Sub.Last();
                        suits.Clear(); // a draw ends the streak
                    }
                    else suits.Add(card.Suit);
                    // Before the streak's last play, the earlier plays' coins have gone (2 s).
                    if (suits.Count == 5)
                    {
                        run.Send("wait 2.5");
                        gold = (long)run.Scalar("player.db", "SELECT Gold FROM PlayerInfo");
                    }
                    shown = run.Send("click " + card.Path + "; wait 1; show " + reward + "/Bottom; show TopCanvas");
                    if (suits.Count < 5) Assert.Equal("", PlayTests.Text(shown, "Double"));
                    board = LevelBoard.Read(run);
                }
                Assert.Equal(5, suits.Count);
                // GainReward: 50 + StageCostGold (100) x 0.1, twice that when every suit had the colour of the one before.
                bool oneColour = suits.Select(s => s == "Heart" || s == "Diamond").Distinct().Count() == 1;
                int paid = (50 + 10) * (oneColour ? 2 : 1);
                Assert.Equal("+" + paid, PlayTests.Text(shown, "Double"));
                // The play itself pays the gold on its coin (ShowCardAnimation).
                int coin = int.Parse(PlayTests.Text(shown, "fnt"));
                run.Send("wait 2");
                Assert.Equal(gold + coin + paid, run.Scalar("player.db", "SELECT Gold FROM PlayerInfo"));
                Assert.DoesNotContain("Exception", run.Output);
            }
        }
    }
}
