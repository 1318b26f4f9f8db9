/*
 * Runs the logo windows one after another. Each step shows the first window in list order whose
 * NeedToShow is true and whose WasShowed is false, waits for its OnEnd, and repeats until none is
 * left, then raises OnEnd. NeedToShow is read again at every step, and an empty list ends the
 * cycle at once.
 */
namespace Logo.DefaultScreens {
    using System;
    using System.Linq;
    using UnityEngine;
    using Zenject;

    public class LogoController : MonoBehaviour {
        #region Injects
        [Inject] private readonly IDebugService _debug;
        #endregion Injects

        #region Fields
        [SerializeField] private System.Collections.Generic.List<AbstractLogoWindow> _logoWindows;

        private AbstractLogoWindow _currentWindow;

        public event Action OnEnd = () => { };
        #endregion Fields

        #region Methods
        public void StartLogoCycle() {
            ShowNextWindow();
        }

        private void ShowNextWindow() {
            var nextWindow = _logoWindows.FirstOrDefault(
                a => (a.NeedToShow) && (!a.WasShowed));

            if (nextWindow == null) {
                CompleteLogo();
            } else {
                ShowWindow(nextWindow);
            }
        }

        private void ShowWindow(AbstractLogoWindow currentWindow) {
            if (currentWindow == null) {
                return;
            }

            _currentWindow = currentWindow;
            // CompleteWindow unsubscribes itself before moving on, so a window ending a second
            // time does not advance the cycle again.
            _currentWindow.OnEnd += CompleteWindow;

            currentWindow.Show();
        }

        private void CompleteWindow() {
            if (_currentWindow != null) {
                _currentWindow.OnEnd -= CompleteWindow;
            }

            ShowNextWindow();
        }

        private void CompleteLogo() {
            // complete logo cycle
            OnEnd();
        }
        #endregion Methods
    }
}
