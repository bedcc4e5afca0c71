// Stand-in for DOTween (DG.Tweening, DG.Tweening.Core, DG.Tweening.Plugins.Options) and DOTween Pro's
// DOTweenAnimation: tweens and sequences that really advance on the engine stand-in's frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad, InOutQuad, OutCubic }

    public enum ShakeRandomnessMode { Full, Harmonic }

    public static class DOTween
    {
        static readonly List<Tween> listActive = new List<Tween>();

        static DOTween()
        {
            EngineLoop.OnPackagesUpdate += Update;
            EngineLoop.OnReset += () => listActive.Clear();
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        internal static T Add<T>(T t) where T : Tween
        {
            listActive.Add(t);
            return t;
        }

        internal static void Remove(Tween t) { listActive.Remove(t); }

        static void Update()
        {
            // Tweens made during this frame's callbacks start on the next frame.
            foreach (Tween t in listActive.ToList())
                if (t.bPlaying && !t.bKilled)
                {
                    t.bCreationLocked = true;
                    t.Advance(t.bIndependent ? Time.unscaledDeltaTime : Time.deltaTime);
                }
        }
    }

    public abstract class Tween
    {
        internal bool bPlaying = true;  // tweens play as soon as they are made unless paused
        internal bool bKilled;
        internal bool bComplete;
        internal bool bCreationLocked;
        internal bool bAutoKill = true;
        internal bool bIndependent;
        internal float fDuration;
        internal float fDelay;
        internal float fDelayLeft;
        internal float fPosition;
        internal int iLoops = 1;
        internal int iLoopsDone;
        internal int iRestarts;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;

        public bool IsPlaying() { return bPlaying && !bKilled; }

        // changeDelayTo at 0 or above sets a tweener's delay, also once SetDelay no longer can.
        public void Restart(bool includeDelay = true, float changeDelayTo = -1f)
        {
            if (bKilled) return;
            if (changeDelayTo >= 0f && this is Tweener) fDelay = changeDelayTo;
            Rewind();
            fPosition = 0f;
            iLoopsDone = 0;
            iRestarts++;
            bComplete = false;
            fDelayLeft = includeDelay ? fDelay : 0f;
            bPlaying = true;
        }

        // Sets what the tween shows at this position within one loop.
        internal abstract void Render(float position);

        // Puts its targets back at their start values, without callbacks.
        internal abstract void Rewind();

        internal virtual void Kill()
        {
            bKilled = true;
            bPlaying = false;
            DOTween.Remove(this);
        }

        internal void Advance(float dt)
        {
            if (fDelayLeft > 0f)
            {
                fDelayLeft -= dt;
                if (fDelayLeft > 0f) return;
                dt = -fDelayLeft;
                fDelayLeft = 0f;
            }
            int restarts = iRestarts;
            while (true)
            {
                float prev = fPosition;
                fPosition = Mathf.Min(fDuration, fPosition + dt);
                dt -= fPosition - prev;
                Render(fPosition);
                // A callback may have paused, killed or restarted it.
                if (bKilled || !bPlaying || restarts != iRestarts || fPosition < fDuration) return;
                iLoopsDone++;
                if (iLoops >= 0 && iLoopsDone >= iLoops)
                {
                    bComplete = true;
                    bPlaying = false;
                    onComplete?.Invoke();
                    if (bAutoKill && !bPlaying) Kill();
                    return;
                }
                Rewind();
                fPosition = 0f;
                if (dt <= 0f || fDuration <= 0f) return;
            }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.OutCubic: t -= 1f; return t * t * t + 1f;
                default: return -t * (t - 2f);
            }
        }
    }

    public abstract class Tweener : Tween { }

    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float fAt;
            public Tween tween;
            public TweenCallback callback;
            public bool bDone;
        }

        readonly List<Item> listItems = new List<Item>();

        internal Sequence() { }

        public Sequence Append(Tween t)
        {
            // From here on the sequence drives the tween.
            DOTween.Remove(t);
            listItems.Add(new Item { fAt = fDuration, tween = t });
            fDuration += t.fDuration;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            listItems.Add(new Item { fAt = fDuration, callback = callback });
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            fDuration += interval;
            return this;
        }

        // Items are in time order; each fires or finishes once per loop as the position passes it.
        internal override void Render(float position)
        {
            int restarts = iRestarts;
            foreach (Item it in listItems)
            {
                if (position < it.fAt) break;
                if (it.bDone) continue;
                if (it.callback != null)
                {
                    it.bDone = true;
                    it.callback();
                }
                else
                {
                    it.tween.Render(Mathf.Min(position - it.fAt, it.tween.fDuration));
                    if (position >= it.fAt + it.tween.fDuration)
                    {
                        it.bDone = true;
                        it.tween.onComplete?.Invoke();
                    }
                }
                if (bKilled || restarts != iRestarts) return;
            }
        }

        internal override void Rewind()
        {
            for (int i = listItems.Count - 1; i >= 0; i--)
            {
                listItems[i].bDone = false;
                listItems[i].tween?.Rewind();
            }
        }

        internal override void Kill()
        {
            base.Kill();
            foreach (Item it in listItems)
                it.tween?.Kill();
        }
    }

    public static class TweenSettingsExtensions
    {
        // Stops it where it is; its OnComplete does not run.
        public static void Kill(this Tween t, bool complete = false) { t.Kill(); }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.bAutoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.bIndependent = isIndependentUpdate;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.iLoops = loops;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        // As in DOTween, it does nothing once the tween has started (had its first update).
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t.bCreationLocked) return t;
            t.fDelay = delay;
            t.fDelayLeft = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (!t.bKilled && !t.bComplete) t.bPlaying = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            t.bPlaying = false;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        // snapping is taken for the signature; the game passes false only.
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Add(new TweenerCore<Vector3, Vector3, VectorOptions>(() => target.position, v => target.position = v, endValue, duration, Vector3.LerpUnclamped));
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<Vector3, Vector3, VectorOptions>(() => target.localScale, v => target.localScale = v, endValue, duration, Vector3.LerpUnclamped));
        }

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<float, float, FloatOptions>(() => target.alpha, v => target.alpha = v, endValue, duration, LerpFloat));
        }

        // Only the alpha moves; the colour is read fresh each frame.
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<float, float, FloatOptions>(() => target.color.a, v =>
            {
                Color c = target.color;
                c.a = v;
                target.color = c;
            }, endValue, duration, LerpFloat));
        }

        // Shakes the local position through one random offset per vibration in the XY plane (a
        // float strength leaves z alone), each turning back roughly opposite the last, shrinking
        // to nothing with fadeOut; the last point is the start, so it ends exactly there.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut, ShakeRandomnessMode randomnessMode)
        {
            int count = Mathf.Max(2, Mathf.RoundToInt(duration * vibrato));
            var offsets = new Vector3[count + 1];
            float spread = randomnessMode == ShakeRandomnessMode.Harmonic ? randomness * 0.5f : randomness;
            float angle = UnityEngine.Random.Range(0f, 360f);
            for (int i = 1; i < count; i++)
            {
                float size = fadeOut ? strength * (1f - (float)i / count) : strength;
                offsets[i] = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad), 0f) * size;
                angle += 180f + UnityEngine.Random.Range(-spread, spread);
            }
            var shake = new TweenerCore<Vector3, Vector3, VectorOptions>(() => target.localPosition, v => target.localPosition = v, Vector3.zero, duration, (start, end, t) =>
            {
                float f = t * count;
                int i = Mathf.Min((int)f, count - 1);
                return start + Vector3.LerpUnclamped(offsets[i], offsets[i + 1], f - i);
            });
            shake.ease = Ease.Linear;
            return DOTween.Add(shake);
        }

        static float LerpFloat(float a, float b, float t) { return a + (b - a) * t; }
    }

    // DOTween Pro's component plays a tween set up in the scene; the scene is blank, so it keeps
    // only whether it was played or paused.
    public class DOTweenAnimation : MonoBehaviour
    {
        internal bool bPlaying;

        public void DOPlay() { bPlaying = true; }

        public void DOPause() { bPlaying = false; }
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        readonly Func<T1> getter;
        readonly Action<T1> setter;
        readonly T2 endValue;
        readonly Func<T1, T2, float, T1> lerp;
        T1 startValue;
        bool bStarted;

        internal TweenerCore(Func<T1> getter, Action<T1> setter, T2 endValue, float duration, Func<T1, T2, float, T1> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.lerp = lerp;
            fDuration = duration;
        }

        // The start value is read when the tween first moves and kept for restarts and loops.
        internal override void Render(float position)
        {
            if (!bStarted)
            {
                startValue = getter();
                bStarted = true;
            }
            setter(lerp(startValue, endValue, Evaluate(ease, fDuration > 0f ? position / fDuration : 1f)));
        }

        internal override void Rewind()
        {
            if (bStarted) Render(0f);
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }

    public struct VectorOptions { }
}
