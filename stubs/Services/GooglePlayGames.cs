// Stands in for Google Play Games: sign-in fails unless a test sets a user.
using System;
using UnityEngine;

namespace GooglePlayGames
{
    public sealed class PlayGamesPlatform
    {
        private static PlayGamesPlatform instance;
        private static string testUserId;
        private string userId;

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform();
                }
                return instance;
            }
        }

        /// <summary>
        /// Test-only: the player that the next sign-in answers with. Null clears it and signs out.
        /// </summary>
        public static void SetTestUser(string playerId)
        {
            testUserId = playerId;
            if (playerId == null)
            {
                Instance.userId = null;
            }
        }

        /// <summary>
        /// Social.Active is left unchanged here. The real Activate makes this platform the one
        /// behind Unity's Social API.
        /// </summary>
        public static PlayGamesPlatform Activate()
        {
            Debug.Log("PlayGames: activate");
            return Instance;
        }

        public string UserId
        {
            get { return userId; }
        }

        public bool IsAuthenticated()
        {
            return userId != null;
        }

        public void Authenticate(Action<bool> callback)
        {
            userId = testUserId;
            Debug.Log("PlayGames: sign-in " + (userId == null ? "failed" : userId));
            if (callback != null)
            {
                callback(userId != null);
            }
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = IsAuthenticated();
            Debug.Log("PlayGames: report score " + score + " to " + board + (ok ? string.Empty : " refused, not signed in"));
            if (callback != null)
            {
                callback(ok);
            }
        }
    }
}
