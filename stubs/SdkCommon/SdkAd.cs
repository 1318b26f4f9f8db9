// Stand-in support shared by the ad SDK stand-ins (Google, Yandex, Facebook): the simulated life of
// one ad - load, show, destroy - with its device callbacks a frame apart. Each SDK's public class keeps
// its own names and callback shapes and hands the timing to these. Not part of any real library.
using System;

namespace SdkStandIns
{
    /// <summary>A full-screen (or native) ad: it loads on the next frame; a show opens on the next frame
    /// and closes one frame later, and the ad must be loaded again afterwards. A shown ad counts as loaded
    /// until it closes (on a device the game does not run while it covers the screen).</summary>
    internal sealed class SdkAd
    {
        private readonly bool _oneLoadAtATime;
        private bool _loading;

        /// <param name="oneLoadAtATime">A load asked for while one is under way is ignored.</param>
        public SdkAd(bool oneLoadAtATime)
        {
            _oneLoadAtATime = oneLoadAtATime;
        }

        public bool Destroyed { get; private set; }
        public bool Loaded { get; private set; }
        public bool Showing { get; private set; }
        public bool IsLoaded => Loaded && !Destroyed;

        /// <summary>Marks the ad loaded on the next frame and runs <paramref name="loaded"/>.</summary>
        public void Load(Action loaded)
        {
            if (Destroyed || (_oneLoadAtATime && _loading)) return;

            _loading = true;
            SdkFrames.After(1, () =>
            {
                _loading = false;
                if (Destroyed) return;
                Loaded = true;
                loaded();
            });
        }

        /// <summary>Starts a show: <paramref name="opened"/> runs on the next frame and <paramref name="closed"/>
        /// one frame later. With nothing loaded, <paramref name="notLoaded"/> (if given) runs on the next frame
        /// instead. Returns whether the show started.</summary>
        public bool Show(Action opened, Action closed, Action notLoaded = null)
        {
            if (Destroyed || Showing) return false;
            if (!Loaded)
            {
                if (notLoaded != null) NextFrame(notLoaded);
                return false;
            }

            Showing = true;
            NextFrame(() =>
            {
                opened();
                SdkFrames.After(1, () =>
                {
                    Showing = false;
                    Loaded = false;
                    if (Destroyed) return;
                    closed();
                });
            });
            return true;
        }

        /// <summary>Runs <paramref name="action"/> on the next frame unless the ad is destroyed by then.</summary>
        public void NextFrame(Action action)
        {
            SdkFrames.After(1, () =>
            {
                if (Destroyed) return;
                action();
            });
        }

        /// <summary>Stops every callback still to come.</summary>
        public void Destroy()
        {
            Destroyed = true;
            Loaded = false;
            Showing = false;
        }
    }

    /// <summary>A banner: it loads on the next frame (the last load asked for wins) and, as on a device,
    /// shows at once when loaded.</summary>
    internal sealed class SdkBanner
    {
        private int _loadRequest;

        public bool Destroyed { get; private set; }
        public bool Visible { get; private set; }

        /// <summary>Shows the banner on the next frame and runs <paramref name="loaded"/>.</summary>
        public void Load(Action loaded)
        {
            if (Destroyed) return;

            int load = ++_loadRequest;
            SdkFrames.After(1, () =>
            {
                if (Destroyed || load != _loadRequest) return;
                Visible = true;
                loaded();
            });
        }

        public void Show()
        {
            if (Destroyed) return;
            Visible = true;
        }

        public void Hide()
        {
            Visible = false;
        }

        public void Destroy()
        {
            Destroyed = true;
            Visible = false;
        }
    }
}
