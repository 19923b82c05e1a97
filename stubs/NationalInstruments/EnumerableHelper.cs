// Stand-in for the host's root helpers (NationalInstruments.EnumerableHelper): maximum with a default for empty sequences.
using System.Collections.Generic;

namespace NationalInstruments
{
    /// <summary>
    /// Sequence helpers.
    /// </summary>
    public static class EnumerableHelper
    {
        /// <summary>
        /// Gets the largest item of <paramref name="source"/>, or <paramref name="defaultValue"/> when it is empty.
        /// </summary>
        public static T MaxOrDefault<T>(this IEnumerable<T> source, T defaultValue = default)
        {
            var comparer = Comparer<T>.Default;
            bool any = false;
            T max = defaultValue;
            foreach (var item in source)
            {
                if (!any || comparer.Compare(item, max) > 0)
                {
                    max = item;
                    any = true;
                }
            }

            return max;
        }
    }
}
