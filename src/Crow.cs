/*
 * A crow on clouds that a bullet or a "flow" collider removes. Its clouds bob gently from Start.
 * On a kill the collider goes off, OnTap reports the crow to listeners and the clouds lift away
 * one after another.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Zenject;

public class Crow : MonoBehaviour
{
    [Inject]
    private readonly SoundManager _soundManager;
    
    public event Action<Crow> OnTap;

    [SerializeField] 
    private List<Transform> _clouds = new List<Transform>();

    private BoxCollider _collider;
    
    private bool _isIdle = true;

    private void Awake()
    {
        // Fetched in Awake so SetColliderState works even when another object calls it from its
        // own Start.
        _collider = GetComponent<BoxCollider>();
    }

    private void Start()
    {
        // Each cloud bobs up to 0.15 units up or down, with a random 0.8 to 1.5 second half-cycle,
        // looping forever.
        _clouds.ForEach(a =>  a.DOLocalMoveY(a.localPosition.y + UnityEngine.Random.Range(-0.15f,0.15f), UnityEngine.Random.Range(0.8f, 1.5f)).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo));
    }

    private void Kill()
    {
        // Turned off before notifying, so the crow can't be killed and counted twice.
        _collider.enabled = false;
        OnTap?.Invoke(this);
        _isIdle = false;
        KillAnimation();
    }


    protected virtual void KillAnimation()
    {
        _soundManager.PlaySfx("s_heliAssemble_bgWhoosh");
        // Stops the endless bobbing before the lift-off tween, so the two don't compete.
        _clouds.ForEach(a => a.DOKill());
        // Each cloud waits 0.05 seconds times its index, so the third cloud starts after 0.1
        // seconds.
        _clouds.ForEach(a => a.DOLocalMoveY(a.localPosition.y + 20, 3f).SetEase(Ease.InBack).SetDelay(0.05f*_clouds.IndexOf(a)));
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("bullet"))
        {
            Destroy(other.gameObject);
            Kill();
        }
        else if (other.CompareTag("flow"))
        {
            Kill();
        }
    }

    public void SetColliderState(bool state)
    {
        _collider.enabled = state;
    }
}
