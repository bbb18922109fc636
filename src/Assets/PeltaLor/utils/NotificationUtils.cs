/*
 * Listens to Firebase Cloud Messaging while the component lives: each new registration token
 * replaces the one stored in PlayerPrefs, and each arriving message is only logged with its number
 * of data values.
 */
using Firebase.Messaging;
using UnityEngine;

namespace Assets.PeltaLor.utils
{
    /// <summary>
    /// Push messages: keeps the device's messaging token (PlayerPrefs "FCM_TOKEN") and logs the
    /// messages that arrive.
    /// </summary>
    public class NotificationUtils : MonoBehaviour
    {
        public const string TokenKey = "FCM_TOKEN";

        private void Start()
        {
            FirebaseMessaging.TokenReceived += OnTokenReceived;
            FirebaseMessaging.MessageReceived += OnMessageReceived;
        }

        /// <summary>
        /// Unsubscribing stops the static Firebase events from calling into a destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            FirebaseMessaging.TokenReceived -= OnTokenReceived;
            FirebaseMessaging.MessageReceived -= OnMessageReceived;
        }

        private void OnTokenReceived(object sender, TokenReceivedEventArgs e)
        {
            PlayerPrefs.SetString(TokenKey, e.Token);
        }

        private void OnMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            Debug.Log("NotificationUtils: message " + (e.Message == null || e.Message.Data == null ? 0 : e.Message.Data.Count) + " values");
        }
    }
}
