/*
 * Fades a set of SVG dirt overlays in or out by tweening each renderer's alpha. A strictly
 * positive delay below 0.001 s snaps the colour instead of tweening.
 */
using System.Collections.Generic;
using DG.Tweening;
using SVGImporter;
using UnityEngine;

public class HeliDirt : MonoBehaviour
{
	[SerializeField]
	private List<SVGRenderer> _svgSprites;

	public void ShowDirt(float delay)
    {
        if (delay > 0 && delay < 0.001f)
        {
            _svgSprites.ForEach(s => s.color = Color.white);
            return;
        }

        foreach (var svg in _svgSprites)
        {
            // Each fade-in starts from alpha 0 rather than the current alpha and keeps the
            // renderer's RGB.
            DOTween.To(() => 0f, a => svg.color = new Color(svg.color.r, svg.color.g, svg.color.b, a), 1f, delay);
        }
    }

    public void HideDirt(float delay)
    {
        if (delay > 0 && delay < 0.001f)
        {
            _svgSprites.ForEach(s => s.color = new Color(1f, 1f, 1f, 0f));
            return;
        }

        foreach (var svg in _svgSprites)
        {
            DOTween.To(() => svg.color.a, a => svg.color = new Color(svg.color.r, svg.color.g, svg.color.b, a), 0f, delay);
        }
    }

    public void SetDirtIntensity(float newIntensity)
    {
        // Also resets RGB to white, so 0.5 gives half-transparent white.
        _svgSprites.ForEach(s => s.color = new Color(1f, 1f, 1f, newIntensity));
    }
}
