// Stand-in for the host's root helpers (NationalInstruments.ListHelper): index lookup on any sequence.
using System.Collections.Generic;

namespace NationalInstruments
{
    /// <summary>
    /// List helpers.
    /// </summary>
    public static class ListHelper
    {
        /// <summary>
        /// Gets the index of the first item equal to <paramref name="item"/>, or -1 when there is none.
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> source, T item)
        {
            var comparer = EqualityComparer<T>.Default;
            int index = 0;
            foreach (var current in source)
            {
                if (comparer.Equals(current, item))
                {
                    return index;
                }

                index++;
            }

            return -1;
        }
    }
}
