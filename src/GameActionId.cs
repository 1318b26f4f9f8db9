/// <summary>
/// The steps of one play cycle, in the order they are played: CycleController fills its cycle in
/// <c>Enum.GetValues</c> order and PlayNextAction starts the first step that is not Finished, so
/// the order of the values is the order of the game.
/// </summary>
public enum GameActionId
{
    /// <summary>Build the helicopter and pick a friend (Garage).</summary>
    ConstructHeli,

    /// <summary>Fly to the broken appliance (CityFly).</summary>
    FlyToAppliance,

    /// <summary>Look at the appliance and repair its board (FixingItemPreview, BaseFixingRoom).</summary>
    MiniGame,

    /// <summary>Fly back to the base (CityFly).</summary>
    FlyToHome,

    /// <summary>Wash the helicopter (HeliWashRoom).</summary>
    CleaningHeli
}
