/*
 * Shows one milestone wheel button for a planet in one of three Spine states: locked, already
 * played, or available. Only an available milestone gets a click listener, which reports its index
 * and milestone to the callback given to InitData.
 */
using System;
using Assets.Scripts.UIController;
using Framework.FrameWork;
using Framework.SQLite3;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Gamelogic
{
    public class ItemStone : MonoBehaviour
    {
        private SkeletonAnimation wheelBtn;

        
        private MileStone mileStone;
        private int index;

        private Action<int, MileStone> callback;

        void Awake()
        {
            wheelBtn = transform.Find("Wheel_btn").GetComponent<SkeletonAnimation>();
        }
        /// <summary>
        /// Hides the item when no milestone matches this index and planet. Listeners are cleared on
        /// every call, so a reused item never keeps an old click target.
        /// </summary>
        public void InitData(int InIndex, int planetId, Action<int, MileStone> milestoneClick)
        {
            index = InIndex;
            callback = milestoneClick;
            mileStone = StaticData.GetInstance().GetMileStone(index, planetId);
            if (mileStone == null)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);

            transform.GetComponent<Button>().onClick.RemoveAllListeners();
            if (mileStone.UnlockLevel > Player.Instance.Level)
            {
                wheelBtn.state.SetAnimation(0, "rabbit_1", false);
            }
            else if (DynamicData.GetInstance().EverPlayWheel(mileStone.UnlockLevel))
            {
                wheelBtn.state.SetAnimation(0, "rabbit_4", false);
            }
            else
            {
                wheelBtn.state.SetAnimation(0, "rabbit_2", true);
                transform.GetComponent<Button>().onClick.AddListener(OnClick);
            }

        }

        /// <summary>
        /// Plays the lock animation and removes the click. It returns early if Awake has not found
        /// the animation yet.
        /// </summary>
        public void PlayLock()
        {
            if (wheelBtn == null)
            {
                return;
            }
            wheelBtn.state.SetAnimation(0, "rabbit_3", false);
            transform.GetComponent<Button>().onClick.RemoveAllListeners();
        }

        public void OnClick()
        {
            if (callback != null)
            {
                callback(index, mileStone);
            }
        }
    }
}
