/*
 * Swaps which object is shown to match the active language. A base component subscribes to the
 * localization controller while it is enabled and calls Refresh with the current language code.
 * The concrete subclass hides the object it showed last, looks up the object mapped to the new
 * code, and activates it, falling back to a default object when no entry matches.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Localization
{
    public abstract class AbstractLocalizedObjects : MonoBehaviour
    {
        [Inject]
        protected readonly ILocalizationController _localizationController;

        private void OnEnable()
        {
            _localizationController.OnLocalizationChange += Refresh;
            // Refreshing on enable picks up any language change made while the component was
            // disabled and not listening.
            Refresh(_localizationController.CurrentLanguageCode);
        }

        private void OnDisable()
        {
            _localizationController.OnLocalizationChange -= Refresh;
        }

        protected abstract void Refresh(string languageCode);
    }

    public class LocalizationGameObject : AbstractLocalizedObjects
    {
        [SerializeField]
        private GameObject _defaultObject;

        [SerializeField]
        private List<GameObjectLocalizationData> _objectsData = new List<GameObjectLocalizationData>();

        private GameObject _currentGameObject;

        [System.Serializable]
        private class GameObjectLocalizationData
        {
            [SerializeField]
            private string _languageCode;

            [SerializeField]
            private GameObject _gameObject;

            public string LanguageCode { get { return _languageCode; } }

            public GameObject GameObject { get { return _gameObject; } }
        }

        void Awake()
        {
            // Awake runs before the first OnEnable, so the first Refresh hides the default object
            // before choosing which object to show.
            _currentGameObject = _defaultObject;
        }

        protected override void Refresh(string languageCode)
        {
            if(_currentGameObject != null)
            {
                _currentGameObject.SetActive(false);
            }

            // If two entries share a code, the first one wins; a code with no entry shows
            // _defaultObject.
            var data = _objectsData.FirstOrDefault(a => a.LanguageCode == languageCode);
            _currentGameObject = data == null ? _defaultObject : data.GameObject;
            // A null default object, or an entry with no object assigned, would fail here.
            _currentGameObject.SetActive(true);
        }
    }
}
