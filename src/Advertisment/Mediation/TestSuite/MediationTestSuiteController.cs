/*
 * A debug panel that lists every mediation zone as a button, grouped by ad type, and can show any
 * zone on demand. It reaches the behaviour's private controllers and their private _zones lists,
 * and it calls their private Show overloads, all by reflection. Renaming any of those members
 * breaks the panel at run time, not at compile time. The buttons are rebuilt each time the panel
 * is enabled. Cache and banner rotation timestamps come from events subscribed in Initialize and
 * drive an on-screen timer each frame.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Advertisment.Additional;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Advertisment.Mediation.TestSuite
{
    public class MediationTestSuiteController : MonoBehaviour, IInitializable
    {
        private const float ButtonOffsetX = 450f;
        private const float ButtonOffsetY = 100f;
        /// <summary>
        /// Buttons fill a column of 7 from top to bottom before a new column starts.
        /// </summary>
        private const int CountInColumn = 7;

        [Inject] private readonly DiContainer _diContainer;
        [Inject] private readonly MediationAdBehavior _mediationAdBehavior;
        [Inject] private readonly AdvertismentBannerController _bannerController;
        
        [SerializeField] private Dropdown _adTypePicker;
        [SerializeField] private GameObject _buttonPrefab;

        [SerializeField] private Transform _bannerParent;
        [SerializeField] private Transform _interstitialParent;
        [SerializeField] private Transform _rewardParent;
        [SerializeField] private TextMeshProUGUI _cacheTimeLabel;
        
        [SerializeField] private MediationTestSuiteLogPanel _logPanel;

        private MediationBanner _mediationBanner;
        private MediationInterstitial _mediationInterstitial;
        private MediationReward _mediationReward;

        private List<MediationTestSuiteAdsZoneButton> _buttons = new List<MediationTestSuiteAdsZoneButton>();
        private DateTime _lastCacheTime;
        private DateTime _lastBannerRotationTime;

        public event Action OnStopBannerRotation = () => { };
        public event Action OnStartBannerRotation = () => { };

        public bool IsShowed => gameObject.activeSelf;

        public void Initialize()
        {
            _logPanel.Init();
            _mediationAdBehavior.OnCache += CacheHandler;
            _bannerController.OnBannerChange += BannerChangeHandler;
        }

        private void CacheHandler()
        {
            _lastCacheTime = DateTime.Now;
        }

        private void BannerChangeHandler()
        {
            _lastBannerRotationTime = DateTime.Now;
        }

        private void Update()
        {
            // Whole seconds since the last caching pass over the repeat time, e.g. "Cache timer:
            // 3/5".
            string cacheTime = $"Cache timer: {(int) (DateTime.Now - _lastCacheTime).TotalSeconds}/{MediationAdBehavior.CacheRepeatTime}";
            string bannerTime = $"Banner rotation timer: {(int) (DateTime.Now - _lastBannerRotationTime).TotalSeconds}/{AdvertismentBannerController.BannerRotationTime}";
            // The banner rotation line appears only while rotation is enabled.
            _cacheTimeLabel.text = $"{cacheTime}\n{(_bannerController.RotationEnabled ? bannerTime : string.Empty)}";
        }

        public void Show()
        {
            gameObject.SetActive(true);
            // Turns off the tk2d UI input while the panel is open so the game UI behind it does
            // not react; Hide turns it back on.
            tk2dUIManager.Instance.InputEnabled = false;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            tk2dUIManager.Instance.InputEnabled = true;
        }

        public void SwitchAdType()
        {
            // The dropdown index picks the group: 0 is banners, 1 interstitials and 2 rewarded.
            _bannerParent.gameObject.SetActive(_adTypePicker.value == 0);
            _interstitialParent.gameObject.SetActive(_adTypePicker.value == 1);
            _rewardParent.gameObject.SetActive(_adTypePicker.value == 2);
        }
        
        private void OnEnable()
        {
            // The old buttons are destroyed first, so each enable shows the zones as they are now
            // and does not pile up duplicates.
            _buttons.ForEach(a => Destroy(a.gameObject));
            _buttons.Clear();
            
            _mediationBanner = (MediationBanner) typeof(MediationAdBehavior).GetField("_mediationBanner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_mediationAdBehavior);
            _mediationInterstitial = (MediationInterstitial) typeof(MediationAdBehavior).GetField("_mediationInterstitial", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_mediationAdBehavior);
            _mediationReward = (MediationReward) typeof(MediationAdBehavior).GetField("_mediationReward", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_mediationAdBehavior);
            
            InitBanners();
            InitInterstitial();
            InitReward();
            SwitchAdType();
        }

        private void InitBanners()
        {
            // The cast requires _zones to be a CircularList<IAdsZone>; a different type throws
            // InvalidCastException here.
            CircularList<IAdsZone> zones = (CircularList<IAdsZone>) typeof(MediationBanner).GetField("_zones", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_mediationBanner);
            CreateButtons(zones, _bannerParent);
        }

        private void InitInterstitial()
        {
            CircularList<IAdsZone> zones = (CircularList<IAdsZone>) typeof(MediationInterstitial).GetField("_zones", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_mediationInterstitial);
            CreateButtons(zones, _interstitialParent);
        }

        private void InitReward()
        {
            CircularList<IAdsZone> zones = (CircularList<IAdsZone>) typeof(MediationReward).GetField("_zones", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_mediationReward);
            CreateButtons(zones, _rewardParent);
        }

        private void CreateButtons(ICollection<IAdsZone> zones, Transform parent)
        {
            int index = 0;
            // The number of columns is rounded up; e.g. 10 zones give ceil(10 / 7) = 2.
            int columns = Mathf.CeilToInt(zones.Count / (float) CountInColumn);
            
            foreach (IAdsZone adsZone in zones)
            {
                GameObject buttonGO = _diContainer.InstantiatePrefab(_buttonPrefab);
                buttonGO.name = $"{adsZone.ZoneData.Network}<{adsZone.ZoneData.ZoneId}>";
                buttonGO.SetActive(true);
                buttonGO.transform.SetParent(parent);
                buttonGO.transform.localScale = Vector3.one;

                // Columns are centred on the parent. With 2 columns, index 0 gets x = (-0.5 + 0) *
                // 450 = -225 and index 7 gets x = (-0.5 + 1) * 450 = 225. The integer division
                // index / 7 selects the column.
                float buttonPositionX = (-(columns - 1) / 2f + index / CountInColumn) * ButtonOffsetX;
                // The row is index % 7, so index 6 sits at y = -600 and index 7 starts again at y
                // = 0.
                float buttonPositionY = -ButtonOffsetY * (index % CountInColumn);
                
                buttonGO.transform.localPosition = new Vector3(buttonPositionX, buttonPositionY, 0f);

                MediationTestSuiteAdsZoneButton button = buttonGO.GetComponent<MediationTestSuiteAdsZoneButton>();
                button.Init(adsZone);
                
                _buttons.Add(button);
                
                ++index;
            }
        }

        public void ShowZone(IAdsZone adsZone)
        {
            if (adsZone is IBannerZone)
            {
                // Rotation is stopped before the manual switch so it does not replace the chosen
                // banner.
                OnStopBannerRotation.Invoke();
                bool previouslyShown = _mediationAdBehavior.CurrentBanner != null &&
                    _mediationAdBehavior.CurrentBanner.ZoneData.ZoneId == adsZone.ZoneData.ZoneId;
                
                // The current banner is always hidden. Clicking the banner that is already shown
                // therefore just turns it off, and clicking another one swaps to it.
                _mediationBanner.Hide();

                if (!previouslyShown)
                {
                    MethodInfo method = typeof(MediationBanner).GetMethod("Show", BindingFlags.Instance | BindingFlags.NonPublic);
                    method.Invoke(_mediationBanner, new object[] {adsZone});
                }

                return;
            }

            if (adsZone is IInterstitialZone)
            {
                MethodInfo method = typeof(MediationInterstitial).GetMethod("Show", BindingFlags.Instance | BindingFlags.NonPublic);
                // The empty tag means no tag is passed for a test show.
                method.Invoke(_mediationInterstitial, new object[] {string.Empty, adsZone});
                
                return;
            }

            if (adsZone is IRewardZone)
            {
                MethodInfo method = typeof(MediationReward).GetMethod("Show", BindingFlags.Instance | BindingFlags.NonPublic);
                method.Invoke(_mediationReward, new object[] {string.Empty, adsZone});
            }
        }

        /// <summary>
        /// Only raises the event; it is up to the subscribers to restart rotation.
        /// </summary>
        public void StartBannersRotation()
        {
            OnStartBannerRotation.Invoke();
        }
    }
}
