// Stand-in for Yandex Mobile Ads' YandexMobileAds.Base types (AdRequest, AdSize, AdPosition,
// AdFailureEventArgs); the real SDK cannot run here.
using System;

namespace YandexMobileAds.Base
{
    public class AdRequest
    {
        private AdRequest()
        {
        }

        public class Builder
        {
            /// <summary>
            /// Builds an empty request; the real SDK's builder also offers targeting setters, none
            /// of which exist here.
            /// </summary>
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize BANNER_320x50 = new AdSize(320, 50);
        public static readonly AdSize BANNER_320x100 = new AdSize(320, 100);

        public AdSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }

    public enum AdPosition
    {
        TopLeft,
        TopCenter,
        TopRight,
        CenterLeft,
        Center,
        CenterRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    }

    public class AdFailureEventArgs : EventArgs
    {
        public string Message { get; set; }
    }
}
