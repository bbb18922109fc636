/*
 * Wraps the Facebook SDK for the game. Login asks for read permissions; on success, OnLoggedIn
 * stores the user id, raises the login events and issues two Graph requests whose answers arrive
 * later in OnName and OnFriends. OnFriends merges the returned friends into the FriendAll table of
 * DynamicData. Logout, SendRequest and Share call the SDK directly, and the outcomes are logged
 * through EventTracker.
 */
using System;
using System.Collections.Generic;
using Assets.PeltaLor.Analysis;
using Assets.Scripts.define;
using Facebook.Unity;
using Framework.SQLite3;
using UnityEngine;

namespace Assets.PeltaLor.support
{
    /// <summary>
    /// Facebook: login and logout, the player's name, the friends list, life requests and
    /// sharing. The static events tell the screens: FbLoginHandler2 (token, Facebook id) and
    /// FbLoginHandler after a login, FbUserNameCallback with the name, FbLogoutHandler after a
    /// logout.
    /// </summary>
    public class FacebookSup : PeltaLorComponent<FacebookSup>
    {
        public const string FacebookIdKey = "facebook_id";

        public static event Action<string, string> FbLoginHandler2;
        public static event Action FbLoginHandler;
        public static event Action<string> FbUserNameCallback;
        public static event Action FbLogoutHandler;

        protected override void Awake()
        {
            base.Awake();
            // Init is given no callback here; Login repeats it when the SDK is still not
            // initialized.
            if (!FB.IsInitialized)
            {
                FB.Init(null);
            }
        }

        /// <summary>
        /// Logs in with the profile and friends permissions; done gets whether it worked.
        /// </summary>
        public void Login(Action<bool> done)
        {
            if (!FB.IsInitialized)
            {
                FB.Init(null);
            }
            FB.LogInWithReadPermissions(new List<string> { "public_profile", "user_friends" }, result =>
            {
                // A login counts as a success only when the SDK reports a session and the result
                // has neither an error nor a cancellation.
                bool success = FB.IsLoggedIn && string.IsNullOrEmpty(result.Error) && !result.Cancelled;
                // The bool is logged as its text, True or False.
                EventTracker.Instance().Add("Status", success + string.Empty).LogEvent("FacebookLogin");
                if (success)
                {
                    OnLoggedIn();
                }
                if (done != null)
                {
                    done(success);
                }
            });
        }

        private void OnLoggedIn()
        {
            AccessToken token = AccessToken.CurrentAccessToken;
            // The id is saved before the handlers run, so they can already read it from
            // PlayerPrefs.
            PlayerPrefs.SetString(FacebookIdKey, token.UserId);
            if (FbLoginHandler2 != null)
            {
                FbLoginHandler2(token.TokenString, token.UserId);
            }
            if (FbLoginHandler != null)
            {
                FbLoginHandler();
            }
            // The two Graph requests run independently; their answers may arrive in either order,
            // after the login events.
            FB.API("/me?fields=id,name", HttpMethod.GET, OnName);
            FB.API("/me/friends?fields=id,name", HttpMethod.GET, OnFriends);
        }

        private void OnName(IGraphResult result)
        {
            object name;
            // The callback gets the name only when there is no error, the result has a name and a
            // listener is attached; a name that is not a string arrives as null.
            if (string.IsNullOrEmpty(result.Error) && result.ResultDictionary != null
                && result.ResultDictionary.TryGetValue("name", out name) && FbUserNameCallback != null)
            {
                FbUserNameCallback(name as string);
            }
        }

        /// <summary>
        /// Adds the friends not yet in the FriendAll table.
        /// </summary>
        private void OnFriends(IGraphResult result)
        {
            object data;
            if (!string.IsNullOrEmpty(result.Error) || result.ResultDictionary == null
                || !result.ResultDictionary.TryGetValue("data", out data))
            {
                return;
            }
            List<FriendAll> known = DynamicData.GetInstance().GetFriendAll();
            // The set starts with the ids already stored, and each new id is added as it is
            // inserted, so a friend repeated in the response is inserted only once.
            HashSet<string> ids = new HashSet<string>();
            foreach (FriendAll friend in known)
            {
                ids.Add(friend.fb_id);
            }
            foreach (object item in (IEnumerable<object>)data)
            {
                IDictionary<string, object> friend = item as IDictionary<string, object>;
                // Entries that are not dictionaries or have no string id are skipped.
                string id = friend == null ? null : friend["id"] as string;
                if (string.IsNullOrEmpty(id) || ids.Contains(id))
                {
                    continue;
                }
                ids.Add(id);
                // ID is the size of the set after adding: with 3 stored friends, the first new
                // friend gets ID 4 and the next gets 5. The picture URL is built from the id, and
                // isSend starts at 0.
                DynamicData.GetInstance().Insert(new FriendAll
                {
                    ID = ids.Count,
                    fb_id = id,
                    name = friend["name"] as string,
                    head_LocPath = string.Empty,
                    head_WebPath = "https://graph.facebook.com/" + id + "/picture",
                    isSend = 0,
                });
            }
        }

        public void Logout()
        {
            FB.LogOut();
            EventTracker.Instance().LogEvent("FacebookLogout");
            if (Player.Instance.IconId == 0)
            {
                // IconId 0 shows the Facebook picture, which is gone now.
                Player.Instance.IconId = Constants.ICONID_DEFAULT;
            }
            if (FbLogoutHandler != null)
            {
                FbLogoutHandler();
            }
        }

        /// <summary>
        /// Sends the life request to these friends.
        /// </summary>
        public void SendRequest(List<string> friendIds)
        {
            // A null or empty list sends nothing and logs nothing.
            if (friendIds == null || friendIds.Count == 0)
            {
                return;
            }
            FB.AppRequest("Here is a life for you!", friendIds, result =>
            {
                EventTracker.Instance().Add("Status", string.IsNullOrEmpty(result.Error) + string.Empty)
                    .Add("Count", friendIds.Count + string.Empty).LogEvent("FacebookRequest");
            });
        }

        /// <summary>
        /// Shares the text with a link; an empty link shares the game's page.
        /// </summary>
        public void Share(string content, string link)
        {
            // The Uri constructor throws UriFormatException when the link, or the default link, is
            // not an absolute URI.
            Uri uri = new Uri(string.IsNullOrEmpty(link) ? Constants.WebLink : link);
            FB.ShareLink(uri, content, string.Empty, result =>
            {
                EventTracker.Instance().Add("Status", string.IsNullOrEmpty(result.Error) + string.Empty).LogEvent("FacebookShare");
            });
        }
    }
}
