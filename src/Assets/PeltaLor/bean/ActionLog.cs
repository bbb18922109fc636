namespace Assets.PeltaLor.bean
{
    /// <summary>
    /// The kind of a log record sent to the log server.
    /// </summary>
    public enum ActionLog
    {
        Event,
        Loading,
        GoldSpend,
        Purchase,
        PurchaseFail,
        Bonus,
        GameTime,
        Guide,
    }
}
