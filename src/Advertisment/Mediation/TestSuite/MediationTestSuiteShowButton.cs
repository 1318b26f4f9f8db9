/*
 * Opens the mediation test suite. In debug builds every release of the button opens it. Elsewhere
 * the suite stays locked until the button is held for at least 10 seconds. That long press only
 * unlocks it, and later releases open it.
 */
using System;
using UnityEngine;
using Zenject;

namespace Advertisment.Mediation.TestSuite
{
    public class MediationTestSuiteShowButton : AbstractButton
    {
        /// <summary>
        /// Static, so unlocking through one button unlocks every instance for as long as the app
        /// keeps running.
        /// </summary>
        private static bool _enabled;
        
        [Inject] private readonly MediationTestSuiteController _testSuiteController;

        private DateTime _pressedDateTime;

        protected override void ButtonPressed()
        {
            if (_enabled)
                return;
            
            // The press time is only needed while locked; it is what the 10 second check measures
            // against.
            _pressedDateTime = DateTime.Now;
        }

        protected override void ButtonAction()
        {
            if (Debug.isDebugBuild || _enabled)
            {
                _testSuiteController.Show();
                return;
            }

            if ((DateTime.Now - _pressedDateTime).TotalSeconds >= 10)
            {
                // This release only unlocks the suite and does not open it; the next release does.
                _enabled = true;
            }
        }
    }
}
