/*
 * Coroutine helpers send HTTP requests with UnityWebRequest and treat only status 200 as success.
 * Detect sends a HEAD request and reports the result through the static PingPass event, tagged
 * with the caller's requestCode. HttpGet and HttpPost instead hand the result to an optional
 * callback, along with the caller's flag and either the error text or the response body. Each must
 * be run as a coroutine, for example with StartCoroutine, because nothing is sent until the
 * enumerator is advanced. Each disposes its request after reporting.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.PeltaLor.utils
{
    public class HttpUtils
    {
        public const string ServerReturnError = "The remote server returned an error";
        /// <summary>
        /// Receives (reachable, requestCode) from every Detect call, so subscribers use requestCode
        /// to tell concurrent checks apart.
        /// </summary>
        public static event Action<bool, int> PingPass;

        public static IEnumerator Detect(string url, int requestCode, int timeout = 5)
        {
            UnityWebRequest request = new UnityWebRequest(url, "HEAD") { timeout = timeout };
            yield return request.Send();
            // Any other status counts as failure, including other 2xx codes such as 204.
            if (request.responseCode != 200)
            {
                
                Debug.LogError("connect server error " + request.responseCode);
                OnPingPass(false, requestCode);
            }
            else
            {
           
                Debug.LogError("connect server ok " + request.responseCode);
                OnPingPass(true, requestCode);
            }
            request.Dispose();
        }

        private static void OnPingPass(bool connectivity, int requestCode)
        {
            // The event is copied to a local first, so a subscriber removed after the null check
            // cannot cause a null invocation.
            var handler = PingPass;
            if (handler != null) handler(connectivity, requestCode);
         
        }

        public static IEnumerator HttpGet(string url, string flag, Action<bool, string, string> httpResult = null, int timeout = 5)
        {
            UnityWebRequest request = new UnityWebRequest(url, "GET");
            request.timeout = timeout;
            // The buffer handler is what makes downloadHandler.text readable on success.
            request.downloadHandler = new DownloadHandlerBuffer();
            yield return request.Send();
            if (request.responseCode != 200)
            {
                Debug.LogError("server error " + request.responseCode);
                // On failure the third argument is the error text rather than a body, so callers
                // must check the bool first.
                if (httpResult != null) httpResult(false, flag, request.error);
            }
            else
            {
                if (httpResult != null) httpResult(true, flag, request.downloadHandler.text);
            }
            request.Dispose();
        }

        public static IEnumerator HttpPost(string url, WWWForm form, string flag, Action<bool, string, string> httpResult = null, int timeout = 10)
        {
           
            UnityWebRequest request = UnityWebRequest.Post(url, form);
            request.timeout = timeout;
            request.downloadHandler = new DownloadHandlerBuffer();
            yield return request.Send();
            if (request.responseCode != 200)
            {

                Debug.LogError("server error " + request.responseCode);
                if (httpResult != null) httpResult(false, flag, request.error);
            }
            else
            {
				Debug.LogError("request result " + request.downloadHandler.text);
                if (httpResult != null) httpResult(true, flag, request.downloadHandler.text);
            }
            request.Dispose();
        }

    }
}
