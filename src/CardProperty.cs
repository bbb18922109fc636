/*
 * Inspector-set card fields; ToString reports only visibility and type.
 */
using UnityEngine;

public class CardProperty : MonoBehaviour
{
    public bool IsShow;
    public CardType Type;
    public int Level;
    public int Card;

    public override string ToString()
    {
        return IsShow + ", " + Type;
    }
}
