/*
 * Slides a trash box between a hidden local y of -2 and a shown y of 1.5 over 0.4 s. Showing it
 * also restores the fixing camera position twice: immediately and again 0.6 s later.
 */
using DG.Tweening;
using UnityEngine;

public class TrashBox : MonoBehaviour
{
    [SerializeField] private FixingPlateController _fixingController;

    private float _hidePos = -2f;
    private float _showPos = 1.5f;
    private float _showTime = 0.4f;

    public void Move(bool state)
    {
        if (state)
        {
            _fixingController.RestoreCameraPosition();
            Invoke(nameof(CamBlockYield), 0.6f);
        }
        transform.DOLocalMoveY(state ? _showPos : _hidePos, _showTime);
    }
    
    private void CamBlockYield()
    {
        _fixingController.RestoreCameraPosition();
    }

    private void Awake()
    {
        // Starts in the hidden position without a tween.
        transform.localPosition = new Vector3(transform.localPosition.x, _hidePos, transform.localPosition.z);
    }
}
