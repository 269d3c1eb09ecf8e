// Stand-in for DOTween (DG.Tweening), not DOTween itself: only the members this project calls.
// Tweens move their values over their duration with the engine stand-in's frames; a sequence plays
// its tweens one after another.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal float Duration, Delay, Elapsed;
        internal System.Action Begin;
        internal System.Action<float> Apply;
        bool begun;
        TweenCallback completed;

        public Tween SetDelay(float delay)
        {
            Delay = delay;
            return this;
        }

        public Tween OnComplete(TweenCallback action)
        {
            completed = action;
            return this;
        }

        /// <summary> True once it has finished. </summary>
        internal virtual bool Advance(float deltaTime)
        {
            Elapsed += deltaTime;
            float time = Elapsed - Delay;
            if (time < 0) return false;
            if (!begun)
            {
                begun = true;
                Begin?.Invoke();
            }
            // Progress here is linear; DOTween applies the tween's ease, by default OutQuad, so
            // values in the middle of a tween differ.
            Apply(Duration > 0 ? Mathf.Min(1, time / Duration) : 1);
            return time >= Duration && Complete();
        }

        internal bool Complete()
        {
            completed?.Invoke();
            return true;
        }
    }

    public class Sequence : Tween
    {
        readonly List<Tween> tweens = new List<Tween>();

        public Sequence Append(Tween tween)
        {
            DOTween.Running.Remove(tween);
            tweens.Add(tween);
            return this;
        }

        internal override bool Advance(float deltaTime)
        {
            while (tweens.Count > 0 && tweens[0].Advance(deltaTime))
            {
                tweens.RemoveAt(0);
                deltaTime = 0;
            }
            return tweens.Count == 0 && Complete();
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> Running = new List<Tween>();

        public static Sequence Sequence() => Add(new Sequence());

        internal static T Add<T>(T tween) where T : Tween
        {
            Running.Add(tween);
            return tween;
        }

        internal static void Update(float deltaTime)
        {
            foreach (var tween in Running.ToList())
                if (Running.Contains(tween) && tween.Advance(deltaTime)) Running.Remove(tween);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOFade(this Image target, float endValue, float duration)
        {
            float from = 0;
            return DOTween.Add(new Tween
            {
                Duration = duration,
                Begin = () => from = target.color.a,
                Apply = progress =>
                {
                    var color = target.color;
                    color.a = Mathf.Lerp(from, endValue, progress);
                    target.color = color;
                }
            });
        }

        public static Tween DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration)
        {
            float done = 0;
            return DOTween.Add(new Tween
            {
                Duration = duration,
                Apply = progress =>
                {
                    target.localPosition += byValue * (progress - done);
                    done = progress;
                }
            });
        }
    }
}
