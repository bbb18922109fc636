namespace Assets.PeltaLor.define
{
    /// <summary>
    /// Keys and addresses of the game's own services.
    /// </summary>
    public class Constance
    {
        /// <summary>
        /// PlayerPrefs key of the version code recorded on the first start.
        /// </summary>
        public const string VersionCodeStr = "VERSION_CODE";

        /// <summary>
        /// The log server: cached events are posted here, and the user type is asked here.
        /// </summary>
        public const string LogServerUrl = "http://log.server.example/";
        public const string LogUploadUrl = LogServerUrl + "log/upload";
        public const string UserTypeUrl = LogServerUrl + "user/type";

        /// <summary>
        /// The Firebase project's database.
        /// </summary>
        public const string FirebaseDatabaseUrl = "https://game-db.firebaseio.example/";
    }

    public class VersionConstance
    {
        /// <summary>
        /// The build's version code; it goes up by one with each release.
        /// </summary>
        public const int VersionCode = 1;
    }
}
