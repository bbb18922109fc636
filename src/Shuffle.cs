using System.Collections.Generic;

/// <summary>
/// A shuffled deck of the 52 card numbers (rank InCard % 13 + 1, suit InCard / 13) that deals
/// from the top; an empty deck is shuffled anew.
/// </summary>
public class Shuffle
{
    private const int DECK_SIZE = 52;
    private readonly List<int> deck = new List<int>(DECK_SIZE);

    public Shuffle()
    {
        Reset();
    }

    /// <summary>
    /// Puts all 52 cards back and shuffles them.
    /// </summary>
    public void Reset()
    {
        deck.Clear();
        for (int i = 0; i < DECK_SIZE; i++)
        {
            deck.Add(i);
        }
        for (int i = DECK_SIZE - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            int tmp = deck[i];
            deck[i] = deck[j];
            deck[j] = tmp;
        }
    }

    /// <summary>
    /// Deals the next InCount cards.
    /// </summary>
    public int[] GetCards(int InCount)
    {
        int[] cards = new int[InCount];
        for (int i = 0; i < InCount; i++)
        {
            if (deck.Count == 0)
            {
                Reset();
            }
            cards[i] = deck[deck.Count - 1];
            deck.RemoveAt(deck.Count - 1);
        }
        return cards;
    }
}
