/*
 * A soap-bubble obstacle that drifts forever along a Catmull-Rom path while its highlight sprite
 * loops along its own local path. Kill disables the collider and plays the pop: a sound, the path
 * tweens stopped, the parent scaled up, every sprite faded out over 0.3 s and particles played.
 * The object is destroyed one second later.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using SVGImporter;
using UnityEngine;
using Zenject;

public class SoapBubbleObstacle : SimpleObstacle
{
    [Inject] private readonly SoundManager _soundManager;

    [SerializeField]
    private ParticleSystem _killParticles;

    [SerializeField]
    private List<SVGRenderer> _sprites;

    [SerializeField]
    private Transform _parent;

    [SerializeField]
    private List<Transform> _lightPath;

    [SerializeField]
    private List<Transform> _bubbleIdlePath;

    [SerializeField]
    private AnimationCurve _idlePathCurves;

    private Transform _bubbleLight;

    private void Start()
    {
        // Takes the third sprite as the highlight, so _sprites needs at least three entries.
        _bubbleLight = _sprites[2].transform;
        // One pass takes 40 s; Restart jumps back to the first point on each loop.
        transform.DOPath
        (
            _bubbleIdlePath.Select(a => a.position).ToArray(), 40f, PathType.CatmullRom, PathMode.Full3D
        ).SetEase(_idlePathCurves).SetLoops(-1, LoopType.Restart);

        _bubbleLight.transform.DOLocalPath
        (
            _lightPath.Select(a => a.localPosition).ToArray(), 5f, PathType.CatmullRom, PathMode.Full3D, 10, Color.red
        ).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
    }

    protected override void Kill()
    {
        // Disabling the collider first stops the bubble from being hit again during the one-second
        // pop.
        Collider.enabled = false;
        StartCoroutine(ShowKillAnim());
    }

    private IEnumerator ShowKillAnim()
    {
        _soundManager.PlaySfx("s_simpleObstacle_soapBubble_kill");
        // DOKill(false) stops the idle tweens where they are instead of jumping them to their end.
        transform.DOKill(false);
        _bubbleLight.DOKill(false);
        _parent.DOScale(Vector3.one * 1.2f, 0.25f);

        foreach (var sprite in _sprites)
        {
            DOTween.To(() => sprite.color.a, newAlpha =>
            {
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, newAlpha);
            }, 0, 0.3f).SetEase(Ease.Linear);
        }

        _killParticles.Play();
        yield return new WaitForSeconds(1);
        Destroy(gameObject);
    }
}
