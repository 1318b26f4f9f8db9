/*
 * Button that forwards presses and releases to the helicopter and raises its own events. While
 * blocked, a press still raises OnClick but does not reach the helicopter. Lifting the block while
 * a finger is on screen re-sends the press 0.1 seconds later.
 */
using System;
using UnityEngine;

public class FlyInputController : AbstractButton
{
    public event Action OnClick;
    [SerializeField] private HeliFlying _playerHeli;
    private bool _isBlock;
    public event Action OnReleased;

    protected override void Pressed()
    {
        OnClick?.Invoke();
        
        if(!_isBlock)
            _playerHeli.Pressed();
    }

    protected override void Released()
    {
        _playerHeli.Released(); 
        OnReleased?.Invoke();
    }

    public void SetBlockState(bool state)
    {
        _isBlock = state;
        
        if(!state && Input.touchCount > 0)
            Invoke(nameof(HeliPressedYield), .1f);
    }
    
    private void HeliPressedYield()
    {
        // Only if the finger is still down and no block came in the meantime.
        if (!_isBlock && Input.touchCount > 0)
            _playerHeli.Pressed();
    }
}
