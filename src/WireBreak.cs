/*
 * One breakable segment of a wire, repaired by hitting it with bullets. Init sets its life points,
 * marks it breaking and shows the break visuals. Each bullet that enters its trigger costs one
 * point, shrinks the mask to the remaining fraction and is destroyed. At zero, the segment hides
 * the break, shows the fixed sprite and raises OnFixed with itself.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class WireBreak : MonoBehaviour
{
    [SerializeField] private GameObject _breakObject;
    [SerializeField] private SpriteRenderer _fixedSprite;
    [SerializeField] private Transform _mask;
    [SerializeField] private ParticleSystem _sparks;
    [NonSerialized] public bool IsBreaking;
    public Collider Collider => _collider;
    private BoxCollider _collider;
    private Color _color;

    private int _currentLifePoints;
    private int _maxLifePoints;

    public event Action<WireBreak> OnFixed;

    private void Awake()
    {
        _collider = GetComponent<BoxCollider>();
        // Init does not turn the collider on; it is exposed through Collider.
        _collider.enabled = false;

        _fixedSprite.gameObject.SetActive(false);
        _breakObject.SetActive(false);
    }

    public void Init(int lifePoints)
    {
        _currentLifePoints = lifePoints;
        _maxLifePoints = lifePoints;
        IsBreaking = true;
        _breakObject.gameObject.SetActive(true);
        _sparks.Play();
    }

    public void SetColor(Color color)
    {
        _fixedSprite.color = color;
        _fixedSprite.gameObject.SetActive(true);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("bullet"))
        {
            _currentLifePoints--;
            // The collider stays off during the 0.05 s shrink so one bullet cannot count twice,
            // and it returns only while points remain. The float cast keeps the fraction from
            // becoming 0: with 3 points, one hit scales the mask to 2/3.
            _collider.enabled = false;
            _mask.DOScaleY((float)_currentLifePoints / _maxLifePoints, 0.05f)
                 .OnComplete(() =>
                 {
                     if (_currentLifePoints > 0)
                     {
                         _collider.enabled = true; 
                     }
                 })
                 ;
            Destroy(other.gameObject);
            if (_currentLifePoints <= 0)
            {
                _sparks.Stop();
                IsBreaking = false;
                _mask.gameObject.SetActive(false);
                _collider.enabled = false;
                _fixedSprite.gameObject.SetActive(true);
                _breakObject.SetActive(false);
                
                OnFixed?.Invoke(this);
            }
        }
    }
}
