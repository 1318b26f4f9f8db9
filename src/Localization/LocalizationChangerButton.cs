/*
 * Button that switches to one serialized language code and shows whether that language is the
 * current one. While enabled, it listens for language changes. It also redraws at once with the
 * current code, so it is correct as soon as it appears. The active state tints the sprite with the
 * active colour, shows the active objects and hides the inactive ones; the inactive state does the
 * reverse.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;

namespace Localization
{
    public class LocalizationChangerButton : AbstractButton
    {
        [Inject] private readonly ILocalizationController _localizationController;

        /// <summary>
        /// Keeps values stored under the name localizationCode loading into this field.
        /// </summary>
        [FormerlySerializedAs("localizationCode")]
        [SerializeField] protected string _localizationCode;
        [SerializeField] protected UniversalSprite _stateSprite;
        [FormerlySerializedAs("activeColor")]
        [SerializeField] private Color32 _activeColor = new Color32(143, 202, 0, 255);
        [FormerlySerializedAs("inactiveColor")]
        [SerializeField] private Color32 _inactiveColor = new Color32(195, 201, 188, 255);
        [SerializeField] protected List<GameObject> _activeStateObjects;
        [SerializeField] protected List<GameObject> _inativeStateObjects;

        protected override void OnEnable()
        {
            base.OnEnable();
            _localizationController.OnLocalizationChange += OnLocalizationChanged;
            OnLocalizationChanged(_localizationController.CurrentLanguageCode);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            _localizationController.OnLocalizationChange -= OnLocalizationChanged;
        }

        protected virtual void OnLocalizationChanged(string languageCode)
        {
            // Plain string equality, so codes must match exactly, including case.
            var isActive = languageCode == _localizationCode;
            if (_stateSprite != null)
            {
                _stateSprite.Color = isActive ? _activeColor : _inactiveColor;
            }
            _activeStateObjects.ForEach(a => a.SetActive(isActive));
            _inativeStateObjects.ForEach(a => a.SetActive(!isActive));
        }

        protected override void ButtonAction()
        {
            // Pressing the button for the language already in use does nothing, and
            // LocalizationChange is not called.
            if (_localizationCode == _localizationController.CurrentLanguageCode)
            {
                return;
            }
            _localizationController.LocalizationChange(_localizationCode);
        }
    }
}
