// Stand-in for the host's collection helpers (NationalInstruments.Core): ForEach on any sequence, AddRange on any collection, ToEnumerable of one item.
using System;
using System.Collections.Generic;

namespace NationalInstruments.Core
{
    /// <summary>
    /// Sequence and collection extensions.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Runs <paramref name="action"/> on each item.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// Adds every item to the collection (for a dictionary: every key/value pair).
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// Gets a sequence holding only <paramref name="item"/>.
        /// </summary>
        public static IEnumerable<T> ToEnumerable<T>(this T item)
        {
            return new[] { item };
        }
    }
}
