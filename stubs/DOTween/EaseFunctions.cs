// Stand-in for DOTween's easing equations (the real DG.Tweening library cannot run here): the
// standard Penner formulas, mapping a linear progress 0..1 to an eased progress.
using System;

namespace DG.Tweening
{
    internal static class EaseFunctions
    {
        /// <summary>
        /// The Back overshoot is fixed here, while DOTween lets SetEase pass a different overshoot
        /// for each tween.
        /// </summary>
        private const float BackOvershoot = 1.70158f;
        /// <summary>
        /// The elastic period is fixed here at 0.3 of the tween's duration, while DOTween lets
        /// SetEase pass an amplitude and a period for each tween.
        /// </summary>
        private const float ElasticPeriod = 0.3f;
        private const float HalfPi = (float)(Math.PI / 2);
        private const float Pi = (float)Math.PI;
        private const float TwoPi = (float)(Math.PI * 2);

        public static float Evaluate(Ease ease, float p)
        {
            switch (ease)
            {
                case Ease.Linear: return p;
                case Ease.InSine: return 1f - (float)Math.Cos(p * HalfPi);
                case Ease.OutSine: return (float)Math.Sin(p * HalfPi);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Pi * p) - 1f);
                case Ease.InQuad: return p * p;
                case Ease.OutQuad: return -p * (p - 2f);
                case Ease.InOutQuad: return p < 0.5f ? 2f * p * p : -2f * p * p + 4f * p - 1f;
                case Ease.InCubic: return p * p * p;
                case Ease.OutCubic: { float q = p - 1f; return q * q * q + 1f; }
                case Ease.InOutCubic: return p < 0.5f ? 4f * p * p * p : 1f + 4f * (p - 1f) * (p - 1f) * (p - 1f);
                case Ease.InQuart: return p * p * p * p;
                case Ease.OutQuart: { float q = p - 1f; return 1f - q * q * q * q; }
                case Ease.InOutQuart: { if (p < 0.5f) return 8f * p * p * p * p; float q = p - 1f; return 1f - 8f * q * q * q * q; }
                case Ease.InQuint: return p * p * p * p * p;
                case Ease.OutQuint: { float q = p - 1f; return q * q * q * q * q + 1f; }
                case Ease.InOutQuint: { if (p < 0.5f) return 16f * p * p * p * p * p; float q = p - 1f; return 1f + 16f * q * q * q * q * q; }
                case Ease.InExpo: return p <= 0f ? 0f : (float)Math.Pow(2, 10 * (p - 1f));
                case Ease.OutExpo: return p >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * p);
                case Ease.InOutExpo:
                    if (p <= 0f) return 0f;
                    if (p >= 1f) return 1f;
                    return p < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * p - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * p + 10);
                case Ease.InCirc: return 1f - (float)Math.Sqrt(1f - p * p);
                case Ease.OutCirc: { float q = p - 1f; return (float)Math.Sqrt(1f - q * q); }
                case Ease.InOutCirc:
                    return p < 0.5f
                        ? 0.5f * (1f - (float)Math.Sqrt(1f - 4f * p * p))
                        : 0.5f * ((float)Math.Sqrt(1f - (2f * p - 2f) * (2f * p - 2f)) + 1f);
                case Ease.InElastic:
                {
                    if (p <= 0f || p >= 1f) return p <= 0f ? 0f : 1f;
                    float s = ElasticPeriod / 4f;
                    float q = p - 1f;
                    return -((float)Math.Pow(2, 10 * q) * (float)Math.Sin((q - s) * TwoPi / ElasticPeriod));
                }
                case Ease.OutElastic:
                {
                    if (p <= 0f || p >= 1f) return p <= 0f ? 0f : 1f;
                    float s = ElasticPeriod / 4f;
                    return (float)Math.Pow(2, -10 * p) * (float)Math.Sin((p - s) * TwoPi / ElasticPeriod) + 1f;
                }
                case Ease.InOutElastic:
                {
                    if (p <= 0f || p >= 1f) return p <= 0f ? 0f : 1f;
                    const float period = ElasticPeriod * 1.5f;
                    float s = period / 4f;
                    float q = 2f * p - 1f;
                    if (q < 0f) return -0.5f * (float)Math.Pow(2, 10 * q) * (float)Math.Sin((q - s) * TwoPi / period);
                    return 0.5f * (float)Math.Pow(2, -10 * q) * (float)Math.Sin((q - s) * TwoPi / period) + 1f;
                }
                case Ease.InBack: return p * p * ((BackOvershoot + 1f) * p - BackOvershoot);
                case Ease.OutBack: { float q = p - 1f; return q * q * ((BackOvershoot + 1f) * q + BackOvershoot) + 1f; }
                case Ease.InOutBack:
                {
                    float s = BackOvershoot * 1.525f;
                    float q = p * 2f;
                    if (q < 1f) return 0.5f * (q * q * ((s + 1f) * q - s));
                    q -= 2f;
                    return 0.5f * (q * q * ((s + 1f) * q + s) + 2f);
                }
                case Ease.InBounce: return 1f - OutBounce(1f - p);
                case Ease.OutBounce: return OutBounce(p);
                case Ease.InOutBounce: return p < 0.5f ? 0.5f * (1f - OutBounce(1f - 2f * p)) : 0.5f * OutBounce(2f * p - 1f) + 0.5f;
                default: return -p * (p - 2f); // Unset: DOTween's default ease, OutQuad
            }
        }

        private static float OutBounce(float p)
        {
            if (p < 1f / 2.75f) return 7.5625f * p * p;
            if (p < 2f / 2.75f) { p -= 1.5f / 2.75f; return 7.5625f * p * p + 0.75f; }
            if (p < 2.5f / 2.75f) { p -= 2.25f / 2.75f; return 7.5625f * p * p + 0.9375f; }
            p -= 2.625f / 2.75f;
            return 7.5625f * p * p + 0.984375f;
        }
    }
}
