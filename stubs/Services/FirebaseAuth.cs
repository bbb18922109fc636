// Stands in for Firebase Authentication: nobody is signed in unless a test sets a user.
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Auth
{
    public class FirebaseUser
    {
        public FirebaseUser(string userId, string displayName)
        {
            UserId = userId;
            DisplayName = displayName;
        }

        public string UserId { get; private set; }
        public string DisplayName { get; private set; }
    }

    public class Credential
    {
        internal Credential(string provider, string token)
        {
            Provider = provider;
            Token = token;
        }

        public string Provider { get; private set; }
        internal string Token { get; private set; }
    }

    public static class FacebookAuthProvider
    {
        public static Credential GetCredential(string accessToken)
        {
            return new Credential("facebook.com", accessToken);
        }
    }

    public sealed class FirebaseAuth
    {
        private static FirebaseAuth defaultInstance;
        private static FirebaseUser testUser;

        public static FirebaseAuth DefaultInstance
        {
            get
            {
                if (defaultInstance == null)
                {
                    defaultInstance = new FirebaseAuth();
                }
                return defaultInstance;
            }
        }

        public FirebaseUser CurrentUser { get; private set; }

        /// <summary>
        /// Test-only: the user that the next sign-ins answer with. Null clears it and signs out.
        /// </summary>
        public static void SetTestUser(string userId, string displayName)
        {
            testUser = userId == null ? null : new FirebaseUser(userId, displayName);
            if (testUser == null)
            {
                DefaultInstance.CurrentUser = null;
            }
        }

        public Task<FirebaseUser> SignInAnonymouslyAsync()
        {
            return SignIn("anonymous");
        }

        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            // The credential's token is never checked, and the test user signs in whatever it
            // holds. The real service verifies the token with the provider.
            return SignIn(credential == null ? "none" : credential.Provider);
        }

        public void SignOut()
        {
            Debug.Log("FirebaseAuth: sign out");
            CurrentUser = null;
        }

        private Task<FirebaseUser> SignIn(string provider)
        {
            // Both outcomes come as tasks that are already finished when returned. The real
            // sign-in finishes only after a round trip to the server.
            if (testUser == null)
            {
                Debug.Log("FirebaseAuth: sign-in (" + provider + ") refused, no user");
                return Task.FromException<FirebaseUser>(new FirebaseException("sign-in refused"));
            }
            Debug.Log("FirebaseAuth: signed in (" + provider + ") as " + testUser.UserId);
            CurrentUser = testUser;
            return Task.FromResult(testUser);
        }
    }
}
