/// <summary>
/// Shows a native system dialog (title, body, buttons).
/// </summary>
public interface ISystemDialogService
{
    void Show(MobileSystemDialog mobileSystemDialog);
}
