/// <summary>
/// Card suits and card places, each Max equals the count of entries before it; Head comes after
/// Max.
/// </summary>
public enum CardSuit
{
	Heart,
	Diamond,
	Spade,
    Club,
	Max 
}
public enum CardPlace
{
    Upper,
    Sub,
    Main,
	Max,
	Head
}
