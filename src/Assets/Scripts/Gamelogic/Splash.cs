/*
 * The splash scene logs the end-of-splash event and loads the Init scene. Invoke with zero delay
 * defers the load out of Start.
 */
using Assets.PeltaLor.Advert;
using Assets.PeltaLor.Analysis;
using Assets.PeltaLor.FireBaseManager;
using Assets.PeltaLor.net;
using Assets.PeltaLor.support;
using Assets.Scripts.define;
using Assets.Scripts.Gamelogic;
using Assets.Scripts.Guide;
using Assets.Scripts.UIController;
using Assets.Scripts.Utils;
using DG.Tweening;
using Framework.Sound;
using Framework.SQLite3;
using Framework.Update;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Gamelogic
{
    public class Splash : MonoBehaviour
    {
        public Animator Animator;
        void Start()
        {
            Invoke("Load",0f);
        }

        public void Load()
        {
            EventTracker.Instance().LogEvent("Funel_EndSplash");
	        GameSceneManager.Instance.LoadScene(Constants.Scene.Init);
        }
    }
}
