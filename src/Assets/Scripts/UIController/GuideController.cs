/*
 * Shows a four-page guide whose left and right buttons step one page at a time, and whose close
 * button hides the window through PopWinManager.
 */
using Assets.Scripts.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController
{
	public class GuideController : MonoBehaviour
	{
		List<GameObject> pages;
		int currentIndex;

		void Awake()
		{
			transform.Find("CloseBtn").GetComponent<Button>().onClick.AddListener(OnGuideClose);
			transform.Find("LeftBtn").GetComponent<Button>().onClick.AddListener(()=>{OnPageChangeClick(-1);});
			transform.Find("RightBtn").GetComponent<Button>().onClick.AddListener(()=>{OnPageChangeClick(1);});

			pages = new List<GameObject>();

			// Pages must be named Page_1 to Page_4. A missing one makes Find return null and
			// throws here.
			for (int i = 0; i < 4; i++)
			{
				GameObject page = transform.Find("Page_" + (i + 1)).gameObject;
				pages.Add(page);
			}
		}

		public void OnPageChangeClick(int delta)
		{
			// Moves before the first or past the last page are ignored, so currentIndex stays
			// within 0 to 3.
			if (currentIndex + delta < 0 || currentIndex + delta >= pages.Count) return;

			currentIndex += delta;

			for (int i = 0; i < pages.Count; i++)
			{
				if (i == currentIndex) pages[i].SetActive(true);
				else pages[i].SetActive(false);
			}
		}

		void OnGuideClose()
		{
			PopWinManager.Instance.HideWind(gameObject, false);
		}
	}
}
