/// <summary>
/// Game-wide constant values.
/// </summary>
public class GameConstants
{
    /// <summary>
    /// Values of ItemUnlockInfo.UnlockType: bought with gold, reached with stars, sent as the
    /// festival's reward, sent by mail (to subscribers).
    /// </summary>
    public static class Unlock_Type
    {
        public const int GOLD = 1;
        public const int STAR = 2;
        public const int FESTIVALSEND = 8;
        public const int EMAILSEND = 9;
    }
}
