/*
 * Age entry window in the logo sequence, needed only while COPPA has no stored age. Show opens the
 * window and starts listening to the text input. Each edit is parsed to an integer and written
 * back to both input views. Complete stops listening, saves the age and ends the window.
 */
using UnityEngine;
using Zenject;

namespace Logo.DefaultScreens
{
    public class WindowVerifyAge : AbstractLogoWindow
    {
        [Inject] private readonly ITextInput _textInput;
        [Inject] private readonly COPPA _coppa;

        [SerializeField] private GameObject _window = null;
        [SerializeField] private TextMeshProInput _textMeshProInput = null;
        [SerializeField] private ButtonAcceptAge _buttonAcceptAge = null;

        private int _ageValue = 0;

        public override bool NeedToShow => !_coppa.AgeExists;

        private void Awake()
        {
            _window.SetActive(false);
            _buttonAcceptAge.SetState(false);
            SetAge(0, string.Empty);
        }

        public override void Show()
        {
            _window.SetActive(true);

            _textMeshProInput.OnTextChanged += TextChangedHandler;
            _textMeshProInput.Activate();
        }

        private void TextChangedHandler(string text)
        {
            // Parsing "007" gives 7, so the field is rewritten as "7"; text that fails to parse,
            // such as "12a" or empty text, resets the age to 0 and clears the field.
            if (int.TryParse(text, out _ageValue))
            {
                SetAge(_ageValue, _ageValue.ToString());
            }
            else
            {
                SetAge(0, string.Empty);
            }
        }

        public override void Hide()
        {
            _window.SetActive(false);
        }

        private void SetAge(int age, string textValue)
        {
            _ageValue = age;
            // The accept button is enabled only when there is non-empty text to show.
            _buttonAcceptAge.SetState(!string.IsNullOrEmpty(textValue));
            _textMeshProInput.Text = textValue;
            _textInput.SetText(textValue);
        }

        public void Complete()
        {
            _textMeshProInput.OnTextChanged -= TextChangedHandler;
            _coppa.SetAge(_ageValue);

            End();
        }
    }
}
