/*
 * Checks that AutoCompressedList<int> and AutoCompressedStringList behave like List<T>.
 * ApplyEditsToBoth applies the same adds, inserts, removals and overwrites to a compressed list
 * and a plain List<T> in lockstep, and each test then compares the two by content and order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.PatternBasedDigital.Model;
using Xunit;

namespace NationalInstruments.PatternBasedDigital.Model.Tests
{
    public class AutoCompressedListTests
    {
        // Chunks of 16 items with one uncompressed chunk kept, so that edits cross chunk boundaries and chunks get compressed.
        private static void ApplyEditsToBoth<T>(IList<T> actual, List<T> expected, Func<int, T> value)
        {
            // The fixed seed 7 makes every run pick the same positions, so a failure reproduces.
            // Indexes are drawn from expected.Count, which matches the compressed list only while
            // both lists stay in step.
            var random = new Random(7);
            for (int i = 0; i < 400; i++)
            {
                actual.Add(value(i));
                expected.Add(value(i));
            }
            for (int i = 0; i < 300; i++)
            {
                int index = random.Next(expected.Count);
                // Cycling on i % 3 gives 100 inserts, 100 removals and 100 overwrites, so the
                // count ends at 400 again. The values 1000+i and 2000+i differ from the initial
                // 0..399, so an item put in the wrong place shows up in the comparison.
                switch (i % 3)
                {
                    case 0:
                        actual.Insert(index, value(1000 + i));
                        expected.Insert(index, value(1000 + i));
                        break;
                    case 1:
                        actual.RemoveAt(index);
                        expected.RemoveAt(index);
                        break;
                    default:
                        actual[index] = value(2000 + i);
                        expected[index] = value(2000 + i);
                        break;
                }
            }
        }

        [Fact]
        public void AutoCompressedList_MatchesPlainList_AcrossChunkBoundaries()
        {
            var actual = new AutoCompressedList<int>(16, 1);
            var expected = new List<int>();
            ApplyEditsToBoth(actual, expected, i => i);

            // Removing 40 items is longer than two 16-item chunks, so the range operations also
            // have to work across more than one chunk.
            actual.InsertRange(10, new[] { -1, -2, -3 });
            expected.InsertRange(10, new[] { -1, -2, -3 });
            actual.RemoveRange(30, 40);
            expected.RemoveRange(30, 40);

            Assert.Equal(expected, actual.Select(x => x).ToList());
            // GetRange is compared separately because it returns its own view, which the full
            // comparison above does not reach.
            Assert.Equal(expected.GetRange(5, 50), actual.GetRange(5, 50).Select(x => x).ToList());
        }

        [Fact]
        public void AutoCompressedStringList_MatchesPlainList_AcrossChunkBoundaries()
        {
            var actual = new AutoCompressedStringList(16, 1);
            var expected = new List<string>();
            // Every value whose argument is a multiple of 5 is null, for example the insert at i =
            // 0, which uses value(1000). Nulls are therefore stored and moved alongside strings.
            ApplyEditsToBoth(actual, expected, i => i % 5 == 0 ? null : "item " + i);

            Assert.Equal(expected, actual.Select(x => x).ToList());
            // Indexer reads are checked apart from enumeration, since the two can take different
            // paths through the chunks.
            Assert.Equal(expected[123], actual[123]);
        }
    }
}
