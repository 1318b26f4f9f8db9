/*
 * Colours every listed SVG and sprite renderer with one palette entry. GenerateVariant picks a
 * random entry and returns its index; SetVariant applies a given index. The script also runs in
 * the editor, where ticking _setPallete applies _palleteNumber once and clears the flag.
 */
using System;
using System.Collections.Generic;
using SVGImporter;
using UnityEngine;

[ExecuteInEditMode]
public class WindCustomGroupColor : WindCustomGroup
{
	[SerializeField] private List<SVGRenderer> _svgVariants;
	[SerializeField] private List<SpriteRenderer> _sprVariants;
	[SerializeField] private List<Color> _palletes;

	[HeaderAttribute("Debug for Editor")]
	[SerializeField] private int _palleteNumber;
	[SerializeField] private bool _setPallete;

	public override int GenerateVariant()
	{
		// With int arguments, Range excludes the upper bound, so the result is 0 to Count-1.
		var variantNumber = UnityEngine.Random.Range(0, _palletes.Count);

		foreach (var svgVariant in _svgVariants)
		{
			svgVariant.color = _palletes[variantNumber];
		}

		foreach (var sprVariant in _sprVariants)
		{
			sprVariant.color = _palletes[variantNumber];
		}

		return variantNumber;
	}

	public override void SetVariant(int number)
	{
		StringExtensions.LogEditor($"Loaded = {number}", Color.blue);

		foreach (var svgVariant in _svgVariants)
		{
			svgVariant.color = _palletes[number];
		}

		foreach (var sprVariant in _sprVariants)
		{
			sprVariant.color = _palletes[number];
		}
	}

	private void Update()
	{
		if(!_setPallete)
			return;
		
		_setPallete = false;
		// A number at or above the palette size only logs; the flag is already cleared, so nothing
		// is retried.
		if (_palleteNumber >= _palletes.Count)
		{
			StringExtensions.LogEditor($"Такого цвета не существует в палитре", Color.red);
			return;
		}
		
		SetVariant(_palleteNumber);
	}
}
