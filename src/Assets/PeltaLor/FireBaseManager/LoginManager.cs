using System.Threading.Tasks;
using Firebase.Analytics;
using Firebase.Auth;
using UnityEngine;

namespace Assets.PeltaLor.FireBaseManager
{
    /// <summary>
    /// The Firebase sign-in: anonymous, or with a Facebook token. UserId is the signed-in user's
    /// id, empty while nobody is signed in (BaseLog.GetPlayerId then sends the device id).
    /// </summary>
    public class LoginManager
    {
        private static LoginManager instance;

        public static string UserId { get; private set; } = string.Empty;

        public static LoginManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LoginManager();
                }
                return instance;
            }
        }

        public FirebaseUser CurFirebaseUser { get; private set; }

        public Task<FirebaseUser> SignInAnonymously()
        {
            return FirebaseAuth.DefaultInstance.SignInAnonymouslyAsync();
        }

        public Task<FirebaseUser> SignInWithFacebook(string accessToken)
        {
            return FirebaseAuth.DefaultInstance.SignInWithCredentialAsync(FacebookAuthProvider.GetCredential(accessToken));
        }

        /// <summary>
        /// Takes the finished sign-in's user; a failed or cancelled one leaves the current user.
        /// True when a user is signed in afterwards.
        /// </summary>
        public bool OnSignInFinished(Task<FirebaseUser> task)
        {
            if (task.IsCanceled || task.IsFaulted || task.Result == null)
            {
                Debug.Log("LoginManager: sign-in failed" + (task.Exception == null ? string.Empty : ": " + task.Exception.GetBaseException().Message));
                return CurFirebaseUser != null;
            }
            CurFirebaseUser = task.Result;
            UserId = CurFirebaseUser.UserId;
            FirebaseAnalytics.SetUserId(UserId);
            Debug.Log("LoginManager: signed in as " + UserId);
            return true;
        }

        public void SignOut()
        {
            FirebaseAuth.DefaultInstance.SignOut();
            CurFirebaseUser = null;
            UserId = string.Empty;
        }
    }
}
