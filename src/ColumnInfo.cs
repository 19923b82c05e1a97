/*
 * Holds a column's identifier and its zero-based display position as an immutable value with
 * field-by-field equality. It also provides two property serializers that persist a sequence of
 * these, or of SortDescription values, as comma-separated name:value text. Both readers split on
 * commas and colons, keep the well-formed entries, drop the rest and report success.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Represents the sort order and display index for a column.
    /// </summary>
    public struct ColumnInfo
    {
        public ColumnInfo(string id, int displayIndex)
        {
            Id = id;
            DisplayIndex = displayIndex;
        }

        /// <summary>
        /// Column ID.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Zero-based display index.
        /// </summary>
        public int DisplayIndex { get; }

        public override bool Equals(object obj)
        {
            // Two values are equal only when both Id, by ordinal string comparison, and
            // DisplayIndex match; default(ColumnInfo) has a null Id and still compares without
            // error.
            return obj is ColumnInfo other && Id == other.Id && DisplayIndex == other.DisplayIndex;
        }

        public override int GetHashCode()
        {
            // The tuple hash combines the same two fields that Equals compares, so equal values
            // hash alike.
            return (Id, DisplayIndex).GetHashCode();
        }

        public static bool operator ==(ColumnInfo left, ColumnInfo right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(ColumnInfo left, ColumnInfo right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Serializer for <see cref="IEnumerable{ColumnInfo}"/>
        /// </summary>
        public static IElementPropertySerializer EnumerableSerializer { get; } =
            PropertySerializerHelpers.CreateSerializerForImmutableType<IEnumerable<ColumnInfo>>(
                    value => value == null
                        ? string.Empty
                        : string.Join(",", value.Select(x => x.Id + ":" + x.DisplayIndex.ToString(CultureInfo.InvariantCulture))),
                    (string representation, out IEnumerable<ColumnInfo> value) =>
                    {
                        var entries = new List<ColumnInfo>();
                        // For example, "Name:0,Pin:2" yields two entries and "Name:0,bad,Pin:x"
                        // yields only Name:0. An empty string yields an empty list, so a null
                        // written as empty text reads back as an empty sequence.
                        foreach (var entry in representation.Split(','))
                        {
                            var parts = entry.Split(':');
                            // Text after a second colon is ignored, so "a:1:2" gives Id "a" and
                            // index 1. The index is parsed with the invariant culture to match how
                            // the writer formatted it.
                            if (parts.Length >= 2 &&
                                int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out int displayIndex))
                            {
                                entries.Add(new ColumnInfo(parts[0], displayIndex));
                            }
                        }
                        value = entries;
                        // Malformed input never fails the read; it only shortens the list.
                        return true;
                    });

        /// <summary>
        /// Serializer for <see cref="IEnumerable{SortDescription}"/>
        /// </summary>
        public static IElementPropertySerializer SortDescriptionEnumerableSerializer { get; } =
            PropertySerializerHelpers.CreateSerializerForImmutableType<IEnumerable<SortDescription>>(
                    value => value == null
                        ? string.Empty
                        : string.Join(",", value.Select(x => x.PropertyName + ":" + Enum.GetName(typeof(ListSortDirection), x.Direction))),
                    (string representation, out IEnumerable<SortDescription> value) =>
                    {
                        var entries = new List<SortDescription>();
                        foreach (var entry in representation.Split(','))
                        {
                            var parts = entry.Split(':');
                            // Enum.TryParse here is case-sensitive and also accepts numeric text.
                            // So "Pin:Descending" and "Pin:1" both give a descending sort on Pin,
                            // while "Pin:descending" is dropped.
                            if (parts.Length >= 2 && Enum.TryParse(parts[1], out ListSortDirection direction))
                            {
                                entries.Add(new SortDescription(parts[0], direction));
                            }
                        }
                        value = entries;
                        return true;
                    });
    }
}
