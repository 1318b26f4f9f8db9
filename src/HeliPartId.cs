/// <summary>
/// Parts of the helicopter. The first three are the building phases of the garage, in the order
/// PhaseController steps through them (it starts at the default value and moves by one; the last
/// phase is the count of values minus three). Roof and Chassis are fitted automatically at the end.
/// Each name is also the prefab name under <c>Resources/HeliParts/&lt;heli&gt;/</c>.
/// </summary>
public enum HeliPartId
{
    Cabine,
    Nose,
    Tail,
    Roof,
    Chassis
}
