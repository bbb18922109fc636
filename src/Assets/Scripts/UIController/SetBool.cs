/*
 * Runs a settings button that opens and closes a Spine-animated menu, toggles the music and sound
 * switches on the AudioManager singleton, and forwards guide, options and contact clicks to
 * MainFrontController, logging each action through EventTracker. isOpen holds the menu state: the
 * button flips it, while the local mask and the Mask_top under MainFrontController both close it.
 * Each change shows or hides both masks, plays "open" or "close", and pauses card animations while
 * the menu is open.
 */
using Assets.PeltaLor.Analysis;
using UnityEngine;

namespace Assets.Scripts.UIController
{
    public class SetBool : MonoBehaviour
    {
        /// <summary>
        /// Menu state that PlayAnimation applies; it starts closed.
        /// </summary>
        private bool isOpen;
        private GameObject mask;
        private GameObject maskTop;

        private GameObject musicGameObj;
        private GameObject soundGameObj;

        private Spine.Unity.SkeletonAnimation btnAnimation;

        void Start()
        {
            isOpen = false;
            transform.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnClicked);
            btnAnimation = transform.Find("Button").GetComponent<Spine.Unity.SkeletonAnimation>();
            musicGameObj = transform.Find("Button/skeletonRoot/root/All/button/1/Button_1music/Close").gameObject;
            soundGameObj = transform.Find("Button/skeletonRoot/root/All/button/2/Button_2sound/Close").gameObject;
            // Each "Close" marker is visible while its switch is off.
            musicGameObj.SetActive(!MonoSingleton<AudioManager>.Instance.MusicSwitch);
            soundGameObj.SetActive(!MonoSingleton<AudioManager>.Instance.SoundSwitch);
            musicGameObj.transform.parent.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(SetMusicSwitchState);
            soundGameObj.transform.parent.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(SetSouncSwitchState);
            transform.Find("Button/skeletonRoot/root/All/button/4/Button_4guide").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnGudieClick);
            transform.Find("Button/skeletonRoot/root/All/button/3/Button_3set").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnOptionBtnClick);
            transform.Find("Button/skeletonRoot/root/All/button/5/Button_5email").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnContactUsClick);

            mask = transform.Find("Mask").gameObject;
            // Needs MainFrontController.Instance to exist with a "Mask_top" child when Start runs.
            maskTop = MainFrontController.Instance.transform.Find("Mask_top").gameObject;
            mask.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(CloseSet);
            mask.SetActive(false);
            maskTop.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(CloseSet);
            maskTop.SetActive(false);
        }



        /// <summary>
        /// 切换音乐开关
        /// </summary>
        public void SetMusicSwitchState()
        {
            // Flips the stored switch and then redraws the marker from the new value.
            MonoSingleton<AudioManager>.Instance.MusicSwitch = !MonoSingleton<AudioManager>.Instance.MusicSwitch;
            musicGameObj.SetActive(!MonoSingleton<AudioManager>.Instance.MusicSwitch);
            // The logged status is the negated switch, so it reads "True" right after music is
            // turned off.
            EventTracker.Instance().Add("ButtonClick", "SetMusicSwitchState").Add("Status_SetMusicSwitchState", !MonoSingleton<AudioManager>.Instance.MusicSwitch + string.Empty).LogEvent("Setting_ui");
        }

        /// <summary>
        /// 切换语音开关
        /// </summary>
        public void SetSouncSwitchState()
        {
            MonoSingleton<AudioManager>.Instance.SoundSwitch = !MonoSingleton<AudioManager>.Instance.SoundSwitch;
            soundGameObj.SetActive(!MonoSingleton<AudioManager>.Instance.SoundSwitch);
            EventTracker.Instance().Add("ButtonClick", "SetSouncSwitchState").Add("Status_SetSouncSwitchState", !MonoSingleton<AudioManager>.Instance.SoundSwitch + string.Empty).LogEvent("Setting_ui");
        }

        /// <summary>
        /// Forces the closed state even if the menu is already closed, so "close" replays and the
        /// event is logged again.
        /// </summary>
        public void CloseSet()
        {
            isOpen = false;
            PlayAnimation();
        }

        public void OnClicked()
        {
            isOpen = !isOpen;
            PlayAnimation();
        }

		void PlayAnimation ()
		{
			mask.SetActive (isOpen);
			maskTop.SetActive (isOpen);

			// Logs every state change, closes included, with the new open state.
			EventTracker.Instance ().Add ("ButtonClick", "OnSettingClick").Add ("Status_set", isOpen + string.Empty).LogEvent ("Setting_ui");
			//暂停卡牌动画
			if (null != CardHandle.Instance) {
				CardHandle.Instance.Pause (isOpen);
			}
			// Both animations play once on track 0.
			if (isOpen) {
				btnAnimation.state.SetAnimation (0, "open", false);
				//暂停卡牌动画
				if (null != CardHandle.Instance) {
					CardHandle.Instance.Pause (true);
				}
			} else {
				btnAnimation.state.SetAnimation (0, "close", false);

				//继续卡牌动画
				if (null != CardHandle.Instance) {
					CardHandle.Instance.Pause (false);
				}
			}
		}

        public void OnGudieClick()
        {
            MainFrontController.Instance.OnGuideClick();
            EventTracker.Instance().Add("ButtonClick", "OnGudieClick").LogEvent("Setting_ui");
        }
        public void OnOptionBtnClick()
        {
            MainFrontController.Instance.OnOptionBtnClick();
            EventTracker.Instance().Add("ButtonClick", "OnOptionBtnClick").LogEvent("Setting_ui");
        }
        public void OnContactUsClick()
        {
            MainFrontController.Instance.OnContactUsClick();
            EventTracker.Instance().Add("ButtonClick", "OnContactUsClick").LogEvent("Setting_ui");
        }
    }
}
