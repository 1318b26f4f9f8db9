/*
 * Turns the touch hooks of AbstractToucheObject into button hooks: a press calls ButtonPressed, a
 * click plays the ui_click sound when _touchSound is set and then calls ButtonAction, and a
 * release does nothing.
 */
using UnityEngine;
using Zenject;

[RequireComponent(typeof(tk2dUIItem), typeof(BoxCollider))]
public abstract class AbstractButton : AbstractToucheObject
{
    [SerializeField] private bool _touchSound = true;

    /// <summary>
    /// With no SoundManager bound, _soundManager stays null and clicks play no sound.
    /// </summary>
    [InjectOptional]
    protected readonly SoundManager _soundManager;

    protected override void Pressed()
    {
        ButtonPressed();
    }

    protected override void Action()
    {
        if (_touchSound && _soundManager != null)
        {
            _soundManager.PlaySfx("ui_click", "", null, false, false);
        }

        ButtonAction();
    }

    protected override void Released()
    {
    }

    protected virtual void ButtonPressed()
    {
    }

    protected virtual void ButtonAction()
    {
    }

    /// <summary>
    /// Calls ButtonAction directly, with no click sound and no _availability check from the base
    /// class.
    /// </summary>
    public void SimulateClick()
    {
        ButtonAction();
    }
}
