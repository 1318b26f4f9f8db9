using System;

/// <summary>
/// A gate for grown-ups before leaving the app (links, store): ControlTransition runs transition
/// once the gate is passed, or parentalControl when it is not.
/// </summary>
public interface IParentalControl
{
    /// <summary>
    /// Raised with the result of each answer; a wrong answer brings a new Question.
    /// </summary>
    event Action<bool> OnParentalControlResult;

    string Question { get; }

    void ControlTransition(Action transition, Action parentalControl);
}
