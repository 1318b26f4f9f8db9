/*
 * Replaces its child object on each refresh. The previous instance is destroyed, and the prefab
 * resolved from the key is instantiated through the container so its injections run. The new
 * instance is then parented here at the local origin with unit scale.
 */
using UnityEngine;
using Zenject;

namespace Localization
{
    public class LocalizationPrefab : AbstractLocalizedObjects
    {
        [Inject] private readonly DiContainer _diContainer;

        [SerializeField] private string _key;

        private GameObject _currentGameObject;

        protected override void Refresh(string languageCode)
        {
            if (_currentGameObject != null)
            {
                Destroy(_currentGameObject);
            }
            _currentGameObject = _diContainer.InstantiatePrefab(_key.GetGameObject());
            // If nothing was instantiated, the field stays null, so the next refresh has nothing
            // to destroy.
            if (_currentGameObject == null)
            {
                return;
            }
            _currentGameObject.transform.SetParent(transform);
            _currentGameObject.transform.localPosition = Vector3.zero;
            _currentGameObject.transform.localScale = Vector3.one;
        }
    }
}
