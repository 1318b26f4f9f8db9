/*
 * Sets every listed sprite to the asset named from the key and the language code; for example key
 * flag with code en gives flag_en.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Localization
{
    public class LocalizationSprite : AbstractLocalizedObjects
    {
        [SerializeField] protected string _key;

        [SerializeField] protected List<UniversalSprite> _sprites = new List<UniversalSprite>();

        protected override void Refresh(string languageCode)
        {
            var spriteName = $"{_key}_{languageCode}";
            _sprites.ForEach(a => { a.SetSprite(spriteName); });
        }
    }
}
