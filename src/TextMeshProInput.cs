using TMPro;
using UnityEngine;

/// <summary>
/// A text field drawn with a TextMeshPro label: pressing it takes the shared text input, and the
/// typed text is shown in the label.
/// </summary>
public class TextMeshProInput : AbstactTextInputListener
{
    [SerializeField] private TMP_Text _label = null;

    protected override void SetText(string text)
    {
        if (_label != null)
        {
            _label.text = text;
        }
    }
}
