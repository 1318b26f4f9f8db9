using System.Collections.Generic;

namespace Advertisment.Mediation
{
    /// <summary>
    /// A list with a cursor that walks round it: after the last item GetNext comes back to the
    /// first. The mediation placements use it to take turns among their ad zones. It stays an
    /// ordinary list too (count, enumeration, LINQ), which the ad test suite relies on.
    /// </summary>
    public class CircularList<T> : List<T>
    {
        private int _currentIndex;

        public CircularList(IEnumerable<T> items) : base(items)
        {
        }

        /// <summary>
        /// The item under the cursor, or the default value when the list is empty.
        /// </summary>
        public T GetCurrent()
        {
            if (Count == 0)
            {
                return default(T);
            }

            // The list may have shrunk since the cursor last moved.
            _currentIndex %= Count;
            return this[_currentIndex];
        }

        /// <summary>
        /// Moves the cursor one item on, back to the first after the last, and returns that item.
        /// With three items and the cursor on the third, GetNext gives the first.
        /// </summary>
        public T GetNext()
        {
            if (Count == 0)
            {
                return default(T);
            }

            _currentIndex = (_currentIndex + 1) % Count;
            return this[_currentIndex];
        }
    }
}
