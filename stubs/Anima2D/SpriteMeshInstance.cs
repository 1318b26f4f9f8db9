// Stand-in for Anima2D's SpriteMeshInstance (the real package cannot run here): a plain component
// that keeps its tint colour; nothing is drawn or skinned.
using UnityEngine;

namespace Anima2D
{
    public class SpriteMeshInstance : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }
}
