/// <summary>
/// Show discards every dialog, so binding this service shows nothing.
/// </summary>
public class DefaultSystemDialogService : ISystemDialogService
{
    public void Show(MobileSystemDialog mobileSystemDialog)
    {
    }
}
