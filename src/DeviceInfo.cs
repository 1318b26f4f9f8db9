/*
 * Classifies the device at construction and stores the result in static properties: phone or
 * tablet from the screen diagonal in inches, and the nearest standard aspect ratio. Because the
 * properties are static, they hold the values from the last instance built. Tick, called each
 * frame through Zenject's ITickable, polls Screen.orientation and raises OnScreenOrientationChange
 * when it changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

public sealed class DeviceInfo : ITickable
{
    public DeviceInfo()
    {
        DeviceType = GetDeviceType();
        DeviceAspectRatioRaw = GetDeviceAspectRatioFloat();
        DeviceAspectRatio = GetDeviceAspectRatio();
        IsIphoneX = GetIsIphoneX();
        _screenOrientation = Screen.orientation;
    }

    public static DeviceType DeviceType { get; private set; }
    public static float DeviceAspectRatioRaw { get; private set; }
    public static DeviceAspectRatio DeviceAspectRatio { get; private set; }
    public static bool IsIphoneX { get; private set; }

    private static readonly Dictionary<DeviceAspectRatio, float> _aspectRatios;

    /// <summary>
    /// Starts with an empty handler so the event can be raised without a null check.
    /// </summary>
    public event Action<ScreenOrientation> OnScreenOrientationChange = orientation => { };
    
    private ScreenOrientation _screenOrientation;

    public void Tick()
    {
        if (_screenOrientation == Screen.orientation)
        {
            return;
        }

        _screenOrientation = Screen.orientation;
        OnScreenOrientationChange(_screenOrientation);
    }

    #region Init

    private DeviceType GetDeviceType()
    {
        // Pixels divided by dots per inch give inches; e.g. 1080x1920 at 400 dpi is 2.7 by 4.8, a
        // diagonal of about 5.5, so a phone. If Screen.dpi is 0, the divisions give infinity and
        // the device counts as a tablet.
        var width = Screen.width / Screen.dpi;
        var height = Screen.height / Screen.dpi;

        var diagonal = Mathf.Sqrt(Mathf.Pow(width, 2) + Mathf.Pow(height, 2));

        return diagonal > 6.5f
            ? DeviceType.tablet
            : DeviceType.phone;
    }

    public static float GetDeviceAspectRatioFloat()
    {
        // The longer side is divided by the shorter, so the result is at least 1 in either
        // orientation.
        return Screen.width > Screen.height
            ? (float)Screen.width / Screen.height
            : (float)Screen.height / Screen.width;
    }

    public static float GetDeviceAspectRatioFloat(DeviceAspectRatio aspectRatio)
    {
        // Throws KeyNotFoundException for a ratio that is not in the table.
        return _aspectRatios[aspectRatio];
    }

    public DeviceAspectRatio GetDeviceAspectRatio()
    {
        var currentAspect = Screen.width > Screen.height
            ? (float)Screen.width / Screen.height
            : (float)Screen.height / Screen.width;

        // Each candidate holds its distance from the current aspect, and the smallest distance
        // wins; e.g. 2340x1080 is 2.1667, which is 0.0033 from 2.17 but 0.1667 from 2:1, so
        // ratio_217x100.
        var aspects = new List<AspectCoef>
        {
            new AspectCoef(DeviceAspectRatio.ratio_4x3,
                Mathf.Abs(currentAspect - GetDeviceAspectRatioFloat(DeviceAspectRatio.ratio_4x3))),
            new AspectCoef(DeviceAspectRatio.ratio_3x2,
                Mathf.Abs(currentAspect - GetDeviceAspectRatioFloat(DeviceAspectRatio.ratio_3x2))),
            new AspectCoef(DeviceAspectRatio.ratio_16x10,
                Mathf.Abs(currentAspect - GetDeviceAspectRatioFloat(DeviceAspectRatio.ratio_16x10))),
            new AspectCoef(DeviceAspectRatio.ratio_16x9,
                Mathf.Abs(currentAspect - GetDeviceAspectRatioFloat(DeviceAspectRatio.ratio_16x9))),
            new AspectCoef(DeviceAspectRatio.ratio_2x1,
                Mathf.Abs(currentAspect - GetDeviceAspectRatioFloat(DeviceAspectRatio.ratio_2x1))),
            new AspectCoef(DeviceAspectRatio.ratio_217x100,
                Mathf.Abs(currentAspect - GetDeviceAspectRatioFloat(DeviceAspectRatio.ratio_217x100))),
        };

        // OrderBy is stable, so on a tie the earlier entry in the list wins.
        return aspects.OrderBy(a => a.Coef).ToList()[0].Aspect;
    }

    public bool GetIsIphoneX()
    {
        return false;
    }
    #endregion

    static DeviceInfo()
    {
        // Filled in the static constructor, before any instance or static member reads it.
        _aspectRatios = new Dictionary<DeviceAspectRatio, float>
        {
            {DeviceAspectRatio.ratio_16x9, 16.0f / 9.0f},
            {DeviceAspectRatio.ratio_3x2, 1.5f},
            {DeviceAspectRatio.ratio_4x3, 4.0f / 3.0f},
            {DeviceAspectRatio.ratio_2x1, 2f},
            {DeviceAspectRatio.ratio_16x10, 1.6f},
            {DeviceAspectRatio.ratio_217x100, 2.17f},
        };
    }

    private class AspectCoef
    {
        public DeviceAspectRatio Aspect { get; }
        public float Coef { get; }

        public AspectCoef(DeviceAspectRatio aspect, float coef)
        {
            Aspect = aspect;
            Coef = coef;
        }
    }
}
