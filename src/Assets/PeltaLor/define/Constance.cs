namespace Assets.PeltaLor.define
{
    /// <summary>
    /// PlayerPrefs keys of the log helpers.
    /// </summary>
    public class Constance
    {
        /// <summary>
        /// Key of the version code the game had when it was first started.
        /// </summary>
        public const string VersionCodeStr = "VersionCode";
    }

    /// <summary>
    /// The version of this build.
    /// </summary>
    public class VersionConstance
    {
        public const int VersionCode = 1;
    }
}
