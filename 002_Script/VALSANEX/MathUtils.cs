/*
 * Easing between two values: ease(from, to, t, type) is from + (to - from) * f(t), where f is the
 * type's easing curve over t in 0..1 (f(0) = 0, f(1) = 1); t outside 0..1 is clamped.
 */
using System;

namespace VALSANEX
{
    public static class MathUtils
    {
        public enum EaseType
        {
            LINER = 0,
            Linear = LINER,
            EASE_ON_IN_OUT = 1,
            easeInQuad = 2,
            easeOutQuad = 3,
            easeInOutQuad = 4,
            easeInOutExpo = 5,
        }

        public static float ease(float from, float to, float t, EaseType type)
        {
            return from + (to - from) * Curve(Math.Clamp(t, 0f, 1f), type);
        }

        private static float Curve(float t, EaseType type)
        {
            switch (type)
            {
                case EaseType.EASE_ON_IN_OUT:
                    return (1f - MathF.Cos(MathF.PI * t)) * 0.5f;
                case EaseType.easeInQuad:
                    return t * t;
                case EaseType.easeOutQuad:
                    return t * (2f - t);
                case EaseType.easeInOutQuad:
                    return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case EaseType.easeInOutExpo:
                    if (t <= 0f || t >= 1f)
                    {
                        return t;
                    }
                    return t < 0.5f ? MathF.Pow(2f, 20f * t - 10f) * 0.5f : 1f - MathF.Pow(2f, 10f - 20f * t) * 0.5f;
                default:
                    return t;
            }
        }
    }
}
