// Stands in for Firebase.Unity.Editor: the database address set on the default app.
using UnityEngine;

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string url)
        {
            app.DatabaseUrl = url;
            Debug.Log("Firebase: database url " + url);
        }
    }
}
