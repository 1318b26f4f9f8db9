/// <summary>
/// Kind of breakable object; set on each breakable prefab (BaseBreakable).
/// </summary>
public enum BreakableTypeId
{
    RadioComponent,
    Dirt,
    Branch,
    SoapSuds,
    Foam,
    Water
}
