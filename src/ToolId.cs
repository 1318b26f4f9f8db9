/// <summary>
/// Tools of the repair and wash rooms; a tool works on the breakables whose FixingToolId is its
/// own. The wash tools have fixed values: HeliWashController casts its phase numbers 10 to 14 to
/// ToolId and offers the tool of that phase, in this order.
/// </summary>
public enum ToolId
{
    /// <summary>Unscrews and screws board parts (ScrewDriverTool).</summary>
    ScrewDriver = 0,

    /// <summary>Desolders and solders board parts (SolderIronTool).</summary>
    SolderIron = 1,

    /// <summary>Wipes dirt off the board (SpongeTool).</summary>
    Sponge = 2,

    /// <summary>Wash phase 10: pulls the branches off the helicopter (MechanicHandTool).</summary>
    Pliers = 10,

    /// <summary>Wash phase 11: sprays the soap suds (SoapTool).</summary>
    Soap = 11,

    /// <summary>Wash phase 12: rubs the suds into foam (WashSpongeTool).</summary>
    WashSponge = 12,

    /// <summary>Wash phase 13: washes the foam off with water (KercherTool).</summary>
    Kercher = 13,

    /// <summary>Wash phase 14: dries the water (AirBlowerTool).</summary>
    AirBlower = 14
}
