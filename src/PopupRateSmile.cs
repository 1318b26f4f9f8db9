/*
 * A button that passes its inspector-set score to the rate popup's Rate method.
 */
using UnityEngine;
using Zenject;

public class PopupRateSmile : AbstractButton
{
    [SerializeField] private PopupRate _popupRate;
    [SerializeField] private int _power;
    protected override void ButtonAction()
    {
        _popupRate.Rate(_power);
    }
}
