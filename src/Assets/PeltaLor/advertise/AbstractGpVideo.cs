/*
 * Base for video ad components on a Unity object: subclasses implement loading and showing, and
 * report outcomes as a ShowResult through ResultCallback.
 */
using System;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Utils;
using Assets.PeltaLor.bean;
using Assets.PeltaLor.utils;

using Assets.PeltaLor.adjust;
using Assets.PeltaLor.FireBaseManager;

namespace Assets.PeltaLor.advertise
{
    public abstract class AbstractGpVideo : MonoBehaviour
    {
        public bool isLoad;
        public bool AutoLoad;
        public VideoTizer _typeTizer;
        public abstract void ShowVideoAd();
        public abstract void LoadVideoAd();
        public Action<ShowResult> ResultCallback { get; set; }
    }
}
