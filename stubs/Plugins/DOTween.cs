// Stand-in for the DOTween tweening plug-in (DG.Tweening): tweens advanced on simulated time by Engine.FrameUpdate.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset, Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash,
        INTERNAL_Zero, INTERNAL_Custom
    }

    /// <summary>Incremental loops are played as Restart loops here.</summary>
    public enum LoopType { Restart, Yoyo, Incremental }

    /// <summary>Every path is followed as straight segments at constant speed.</summary>
    public enum PathType { Linear, CatmullRom }

    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }

    /// <summary>Fast takes the shortest way; the others turn through the euler angles as given (the Add modes relative to the start).</summary>
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    /// <summary>
    /// A running tween. It starts on the first frame after its creation (its start values are
    /// read then, after the delay), moves by Time.deltaTime (unscaled with SetUpdate(true)) on each
    /// Engine.FrameUpdate, and stops when its target object is destroyed.
    /// </summary>
    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool autoKill = true;
        internal bool independentUpdate;
        internal bool relative;
        internal TweenCallback onStart, onUpdate, onComplete, onKill;

        internal bool active = true;
        internal bool playing = true;
        internal bool started;
        internal bool completed;
        internal float delayElapsed;
        internal float position;
        internal int completedLoops;

        /// <summary>Reads the start values and gives the function that renders an eased progress.</summary>
        internal abstract Action<float> Build(bool isRelative);
        private Action<float> render;

        internal Tween()
        {
            TweenManager.Add(this);
        }

        private bool TargetGone
        {
            get { return target is UnityEngine.Object o && !o; }
        }

        /// <summary>Moves the tween on by dt seconds; returns false once it no longer runs.</summary>
        internal bool Advance(float dt)
        {
            if (!active) return false;
            if (TargetGone) { Kill(false); return false; }
            if (!playing || completed) return true;
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return true;
                dt = delayElapsed - delay;
                delayElapsed = delay;
            }
            if (!Startup()) return active;
            position += dt;
            while (duration <= 0f || position >= duration)
            {
                completedLoops++;
                if (loops >= 0 && completedLoops >= loops)
                {
                    Finish();
                    return active;
                }
                position = duration <= 0f ? 0f : position - duration;
                if (duration <= 0f) break;
            }
            Render(duration > 0f ? position / duration : 1f);
            Call(onUpdate);
            return active;
        }

        private bool Startup()
        {
            if (started) return true;
            started = true;
            render = Build(relative);
            Call(onStart);
            return active;
        }

        private void Render(float t)
        {
            if (loopType == LoopType.Yoyo && completedLoops % 2 == 1) t = 1f - t;
            render(Easing.Evaluate(ease, t));
        }

        /// <summary>Jumps to the end (the end of the last loop; for endless loops, the end of one loop) and completes.</summary>
        internal void Finish()
        {
            if (!active || completed) return;
            if (!Startup()) return;
            if (loops > 0) completedLoops = loops;
            else if (completedLoops == 0) completedLoops = 1;
            position = duration;
            render(Easing.Evaluate(ease, loopType == LoopType.Yoyo && completedLoops % 2 == 0 ? 0f : 1f));
            completed = true;
            Call(onUpdate);
            Call(onComplete);
            if (autoKill) Kill(false);
        }

        internal void Kill(bool complete)
        {
            if (!active) return;
            if (complete && !completed)
            {
                bool keep = autoKill;
                autoKill = false;
                Finish();
                autoKill = keep;
            }
            active = false;
            Call(onKill);
        }

        internal void Restart()
        {
            if (!active) return;
            if (started && render != null) render(Easing.Evaluate(ease, 0f));
            position = 0f;
            delayElapsed = 0f;
            completedLoops = 0;
            completed = false;
            playing = true;
        }

        private void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception ex)
            {
                Engine.LogException(ex);
            }
        }
    }

    /// <summary>A tween of one value between its start value and an end value.</summary>
    public class Tweener : Tween
    {
        private readonly Func<bool, Action<float>> build;

        internal Tweener(object target, float duration, Func<bool, Action<float>> build)
        {
            this.target = target;
            this.duration = duration;
            this.build = build;
        }

        internal override Action<float> Build(bool isRelative) { return build(isRelative); }
    }

    /// <summary>The list of running tweens, moved on after each frame's Update and emptied when the engine resets.</summary>
    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            Engine.FrameUpdate += Update;
            Engine.Resetting += tweens.Clear;
        }

        internal static void Add(Tween t) { tweens.Add(t); }

        internal static IEnumerable<Tween> All() { return tweens.ToArray(); }

        private static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                bool running = t.Advance(t.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                if (!running) tweens.Remove(t);
            }
        }
    }

    internal static class Easing
    {
        private const float BackOvershoot = 1.70158f;

        internal static float Evaluate(Ease ease, float t)
        {
            if (ease == Ease.Unset) ease = Ease.OutQuad;
            // The Flash eases and the internal values play linearly in this stub, unlike DOTween,
            // which flashes between the start and end values for the Flash eases.
            if (ease < Ease.InSine || ease > Ease.InOutBounce) return t;
            int family = ((int)ease - (int)Ease.InSine) / 3;
            int kind = ((int)ease - (int)Ease.InSine) % 3;
            switch (kind)
            {
                case 0: return In(family, t);
                case 1: return 1f - In(family, 1f - t);
                default: return t < 0.5f ? In(family, 2f * t) / 2f : 1f - In(family, 2f - 2f * t) / 2f;
            }
        }

        private static float In(int family, float t)
        {
            switch (family)
            {
                case 0: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case 1: return t * t;
                case 2: return t * t * t;
                case 3: return t * t * t * t;
                case 4: return t * t * t * t * t;
                case 5: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
                case 6: return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
                case 7:
                    if (t <= 0f || t >= 1f) return t;
                    return -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1.075) * 2 * Math.PI / 0.3));
                case 8: return t * t * ((BackOvershoot + 1f) * t - BackOvershoot);
                default: return 1f - BounceOut(1f - t);
            }
        }

        private static float BounceOut(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }

    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new Tweener(null, duration, rel =>
            {
                float from = getter();
                float to = rel ? from + endValue : endValue;
                return t => setter(from + (to - from) * t);
            });
        }

        /// <summary>Kills the tweens of the given target; with complete they first jump to their end.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween t in TweenManager.All())
            {
                if (!t.active || !Equals(t.target, targetOrId)) continue;
                t.Kill(complete);
                count++;
            }
            return count;
        }
    }

    /// <summary>The chained settings (they return the tween itself).</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetAutoKill<T>(this T t) where T : Tween { t.autoKill = true; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.independentUpdate = isIndependentUpdate; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween { t.relative = isRelative; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
    }

    /// <summary>The controls of a created tween.</summary>
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) { t.Kill(complete); }
        /// <summary>
        /// With endless loops this stub completes the tween at the end of one loop, unlike DOTween,
        /// where Complete has no effect on tweens with infinite loops.
        /// </summary>
        public static void Complete(this Tween t) { t.Finish(); }
        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
        public static T Play<T>(this T t) where T : Tween { t.playing = true; return t; }
        public static void Restart(this Tween t) { t.Restart(); }
        public static bool IsActive(this Tween t) { return t.active; }
    }

    /// <summary>The DO* shortcuts on engine objects.</summary>
    public static class ShortcutExtensions
    {
        private static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return Vector3.LerpUnclamped(a, b, t); }

        private static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        }

        private static Tweener Vector(Transform target, float duration, Func<Vector3> get, Action<Vector3> set, Func<Vector3, bool, Vector3> end, bool snapping)
        {
            return new Tweener(target, duration, rel =>
            {
                Vector3 from = get();
                Vector3 to = end(from, rel);
                return t => set(Snap(Lerp(from, to, t), snapping));
            });
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, duration, () => target.position, v => target.position = v, (from, rel) => rel ? from + endValue : endValue, snapping);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, duration, () => target.localPosition, v => target.localPosition = v, (from, rel) => rel ? from + endValue : endValue, snapping);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Vector(target, duration, () => target.localPosition, v => target.localPosition = new Vector3(v.x, target.localPosition.y, target.localPosition.z),
                (from, rel) => new Vector3(rel ? from.x + endValue : endValue, from.y, from.z), snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Vector(target, duration, () => target.localPosition, v => target.localPosition = new Vector3(target.localPosition.x, v.y, target.localPosition.z),
                (from, rel) => new Vector3(from.x, rel ? from.y + endValue : endValue, from.z), snapping);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, duration, () => target.localScale, v => target.localScale = v, (from, rel) => rel ? from + endValue : endValue, false);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        private static Tweener Rotate(Transform target, float duration, bool local, Vector3 endValue, RotateMode mode)
        {
            return new Tweener(target, duration, rel =>
            {
                Quaternion fromQ = local ? target.localRotation : target.rotation;
                Action<Quaternion> set = q => { if (local) target.localRotation = q; else target.rotation = q; };
                bool add = rel || mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd;
                if (mode == RotateMode.Fast && !add)
                {
                    Quaternion toQ = Quaternion.Euler(endValue);
                    return t => set(Quaternion.Slerp(fromQ, toQ, t));
                }
                Vector3 from = fromQ.eulerAngles;
                Vector3 to = add ? from + endValue : endValue;
                return t => set(Quaternion.Euler(Lerp(from, to, t)));
            });
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, duration, false, endValue, mode);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, duration, true, endValue, mode);
        }

        private static Tweener RotateQuaternion(Transform target, float duration, bool local, Quaternion endValue)
        {
            return new Tweener(target, duration, rel =>
            {
                Quaternion from = local ? target.localRotation : target.rotation;
                Quaternion to = rel ? from * endValue : endValue;
                return t =>
                {
                    Quaternion q = Quaternion.Slerp(from, to, t);
                    if (local) target.localRotation = q; else target.rotation = q;
                };
            });
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return RotateQuaternion(target, duration, false, endValue);
        }

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return RotateQuaternion(target, duration, true, endValue);
        }

        /// <summary>Moves through the waypoints from the current local position at constant speed, along straight segments.</summary>
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // resolution and gizmoColor are ignored in this stub; DOTween uses them for curved
            // paths and for drawing the path in the editor.
            Vector3[] waypoints = (Vector3[])path.Clone();
            return new Tweener(target, duration, rel =>
            {
                Vector3 start = target.localPosition;
                var points = new List<Vector3> { start };
                foreach (Vector3 p in waypoints) points.Add(rel ? start + p : p);
                var lengths = new float[points.Count];
                for (int i = 1; i < points.Count; i++) lengths[i] = lengths[i - 1] + Vector3.Distance(points[i - 1], points[i]);
                float total = lengths[lengths.Length - 1];
                return t =>
                {
                    if (total <= 0f || points.Count == 1) { target.localPosition = points[points.Count - 1]; return; }
                    float d = t * total;
                    int i = 1;
                    while (i < points.Count - 1 && lengths[i] < d) i++;
                    float segment = lengths[i] - lengths[i - 1];
                    float f = segment <= 0f ? 1f : (d - lengths[i - 1]) / segment;
                    target.localPosition = Lerp(points[i - 1], points[i], f);
                };
            });
        }

        private static Tweener GraphicColor(Graphic target, float duration, Func<Color, bool, Color> end)
        {
            return new Tweener(target, duration, rel =>
            {
                Color from = target.color;
                Color to = end(from, rel);
                return t => target.color = new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t,
                    from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
            });
        }

        /// <summary>Fades the colour's alpha of an Image or Text.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return GraphicColor(target, duration, (from, rel) => new Color(from.r, from.g, from.b, rel ? from.a + endValue : endValue));
        }

        /// <summary>Moves the colour of an Image or Text to the end colour.</summary>
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return GraphicColor(target, duration, (from, rel) =>
                rel ? new Color(from.r + endValue.r, from.g + endValue.g, from.b + endValue.b, from.a + endValue.a) : endValue);
        }

        /// <summary>Shakes the local rotation around its start (a fixed, repeatable wave) and returns to it at the end.</summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90f, bool fadeOut = true)
        {
            // randomness is ignored in this stub, unlike DOTween, which randomises the direction
            // of each shake within it.
            return new Tweener(target, duration, rel =>
            {
                Quaternion from = target.localRotation;
                return t =>
                {
                    if (t >= 1f) { target.localRotation = from; return; }
                    float wave = (float)Math.Sin(t * vibrato * 2 * Math.PI) * (fadeOut ? 1f - Mathf.Clamp01(t) : 1f);
                    target.localRotation = from * Quaternion.Euler(strength * wave);
                };
            });
        }
    }
}
