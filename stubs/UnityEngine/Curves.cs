// Stand-in for the engine's AnimationCurve (cubic Hermite between keys) and Gradient, evaluated for real.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public WrapMode preWrapMode, postWrapMode;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
        public AnimationCurve() : this(new Keyframe[0]) { }

        public int length { get { return keys.Length; } }
        public Keyframe this[int index] { get { return keys[index]; } }

        public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
        /// <summary>
        /// In this stub a key whose time matches an existing key is still added, placed after it by
        /// the stable sort, and the index of the first key at that time is returned; Unity adds
        /// nothing then and returns -1.
        /// </summary>
        public int AddKey(Keyframe key)
        {
            keys = keys.Concat(new[] { key }).OrderBy(k => k.time).ToArray();
            return Array.FindIndex(keys, k => k.time == key.time);
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float t = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, t), new Keyframe(timeEnd, valueEnd, t, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));
        }

        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (keys.Length == 1) return keys[0].value;
            float start = keys[0].time, end = keys[keys.Length - 1].time, len = end - start;
            if (time > end && postWrapMode == WrapMode.Loop && len > 0f) time = start + Mathf.Repeat(time - start, len);
            else if (time > end && postWrapMode == WrapMode.PingPong && len > 0f) time = start + Mathf.PingPong(time - start, len);
            // In this stub, times before the first key always give that key's value because
            // preWrapMode is never read; Unity also loops or ping-pongs before the start when
            // preWrapMode asks for it.
            if (time <= start) return keys[0].value;
            if (time >= end) return keys[keys.Length - 1].value;
            int i = 0;
            while (keys[i + 1].time < time) i++;
            Keyframe a = keys[i], b = keys[i + 1];
            float dt = b.time - a.time, t = (time - a.time) / dt;
            float t2 = t * t, t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent
                + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
        }
    }

    public enum GradientMode { Blend, Fixed }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public GradientMode mode;

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }

        public Color Evaluate(float time)
        {
            var ck = colorKeys.OrderBy(k => k.time).ToArray();
            var ak = alphaKeys.OrderBy(k => k.time).ToArray();
            Color c = Sample(ck.Select(k => k.time).ToArray(), i => ck[i].color, time);
            c.a = Sample(ak.Select(k => k.time).ToArray(), i => new Color(ak[i].alpha, 0, 0, 0), time).r;
            return c;
        }

        Color Sample(float[] times, Func<int, Color> value, float t)
        {
            if (times.Length == 0) return Color.white;
            if (t <= times[0]) return value(0);
            for (int i = 0; i < times.Length - 1; i++)
                if (t <= times[i + 1])
                    return mode == GradientMode.Fixed ? value(i + 1) : Color.LerpUnclamped(value(i), value(i + 1), (t - times[i]) / (times[i + 1] - times[i]));
            return value(times.Length - 1);
        }
    }
}
