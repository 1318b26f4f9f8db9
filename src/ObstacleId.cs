/// <summary>
/// Obstacles of the flight, one value per obstacle prefab kind. FlyGameController keys its
/// landing and action obstacles by id, so ids must be unique within each of those lists. The last
/// random simple and action obstacles are saved as ints ("LastSimpleObstacle",
/// "LastActionObstacle"); the landing ids come first so that the unsaved default 0 excludes none of
/// the random ones.
/// </summary>
public enum ObstacleId
{
    /// <summary>Take-off from the base (ObstacleStartLevel).</summary>
    LandingBase,

    /// <summary>Landing at the appliance's house (ObstacleStartLevel).</summary>
    LandingHouse,

    /// <summary>Take-off and landing of the trip home (ObstacleFlyBack).</summary>
    LandBackPath,

    /// <summary>Barrier with a target to hit (BarrierActionObstacle).</summary>
    ActionBarrier,

    /// <summary>Crows to drive away (CrowActionObstacle).</summary>
    ActionCrows,

    /// <summary>Broken wires to tape (WiresActionObstacle).</summary>
    ActionWires,

    /// <summary>Tree that sticks branches to the helicopter (TreeObstacle).</summary>
    SimpleTree,

    /// <summary>Storm cloud that dirties the helicopter (StormObstacle).</summary>
    SimpleStorm,

    /// <summary>Balloons (BalonObstacle).</summary>
    SimpleBalloon,

    /// <summary>Dandelions (DandelionObstacle).</summary>
    SimpleDandelion,

    /// <summary>Lightning (LightingObstacle).</summary>
    SimpleLightning,

    /// <summary>Paper plane (PaperPlaneObstacle).</summary>
    SimplePaperPlane,

    /// <summary>Soap bubbles (SoapBubbleObstacle).</summary>
    SimpleSoapBubble
}
