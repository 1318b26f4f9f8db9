using System.Collections.Generic;
using UnityEngine;

namespace Common.TextFormating
{
    /// <summary>
    ///     Класс, устанавливающий координаты трансформов по вертикали таким образом, чтобы 
    ///     между ними не было пересечений, создавая иллюзию полного растягивания от них по Y1-Y2 оси.
    /// </summary>
    public class VerticalListFormater : AbstractTextFormater
    {
        [SerializeField]
        List<TMPro.TextMeshPro> _list = new List<TMPro.TextMeshPro>();
        [SerializeField]
        float _offset;


        public float Height { get; private set; }


        /// <summary>
        /// Stacks the texts downward from local y 0, each one below the previous by its rendered
        /// height plus _offset. For heights 2 and 3 with an offset of 0.5, the y values are 0 and
        /// -2.5, and Height is 5.5.
        /// </summary>
        protected override void Rebuild()
        {
            float y = 0f;

            foreach (var text in _list)
            {
                text.transform.SetLocalY(y);

                y -= (text.renderedHeight + _offset);
            }


            Height = -y - _offset;
        }
    }
}
