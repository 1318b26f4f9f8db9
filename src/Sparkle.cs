/*
 * A pressable spark that wobbles and spins until it is caught or its lifetime ends. Init must
 * supply the controller before Start, which reads the lifetime range and schedules DeathYield.
 * Pressing cancels that and reports the catch after a short move to the centre.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class Sparkle : AbstractButton
{
    [SerializeField] ParticleSystem _mainParticle;

    private CatchSparksController _catchSparksController;
    private Sequence _sequence;

    public Vector2 Angle;

    public void Init(CatchSparksController sparksController)
    {
        _catchSparksController = sparksController;
    }

    protected override void ButtonAction()
    {
        "Pressed".LogEditor(Color.green);
        Collider.enabled = false;

        StopAllCoroutines();
        _mainParticle.transform.DOKill();
        // Cancelling the expiry keeps DeathYield from also decrementing the controller's count for
        // a spark being caught.
        CancelInvoke(nameof(DeathYield));

        _mainParticle.transform.DOLocalMove(Vector3.zero, 0.2f).OnComplete(() => { _catchSparksController.CatchSpark(this); });
    }
    private void OnMouseDown()
    {
        
    }

    private void Start()
    {
        Show();

        // The lifetime is drawn from the controller's LifeTimeRange, with x as the minimum and y
        // as the maximum.
        Invoke(nameof(DeathYield), Random.RandomRange(_catchSparksController.LifeTimeRange.x, _catchSparksController.LifeTimeRange.y));
    }

    private void DeathYield()
    {
        Collider.enabled = false;
        _catchSparksController.CurrentSparkleCount--;
        _mainParticle.Stop();
        _mainParticle.transform.DOScale(Vector3.zero, 0.5f).OnComplete(() => { Destroy(gameObject); });
    }

    private void Show()
    {
        _mainParticle.Play();
        // The rotation is speed based: 90 degrees at 5 per second takes 18 s.
        _mainParticle.transform.DOLocalRotate(Vector3.forward * 90, 5, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetSpeedBased();

        StartCoroutine(Idle());
    }

    private IEnumerator Idle()
    {
        var path = new Vector3(Random.insideUnitCircle.x, Random.insideUnitCircle.y, _mainParticle.transform.localPosition.z) * 0.1f;
        _mainParticle.transform.DOLocalMove(path, 0.1f);

        yield return new WaitForSeconds(0.1f);

        // The coroutine restarts itself every 0.1 s with a new random offset; StopAllCoroutines in
        // ButtonAction ends it.
        StartCoroutine(Idle());
    }
}
