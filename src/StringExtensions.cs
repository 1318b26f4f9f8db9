/*
 * String helpers: a rich-text colour tag with an editor-only log built on it, UTF-8 Base64
 * encoding, and Arabic shaping. FixArabicString swaps each listed Arabic letter for a presentation
 * form from U+FE80 on, chosen from its neighbours through JoinsNext and the two tables.
 * ArabicReverseText is a separate call, so the caller decides whether and when to reverse.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public static class StringExtensions
{
    // Arabic letters U+0621..U+063A and U+0641..U+064A, in the order of their presentation forms
    // from U+FE80 on; each takes 2 forms (isolated, final) or 4 (isolated, final, initial, medial).
    private const string ArabicLetters =
        "\u0621\u0622\u0623\u0624\u0625\u0626\u0627\u0628\u0629\u062A\u062B\u062C\u062D\u062E\u062F\u0630\u0631\u0632" +
        "\u0633\u0634\u0635\u0636\u0637\u0638\u0639\u063A\u0641\u0642\u0643\u0644\u0645\u0646\u0647\u0648\u0649\u064A";
    private static readonly int[] ArabicFormCounts =
        { 1, 2, 2, 2, 2, 4, 2, 4, 2, 4, 4, 4, 4, 4, 2, 2, 2, 2, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 4, 2, 2, 4 };

    /// <summary>
    /// Editor-only log; a device build prints nothing.
    /// </summary>
    public static void LogEditor(this string message, Color color = default(Color))
    {
        if (Application.isEditor)
        {
            Debug.Log(message.Color(color));
        }
    }

    public static string Color(this string text, Color color)
    {
        // Color32 scales each channel to 0..255, so Color.red gives <color=#FF0000FF>text</color>,
        // while the default colour gives #00000000.
        var c = (Color32)color;
        return string.Format("<color=#{0:X2}{1:X2}{2:X2}{3:X2}>{4}</color>", c.r, c.g, c.b, c.a, text);
    }

    public static string EncryptToBase64(this string text)
    {
        // For example, "abc" gives "YWJj".
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
    }

    /// <summary>
    /// Joins Arabic letters into their contextual forms; the label renders them right to left.
    /// </summary>
    public static string FixArabicString(this string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }

        var result = new StringBuilder(text.Length);
        for (var i = 0; i < text.Length; i++)
        {
            var index = ArabicLetters.IndexOf(text[i]);
            if (index < 0)
            {
                // Characters outside the table, spaces included, are copied unchanged, and because
                // joinsNext needs a listed letter next, they stop joining.
                result.Append(text[i]);
                continue;
            }

            // Only a previous letter with four forms joins; joinsNext also needs this letter to
            // have four forms. A four-form letter between two others takes form 3, one with only a
            // joining next letter takes form 2.
            var joinsPrevious = i > 0 && JoinsNext(text[i - 1]);
            var joinsNext = ArabicFormCounts[index] == 4 && i + 1 < text.Length && ArabicLetters.IndexOf(text[i + 1]) >= 0;
            var form = joinsPrevious ? (joinsNext ? 3 : 1) : (joinsNext ? 2 : 0);
            // The offset is the sum of the counts of all earlier letters, summed again for every
            // char, and Min keeps the form inside the letter's own block.
            result.Append((char)(0xFE80 + ArabicFormCounts.Take(index).Sum() + Math.Min(form, ArabicFormCounts[index] - 1)));
        }

        return result.ToString();
    }

    public static string ArabicReverseText(this string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }

        // Every UTF-16 char is reversed, Latin letters and digits too, so "ab12" becomes "21ba".
        var chars = text.ToCharArray();
        Array.Reverse(chars);
        return new string(chars);
    }

    private static bool JoinsNext(char letter)
    {
        var index = ArabicLetters.IndexOf(letter);
        return index >= 0 && ArabicFormCounts[index] == 4;
    }
}
