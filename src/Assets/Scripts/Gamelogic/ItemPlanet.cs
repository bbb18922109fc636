/*
 * Shows one planet card in the planet selector. SetData must run before InitItem, which reads the
 * planet, level count and star count to choose between a locked look (dark ball, no title or
 * stars) and an unlocked one. InitItem also places the card in a row and enlarges the player's
 * current planet. The side panel, called wx, shows the ad reward gold and play count; WxOn and
 * WxOff toggle it with Spine animations. OpenPlanet plays a timed unlock sequence that disables
 * the card's button until it ends.
 */
using System.Collections;
using Assets.PeltaLor.Advert;
using Assets.PeltaLor.FireBaseManager;
using Assets.PeltaLor.Model;
using Assets.PeltaLor.utils;
using Assets.Scripts.Data;
using Assets.Scripts.define;
using Assets.Scripts.PropController;
using Assets.Scripts.UIController;
using Assets.Scripts.UIController.ToolShop;
using Assets.Scripts.Utils;
using DG.Tweening;
using Framework.FrameWork;
using Framework.SQLite3;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;


namespace Assets.Scripts.Gamelogic
{
    public class ItemPlanet : MonoBehaviour
	{
		 private SkeletonAnimation wxAnimation;
	     private SkeletonAnimation ballAnimation;
	     private Animator titleAnimator;
        private Transform wxObj;
        private GameObject wxAni;

		/// <summary>
		/// Planet record from SetData; its ID against the player level decides whether the card
		/// counts as locked.
		/// </summary>
		private Planet planetData;
        private int count;
		/// <summary>
		/// Stars earned on this planet, shown against a maximum of three per level.
		/// </summary>
		private int currentStars;
		void Awake()
		{
			ballAnimation = transform.Find("root/ball").GetComponent<SkeletonAnimation>();
			titleAnimator = transform.Find("root/Image_title").GetComponent<Animator>();
            wxObj = transform.Find("root/wxObject");
		    wxAni = transform.Find("root/wx").gameObject;
            wxAnimation = wxAni.transform.GetComponent<SkeletonAnimation>();
        }

        /// <summary>
        /// Only stores its arguments; InitItem reads them.
        /// </summary>
        public void SetData(Planet data, int allCount, int starCount)
        {
            count = allCount;
            currentStars = starCount;
            planetData = data;
        }

	    /// <summary>
	    /// Hides the panel and drops the title's highlight flag, but only touches the animator
	    /// while its object is active.
	    /// </summary>
	    public void WxOff()
	    {
	        wxObj.gameObject.SetActive(false);
	        if (titleAnimator.gameObject.activeSelf)
	        {
	            titleAnimator.SetBool("Is_title", false);
	        }
            wxAnimation.state.SetAnimation(0, "wx_off", false);
        }

	    /// <summary>
	    /// Does nothing for a locked planet, where the ID is at or above the player level.
	    /// Otherwise it plays the opening animation and switches to a looping idle 0.9 s later.
	    /// </summary>
	    public void WxOn()
	    {
			if(planetData.ID >= Player.Instance.Level)
			{
				return;
			}
		    wxAni.SetActive(true);
			wxObj.gameObject.SetActive(true);
            if (titleAnimator.gameObject.activeSelf)
            {
                titleAnimator.SetBool("Is_title", true);
            }

            wxAnimation.state.SetAnimation(0, "wx_on", false);
            StartCoroutine(WaitWxPlay());
        }

	    IEnumerator WaitWxPlay()
	    {
	        yield return new WaitForSeconds(0.9f);
            // The idle loop starts only if the panel was not closed during the wait.
            if (wxObj.gameObject.activeSelf)
            {
                wxAnimation.state.SetAnimation(0, "wx_idle", true);
            }
        }

	    /// <summary>
	    /// Unlock sequence: the ball stays dark for 0.5 s, then the black-to-light animation plays
	    /// and the top border appears. After a further 4.5 s the button is re-enabled and the
	    /// normal loop resumes.
	    /// </summary>
	    public void OpenPlanet()
	    {
	        Debug.Log("OpenPlanet");
			ballAnimation.state.SetAnimation(0, "animation_black", true);
			GetComponent<Button>().enabled = false;
            StartCoroutine(WaitOpen());
        }

	    IEnumerator WaitOpen()
	    {
			yield return new WaitForSeconds(0.5f);
		    MainFrontController.Instance.ShowBorderTop(true);
            ballAnimation.state.SetAnimation(0, "animation_black2light", false);
            GetComponent<Button>().enabled = false;
            StartCoroutine(StayOpen());
        }

	    IEnumerator StayOpen()
	    {
			yield return new WaitForSeconds(4.5f);
            Debug.Log("StayOpen");
		    GetComponent<Button>().enabled = true;
		    ballAnimation.state.SetAnimation(0, "animation", true);
        }

        public void InitItem(int i)
	    {
            // Loads the ball skeleton by the planet's resource id and reinitialises it, so the
            // card can be reused for another planet.
            ballAnimation.skeletonDataAsset = Resources.Load("Spine/Ball_" + planetData.resId + "/SkeletonData", typeof(SkeletonDataAsset)) as SkeletonDataAsset;
            ballAnimation.Initialize(false);

			if(planetData.ID >= Player.Instance.Level)
			{
			    // A locked planet with resId 0 keeps the normal animation instead of the dark one.
			    if (planetData.resId == 0)
			    {
					ballAnimation.state.SetAnimation(0, "animation", true);
				}
			    else
			    {
					ballAnimation.state.SetAnimation(0, "animation_black", true);
				}
				
				transform.Find("root/Image_title").gameObject.SetActive(false);
				transform.Find("root/Text_star").gameObject.SetActive(false);
				transform.Find("root/Image_star").gameObject.SetActive(false);
				wxAni.SetActive(false);
                wxObj.gameObject.SetActive(false);
            }
            else
            {
                ballAnimation.state.SetAnimation(0, "animation", true);
                transform.Find("root/Image_title").gameObject.SetActive(true);
                transform.Find("root/Text_star").gameObject.SetActive(true);
                transform.Find("root/Image_star").gameObject.SetActive(true);

                Sprite sTitle =
                    Resources.Load(StaticData.GetInstance().GetPlanetImage(planetData.ID) + "_title",
                        typeof(Sprite)) as Sprite;

                // If no title sprite exists, the previous sprite and size are kept.
                if (null != sTitle)
                {
                    transform.Find("root/Image_title").GetComponent<Image>().sprite = sTitle;
                    transform.Find("root/Image_title").GetComponent<RectTransform>().sizeDelta =
                    sTitle.rect.size;
                }

                // Shows earned stars over three times the level count; 10 stars across 8 levels
                // reads "10/24".
                transform.Find("root/Text_star").GetComponent<Text>().text = currentStars + "/" + (count * 3);
            }

			wxObj.Find("Text_gold").GetComponent<Text>().text = StringUtil.ProcessNumOver3(Constants.AD_REWARD_GOLD);
            ChangeAdCount();
            // Cards sit 600 units apart starting at x = 900; index 2 lands at x = 2100.
            transform.localPosition = new Vector3(900 + i * 600, 0, 0);
			// The current planet is scaled to 0.9, lowered to y = -110 and shows its panel. Other
			// planets shrink to 0.6 with the panel hidden, whatever their lock state.
			if(LocalDynamicData.GetInstance().GetCurrentPlanet() == planetData.ID)
			{
			    transform.Find("root").localScale = Vector3.one*0.9f;
                transform.localPosition = new Vector3(transform.localPosition.x, -110, transform.localPosition.z);
				wxObj.gameObject.SetActive(true);
				wxAni.SetActive(true);
			}
			else
			{
                transform.Find("root").localScale = Vector3.one * 0.6f;
			    wxObj.gameObject.SetActive(false);
				wxAni.SetActive(false);
			}
		}

	    /// <summary>
	    /// Shows the stored ad play count against AD_PLAY_OFFSET.
	    /// </summary>
	    public void ChangeAdCount()
	    {
		    int playCount = PlayerPrefs.GetInt("AD_PLAY_COUNT", 0);
		    wxObj.Find("Text_count").GetComponent<Text>().text = "" + playCount + "/"+Constants.AD_PLAY_OFFSET;
		}

	}
}
