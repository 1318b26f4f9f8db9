using UnityEngine;

/// <summary>
/// An object the idle hint (TutorialController) can point at: drag objects show their own ghost
/// drag, others get the tutorial finger at their position.
/// </summary>
public interface ITutorialObject
{
    TutorObjectType Type { get; }

    /// <summary>World position the tutorial finger is placed at.</summary>
    Vector3 Position { get; }

    /// <summary>Shows the object's own hint for the given number of seconds.</summary>
    void ShowTutorial(float holdTime);

    void HideTutorial();
}
