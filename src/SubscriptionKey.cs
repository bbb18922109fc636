/// <summary>
/// Row indexes of the Subscription table.
/// </summary>
public enum SubscriptionKey
{
    SUBSCRIPTIN = 0,
}
