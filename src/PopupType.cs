/// <summary>
/// How a popup covers the screen: a window over the scene, or a full-screen popup that also fades
/// in the dimming dummy behind it (PopupManager).
/// </summary>
public enum PopupType
{
    Window,
    Full
}
