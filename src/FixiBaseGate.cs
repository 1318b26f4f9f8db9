/*
 * A two-door gate: Open slides the doors to local x -2.5 and 2.5 over 1.5 seconds, and Close
 * slides both back to 0.
 */
using DG.Tweening;
using UnityEngine;

public class FixiBaseGate : MonoBehaviour
{
    [SerializeField]
    private Transform _leftDoor;
    [SerializeField]
    private Transform _rightDoor;

    public void Open()
    {
        _leftDoor.DOLocalMoveX(-2.5f, 1.5f);
        _rightDoor.DOLocalMoveX(2.5f, 1.5f).SetEase(Ease.Linear);
    }

    public void Close()
    {
        _leftDoor.DOLocalMoveX(0, 1.5f).SetEase(Ease.Linear);
        _rightDoor.DOLocalMoveX(0, 1.5f);
    }
}
