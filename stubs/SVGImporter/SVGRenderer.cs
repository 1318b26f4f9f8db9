// Stand-in for SVG Importer's SVGRenderer (the real package cannot run here): a plain component that
// keeps its tint colour; nothing is drawn.
using UnityEngine;

namespace SVGImporter
{
    public class SVGRenderer : MonoBehaviour
    {
        /// <summary>Tint of the vector graphic (alpha included).</summary>
        public Color color { get; set; } = Color.white;
    }
}
