/*
 * Serializable pair tying a localization code to a maximum auto-size font value, set together by
 * the constructor or by serialization.
 */
using System;

namespace Localization
{
    [Serializable]
    public class CustomTextMeshProParams
    {
        public string LocalizationCode;
        public float FontAutoSizeMax;

        public CustomTextMeshProParams(string localizationCode, float fontAutoSizeMax)
        {
            LocalizationCode = localizationCode;
            FontAutoSizeMax = fontAutoSizeMax;
        }
    }
}
