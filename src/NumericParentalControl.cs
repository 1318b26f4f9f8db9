/*
 * Parental gate. ControlTransition stores the guarded action, draws a new three-number sequence
 * and runs the parentalControl action. After three picks, the result is raised through
 * OnParentalControlResult. Transition is only stored and exposed here, never invoked.
 */
using System;
using System.Collections.Generic;
using Common.ContentService;
using Localization;
using Zenject;

public class NumericParentalControl : IParentalControl
{
	public event Action<bool> OnParentalControlResult = (bool result) => { };

	public Action Transition { get; private set; }

	public string Question
	{
		get
		{
            // Each number maps to a localization key; a sequence 4, 0, 7 reads
            // Popup.ParentalControl.4, .0 and .7, joined with commas.
            return $"{_localizationController.GetText($"Popup.ParentalControl.{_originalSequence[0]}")}, " +
			              $"{_localizationController.GetText($"Popup.ParentalControl.{_originalSequence[1]}")}, " +
			              $"{_localizationController.GetText($"Popup.ParentalControl.{_originalSequence[2]}")}";
		}
	}

	[Inject] private readonly ILocalizationController _localizationController;
	[Inject] private readonly IContentService _contentService;

	private List<int> _originalSequence = new List<int>();
	private List<int> _userSequence = new List<int>();

	private List<int> GetNewSequence()
	{
		List<int> sequenceTemplate = new List<int>() {0, 1, 2, 3, 4, 5, 6, 7, 8, 9};

		return new List<int>
		{
			sequenceTemplate.RemoveRandomItem(),
			sequenceTemplate.RemoveRandomItem(),
			sequenceTemplate.RemoveRandomItem()
		};
	}

	public void ControlTransition(Action transition, Action parentalControl)
	{
		Transition = transition;
		_originalSequence = GetNewSequence();
		_userSequence.Clear();
		parentalControl?.Invoke();
	}

	public void PickNumber(int number)
	{
		_userSequence.Add(number);
		if (_userSequence.Count < 3)
		{
			return;
		}

		if (Compare())
		{
			OnParentalControlResult(true);
		}
		else
		{
			// A wrong answer draws a fresh sequence and clears the picks, so the next try faces a
			// new question.
			_originalSequence = GetNewSequence();
			_userSequence.Clear();

			OnParentalControlResult(false);
		}
	}

	private bool Compare()
	{
		// Order matters: picks 0, 4, 7 against a sequence 4, 0, 7 fail at the first index.
		for (int i = 0; i < _originalSequence.Count; i++)
		{
			if (_originalSequence[i] != _userSequence[i])
			{
				return false;
			}
		}

		return true;
	}
}
