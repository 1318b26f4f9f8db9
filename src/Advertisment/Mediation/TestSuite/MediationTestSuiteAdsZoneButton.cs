/*
 * One test suite button per ad zone. Each frame it colours itself by whether the zone has loaded
 * and shows the network and zone ID. It marks the zone the behaviour currently shows as its
 * banner. A click asks the controller to show the zone, but only once it has loaded.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Advertisment.Mediation.TestSuite
{
    public class MediationTestSuiteAdsZoneButton : MonoBehaviour
    {
        [Inject] private readonly MediationTestSuiteController _testSuiteController;
        [Inject] private readonly MediationAdBehavior _mediationAdBehavior;

        [SerializeField] private TextMeshProUGUI _label;
        [SerializeField] private Image _image;

        private IAdsZone _adsZone;

        public void Init(IAdsZone adsZone)
        {
            _adsZone = adsZone;
        }

        /// <summary>
        /// Unlike Update, this has no null guard, so Init must run before the button can be
        /// clicked.
        /// </summary>
        public void Click()
        {
            if (!_adsZone.IsLoaded)
                return;
            
            _testSuiteController.ShowZone(_adsZone);
        }

        private void Update()
        {
            if (_adsZone == null)
                return;
            
            // Green means the zone has loaded and red means it has not.
            _image.color = _adsZone.IsLoaded ? new Color(0.57f, 1f, 0.53f) : new Color(1f, 0.32f, 0.38f);
            _label.text = $"<size=36>{_adsZone.ZoneData.Network}{(IsThisCurrentBanner() ? "(*)" : string.Empty)}</size>\n{_adsZone.ZoneData.ZoneId}";
        }

        private bool IsThisCurrentBanner()
        {
            // Matches by ZoneId alone, so two zones with the same ID would both get the "(*)"
            // mark.
            return _mediationAdBehavior.CurrentBanner != null && _mediationAdBehavior.CurrentBanner.ZoneData.ZoneId == _adsZone.ZoneData.ZoneId;
        }
    }
}
