// Stand-in for UnityEngine.Gradient, GradientColorKey and GradientAlphaKey (linear blend between keys).
using System;
using System.Linq;

namespace UnityEngine
{
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set { m_ColorKeys = value.OrderBy(k => k.time).ToArray(); }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set { m_AlphaKeys = value.OrderBy(k => k.time).ToArray(); }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        /// <summary>
        /// Colours always blend linearly between keys; Unity's Gradient also has a Fixed mode that
        /// holds each key's colour until the next key.
        /// </summary>
        public Color Evaluate(float time)
        {
            Color c = Blend(m_ColorKeys, k => k.time, k => k.color, time, Color.Lerp, Color.white);
            c.a = Blend(m_AlphaKeys, k => k.time, k => k.alpha, time, Mathf.Lerp, 1f);
            return c;
        }

        private static V Blend<K, V>(K[] keys, Func<K, float> timeOf, Func<K, V> valueOf, float t, Func<V, V, float, V> lerp, V none)
        {
            if (keys.Length == 0) return none;
            if (t <= timeOf(keys[0])) return valueOf(keys[0]);
            int last = keys.Length - 1;
            if (t >= timeOf(keys[last])) return valueOf(keys[last]);
            int i = 1;
            while (timeOf(keys[i]) <= t) i++;
            float t0 = timeOf(keys[i - 1]), t1 = timeOf(keys[i]);
            return lerp(valueOf(keys[i - 1]), valueOf(keys[i]), (t - t0) / (t1 - t0));
        }
    }
}
