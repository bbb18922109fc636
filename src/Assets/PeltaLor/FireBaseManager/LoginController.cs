using System.Collections;
using System.Threading.Tasks;
using Assets.PeltaLor.Analysis;
using Assets.PeltaLor.support;
using Assets.Scripts.FireBaseManager;
using Assets.Scripts.SDKController;
using Facebook.Unity;
using Firebase.Auth;
using UnityEngine;

namespace Assets.PeltaLor.FireBaseManager
{
    /// <summary>
    /// The online start and the Facebook binding. StartLogin signs in to Firebase (with the
    /// Facebook token when Facebook is logged in, else anonymously) and to Google Play, then
    /// has DataSynconizer load, whether or not the sign-in worked.
    /// </summary>
    public class LoginController : PeltaLorComponent<LoginController>
    {
        private bool busy;

        public void StartLogin()
        {
            if (busy)
            {
                return;
            }
            EventTracker.Instance().LogEvent("Funel_StartLogin");
            StartCoroutine(LoginEnumerator());
        }

        private IEnumerator LoginEnumerator()
        {
            busy = true;
            Task<FirebaseUser> signIn = FB.IsLoggedIn
                ? LoginManager.Instance.SignInWithFacebook(AccessToken.CurrentAccessToken.TokenString)
                : LoginManager.Instance.SignInAnonymously();
            yield return new WaitUntil(() => signIn.IsCompleted);
            bool signedIn = LoginManager.Instance.OnSignInFinished(signIn);
            if (signedIn)
            {
                RemoteDbManager.Instance.Connect();
            }
            EventTracker.Instance().Add("Status", signedIn + string.Empty).LogEvent("Funel_Login");
            SdkController.Instance.SignIn();
            busy = false;
            DataSynconizer.Instance.Load();
        }

        /// <summary>
        /// Logs in to Facebook and, on success, signs in to Firebase with its token and loads the
        /// player's data again. FacebookSup tells the screens.
        /// </summary>
        public void BindFacebook()
        {
            EventTracker.Instance().LogEvent("BindFacebook");
            FacebookSup.Instance.Login(OnFacebookLogin);
        }

        private void OnFacebookLogin(bool success)
        {
            if (success)
            {
                StartCoroutine(BindEnumerator());
            }
        }

        private IEnumerator BindEnumerator()
        {
            Task<FirebaseUser> signIn = LoginManager.Instance.SignInWithFacebook(AccessToken.CurrentAccessToken.TokenString);
            yield return new WaitUntil(() => signIn.IsCompleted);
            if (LoginManager.Instance.OnSignInFinished(signIn))
            {
                RemoteDbManager.Instance.Connect();
                DataSynconizer.Instance.Load();
            }
        }
    }
}
