/*
 * Turns the text tree that the host's show command prints for the cards root into three lists of
 * cards, one each for the peaks, the stock and the waste. Read walks the printed lines once.
 * Indentation tells it which pile the cards belong to, which lines are cards and which lines are
 * parts drawn inside a card. Each card gets a path that other commands can click, with a # index
 * that tells apart cards sharing a name. The rank and suit are filled in from the parts printed
 * under the card. Waste, Open, Playable and Unplayable then answer questions about the board from
 * those lists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Tests
{
    /// <summary>The cards of a level as the host's "show" prints them: the peaks, the stock and the waste pile.</summary>
    public class LevelBoard
    {
        /// <summary>
        /// The object path whose tree Read asks the host to show; every card path built in Read
        /// starts with it.
        /// </summary>
        public const string Root = "Canvas/Card/CardsRoot(Clone)";

        public class Card
        {
            public string Path;
            public string Name;
            /// <summary>
            /// Read sets this only from a child named "_Big (n)", so it stays 0 when no such child
            /// is printed under the card.
            /// </summary>
            public int Rank; // 0 when face down
            public string Suit;
        }

        /// <summary>
        /// Upper holds the peaks, and Open and Playable look only there. Main is a pile whose last
        /// card is taken as the waste.
        /// </summary>
        public readonly List<Card> Upper = new List<Card>(), Sub = new List<Card>(), Main = new List<Card>();
        public Card Waste { get { return Main.LastOrDefault(); } }
        /// <summary>
        /// The peak cards whose rank was read, meaning those counted as face up.
        /// </summary>
        public IEnumerable<Card> Open { get { return Upper.Where(c => c.Rank > 0); } }

        /// <summary>Shows the cards and reads them.</summary>
        public static LevelBoard Read(GameRun run)
        {
            // pile is the list that new cards go into. It is null under a depth-1 heading that is
            // not Upper, Sub or Main, and then lines are skipped until a known heading comes up.
            var board = new LevelBoard();
            List<Card> pile = null;
            var seen = new Dictionary<string, int>();
            foreach (string line in run.Send("show " + Root).Split('\n'))
            {
                // Every two leading spaces count as one level of depth, so "    Card [..]" is at
                // depth 2.
                int depth = (line.Length - line.TrimStart(' ').Length) / 2;
                // Cuts off the first " [" and everything after it, leaving the bare object name.
                string name = Regex.Replace(line.Trim(), @" \[.*$", "");
                if (depth == 1)
                {
                    pile = name == "Upper" ? board.Upper : name == "Sub" ? board.Sub : name == "Main" ? board.Main : null;
                    // Duplicate counting starts over for each pile, so the paths in Upper and Main
                    // are numbered on their own.
                    seen.Clear();
                }
                else if (depth == 2 && pile != null && name.StartsWith("Card"))
                {
                    // The first card named "Card" in a pile gets 0, the second 1, and so on. This
                    // gives paths such as .../Upper/Card#0 and .../Upper/Card#1, so each card can
                    // be clicked on its own.
                    seen[name] = seen.TryGetValue(name, out int n) ? n + 1 : 0;
                    string parent = pile == board.Upper ? "Upper" : pile == board.Sub ? "Sub" : "Main";
                    pile.Add(new Card { Name = name, Path = Root + "/" + parent + "/" + name + "#" + seen[name] });
                }
                else if (depth > 2 && pile != null && seen.Count > 0 && pile.Count > 0 && pile.Last().Rank == 0)
                {
                    // Only the first "_Big (n)" line under a card sets its rank, because the
                    // branch needs the rank to still be 0.
                    Match m = Regex.Match(name, @"_Big \((\d+)\)");
                    if (m.Success) pile.Last().Rank = int.Parse(m.Groups[1].Value);
                }
                // This test sits outside the else-if chain, so a suit line is recognised at any
                // depth below a card and always goes to the card added last.
                if (depth > 2 && pile != null && pile.Count > 0 && Regex.IsMatch(name, @"^(Heart|Diamond|Spade|Club)\(Clone\)$"))
                    pile.Last().Suit = name.Replace("(Clone)", "");
            }
            return board;
        }

        /// <summary>The game's rule (CardUtility.IsMatch): ranks one apart, the ace next to the king.</summary>
        public static bool Fits(int a, int b)
        {
            // Ace is 1 and king is 13, so the difference between them is 12 and they fit. Ranks 5
            // and 6 fit with d = 1, while 5 and 7 give d = 2 and do not.
            int d = System.Math.Abs(a - b);
            return d == 1 || d == 12;
        }

        /// <summary>
        /// The first face-up peak whose rank fits the waste card. It is null when Main is empty or
        /// when no open card fits.
        /// </summary>
        public Card Playable { get { return Open.FirstOrDefault(c => Waste != null && Fits(c.Rank, Waste.Rank)); } }
        /// <summary>
        /// The first face-up peak that does not fit the waste card, so tests can try a move that
        /// must be refused.
        /// </summary>
        public Card Unplayable { get { return Open.FirstOrDefault(c => Waste != null && !Fits(c.Rank, Waste.Rank)); } }
    }
}
