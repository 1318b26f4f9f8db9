/// <summary>
/// Appliances that can need a repair. Each name is the prefab under <c>Resources/Appliances/</c>.
/// Saved as an int under "LastAppliance" so the next cycle picks another one.
/// </summary>
public enum ApplianceId
{
    E_CoffeeMachine,
    E_Console,
    E_Microwave,
    E_Teapot,
    E_TV
}
