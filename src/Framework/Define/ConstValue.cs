namespace Framework.Define
{
    /// <summary>
    /// Sorting orders (order in layer) of the card scene's renderers against the default 0:
    /// TailOIL behind everything, UnderDeffaultOIL just below the cards, AboveDeffaultOIL_U_1 just
    /// above them.
    /// </summary>
    public static class ConstValue
    {
        public const int TailOIL = -100;
        public const int UnderDeffaultOIL = -1;
        public const int AboveDeffaultOIL_U_1 = 1;
    }
}
