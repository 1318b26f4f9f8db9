/*
 * DOTween helpers that set the alpha or full color of tk2d sprites and text meshes. When time is
 * above zero, they tween with OutSine easing and return the tween, calling completeCallback when
 * it finishes. Otherwise they apply the value immediately and return null. On that immediate path
 * completeCallback is not invoked, so callers must not wait on it there.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;

public static class TK2DExtensions
{
    public static Tween SetAlpha(this tk2dBaseSprite sprite, float alpha, float time = 0f, Action completeCallback = null)
    {
        if (time > 0f)
        {
            // The tween drives only the alpha value. Each step rebuilds the color from the
            // sprite's current r, g and b, so color changes made during the fade are kept.
            // Example: fading from 1 to 0 over 0.5 s leaves rgb untouched.
            return DOTween.To(() => sprite.color.a, (float newAlpha) => { sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, newAlpha); }, alpha, time).SetEase(Ease.OutSine).OnComplete(() =>
            {
                completeCallback?.Invoke();
            });
        }
        sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);

        // Null is returned on the immediate path, so callers must null-check before chaining.
        return null;
    }

    public static Tween SetAlpha(this tk2dTextMesh textMesh, float alpha, float time = 0f, Action completeCallback = null)
    {
        if (time > 0f)
        {
            return DOTween.To(() => textMesh.color.a, (float newAlpha) => { textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, newAlpha); }, alpha, time).SetEase(Ease.OutSine).OnComplete(() =>
            {
                completeCallback?.Invoke();
            });
        }
        textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, alpha);

        return null;
    }

    public static Tween SetColor(this tk2dBaseSprite sprite, Color color, float time = 0f, Action completeCallback = null)
    {
        if (time > 0f)
        {
            // Interpolates all four channels together, alpha included, from the color at tween
            // start to the target.
            return DOTween.To(() => sprite.color, (Color newColor) => { sprite.color = newColor; }, color, time).SetEase(Ease.OutSine).OnComplete(() =>
            {
                completeCallback?.Invoke();
            });
        }
        sprite.color = color;

        return null;
    }

    public static Tween SetColor(this tk2dTextMesh textMesh, Color color, float time = 0f, Action completeCallback = null)
    {
        if (time > 0f)
        {
            return DOTween.To(() => textMesh.color, (Color newColor) => { textMesh.color = newColor; }, color, time).SetEase(Ease.OutSine).OnComplete(() =>
            {
                completeCallback?.Invoke();
            });
        }
        textMesh.color = color;

        return null;
    }
}
