// Stand-in for Unity Ads' UnityEngine.Monetization API (the real SDK cannot run here): after
// Initialize every placement becomes ready two frames later; showing a placement finishes one frame
// later with ShowResult.Finished, and the placement is ready again the frame after.
using System.Collections.Generic;
using SdkStandIns;

namespace UnityEngine.Monetization
{
    public enum ShowResult
    {
        NotReady,
        Skipped,
        Finished
    }

    public delegate void ShowAdFinishCallback(ShowResult finishState);

    public static class Monetization
    {
        private static readonly Dictionary<string, ShowAdPlacementContent> _contents = new Dictionary<string, ShowAdPlacementContent>();
        private static readonly HashSet<string> _busy = new HashSet<string>();

        static Monetization()
        {
            SdkFrames.OnReset(() =>
            {
                _contents.Clear();
                _busy.Clear();
                GameId = null;
                TestMode = false;
                IsInitialized = false;
                IsReadyAfterInit = false;
            });
        }

        /// <summary>Host view of the Initialize call.</summary>
        public static string GameId { get; private set; }
        public static bool TestMode { get; private set; }
        public static bool IsInitialized { get; private set; }
        private static bool IsReadyAfterInit { get; set; }

        public static void Initialize(string gameId, bool testMode)
        {
            GameId = gameId;
            TestMode = testMode;
            IsInitialized = true;
            SdkFrames.After(2, () =>
            {
                if (IsInitialized) IsReadyAfterInit = true;
            });
        }

        public static bool IsReady(string placementId)
        {
            // Once initialization has settled, any placement id counts as ready here, including
            // ids the real SDK has no placement for, which it reports as not ready.
            return IsReadyAfterInit && !_busy.Contains(placementId ?? string.Empty);
        }

        public static PlacementContent GetPlacementContent(string placementId)
        {
            if (!IsInitialized) return null;

            string key = placementId ?? string.Empty;
            if (!_contents.TryGetValue(key, out var content))
            {
                content = new ShowAdPlacementContent(key);
                _contents.Add(key, content);
            }
            return content;
        }

        internal static void SetBusy(string placementId, bool busy)
        {
            if (busy) _busy.Add(placementId);
            else _busy.Remove(placementId);
        }
    }

    public class PlacementContent
    {
        internal PlacementContent(string placementId)
        {
            PlacementId = placementId;
        }

        public string PlacementId { get; }
        public bool ready => Monetization.IsReady(PlacementId);
    }

    public class ShowAdPlacementContent : PlacementContent
    {
        internal ShowAdPlacementContent(string placementId) : base(placementId)
        {
        }

        public void Show(ShowAdFinishCallback finishCallback)
        {
            if (!Monetization.IsReady(PlacementId))
            {
                SdkFrames.After(1, () => finishCallback?.Invoke(ShowResult.NotReady));
                return;
            }

            Monetization.SetBusy(PlacementId, true);
            SdkFrames.After(1, () =>
            {
                finishCallback?.Invoke(ShowResult.Finished);
                // The next ad of the placement is ready again one frame after this one finished.
                SdkFrames.After(1, () => Monetization.SetBusy(PlacementId, false));
            });
        }
    }
}
