/// <summary>
/// Weapons of the flight's action obstacles, one per weapon (BaseObstacleWeapon).
/// </summary>
public enum ObstacleToolId
{
    /// <summary>Tapes broken wires (TapeGun).</summary>
    TapeGun,

    /// <summary>Shoots tennis balls (TennisGun).</summary>
    TennisGun,

    /// <summary>Shoots water (KercherGun).</summary>
    KercherGun,

    /// <summary>Blows air (AirBlowerGun).</summary>
    AirBlowerGun
}
