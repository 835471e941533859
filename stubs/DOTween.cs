// Stand-in for DOTween / DOTween Pro (tweening plug-in): only the members the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // OutQuad is never written by the game: it is the ease of every tween that calls no SetEase.
    public enum Ease { Linear, InBack, OutBack, InCirc, InCubic, InExpo, OutExpo, InOutSine, OutQuart, OutQuad }

    public enum LoopType { Restart, Yoyo }

    // A tween: begin() reads the start value at its first Step, apply(p) sets the value for
    // p = eased progress, 0 = start, 1 = end (exactly, whatever the ease).
    public class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1, loopsDone;
        internal LoopType loopType = LoopType.Restart;
        internal bool eased = true, unscaled, playing = true, started, killed;
        internal TweenCallback onComplete, onStepComplete;
        internal Action begin;
        internal Action<float> apply;

        public void Kill() { killed = true; }

        void Begin() { started = true; begin?.Invoke(); }
        // raw = time in the current loop, 0..1; a Yoyo loop with an odd index runs backwards.
        void Apply(float raw)
        {
            if (loopType == LoopType.Yoyo && loopsDone % 2 == 1) raw = 1f - raw;
            apply(eased ? DOTween.Evaluate(ease, raw) : raw);
        }

        internal void Advance(float dt)
        {
            if (!started) Begin();
            elapsed += dt;
            while (true)
            {
                if (duration > 0f && elapsed < duration) { Apply(elapsed / duration); return; }
                Apply(1f);
                loopsDone++;
                onStepComplete?.Invoke();
                if (killed) return;
                if (loops >= 0 && loopsDone >= loops) { killed = true; onComplete?.Invoke(); return; }
                if (duration <= 0f) { elapsed = 0f; return; }   // one zero-length loop per Step
                elapsed -= duration;
            }
        }

        // Kill(complete: true): jump to the value the last loop ends on, then OnComplete.
        internal void Complete()
        {
            if (!started) Begin();
            killed = true;
            bool back = loopType == LoopType.Yoyo && loops > 0 && loops % 2 == 0;
            apply(back ? 0f : 1f);
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween { }

    /// <summary>
    /// Unlike DOTween's Sequence, which plays a timeline of child tweens added to it, this one
    /// holds no children and runs as a single tween through its own apply, as Jump builds it.
    /// </summary>
    public class Sequence : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        internal static T Add<T>(T t, object target, float duration, Action begin, Action<float> apply) where T : Tween
        {
            t.target = target; t.duration = duration; t.begin = begin; t.apply = apply;
            tweens.Add(t);
            return t;
        }

        // Called by the engine once per frame, after Update and coroutines.
        internal static void Step(float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed) continue;
                if (t.target is UnityEngine.Object o && o == null) { t.killed = true; continue; }
                if (!t.playing) continue;
                try { t.Advance(t.unscaled ? unscaledDeltaTime : deltaTime); }
                catch (Exception e) { t.killed = true; Engine.Error("DOTween: tween on " + t.target + ": " + e); }
            }
            tweens.RemoveAll(t => t.killed);
        }

        internal static void Clear()
        {
            tweens.ForEach(t => t.killed = true);
            tweens.Clear();
        }

        static List<Tween> Of(object target) => tweens.FindAll(t => !t.killed && ReferenceEquals(t.target, target));

        public static int Kill(object targetOrId, bool complete = false)
        {
            List<Tween> found = Of(targetOrId);
            foreach (Tween t in found)   // (a callback of an earlier one may have killed it already)
                if (!t.killed) { if (complete) t.Complete(); else t.killed = true; }
            return found.Count;
        }

        internal static int SetPlaying(object target, bool playing)
        {
            List<Tween> found = Of(target);
            found.ForEach(t => t.playing = playing);
            return found.Count;
        }

        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            const float s = 1.70158f;
            float u = t - 1f;
            switch (ease)
            {
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack: return u * u * ((s + 1f) * u + s) + 1f;
                case Ease.InCirc: return 1f - MathF.Sqrt(1f - t * t);
                case Ease.InCubic: return t * t * t;
                case Ease.InExpo: return MathF.Pow(2f, 10f * u);
                case Ease.OutExpo: return 1f - MathF.Pow(2f, -10f * t);
                case Ease.InOutSine: return 0.5f * (1f - MathF.Cos(MathF.PI * t));
                case Ease.OutQuart: return 1f - u * u * u * u;
                case Ease.OutQuad: return 1f - u * u;
                default: return t;
            }
        }

        // Lerps that give b exactly at p == 1 (and a at p == 0); p may leave 0..1 (back eases).
        internal static float L(float a, float b, float p) => p == 1f ? b : a + (b - a) * p;
        internal static Vector3 L(Vector3 a, Vector3 b, float p) => new Vector3(L(a.x, b.x, p), L(a.y, b.y, p), L(a.z, b.z, p));
        internal static Color L(Color a, Color b, float p) => new Color(L(a.r, b.r, p), L(a.g, b.g, p), L(a.b, b.b, p), L(a.a, b.a, p));
        internal static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;

        // Offsets at equal time steps, from 0 to 0: the value is start + the offset at p.
        internal static Vector3 Along(Vector3[] pts, float p)
        {
            int n = pts.Length - 1;
            float pos = Math.Clamp(p, 0f, 1f) * n;
            int i = Math.Min((int)pos, n - 1);
            return L(pts[i], pts[i + 1], p >= 1f ? 1f : pos - i);
        }

        internal static Vector3[] ShakeOffsets(float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            var pts = new Vector3[n + 1];
            float angle = UnityEngine.Random.Range(0f, 360f);
            for (int i = 1; i < n; i++)
            {
                float k = fadeOut ? 1f - (float)(i - 1) / n : 1f;
                float rad = angle * MathF.PI / 180f;
                pts[i] = new Vector3(MathF.Cos(rad) * strength.x * k, MathF.Sin(rad) * strength.y * k,
                    UnityEngine.Random.Range(-1f, 1f) * strength.z * k);
                angle += 180f + UnityEngine.Random.Range(-randomness, randomness);
            }
            return pts;
        }

        internal static Vector3[] PunchOffsets(Vector3 punch, int vibrato, float elasticity)
        {
            int n = Math.Max(1, vibrato) + 1;
            var pts = new Vector3[n + 1];
            for (int i = 0; i < n; i++)
                pts[i + 1] = i == n - 1 ? new Vector3(0f, 0f, 0f) : punch * ((i % 2 == 0 ? 1f : -elasticity) * (1f - (float)i / n));
            return pts;
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener Make(object target, float duration, Action begin, Action<float> apply)
            => DOTween.Add(new Tweener(), target, duration, begin, apply);

        // A Vector3 tween; axis 0/1/2 changes only x/y/z and leaves the others as they are.
        static Tweener Vec(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, int axis = -1, bool snapping = false)
        {
            Vector3 from = default;
            return Make(target, duration, () => from = get(), p =>
            {
                Vector3 v = DOTween.Snap(DOTween.L(from, end, p), snapping);
                if (axis < 0) { set(v); return; }
                Vector3 now = get();
                if (axis == 0) now.x = v.x; else if (axis == 1) now.y = v.y; else now.z = v.z;
                set(now);
            });
        }

        static Tweener Num(object target, Func<float> get, Action<float> set, float end, float duration)
        {
            float from = 0f;
            return Make(target, duration, () => from = get(), p => set(DOTween.L(from, end, p)));
        }

        // ---- Transform: position, scale (the target is the Transform)
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
            => Vec(t, () => t.position, v => t.position = v, endValue, duration, -1, snapping);
        public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false)
            => Vec(t, () => t.position, v => t.position = v, new Vector3(endValue, 0f, 0f), duration, 0, snapping);
        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false)
            => Vec(t, () => t.position, v => t.position = v, new Vector3(0f, endValue, 0f), duration, 1, snapping);
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration)
            => Vec(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
            => Vec(t, () => t.localPosition, v => t.localPosition = v, new Vector3(endValue, 0f, 0f), duration, 0);
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
            => Vec(t, () => t.localPosition, v => t.localPosition = v, new Vector3(0f, endValue, 0f), duration, 1);
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
            => Vec(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        public static Tweener DOScale(this Transform t, float endValue, float duration)
            => Vec(t, () => t.localScale, v => t.localScale = v, new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DOScaleX(this Transform t, float endValue, float duration)
            => Vec(t, () => t.localScale, v => t.localScale = v, new Vector3(endValue, 0f, 0f), duration, 0);

        // numJumps arcs of height jumpPower over the straight line to endValue (linear unless SetEase).
        static Sequence Jump(Transform t, bool local, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping)
        {
            Vector3 from = default;
            var s = DOTween.Add(new Sequence(), t, duration, () => from = local ? t.localPosition : t.position, p =>
            {
                Vector3 v = DOTween.L(from, endValue, p);
                float f = p * Math.Max(1, numJumps);
                f -= MathF.Floor(f);
                v.y += jumpPower * 4f * f * (1f - f);
                v = DOTween.Snap(v, snapping);
                if (local) t.localPosition = v; else t.position = v;
            });
            s.ease = Ease.Linear;
            return s;
        }

        public static Sequence DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
            => Jump(t, false, endValue, jumpPower, numJumps, duration, snapping);
        public static Sequence DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
            => Jump(t, true, endValue, jumpPower, numJumps, duration, snapping);

        // Each Euler angle turns the short way (z is the one that matters).
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration)
        {
            Vector3 from = default, delta = default;
            return Make(t, duration, () =>
            {
                from = t.localEulerAngles;
                delta = new Vector3(Turn(endValue.x - from.x), Turn(endValue.y - from.y), Turn(endValue.z - from.z));
            }, p => t.localEulerAngles = p == 1f ? endValue : from + delta * p);
        }

        static float Turn(float d) { d %= 360f; return d > 180f ? d - 360f : d <= -180f ? d + 360f : d; }

        // ---- Punch and shake: their own curve (no ease), ending exactly where they began
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 from = default;
            Vector3[] pts = DOTween.PunchOffsets(punch, vibrato, elasticity);
            Tweener tw = Make(t, duration, () => from = t.localScale, p => t.localScale = p >= 1f ? from : from + DOTween.Along(pts, p));
            tw.eased = false;
            return tw;
        }

        static Tweener Shake(object target, Transform t, float duration, Vector3 strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            Vector3 from = default;
            Vector3[] pts = null;
            Tweener tw = Make(target, duration, () =>
            {
                from = t.localPosition;
                pts = DOTween.ShakeOffsets(duration, strength, vibrato, randomness, fadeOut);
            }, p => t.localPosition = p >= 1f ? from : DOTween.Snap(from + DOTween.Along(pts, p), snapping));
            tw.eased = false;
            return tw;
        }

        public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
            => Shake(t, t, duration, strength, vibrato, randomness, snapping, fadeOut);
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
            => Shake(t, t, duration, new Vector3(strength, strength, 0f), vibrato, randomness, snapping, fadeOut);

        // ---- Camera, SpriteRenderer, Image, Text: the target is the component
        public static Tweener DOShakePosition(this Camera c, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
            => Shake(c, c.transform, duration, strength, vibrato, randomness, false, fadeOut);
        public static Tweener DOOrthoSize(this Camera c, float endValue, float duration)
            => Num(c, () => c.orthographicSize, v => c.orthographicSize = v, endValue, duration);

        static Tweener Fade(object target, float endValue, float duration, Func<Color> get, Action<Color> set)
            => Num(target, () => get().a, a => { Color c = get(); c.a = a; set(c); }, endValue, duration);

        static Tweener Tint(object target, Color endValue, float duration, Func<Color> get, Action<Color> set)
        {
            Color from = default;
            return Make(target, duration, () => from = get(), p => set(DOTween.L(from, endValue, p)));
        }

        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration) => Fade(r, endValue, duration, () => r.color, c => r.color = c);
        public static Tweener DOFade(this Image i, float endValue, float duration) => Fade(i, endValue, duration, () => i.color, c => i.color = c);
        public static Tweener DOFade(this Text t, float endValue, float duration) => Fade(t, endValue, duration, () => t.color, c => t.color = c);
        public static Tweener DOColor(this SpriteRenderer r, Color endValue, float duration) => Tint(r, endValue, duration, () => r.color, c => r.color = c);
        public static Tweener DOColor(this Image i, Color endValue, float duration) => Tint(i, endValue, duration, () => i.color, c => i.color = c);
        public static Tweener DOFillAmount(this Image i, float endValue, float duration)
            => Num(i, () => i.fillAmount, v => i.fillAmount = v, endValue, duration);

        // ---- By target
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
        public static int DOPause(this Component target) => DOTween.SetPlaying(target, false);
        public static int DOPlay(this Component target) => DOTween.SetPlaying(target, true);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.eased = true; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
    }

    // DOTween Pro's path component. The scene builder sets the fields; the tween's target is this
    // transform, so transform.DOPause()/DOPlay()/DOKill() reach it too.
    public class DOTweenPath : MonoBehaviour
    {
        public Vector3[] wps = new Vector3[0];   // waypoints, visited in order after the start point
        public float duration = 1f;               // seconds for the whole path (one loop)
        public Ease easeType = Ease.Linear;
        public int loops = 1;                     // -1 = for ever
        public LoopType loopType = LoopType.Restart;
        public bool autoPlay = true;              // start in Start()
        public bool isLocal;                      // move localPosition instead of position
        public bool relative;                     // wps are offsets from the start point

        Tweener tween;
        Vector3 start;

        void Start() { if (autoPlay) DORestart(); }

        void Build()
        {
            start = isLocal ? transform.localPosition : transform.position;
            var pts = new List<Vector3> { start };
            foreach (Vector3 w in wps) pts.Add(relative ? start + w : w);
            var len = new float[pts.Count];   // distance along the path (or the index, if it has no length)
            for (int i = 1; i < pts.Count; i++) len[i] = len[i - 1] + (pts[i] - pts[i - 1]).magnitude;
            if (len[len.Length - 1] <= 0f) for (int i = 0; i < len.Length; i++) len[i] = i;
            tween = DOTween.Add(new Tweener(), transform, duration, null, p =>
            {
                if (pts.Count == 1 || p >= 1f) { Put(pts[pts.Count - 1]); return; }
                float d = Math.Max(p, 0f) * len[len.Length - 1];
                int i = 1;
                while (i < pts.Count - 1 && len[i] < d) i++;
                float seg = len[i] - len[i - 1];
                Put(DOTween.L(pts[i - 1], pts[i], seg > 0f ? (d - len[i - 1]) / seg : 1f));
            });
            tween.ease = easeType;
            tween.SetLoops(loops, loopType);
        }

        void Put(Vector3 v) { if (isLocal) transform.localPosition = v; else transform.position = v; }

        // Back to the start point and play from the beginning.
        public void DORestart()
        {
            if (tween == null || tween.killed) { Build(); return; }
            Put(start);
            tween.elapsed = 0f; tween.loopsDone = 0; tween.playing = true;
        }

        public void DOPause() { if (tween != null) tween.playing = false; }

        public void DOPlay() { if (tween == null || tween.killed) Build(); tween.playing = true; }
    }
}
