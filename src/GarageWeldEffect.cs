using System.Collections;
using DG.Tweening;
using TutorialsysNS;
using UnityEngine;
using Zenject;

public class GarageWeldEffect : MonoBehaviour
{
    [Inject] private readonly SoundManager _soundManager;
    [SerializeField] private ParticleSystem _weldEffect;

    public void MoveByPath(Vector3[] path)
    {
        // Killing the running path tween and sound timer first lets a new call restart cleanly;
        // otherwise the old tween's OnComplete would stop the particles mid-path and the old timer
        // the new sound.
        this.transform.DOKill();
        StopAllCoroutines();
        _weldEffect.Stop();
        this.transform.position = path[0];
        _weldEffect.Play();
        StartCoroutine(PlaySoundEffect());
        this.transform.DOPath(path, 1, PathType.Linear, PathMode.Full3D)
            .SetEase(Ease.Linear)
            .OnComplete(() => _weldEffect.Stop());
    }

    private IEnumerator PlaySoundEffect()
    {
        _soundManager.PlaySfx("s_heliAssemble_partSoldering", "", null, true, false);
        // The sound stops at 0.8 s with a 0.2 s fade, so it ends close to the 1 s path tween.
        yield return new WaitForSeconds(0.8f);
        _soundManager.StopSound(SoundKeyType.key, "s_heliAssemble_partSoldering", 0.2f);
    }
}
