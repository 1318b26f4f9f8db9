/*
 * Sets a sprite's alpha or full color either at once or through a linear DOTween tween. It returns
 * the tween so callers can control it, or null after an immediate change.
 */
using UnityEngine;
using DG.Tweening;
using System;

public static class SpriteRendererExtensions
{

    public static Tween SetAlpha(this SpriteRenderer sprite, float alpha, float time = 0f, Action completeCallback = null)
    {
        // A time of 0 or less applies the value immediately and returns null; completeCallback
        // only runs when a tween completes.
        if (time > 0)
        {
            // The setter rebuilds the color from the sprite's current RGB each step, so only alpha
            // animates even if RGB changes during the tween.
            return DOTween.To(()=> sprite.color.a, newAlpha => sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, newAlpha), alpha, time)
                          .SetEase(Ease.Linear).OnComplete(()=> 
                {
                    if (completeCallback != null)
                        completeCallback();
                });
        }
        else
        {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
        }
        return null;
    }

    public static Tween SetColor(this SpriteRenderer sprite, Color color, float time = 0f, Action completeCallback = null)
    {
        // Unlike SetAlpha, this tweens all four channels together toward the target color.
        if (time > 0)
        return DOTween.To(() => sprite.color, newColor => sprite.color = newColor, color, time) 
                      .SetEase(Ease.Linear).OnComplete(() => 
                {
                    if (completeCallback != null)
                        completeCallback();
                });
        else
            sprite.color = color;

        return null;
    }
}
