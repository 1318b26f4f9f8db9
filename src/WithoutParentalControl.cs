/*
 * Parental control that skips the check: it runs the transition at once, ignores the
 * parentalControl action and has an empty question.
 */
using System;

public class WithoutParentalControl : IParentalControl
{
	public event Action<bool> OnParentalControlResult;

	public string Question { get { return string.Empty; } }

	public void ControlTransition(Action transition, Action parentalControl)
	{
		transition?.Invoke();
	}
}
