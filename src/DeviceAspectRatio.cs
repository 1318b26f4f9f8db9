/// <summary>
/// Screen shapes the art is laid out for, long side over short side; DeviceInfo picks the nearest.
/// Popups treat a value of 5 or more as wide and use their 2x1 camera fit, so the values start at 1
/// and both ratio_2x1 and ratio_217x100 count as wide.
/// </summary>
public enum DeviceAspectRatio
{
    ratio_4x3 = 1,
    ratio_3x2 = 2,
    ratio_16x10 = 3,
    ratio_16x9 = 4,
    ratio_2x1 = 5,
    ratio_217x100 = 6
}
