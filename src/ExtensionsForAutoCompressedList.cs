/*
 * Builds a new AutoCompressedList either from a sequence with a caller-given count or from a list
 * through AddRange.
 */
using System.Collections.Generic;

namespace NationalInstruments.PatternBasedDigital.Model
{
    public static class ExtensionsForAutoCompressedList
    {
        /// <summary>
        /// count is passed through to InsertRange, not measured from source.
        /// </summary>
        public static AutoCompressedList<T> ToAutoCompressedList<T>(this IEnumerable<T> source, int count) where T : unmanaged
        {
            AutoCompressedList<T> result = new AutoCompressedList<T>();
            result.InsertRange(0, source, count);
            return result;
        }

        public static AutoCompressedList<T> ToAutoCompressedList<T>(this IList<T> source) where T : unmanaged
        {
            AutoCompressedList<T> result = new AutoCompressedList<T>();
            result.AddRange(source);
            return result;
        }
    }
}
