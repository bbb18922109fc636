namespace Assets.PeltaLor.advertise
{
    /// <summary>
    /// The ad network that serves a rewarded video.
    /// </summary>
    public enum VideoTizer
    {
        Heyzap,
        IronSource,
    }
}
