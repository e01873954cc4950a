// Stand-in for DOTween (not served by NuGet), not DOTween itself: the tweens that the game's scripts start, interpolated
// over game time by the engine stand-in's frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class Tween
    {
        internal object target;
        internal float duration, delay, time;
        internal Action<float> apply;

        public Tween SetDelay(float mDelay)
        {
            delay = mDelay;
            return this;
        }
    }

    public static class DOTween
    {
        static List<Tween> tweens = new List<Tween>();

        internal static Tween Add(object mTarget, float mDuration, Action<float> mApply)
        {
            Tween mTween = new Tween { target = mTarget, duration = mDuration, apply = mApply };
            tweens.Add(mTween);
            return mTween;
        }

        internal static void Kill(object mTarget) { tweens.RemoveAll(t => t.target == mTarget); }

        /// <summary>Driven by the frame loop.</summary>
        internal static void Step(float mStep)
        {
            foreach (Tween mTween in tweens.ToList())
            {
                if (mTween.target is UnityEngine.Object mObj && !mObj)
                {
                    tweens.Remove(mTween);
                    continue;
                }
                mTween.time += mStep;
                // Progress here is linear in time after the delay, while DOTween eases with
                // OutQuad by default, so mid-tween positions, colours and fills differ from the
                // library's.
                float mDone = Math.Clamp((mTween.time - mTween.delay) / mTween.duration, 0, 1);
                if (mTween.time >= mTween.delay) mTween.apply(mDone);
                if (mDone >= 1) tweens.Remove(mTween);
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOLocalMove(this Transform mTarget, Vector3 mTo, float mDuration)
        {
            Vector3 mFrom = mTarget.localPosition;
            return DOTween.Add(mTarget, mDuration, t => mTarget.localPosition = mFrom + (mTo - mFrom) * t);
        }

        public static Tween DOColor(this Material mTarget, Color mTo, float mDuration)
        {
            Color mFrom = mTarget.color;
            return DOTween.Add(mTarget, mDuration, t => mTarget.color = Color.Lerp(mFrom, mTo, t));
        }

        public static Tween DOFade(this SpriteRenderer mTarget, float mTo, float mDuration)
        {
            float mFrom = mTarget.color.a;
            return DOTween.Add(mTarget, mDuration, t => mTarget.color.a = mFrom + (mTo - mFrom) * t);
        }

        public static Tween DOFillAmount(this Image mTarget, float mTo, float mDuration)
        {
            float mFrom = mTarget.fillAmount;
            return DOTween.Add(mTarget, mDuration, t => mTarget.fillAmount = mFrom + (mTo - mFrom) * t);
        }

        public static void DOKill(this Component mTarget) { DOTween.Kill(mTarget); }
    }
}
