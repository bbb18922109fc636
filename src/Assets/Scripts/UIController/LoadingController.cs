using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController
{
    public class LoadingController : MonoBehaviour
    {
        public static LoadingController Instance;
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
            // This also runs on duplicates, since Destroy only takes effect later.
            SetActive(false);
        }

        public void StartLoading()
        {
            SetActive(true);
            // Invoke finds HideSelf by name, so renaming it silently stops the hide; a repeated
            // call drops the hide queued before and queues its own.
            CancelInvoke("HideSelf");
            Invoke("HideSelf", 3f);
        }

        private void HideSelf()
        {
            SetActive(false);
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }
    }
}
