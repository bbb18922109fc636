using System;
using System.Collections;
using UnityEngine;

namespace Framework.Tools
{
    /// <summary>
    /// Time helpers for the game scenes: time text, a delayed call and a countdown, all run as
    /// coroutines of the MonoBehaviour that asks for them, so they stop with it.
    /// </summary>
    public static class TimeUtility
    {
        /// <summary>
        /// Layout of a time text: mmss is "05:09", minutes and seconds.
        /// </summary>
        public enum TimeType
        {
            mmss,
        }

        /// <summary>
        /// InTime seconds as text in the layout InType; a negative time shows as 0.
        /// </summary>
        public static string ConvertTimeFormat(int InTime, TimeType InType)
        {
            if (InTime < 0)
            {
                InTime = 0;
            }
            return (InTime / 60).ToString("00") + ":" + (InTime % 60).ToString("00");
        }

        /// <summary>
        /// Calls InAction once after InDelay seconds of game time.
        /// </summary>
        public static HourMeter Timer(MonoBehaviour InOwner, float InDelay, Action InAction)
        {
            return new HourMeter(InOwner, InDelay, InAction);
        }

        /// <summary>
        /// A countdown of whole seconds on InOwner. The countdown form reports every second the
        /// time left and its text, and calls the end action when it reaches 0; the delay form only
        /// calls the end action after its time. Pause, Resume, AddTime and Stop work on both;
        /// Stop ends it without calling the end action.
        /// </summary>
        public class HourMeter
        {
            private readonly MonoBehaviour owner;
            private readonly TimeType timeType;
            private readonly Action<int, string> onTick;
            private readonly Action onEnd;
            private readonly Coroutine routine;
            private float leftTime;
            private bool isPaused;
            private bool isStopped;

            public HourMeter(MonoBehaviour InOwner, float InTime, Action InOnEnd)
                : this(InOwner, InTime, TimeType.mmss, null, InOnEnd)
            {
            }

            public HourMeter(MonoBehaviour InOwner, int InTime, TimeType InType, Action<int, string> InOnTick, Action InOnEnd = null)
                : this(InOwner, (float)InTime, InType, InOnTick, InOnEnd)
            {
            }

            private HourMeter(MonoBehaviour InOwner, float InTime, TimeType InType, Action<int, string> InOnTick, Action InOnEnd)
            {
                owner = InOwner;
                leftTime = InTime;
                timeType = InType;
                onTick = InOnTick;
                onEnd = InOnEnd;
                Tick();
                if (null != owner)
                {
                    routine = owner.StartCoroutine(Run());
                }
            }

            /// <summary>
            /// The whole seconds left, rounded up, so 0 only once the time has run out.
            /// </summary>
            public int LeftTime
            {
                get { return Mathf.CeilToInt(leftTime); }
            }

            public bool IsRunning
            {
                get { return !isStopped && !isPaused; }
            }

            public int Pause()
            {
                isPaused = true;
                return LeftTime;
            }

            public void Resume()
            {
                isPaused = false;
            }

            /// <summary>
            /// Adds InDelta seconds (fewer when negative) and returns the time left.
            /// </summary>
            public int AddTime(int InDelta)
            {
                leftTime = Mathf.Max(0f, leftTime + InDelta);
                Tick();
                return LeftTime;
            }

            /// <summary>
            /// Ends the countdown without its end action and returns the time left.
            /// </summary>
            public int Stop()
            {
                if (!isStopped)
                {
                    isStopped = true;
                    if (null != owner && null != routine)
                    {
                        owner.StopCoroutine(routine);
                    }
                }
                return LeftTime;
            }

            private IEnumerator Run()
            {
                int shown = LeftTime;
                while (leftTime > 0f)
                {
                    yield return null;
                    if (isStopped)
                    {
                        yield break;
                    }
                    if (isPaused)
                    {
                        continue;
                    }
                    leftTime -= Time.deltaTime;
                    if (LeftTime != shown)
                    {
                        shown = LeftTime;
                        Tick();
                    }
                }
                isStopped = true;
                if (null != onEnd)
                {
                    onEnd();
                }
            }

            private void Tick()
            {
                if (null != onTick)
                {
                    onTick(LeftTime, ConvertTimeFormat(LeftTime, timeType));
                }
            }
        }
    }
}
