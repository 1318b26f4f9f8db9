/// <summary>
/// How the idle hint shows an object: Drag objects play their own ghost drag, anything else gets
/// the tutorial finger pointed at it.
/// </summary>
public enum TutorObjectType
{
    Drag,
    Click
}
