/*
 * Moves up to two pivot transforms horizontally to the edges of the rendered text, adding each
 * pivot's own offset. The base formatter runs Rebuild at the end of the frame, so the rendered
 * width is current.
 */
using UnityEngine;

namespace Common.TextFormating
{
    /// <summary>
    ///     Класс, устанавливающий координаты трансформа слева и/или справа на краю тексту.
    /// </summary>
    public class SidePivotFormater : AbstractTextFormater
    {
        [SerializeField]
        TMPro.TextMeshPro _textMesh;



        [Header("Pivots")]
        [SerializeField]
        PivotData _rightPivot;
        [SerializeField]
        PivotData _leftPivot;



        protected override void Rebuild()
        {
            SetPivot(_rightPivot, Direction.right);
            SetPivot(_leftPivot, Direction.left);
        }

        void SetPivot(PivotData pivotData, Direction direction)
        {
            // A pivot with no transform assigned is skipped.
            if (pivotData.Transform == null) return;

            
            // Half the unused width of the text box; a box 10 wide holding text rendered 6 wide
            // gives 2.
            var margins = (_textMesh.rectTransform.rect.width - _textMesh.renderedWidth) / 2;

            // Alignment is read from the enum name, so any value containing Left or Right counts
            // as that side, and all others count as centered.
            var alignment = _textMesh.alignment.ToString().Contains("Left") ? Direction.left : _textMesh.alignment.ToString().Contains("Right") ? Direction.right : Direction.center;

            var offset = (_textMesh.renderedWidth / 2) + pivotData.Offset;


            // For a right pivot on left-aligned text with center x 0, rendered width 6, offset 0.5
            // and margins 2, this gives 0 + 3.5 - 2 = 1.5: the text's right edge at 1 plus the
            // offset.
            var x = _textMesh.transform.position.x + (offset * (int)direction) + (margins * (int)alignment);

            pivotData.Transform.SetX(x);
        }


        [System.Serializable]
        class PivotData
        {
            [SerializeField]
            Transform _transform;
            [SerializeField]
            float _offset;



            public Transform Transform => _transform;
            public float Offset => _offset;
        }


        enum Direction
        {
            left = -1,
            center = 0,
            right = 1
        }
    }
}
