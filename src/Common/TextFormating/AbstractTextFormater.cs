using System.Collections;
using Localization;
using Zenject;
using UnityEngine;
using System;

namespace Common.TextFormating
{
    /// <summary>
    ///     Класс, выравнивающий тексты.
    /// </summary>
    public abstract class AbstractTextFormater : MonoBehaviour
    {
        public event Action OnRebuild = () => { };




        [Inject]
        readonly ILocalizationController _localizationController;

        bool _isRussian;
        bool _started;



        protected abstract void Rebuild();


        /// <summary>
        /// Only enabled objects follow language changes, so enabling the object again after Start
        /// rebuilds it for the text it holds now.
        /// </summary>
        protected virtual void OnEnable()
        {
            _localizationController.OnLocalizationChange += LocalizationChangeHandler;
            if (_started)
            {
                StartRebuild();
            }
        }

        protected virtual void OnDisable()
        {
            _localizationController.OnLocalizationChange -= LocalizationChangeHandler;
        }

        protected virtual void Start()
        {
            _started = true;
            StartRebuild();
        }


        protected void StartRebuild()
        {
            StartCoroutine(RebuildCoroutine());
        }

        /// <summary>
        /// Waits to the end of the frame so the text meshes report their rendered sizes for the
        /// current text. OnRebuild fires after the new layout is applied.
        /// </summary>
        IEnumerator RebuildCoroutine()
        {
            yield return new WaitForEndOfFrame();
            Rebuild();
            OnRebuild();
        }


        void LocalizationChangeHandler(string languageCode)
        {
            StartRebuild();
        }


        /// <summary>
        /// In a debug build, pressing Space switches the language between "ru" and "en".
        /// </summary>
        void Update()
        {
            if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.Space))
            {
                _isRussian = !_isRussian;
                _localizationController.LocalizationChange(_isRussian ? "ru" : "en");
            }
        }
    }
}
