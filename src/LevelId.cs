/// <summary>
/// The game's scenes. Each name is the Unity scene name: LevelChanger loads a level by
/// <c>ToString()</c> and reads the current one back with <c>Enum.Parse</c> on the active scene's
/// name, so every scene the app can be in needs a value here, the first (logo) scene included.
/// The names are also read from JSON (SoundsConfig <c>_scenes</c>, MiniGamesData <c>_levelId</c>)
/// and listed by the cheat panel.
/// </summary>
public enum LevelId
{
    /// <summary>First scene: the studio logo and the logo windows (LogoLoadingController).</summary>
    Logo,

    MainMenu,

    /// <summary>Helicopter building and friend selection (GarageController).</summary>
    Garage,

    /// <summary>Flight to the appliance and flight home (FlyGameController).</summary>
    CityFly,

    /// <summary>The broken or repaired appliance before and after the fix (WatchApplianceController).</summary>
    FixingItemPreview,

    /// <summary>Circuit board repair (FixingPlateController).</summary>
    BaseFixingRoom,

    /// <summary>Helicopter wash (HeliWashController).</summary>
    HeliWashRoom,

    /// <summary>Spark-catching mini-game (CatchSparksController); no code loads it, the cheat panel can.</summary>
    CatchSparks,

    /// <summary>Rub-to-reveal picture (FullScreenWashConroller); no code loads it, the cheat panel can.</summary>
    FullScreenWash,

    /// <summary>Only compared against by the main menu (returning from it without the unlock offers the full version).</summary>
    Level1
}
