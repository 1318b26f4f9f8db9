/*
 * Banner layout for Yandex zones: 320x50 on phones, 320x100 on any other device type, placed at
 * the bottom centre.
 */
using YandexMobileAds.Base;


namespace Advertisment.Mediation.Adapters.Yandex
{
    public static class YandexAdapterSettings
    {
        public static AdSize BannerSize => DeviceInfo.DeviceType == DeviceType.phone
            ? AdSize.BANNER_320x50
            : AdSize.BANNER_320x100;

        public static AdPosition BannerAdPosition => AdPosition.BottomCenter;
    }
}
