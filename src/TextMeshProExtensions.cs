/*
 * DOTween helpers for TextMeshPro colour, gradient animation and visible character count. Each
 * tweens with OutSine easing when time is above zero, or applies the value at once. Unlike the
 * tk2d helpers, the immediate path calls completeCallback synchronously before returning null.
 * SetGradientColor instead always returns a sequence built from the gradient's color keys.
 */
using System;
using TMPro;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;

public static class TextMeshProExtensions
{
    public static Tween SetAlpha(this TextMeshPro textMesh, float alpha, float time = 0f, Action completeCallback = null)
    {
        if (time > 0f)
        {
            return DOTween.To(() => textMesh.color.a, (float newAlpha) => { textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, newAlpha); }, alpha, time).SetEase(Ease.OutSine).OnComplete(() =>
            {
                completeCallback?.Invoke();
            });
        }
        textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, alpha);
        completeCallback?.Invoke();

        return null;
    }

    public static Tween SetColor(this TextMeshPro textMesh, Color color, float time = 0f, Action completeCallback = null)
    {
        if (time > 0f)
        {
            return DOTween.To(() => textMesh.color, (Color newColor) => { textMesh.color = newColor; }, color, time).SetEase(Ease.OutSine).OnComplete(() =>
            {
                completeCallback?.Invoke();
            });
        }
        textMesh.color = color;
        completeCallback?.Invoke();

        return null;
    }

    /// <summary>
    /// Each color key becomes one tween, with a duration proportional to the gap since the previous
    /// key. A first key at time 0 is applied instantly. The last tween takes whatever time remains,
    /// so the total equals time. Example: keys 0, 0.5, 1 with time 2 give instant, 1 s, then 2 - 1
    /// = 1 s.
    /// </summary>
    public static Sequence SetGradientColor(this TextMeshPro target, Gradient gradient, float time, Action completeCallback = null)
    {
        Sequence sequence = DOTween.Sequence();
        GradientColorKey[] colorKeys = gradient.colorKeys;
        for (int i = 0; i < colorKeys.Length; i++)
        {
            GradientColorKey gradientColorKey = colorKeys[i];
            if (i == 0 && gradientColorKey.time <= 0f)
            {
                target.color = gradientColorKey.color;
                continue;
            }
            // Example for a first key that is not at 0: keys 0.25 and 1 with time 4 give 4 × 0.25
            // = 1 s for the first tween, then 4 - 1 = 3 s for the last.
            float duration = ((i == colorKeys.Length - 1) ? (time - sequence.Duration(false)) : (time * ((i == 0) ? gradientColorKey.time : (gradientColorKey.time - colorKeys[i - 1].time))));
            // SetTarget ties each step to the text object, so target-based DOTween calls can reach
            // them. Each step starts from whatever color the previous one left.
            sequence.Append(DOTween.To(() => target.color, delegate (Color colorValue) { target.color = colorValue; }, gradientColorKey.color, duration).SetTarget(target));
        }
        // Appended after all color tweens, so the callback fires only once the full duration has
        // played.
        sequence.AppendCallback(delegate
        {
            completeCallback?.Invoke();
        });
        return sequence;
    }

    /// <summary>
    /// Tweens the integer count of shown characters for a typewriter reveal. With OutSine,
    /// characters appear faster at the start than at the end.
    /// </summary>
    public static Tween SetMaxVisibleCharacters(this TextMeshPro textMesh, int count, float time = 0f, Action completeCallback = null)
    {
        if (time > 0f)
        {
            return DOTween.To(() => textMesh.maxVisibleCharacters, (int value) =>
            {
                textMesh.maxVisibleCharacters = value;
            }, count, time)
                .SetEase(Ease.OutSine).OnComplete(() =>
                {
                    completeCallback?.Invoke();
                });
        }
        textMesh.maxVisibleCharacters = count;
        completeCallback?.Invoke();

        return null;
    }
}
