/*
 * An input source for the editor that applies the characters typed this frame to a copy of the
 * buffer each tick and raises OnInput once, and only if the result differs.
 */
using UnityEngine;
using Zenject;

public class EditorTextInput : AbstractTextInput
{
    public override void Tick()
    {
        if (_currentTextInputListener == null || string.IsNullOrEmpty(Input.inputString)) { return; }

        var tempText = _text;

        var input = Input.inputString;
        for (int i = 0; i < input.Length; i++)
        {
            char c = input[i];

            // Backspace removes the last character, Enter or Return stops input, and anything else
            // is appended. For example, buffer "ab" with input "c\b\b" gives "a".
            switch (c)
            {
                case '\b':

	                if (tempText.Length > 0) { tempText = tempText.Substring(0, tempText.Length - 1); }

	                break;

	            case '\n':
                case '\r':

                    StopInput();
                    
                    break;

	            default: tempText += c.ToString(); break;
            }
        }


        if (string.Equals(_text, tempText)) { return; }

        _text = tempText;

        InputEvent(_text);
    }
}
