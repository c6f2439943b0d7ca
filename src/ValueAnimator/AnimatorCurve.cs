using System;
using UnityEngine;

namespace ValueAnimator
{
    /// <summary>
    /// Maps an animation's linear progress (0..1) to the progress its value follows.
    /// </summary>
    public interface IAnimatorCurve
    {
        float process(float t);
    }

    public class AnimatorCurve : IAnimatorCurve
    {
        private readonly Func<float, float> function;

        private AnimatorCurve(Func<float, float> function)
        {
            this.function = function;
        }

        public float process(float t)
        {
            return function(t);
        }

        public static readonly AnimatorCurve Linear = new AnimatorCurve(t => t);

        /// <summary>
        /// Starts and ends at rest, with zero first, second and third derivatives at both ends.
        /// </summary>
        public static readonly AnimatorCurve SmoothestEaseInOut = new AnimatorCurve(t => t * t * t * t * (35f - 84f * t + 70f * t * t - 20f * t * t * t));
    }

    /// <summary>
    /// Progress follows an AnimationCurve set in the inspector.
    /// </summary>
    public class CustomAnimationCurve : IAnimatorCurve
    {
        private readonly AnimationCurve curve;

        public CustomAnimationCurve(AnimationCurve curve)
        {
            this.curve = curve;
        }

        public float process(float t)
        {
            return curve.Evaluate(t);
        }
    }
}
