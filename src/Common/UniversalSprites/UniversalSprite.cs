using DG.Tweening;
using UnityEngine;

/// <summary>
/// One face for the sprite kinds the scenes use (a SpriteRenderer or a 2D Toolkit sprite), so
/// buttons and popups can tint, fade and swap a sprite without knowing which it is.
/// </summary>
public abstract class UniversalSprite : MonoBehaviour
{
    public abstract Color Color { get; set; }

    /// <summary>
    /// Tweens to the colour over time seconds; 0 sets it at once. The tween is returned so callers
    /// can chain OnStart/OnComplete or kill it.
    /// </summary>
    public abstract Tween SetColor(Color color, float time = 0);

    /// <summary>
    /// Tweens only the alpha, as SetColor does.
    /// </summary>
    public abstract Tween SetAlpha(float alpha, float time = 0);

    /// <summary>
    /// Shows the sprite with this name; an unknown name leaves the sprite as it is.
    /// </summary>
    public abstract void SetSprite(string spriteName);
}
