// Stand-in for DOTween (DG.Tweening): tweens and sequences interpolate their values over their
// durations in game time, moved on each frame by UnityEngine.StandIn.Engine.FrameTick.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Only three ease curves exist here, unlike DOTween's full Ease set.
    /// </summary>
    public enum Ease { Linear, InQuad, OutQuad }

    public abstract class Tween
    {
        internal object target;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal bool autoKill = true;
        internal TweenCallback onComplete;
        internal bool active = true, playing = true, backwards, complete, started;
        internal int completedLoops;
        internal float position;

        // Set until the tween first moves from its start, so that callbacks placed at 0 run then.
        bool _fresh = true;

        internal abstract float Duration { get; }

        /// <summary>Sets the state at a time within one loop (0 to Duration), coming from the time before
        /// (-1: from before the start).</summary>
        internal abstract void Render(float time, float before);

        /// <summary>Moves the tween on by a time step, forwards or backwards, over its loops.</summary>
        internal void Advance(float step)
        {
            float duration = Duration;
            float before = _fresh ? -1 : position;
            _fresh = false;
            if (backwards)
            {
                position = Math.Max(0, position - step);
                Render(position, before);
                if (position <= 0) playing = false;
                return;
            }
            position += step;
            while (position >= duration && duration > 0 && (loops < 0 || completedLoops + 1 < loops))
            {
                Render(duration, before);
                completedLoops++;
                position -= duration;
                Render(0, duration);
                before = -1;
            }
            if (position < duration)
            {
                Render(position, before);
                return;
            }
            position = duration;
            Render(duration, before);
            playing = false;
            complete = true;
            onComplete?.Invoke();
            if (autoKill) KillNow(false);
        }

        internal void KillNow(bool complete)
        {
            if (!active) return;
            if (complete && !this.complete) MoveTo(float.PositiveInfinity);
            active = false;
            playing = false;
            Tweens.Remove(this);
            if (this is Sequence s)
                foreach (Sequence.Item item in s.items) item.tween?.KillNow(false);
        }

        internal void MoveTo(float to)
        {
            float before = _fresh ? -1 : position;
            _fresh = false;
            position = Math.Max(0, Math.Min(to, Duration));
            complete = position >= Duration;
            Render(position, before);
        }

        internal void Replay()
        {
            Render(0, Duration);
            completedLoops = 0;
            complete = backwards = false;
            position = 0;
            _fresh = true;
            playing = true;
        }
    }

    /// <summary>A tween of one value, from what the getter gives when it first runs to its end value.</summary>
    public class Tweener : Tween
    {
        readonly Action<float, bool> _apply;
        readonly float _duration;

        Tweener(float duration, Action<float, bool> apply)
        {
            _duration = duration;
            _apply = apply;
        }

        internal override float Duration => _duration;

        internal override void Render(float time, float before)
        {
            float t = _duration <= 0 ? 1 : time / _duration;
            _apply(Eased(ease, t), !started);
            started = true;
        }

        static float Eased(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2);
                default: return t;
            }
        }

        internal static Tweener Of<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            Tweener tweener = new Tweener(duration, (t, first) =>
            {
                if (first) start = getter();
                setter(lerp(start, endValue, t));
            });
            tweener.target = target;
            Tweens.Add(tweener);
            return tweener;
        }
    }

    /// <summary>Tweens and callbacks placed on one timeline.</summary>
    public sealed class Sequence : Tween
    {
        internal sealed class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public float End => at + (tween?.Duration ?? 0);
        }

        internal readonly List<Item> items = new List<Item>();

        /// <summary>Where the last tween appended starts: Join puts the next one there.</summary>
        internal float lastStart;

        internal Sequence() { ease = Ease.Linear; }

        internal override float Duration => items.Count == 0 ? 0 : items.Max(i => i.End);

        internal void Add(float at, Tween tween, TweenCallback callback)
        {
            if (tween != null) Tweens.Remove(tween);
            items.Add(new Item { at = at, tween = tween, callback = callback });
        }

        /// <summary>Going forwards: sets the tweens whose time overlaps the step, in order, and runs the
        /// callbacks and completions passed. Going backwards: sets the started tweens it passes back
        /// over, last first.</summary>
        internal override void Render(float time, float before)
        {
            started = true;
            if (time < before)
            {
                foreach (Item item in items.Where(i => i.tween != null && i.tween.started && i.at <= before && i.End >= time).Reverse())
                    item.tween.Render(Math.Max(0, Math.Min(time - item.at, item.tween.Duration)), Math.Min(before - item.at, item.tween.Duration));
                return;
            }
            foreach (Item item in items.Where(i => i.at <= time && i.End >= before))
            {
                if (item.tween == null)
                {
                    if (item.at > before) item.callback?.Invoke();
                    continue;
                }
                item.tween.Render(Math.Min(time - item.at, item.tween.Duration), before - item.at);
                if (item.End > before && item.End <= time) item.tween.onComplete?.Invoke();
            }
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            Sequence sequence = new Sequence();
            Tweens.Add(sequence);
            return sequence;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Tweener.Of(null, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);

        public static Tweener To(DOGetter<double> getter, DOSetter<double> setter, double endValue, float duration) =>
            Tweener.Of(null, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>Loops the tween; -1 loops for ever.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            return t;
        }

        /// <summary>Whether the tween is killed when it completes (it is by default).</summary>
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        /// <summary>Adds a tween at the end of the sequence.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            s.lastStart = s.Duration;
            s.Add(s.lastStart, t, null);
            return s;
        }

        /// <summary>Adds a tween at the start of the last tween appended.</summary>
        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Add(s.lastStart, t, null);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.Add(s.Duration + interval, null, null);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.Add(s.Duration, null, callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// Play and Pause return nothing in this stub, whereas DOTween's return the tween so calls
        /// can be chained.
        /// </summary>
        public static void Play(this Tween t)
        {
            if (t.active) t.playing = true;
        }

        public static void Pause(this Tween t) => t.playing = false;

        public static void PlayForward(this Tween t)
        {
            if (!t.active) return;
            t.backwards = false;
            t.playing = !t.complete;
        }

        public static void PlayBackwards(this Tween t)
        {
            if (!t.active) return;
            t.backwards = true;
            t.complete = false;
            t.playing = t.position > 0;
        }

        /// <summary>Rewinds the tween and plays it again.</summary>
        public static void Restart(this Tween t, bool includeDelay = true)
        {
            // includeDelay is ignored, because tweens in this stub have no delay.
            if (t.active) t.Replay();
        }

        /// <summary>Sends the tween to a time (past its end: to its end) and plays it on or pauses it there.</summary>
        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (!t.active) return;
            t.MoveTo(to);
            t.playing = andPlay && !t.complete;
        }

        public static void Kill(this Tween t, bool complete = false) => t.KillNow(complete);
    }

    /// <summary>The DOxxx shortcuts on the objects the game tweens.</summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            Tweener.Of(target, () => target.alpha, x => target.alpha = x, endValue, duration, (a, b, t) => a + (b - a) * t);

        public static Tweener DOFade(this AudioSource target, float endValue, float duration) =>
            Tweener.Of(target, () => target.volume, x => target.volume = x, endValue, duration, (a, b, t) => a + (b - a) * t);

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            Tweener.Of(target, () => target.color, x => target.color = x, endValue, duration, Lerp);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Tweener.Of(target, () => target.localScale, x => target.localScale = x, endValue, duration, Lerp);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            Tweener.Of(target, () => target.position, x => target.position = x, endValue, duration, Lerp);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            Tweener.Of(target, () => target.localPosition.x, x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z),
                endValue, duration, (a, b, t) => a + (b - a) * t);

        static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;

        static Color Lerp(Color a, Color b, float t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

        /// <summary>Restarts the tweens of a target; returns how many.</summary>
        public static int DORestart(this Component target, bool includeDelay = true)
        {
            // includeDelay is ignored here too. Only tweens still in the list, and not killed,
            // whose target is this exact component are restarted.
            List<Tween> tweens = Tweens.Of(target);
            foreach (Tween t in tweens) t.Replay();
            return tweens.Count;
        }
    }

    /// <summary>The tweens, moved on once a frame by Time.deltaTime (not DOTween's); a tween whose target
    /// object was destroyed is killed, as DOTween's safe mode does.</summary>
    internal static class Tweens
    {
        static readonly List<Tween> _all = new List<Tween>();

        static Tweens()
        {
            Engine.FrameTick += Update;
            Engine.Resetting += () =>
            {
                foreach (Tween t in _all.ToList()) t.active = false;
                _all.Clear();
            };
        }

        public static void Add(Tween t) => _all.Add(t);

        public static void Remove(Tween t) => _all.Remove(t);

        public static List<Tween> Of(object target) => _all.Where(t => ReferenceEquals(t.target, target)).ToList();

        static void Update()
        {
            foreach (Tween t in _all.ToList())
            {
                if (!t.active) continue;
                if (t.target is UnityEngine.Object o && o == null)
                {
                    t.KillNow(false);
                    continue;
                }
                if (t.playing)
                {
                    try { t.Advance(Time.deltaTime); }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        t.KillNow(false);
                    }
                }
            }
        }
    }
}
