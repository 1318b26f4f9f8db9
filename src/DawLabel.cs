/*
 * Hides the label on Awake by zeroing the alpha of each SVG renderer and scaling it to 1.5. Show
 * then fades every renderer back to full alpha and shrinks the transform to unit scale, with both
 * tweens lasting _showTime seconds.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class DawLabel : MonoBehaviour
{
    [SerializeField]
    private List<SVGImporter.SVGRenderer> _svgSprites;

    [SerializeField]
    private float _showTime;

    private void Awake()
    {
        foreach (SVGImporter.SVGRenderer renderer in _svgSprites)
        {
            renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, 0);
        }
        transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
    }

    public void Show()
    {
        foreach (SVGImporter.SVGRenderer svg in _svgSprites)
        {
            DOTween.To(() => svg.color.a, (a) =>
            {
                svg.color = new Color(svg.color.r, svg.color.g, svg.color.b, a);
            }, 1, _showTime);
        }
        transform.DOScale(Vector3.one, _showTime);
    }
}
