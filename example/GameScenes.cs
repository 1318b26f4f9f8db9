/// <summary>
/// The scenes' and assets' builders, one file a part of the game: each fills GameBoot.SceneBuilders
/// for its scenes and registers the prefabs its code loads from Resources.
/// </summary>
public static partial class GameScenes
{
    public static void RegisterAll()
    {
        RegisterPopups();
        RegisterMainMenu();
        RegisterGarage();
        RegisterCityFly();
        RegisterFixing();
        RegisterWash();
        RegisterOtherLevels();
        MiniGameScenes.Register();
    }

    static partial void RegisterPopups();
    static partial void RegisterMainMenu();
    static partial void RegisterGarage();
    static partial void RegisterCityFly();
    static partial void RegisterFixing();
    static partial void RegisterWash();
    static partial void RegisterOtherLevels();
}
