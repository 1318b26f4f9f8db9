/// <summary>
/// Kind of board part. A new part fits a free socket (ComponentNode) of the same kind.
/// </summary>
public enum ComponentId
{
    Resistor,
    Capacitor,
    Transistor,
    Diode,
    Chip,
    Coil,
    Monitor,
    Cooler
}
