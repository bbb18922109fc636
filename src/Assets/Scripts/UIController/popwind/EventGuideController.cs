/*
 * Holiday event prompt: both buttons play a click and hide the window. Close then runs the
 * optional callback from Init, while Go hands that callback to MainFrontController.OnHolidayClick
 * instead of running it.
 */
using System;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

 namespace Assets.Scripts.UIController.popwind { 
	public class EventGuideController : MonoBehaviour {

		private Action popCallback;

		void Awake () {
			transform.Find ("animator/root/Button_close").GetComponent<Button> ().onClick.AddListener (
				this.OnCloseClick);
			transform.Find ("animator/root/Button_go").GetComponent<Button> ().onClick.AddListener (
				this.OnGoClick);
		}

		public void Init(Action callback = null) {
			this.popCallback = callback;
		}

		private void OnCloseClick() {
			AudioManager.Instance.PlaySound (AudioName.BTNClick);
			PopWinManager.Instance.HideWind (this.gameObject);
			if (this.popCallback != null) {
				this.popCallback ();
			}
		}

		private void OnGoClick() {
			AudioManager.Instance.PlaySound (AudioName.BTNClick);
		    PopWinManager.Instance.HideWind(this.gameObject);
		    MainFrontController.Instance.OnHolidayClick(popCallback);
		}
	}
}
