/// <summary>
/// The friends who can fly with the helicopter. The names are the keys of the FriendsData config
/// (<c>ProfitTypesString</c>) and of the saved last play times, and make the localization key
/// "Fixie.Name." + name.
/// </summary>
public enum FixiFriendId
{
    Nolik,
    Simka,
    Masya,
    Fire,
    Verta,
    Igrek
}
