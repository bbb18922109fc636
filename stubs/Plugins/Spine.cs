// Stand-in for the Spine runtime (Spine, Spine.Unity): placeholder skeleton animations that last a fixed time and raise their events.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    /// <summary>
    /// The animations played on a skeleton, by track. Each placeholder animation lasts
    /// AnimationDuration seconds: it raises Complete at its end (at each loop's end when looping),
    /// a non-looping one then holds until replaced, and a queued one follows it.
    /// </summary>
    public class AnimationState
    {
        public const float AnimationDuration = 1f;

        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public event TrackEntryDelegate Start, End, Complete;

        private readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry(trackIndex, animationName, loop);
            SetCurrent(trackIndex, entry);
            return entry;
        }

        /// <summary>Queues an animation after the track's last one; a delay of 0 or less counts from that one's end.</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var entry = new TrackEntry(trackIndex, animationName, loop);
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null)
            {
                entry.trackTime = delay > 0f ? -delay : 0f;
                SetCurrent(trackIndex, entry);
                return entry;
            }
            while (last.next != null) last = last.next;
            if (delay <= 0f)
            {
                delay += last.loop
                    ? AnimationDuration * (1 + (int)Math.Floor(Math.Max(0f, last.trackTime) / AnimationDuration))
                    : Math.Max(AnimationDuration, last.trackTime);
            }
            entry.delay = delay;
            last.next = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        public void ClearTrack(int trackIndex)
        {
            TrackEntry current = GetCurrent(trackIndex);
            if (current == null) return;
            tracks[trackIndex] = null;
            current.next = null;
            Raise(current, current.RaiseEnd, End);
        }

        private void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            TrackEntry old = tracks[trackIndex];
            tracks[trackIndex] = entry;
            if (old != null)
            {
                old.next = null;
                Raise(old, old.RaiseEnd, End);
            }
            if (tracks[trackIndex] == entry) Raise(entry, entry.RaiseStart, Start);
        }

        /// <summary>Moves every track on by delta seconds and raises the events that fall due.</summary>
        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry entry = tracks[i];
                if (entry == null) continue;
                float before = Math.Max(0f, entry.trackTime);
                entry.trackTime += delta;
                float after = Math.Max(0f, entry.trackTime);
                int completes = entry.loop
                    ? (int)Math.Floor(after / AnimationDuration) - (int)Math.Floor(before / AnimationDuration)
                    : before < AnimationDuration && after >= AnimationDuration ? 1 : 0;
                for (int k = 0; k < completes && tracks[i] == entry; k++) Raise(entry, entry.RaiseComplete, Complete);
                TrackEntry next = entry.next;
                if (tracks[i] == entry && next != null && entry.trackTime >= next.delay)
                {
                    next.trackTime = entry.trackTime - next.delay;
                    SetCurrent(i, next);
                }
            }
        }

        /// <summary>Raises the entry's own event, then the state's; an exception in a handler is logged, as the engine does.</summary>
        private static void Raise(TrackEntry entry, Action own, TrackEntryDelegate all)
        {
            try { own(); }
            catch (Exception ex) { Engine.LogException(ex); }
            try { all?.Invoke(entry); }
            catch (Exception ex) { Engine.LogException(ex); }
        }
    }

    /// <summary>One animation played on a track.</summary>
    public class TrackEntry
    {
        internal readonly string animationName;
        internal readonly bool loop;
        internal float delay;
        internal TrackEntry next;

        /// <summary>Seconds since the animation started on its track.</summary>
        public float trackTime;

        public event AnimationState.TrackEntryDelegate Start, End, Complete;

        internal TrackEntry(int trackIndex, string animationName, bool loop)
        {
            TrackIndex = trackIndex;
            this.animationName = animationName;
            this.loop = loop;
        }

        public int TrackIndex { get; private set; }

        internal void RaiseStart() { Start?.Invoke(this); }
        internal void RaiseEnd() { End?.Invoke(this); }
        internal void RaiseComplete() { Complete?.Invoke(this); }

        public override string ToString() { return animationName; }
    }

    /// <summary>The placeholder skeleton: it has no bones to pose.</summary>
    public class Skeleton
    {
        public void SetToSetupPose() { }
    }
}

namespace Spine.Unity
{
    /// <summary>A placeholder skeleton data asset, named after its path by Resources.Load.</summary>
    public class SkeletonDataAsset : UnityEngine.Object
    {
    }

    /// <summary>
    /// Plays placeholder animations: its state moves on by Time.deltaTime times timeScale on each
    /// Engine.FrameUpdate while the component is active and enabled.
    /// </summary>
    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public float timeScale = 1f;
        public bool loop;
        [SerializeField] private string _animationName;

        [NonSerialized] private Spine.AnimationState _state;
        [NonSerialized] private Skeleton _skeleton;

        public Spine.AnimationState state
        {
            get { Initialize(false); return _state; }
        }

        public Skeleton skeleton
        {
            get { Initialize(false); return _skeleton; }
        }

        /// <summary>The animation on track 0; setting it plays it with the loop flag.</summary>
        public string AnimationName
        {
            get
            {
                TrackEntry current = _state != null ? _state.GetCurrent(0) : null;
                return current != null ? current.ToString() : _animationName;
            }
            set
            {
                if (_state != null && value == AnimationName && _state.GetCurrent(0) != null) return;
                _animationName = value;
                if (_state == null) { Initialize(false); return; }
                if (string.IsNullOrEmpty(value)) _state.ClearTrack(0);
                else _state.SetAnimation(0, value, loop);
            }
        }

        /// <summary>Builds the skeleton and its state (anew with overwrite) and starts AnimationName if set.</summary>
        public void Initialize(bool overwrite)
        {
            if (_state != null && !overwrite) return;
            _state = new Spine.AnimationState();
            _skeleton = new Skeleton();
            SkeletonClock.Add(this);
            if (!string.IsNullOrEmpty(_animationName)) _state.SetAnimation(0, _animationName, loop);
        }

        private void Awake()
        {
            Initialize(false);
        }

        internal void Tick(float delta)
        {
            if (_state != null) _state.Update(delta * timeScale);
        }
    }

    /// <summary>Moves the live skeletons on after each frame's Update; forgets them when the engine resets.</summary>
    internal static class SkeletonClock
    {
        private static readonly List<SkeletonAnimation> skeletons = new List<SkeletonAnimation>();

        static SkeletonClock()
        {
            Engine.FrameUpdate += Update;
            Engine.Resetting += skeletons.Clear;
        }

        internal static void Add(SkeletonAnimation s)
        {
            if (!skeletons.Exists(x => ReferenceEquals(x, s))) skeletons.Add(s);
        }

        private static void Update()
        {
            foreach (SkeletonAnimation s in skeletons.ToArray())
                if (s && s.isActiveAndEnabled) s.Tick(Time.deltaTime);
            skeletons.RemoveAll(s => !s);
        }
    }
}
