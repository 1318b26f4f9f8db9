/// <summary>
/// Phone or tablet, from the screen's physical diagonal (DeviceInfo). Global on purpose: it
/// shadows UnityEngine.DeviceType in the files that import UnityEngine.
/// </summary>
public enum DeviceType
{
    phone,
    tablet
}
