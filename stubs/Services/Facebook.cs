// Stands in for the Facebook SDK (Facebook.Unity): login is cancelled unless a test sets a user.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
    }

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; private set; }
        public string UserId { get; private set; }
    }

    internal class Result : ILoginResult, IGraphResult, IAppRequestResult, IShareResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public AccessToken AccessToken { get; set; }
    }

    public static class FB
    {
        private static string testUserId;
        private static string testUserName;
        private static Dictionary<string, string> testFriends = new Dictionary<string, string>();

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>
        /// Test-only: the user that the next login answers with, and the user's friends
        /// (id to name). A null id clears the user and logs out.
        /// </summary>
        public static void SetTestUser(string userId, string name, IDictionary<string, string> friends = null)
        {
            testUserId = userId;
            testUserName = name;
            testFriends = friends == null ? new Dictionary<string, string>() : new Dictionary<string, string>(friends);
            if (userId == null)
            {
                AccessToken.CurrentAccessToken = null;
            }
        }

        public static void Init(InitDelegate onInitComplete)
        {
            IsInitialized = true;
            Debug.Log("FB: init");
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        /// <summary>
        /// The permissions are ignored and no login dialog opens. With a test user set, the login
        /// answers at once. The real SDK asks the user to grant the permissions.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Result result = new Result();
            if (testUserId == null)
            {
                Debug.Log("FB: login cancelled");
                result.Cancelled = true;
            }
            else
            {
                Debug.Log("FB: logged in as " + testUserId);
                AccessToken.CurrentAccessToken = new AccessToken("token-" + testUserId, testUserId);
                result.AccessToken = AccessToken.CurrentAccessToken;
                result.ResultDictionary = new Dictionary<string, object> { { "user_id", testUserId } };
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        public static void LogOut()
        {
            Debug.Log("FB: logout");
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// Answers "/me..." with the user's id and name, and "/me/friends..." with the friends
        /// under "data"; any other query, or no login, answers with an error.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            // The method argument is ignored and nothing is sent. The real SDK sends the Graph
            // request with that HTTP verb.
            Result result = new Result();
            if (!IsLoggedIn)
            {
                result.Error = "not logged in";
            }
            else if (query.StartsWith("/me/friends", StringComparison.Ordinal))
            {
                List<object> data = new List<object>();
                foreach (KeyValuePair<string, string> friend in testFriends)
                {
                    data.Add(new Dictionary<string, object> { { "id", friend.Key }, { "name", friend.Value } });
                }
                result.ResultDictionary = new Dictionary<string, object> { { "data", data } };
            }
            else if (query.StartsWith("/me", StringComparison.Ordinal))
            {
                result.ResultDictionary = new Dictionary<string, object> { { "id", testUserId }, { "name", testUserName } };
            }
            else
            {
                result.Error = "unknown query " + query;
            }
            Debug.Log("FB: API " + query + (result.Error == null ? string.Empty : " error " + result.Error));
            if (callback != null)
            {
                callback(result);
            }
        }

        /// <summary>
        /// No request dialog opens and the message is only logged. The real SDK shows the
        /// app-request dialog to the user.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to, FacebookDelegate<IAppRequestResult> callback)
        {
            Result result = new Result();
            if (!IsLoggedIn)
            {
                result.Error = "not logged in";
            }
            else
            {
                result.ResultDictionary = new Dictionary<string, object> { { "to", new List<string>(to) } };
            }
            Debug.Log("FB: app request '" + message + "' to " + string.Join(",", to));
            if (callback != null)
            {
                callback(result);
            }
        }

        /// <summary>
        /// No share dialog opens, and the link, title and description are only logged. The real SDK
        /// shows a share dialog.
        /// </summary>
        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, FacebookDelegate<IShareResult> callback)
        {
            Result result = new Result();
            if (!IsLoggedIn)
            {
                result.Error = "not logged in";
            }
            Debug.Log("FB: share " + contentURL + " '" + contentTitle + "'");
            if (callback != null)
            {
                callback(result);
            }
        }
    }
}
