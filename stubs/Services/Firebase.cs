// Stands in for the Firebase core SDK: the default app and the dependency check.
namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableOther,
    }

    public sealed class FirebaseApp
    {
        private static FirebaseApp defaultInstance;

        public static FirebaseApp DefaultInstance
        {
            get
            {
                if (defaultInstance == null)
                {
                    defaultInstance = new FirebaseApp();
                }
                return defaultInstance;
            }
        }

        /// <summary>
        /// Set through Firebase.Unity.Editor's SetEditorDatabaseUrl.
        /// </summary>
        public string DatabaseUrl { get; internal set; }

        /// <summary>
        /// The stand-in's services are always present, so the dependencies are available.
        /// </summary>
        public static DependencyStatus CheckDependencies()
        {
            return DependencyStatus.Available;
        }
    }

    /// <summary>
    /// The error that a refused Firebase call ends with.
    /// </summary>
    public class FirebaseException : System.Exception
    {
        public FirebaseException(string message) : base(message)
        {
        }
    }
}
