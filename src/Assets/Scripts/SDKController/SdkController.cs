/*
 * Wraps Google Play Games through one lazily created instance: SignIn activates and authenticates
 * the platform, and ReportScore sends a score to the leaderboard id built from the level, but only
 * while authenticated.
 */
using GooglePlayGames;
using UnityEngine;

namespace Assets.Scripts.SDKController
{
    /// <summary>
    /// Google Play Games: the sign-in and the level leaderboards. Scores go to the leaderboard
    /// of their level while signed in; otherwise they stay local.
    /// </summary>
    public class SdkController
    {
        private static SdkController instance;

        public static SdkController Instance
        {
            get
            {
                // The instance is created on first use, without locking.
                if (instance == null)
                {
                    instance = new SdkController();
                }
                return instance;
            }
        }

        public bool IsSignedIn
        {
            get { return PlayGamesPlatform.Instance.IsAuthenticated(); }
        }

        public void SignIn(System.Action<bool> callback = null)
        {
            PlayGamesPlatform.Activate().Authenticate(success =>
            {
                Debug.Log("SdkController: Google Play sign-in " + (success ? "ok" : "failed"));
                if (callback != null)
                {
                    callback(success);
                }
            });
        }

        public static string LeaderboardId(int levelId)
        {
            // Level 12 gives "leaderboard_12".
            return "leaderboard_" + levelId;
        }

        public void ReportScore(int levelId, int score)
        {
            // When not signed in, the score is only logged; nothing here stores or resends it.
            if (!IsSignedIn)
            {
                Debug.Log("SdkController: score " + score + " of level " + levelId + " kept local, not signed in");
                return;
            }
            PlayGamesPlatform.Instance.ReportScore(score, LeaderboardId(levelId), success =>
            {
                Debug.Log("SdkController: score " + score + " of level " + levelId + (success ? " reported" : " not reported"));
            });
        }
    }
}
