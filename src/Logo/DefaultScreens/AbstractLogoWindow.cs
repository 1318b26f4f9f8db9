/*
 * Base for one step of the startup logo sequence. Subclasses decide whether they must appear and
 * how they show or hide, and End reports completion to whoever listens on OnEnd.
 */
namespace Logo.DefaultScreens {
    using Common.ContentService;
    using System;
    using UnityEngine;
    using Zenject;

    [Serializable]
    public abstract class AbstractLogoWindow : MonoBehaviour {
        #region Injects
        [Inject] protected readonly IContentService _contentService;
        #endregion Injects

        #region Fields
        public event Action OnEnd = () => { };
        #endregion Fields

        #region Properties
        public abstract bool NeedToShow { get; }
        public bool WasShowed { get; private set; }
        #endregion Properties

        #region Methods
        public abstract void Show();
        public abstract void Hide();

        /// <summary>
        /// WasShowed is set before OnEnd fires, so a listener that picks the next window skips this
        /// one.
        /// </summary>
        public void End() {
            Hide();
            WasShowed = true;
            OnEnd();
        }
        #endregion Methods
    }
}
