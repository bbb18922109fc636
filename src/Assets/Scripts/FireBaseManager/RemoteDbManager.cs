using Assets.PeltaLor.define;
using Firebase;
using Firebase.Database;
using Firebase.Unity.Editor;

namespace Assets.Scripts.FireBaseManager
{
    /// <summary>
    /// The remote database. Rdb is its root, set by Connect after a sign-in and null before.
    /// Players are kept under "users/{id}", settings under "config".
    /// </summary>
    public class RemoteDbManager
    {
        private static RemoteDbManager instance;

        public static RemoteDbManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RemoteDbManager();
                }
                return instance;
            }
        }

        public DatabaseReference Rdb { get; private set; }

        public void Connect()
        {
            if (Rdb != null)
            {
                return;
            }
            FirebaseApp.DefaultInstance.SetEditorDatabaseUrl(Constance.FirebaseDatabaseUrl);
            Rdb = FirebaseDatabase.DefaultInstance.RootReference;
        }

        public DatabaseReference User(string userId)
        {
            return Rdb.Child("users").Child(userId);
        }

        public DatabaseReference Config(string key)
        {
            return Rdb.Child("config").Child(key);
        }
    }
}
