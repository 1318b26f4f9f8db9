/*
 * Keeps at most one live tween: starting a new one kills the previous one, and completion clears
 * the reference.
 */
using DG.Tweening;

public class SingleTween
{
    private Tween _cachedTween = null;

    public void Start(Tween tween)
    {
        if (_cachedTween != null) { _cachedTween.Kill(); }

        _cachedTween = tween;

        // OnComplete replaces any existing callback, so the earlier callback is captured and
        // called first.
        var onComplete = _cachedTween.onComplete;
        _cachedTween.OnComplete(() => 
        {
            if (onComplete != null) { onComplete(); }

            _cachedTween = null;
        });
    }
}
