// Stand-in for TextMeshPro (TMPro; the real package cannot run here): plain text components that keep
// their text, colour, alignment and visible-character count. Nothing is drawn; renderedWidth and
// renderedHeight are a rough estimate from the text length and font size.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>Text alignment (horizontal part: Left, Center, Right, Justified, Flush, GeoAligned).</summary>
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, TopFlush = 272, TopGeoAligned = 288,
        Left = 513, Center = 514, Right = 516, Justified = 520, Flush = 528, CenterGeoAligned = 544,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032, BottomFlush = 1040, BottomGeoAligned = 1056,
        BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052, BaselineJustified = 2056, BaselineFlush = 2064, BaselineGeoAligned = 2080,
        MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100, MidlineJustified = 4104, MidlineFlush = 4112, MidlineGeoAligned = 4128,
        CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196, CaplineJustified = 8200, CaplineFlush = 8208, CaplineGeoAligned = 8224
    }

    /// <summary>Base of both text components. The object's transform becomes a RectTransform.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class TMP_Text : MaskableGraphic
    {
        private string _text = string.Empty;

        public string text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }

        public float fontSize { get; set; } = 36f;

        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;

        public bool isRightToLeftText { get; set; }

        /// <summary>How many characters are shown (the rest stays hidden).</summary>
        public int maxVisibleCharacters { get; set; } = 99999;

        /// <summary>Estimated width of the shown text: longest line * fontSize * 0.5 (in world units for TextMeshPro: /10).</summary>
        public float renderedWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in VisibleText().Split('\n'))
                {
                    longest = Math.Max(longest, line.Length);
                }
                return longest * fontSize * 0.5f * UnitScale;
            }
        }

        /// <summary>Estimated height of the shown text: lines * fontSize * 1.2 (in world units for TextMeshPro: /10).</summary>
        public float renderedHeight
        {
            get
            {
                string visible = VisibleText();
                if (visible.Length == 0)
                {
                    return 0f;
                }
                return visible.Split('\n').Length * fontSize * 1.2f * UnitScale;
            }
        }

        /// <summary>Size of one font-size unit in this component's space.</summary>
        internal abstract float UnitScale { get; }

        private string VisibleText()
        {
            return _text.Length > maxVisibleCharacters ? _text.Substring(0, Math.Max(0, maxVisibleCharacters)) : _text;
        }
    }

    /// <summary>Text in the world (on a mesh).</summary>
    public class TextMeshPro : TMP_Text
    {
        internal override float UnitScale => 0.1f;
    }

    /// <summary>Text on a UI canvas (sizes in canvas pixels).</summary>
    public class TextMeshProUGUI : TMP_Text
    {
        internal override float UnitScale => 1f;
    }
}
