// Stand-in for the DragonBones runtime (DragonBones): placeholder armature animations that last a fixed time and raise their events.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DragonBones
{
    public delegate void ListenerDelegate<T>(string type, T eventObject);

    /// <summary>What an armature event carries: its type and the animation it is about.</summary>
    public class EventObject
    {
        public const string START = "start";
        public const string LOOP_COMPLETE = "loopComplete";
        public const string COMPLETE = "complete";

        public string type;
        public AnimationState animationState;
    }

    /// <summary>One placeholder animation: each play lasts Animation.PlayDuration seconds.</summary>
    public class AnimationState
    {
        public string name { get; internal set; }
        public int playTimes { get; internal set; }
        public int currentPlayTimes { get; internal set; }
        public float currentTime { get; internal set; }
        public bool isCompleted { get { return playTimes > 0 && currentPlayTimes >= playTimes; } }
    }

    /// <summary>The animation player of an armature.</summary>
    public class Animation
    {
        public const float PlayDuration = 1f;

        private readonly UnityArmatureComponent owner;
        public float timeScale = 1f;

        internal Animation(UnityArmatureComponent owner)
        {
            this.owner = owner;
        }

        public AnimationState lastAnimationState { get; private set; }
        public string lastAnimationName { get { return lastAnimationState != null ? lastAnimationState.name : null; } }
        public bool isPlaying { get; private set; }
        public bool isCompleted { get { return lastAnimationState != null && lastAnimationState.isCompleted; } }

        /// <summary>Plays the named animation playTimes times (0 loops forever; -1, the placeholder's default, once).</summary>
        public AnimationState Play(string animationName = null, int playTimes = -1)
        {
            if (animationName == null && lastAnimationState != null) animationName = lastAnimationState.name;
            lastAnimationState = new AnimationState { name = animationName, playTimes = playTimes < 0 ? 1 : playTimes };
            isPlaying = true;
            ArmatureClock.Add(owner);
            owner.Dispatch(EventObject.START, lastAnimationState);
            return lastAnimationState;
        }

        public void Stop(string animationName = null)
        {
            if (animationName == null || animationName == lastAnimationName) isPlaying = false;
        }

        internal void Advance(float delta)
        {
            AnimationState s = lastAnimationState;
            if (!isPlaying || s == null) return;
            s.currentTime += delta * timeScale;
            while (isPlaying && s == lastAnimationState && s.currentTime >= PlayDuration)
            {
                s.currentTime -= PlayDuration;
                s.currentPlayTimes++;
                if (s.isCompleted)
                {
                    s.currentTime = PlayDuration;
                    isPlaying = false;
                    owner.Dispatch(EventObject.COMPLETE, s);
                }
                else
                {
                    owner.Dispatch(EventObject.LOOP_COMPLETE, s);
                }
            }
        }
    }

    /// <summary>An armature on a game object; its animation moves on after each frame's Update while it is active and enabled.</summary>
    public class UnityArmatureComponent : MonoBehaviour
    {
        public string armatureName;
        public string animationName;

        [NonSerialized] private Animation _animation;
        [NonSerialized] private Dictionary<string, ListenerDelegate<EventObject>> listeners;

        public Animation animation
        {
            get { return _animation ?? (_animation = new Animation(this)); }
        }

        public void AddDBEventListener(string type, ListenerDelegate<EventObject> listener)
        {
            if (listeners == null) listeners = new Dictionary<string, ListenerDelegate<EventObject>>();
            ListenerDelegate<EventObject> existing;
            listeners.TryGetValue(type, out existing);
            listeners[type] = existing + listener;
        }

        public void RemoveDBEventListener(string type, ListenerDelegate<EventObject> listener)
        {
            ListenerDelegate<EventObject> existing;
            if (listeners != null && listeners.TryGetValue(type, out existing)) listeners[type] = existing - listener;
        }

        internal void Dispatch(string type, AnimationState state)
        {
            ListenerDelegate<EventObject> handler;
            if (listeners == null || !listeners.TryGetValue(type, out handler) || handler == null) return;
            try
            {
                handler(type, new EventObject { type = type, animationState = state });
            }
            catch (Exception ex)
            {
                Engine.LogException(ex);
            }
        }
    }

    internal static class ArmatureClock
    {
        private static readonly List<UnityArmatureComponent> armatures = new List<UnityArmatureComponent>();

        static ArmatureClock()
        {
            Engine.FrameUpdate += Update;
            Engine.Resetting += armatures.Clear;
        }

        internal static void Add(UnityArmatureComponent a)
        {
            if (!armatures.Exists(x => ReferenceEquals(x, a))) armatures.Add(a);
        }

        private static void Update()
        {
            foreach (UnityArmatureComponent a in armatures.ToArray())
                if (a && a.isActiveAndEnabled) a.animation.Advance(Time.deltaTime);
            armatures.RemoveAll(a => !a);
        }
    }
}
