/*
 * Manages a stack of popup window GameObjects through one lazily created instance. Opening a
 * window hides every window below it, shows it and pushes it. Hiding the top window pops it and
 * shows the new top again. Showing or hiding toggles a child named "animator" when one exists, and
 * the window's Canvas otherwise. A separate "above" window is shown outside the stack and is
 * tracked only by a flag. Push and pop tell CardHandle whether any stacked window remains, and the
 * MainFrontController mask is switched on and off to match.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Assets.Scripts.UIController;
using Assets.Scripts.UIController.popwind;

namespace Assets.Scripts.Utils
{

    public class PopWinManager 
    {
		
		private Stack<GameObject> windStack;

		private static PopWinManager _instance;
        /// <summary>
        /// True while an above window is open; it adds one to GetWindCount even though that window
        /// is never on the stack.
        /// </summary>
        private bool aboveShow = false;

        private int _matchMode;
		private PopWinManager ()
		{
            windStack = new Stack<GameObject>();
			float aspect = (float)Screen.width / Screen.height;
            float referenceAspect = 1280.0f / 720.0f;
            // The reference aspect is 1280/720 ≈ 1.78; a 2340x1080 screen (≈ 2.17) gets 1, which
            // makes CanvasScaler match height, while 16:9 or narrower gets 0 and matches width.
            _matchMode = aspect > referenceAspect ?  1 : 0;
        }

		public static PopWinManager Instance {
			get { 
				if (_instance == null)
					_instance = new PopWinManager (); 
				return _instance; 
			}
		}

        public string GetCurrentWind()
        {
            string wind = string.Empty;
            if (windStack != null && windStack.Count > 0)
            {
                // Returns the top window's name, or an empty string when the stack is empty.
                wind = windStack.Peek().name;
            }
            return wind;
        }

        public int GetWindCount()
        {
            int count = 0;
            if (windStack != null)
            {
                count = windStack.Count;
            }
            if (aboveShow)
            {
                count++;
            }
            return count;
        }

		/// <summary>
		/// Unlike GetWindCount, this ignores the above window and recreates the stack if it is
		/// null.
		/// </summary>
		public int  WindCount(){
			if (windStack == null)
				windStack = new Stack<GameObject> ();
			return windStack.Count;
		}

		private GameObject WindStackPop(){
			GameObject go = null;
			if(windStack.Count > 0)
				go = windStack.Pop();
            // Runs even when nothing was popped, so an empty stack always reports the UI as
            // inactive.
            if (null != CardHandle.Instance && windStack.Count == 0)
            {
                CardHandle.Instance.IsUIActive(false);
            }
            return go;
        }

		private void WindStackPush(GameObject InGameObject){
			windStack.Push (InGameObject);
            if (null != CardHandle.Instance)
            {
                CardHandle.Instance.IsUIActive(true);
            }
        }

        public void OpenAboveWind(GameObject wind)
        {
            if (wind == null)
            {
                return;
            }
            aboveShow = true;
            ShowWind(wind, true);
        }

		/** 将wind节点加到windStack顶部,并显示wind **/
		public void OpenWind(GameObject wind){
            if (wind == null)
            {
                return;
            }

			if(windStack.Count > 0){
                // A destroyed window left on top compares equal to null in Unity and is dropped
                // before the new one is handled.
                if (windStack.Peek() == null)
                {
                    WindStackPop();
                }
                else
                {
                    // If the window is already on top, it is only shown again; nothing is pushed
                    // and the mask is not touched.
                    if (windStack.Peek().name.Equals(wind.name))
                    {
                        ShowWind(wind, true);
                        return;
                    }
                    else if (windStack.Contains(wind))
                    {
                        // When the window sits deeper in the stack, windows above it move to
                        // tempStack until a name match is found. That entry is removed and the
                        // others are pushed back in their old order, so the window ends up on the
                        // stack only once, at the top.
                        Stack<GameObject> tempStack = new Stack<GameObject>();
                        while (windStack.Count > 0)
                        {
                            if (windStack.Peek().name.Equals(wind.name))
                            {
                                windStack.Pop();
                                while (tempStack.Count > 0)
                                {
                                    windStack.Push(tempStack.Pop());
                                }
                                break;
                            }
                            else
                            {
                                tempStack.Push(windStack.Pop());
                            }
                        }
                    }
                }
				// All windows still stacked are hidden, so only the new top is visible.
				HideAllWind ();
			}
			ShowWind (wind,true);

            MainFrontController.Instance.SetMask(true);

            WindStackPush (wind);
		}        

		/** 关闭窗口 **/
		public void HideWind(GameObject wind, bool isAbove = false){
            if (isAbove)
            {
                aboveShow = false;
            }

            if(isAbove)
            {
                ShowWind(wind, false);
            }
            else
            {
                ShowWind(wind, false);
                // The stack is popped only when this exact object is on top; otherwise the window
                // is just hidden and stays on the stack.
                if (windStack.Count > 0 && windStack.Peek() == wind)
                {
                    WindStackPop();

                    MainFrontController.Instance.SetMask(false);
                }

                if (windStack.Count > 0)
                {
                    // A "Sale" window that surfaces while Player.Instance.SaleTime is empty is
                    // dropped rather than shown, and the window beneath it is shown instead.
                    if (windStack.Peek().name.Equals("Sale") && Player.Instance.SaleTime.Equals(string.Empty))
                    {
                        WindStackPop();
                        if (windStack.Count > 0)
                        {
                            ShowWind(windStack.Peek(), true);
                            MainFrontController.Instance.SetMask(true);
                        }
                    }
                    else
                    {
                        ShowWind(windStack.Peek(), true);
                        MainFrontController.Instance.SetMask(true);
                    }
                }
                else
                {
                    MainFrontController.Instance.SetMask(false);
                }
            }
        }

        /** 清除窗口 **/
        public void ClearAllWind()
        {
            HideAllWind();

            MainFrontController.Instance.SetMask(false);

            // Pops one at a time so that CardHandle is notified once the stack is empty.
            while (windStack.Count > 0)
            {
                WindStackPop();
            }
        }

		private void HideAllWind(){
			if (windStack.Count > 0) {
                GameObject[] array = windStack.ToArray();
                for (int i = 0; i < array.Length; i++)
                {
                    if (array[i] == null)
                    {
                        continue;
                    }
                    // Null entries are skipped; hiding uses the same animator-or-Canvas rule as
                    // ShowWind.
                    if (array[i].transform.Find("animator") != null)
                    {
                        array[i].transform.Find("animator").gameObject.SetActive(false);
                    }
                    else
                    {
                        array[i].transform.GetComponent<Canvas>().enabled = false;
                    }
                }
            }
		}

		private void ShowWind(GameObject wind ,bool isShow){
            // The match mode is applied only when the window has a Canvas, and it then assumes a
            // CanvasScaler is present too.
            if (wind.transform.GetComponent<Canvas>() != null)
            {
                wind.transform.GetComponent<CanvasScaler>().matchWidthOrHeight = _matchMode;
            }

            if (wind.transform.Find("animator") != null)
            {
                wind.transform.Find("animator").gameObject.SetActive(isShow);
            }
            else
            {
                wind.transform.GetComponent<Canvas>().enabled = isShow;
            }

            // Because this runs when showing and when hiding, an EmailBox with an EmailController
            // re-initialises its daily panel on both.
            if (wind.name.Equals("EmailBox") && wind.transform.GetComponent<EmailController>() != null)
            {
                wind.transform.GetComponent<EmailController>().InitDailyPanel();
            }
        }
    }
}
