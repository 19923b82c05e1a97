using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Core;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// A class representing a single pin item: pin item name, optional pin group vector format, pin group members (pin count).
    /// </summary>
    public class PinItem
    {
        /// <summary>The name of the pin item (as shown in the Editor)</summary>
        /// <returns>The name of the pin item (as shown in the Editor)</returns>
        public string Name { get; }

        /// <summary>The set of pin types in the order this pin is in the PinItem's list.</summary>
        /// <returns>The set of pin types in the order this pin is in the PinItem's list.</returns>
        public IReadOnlyList<PinType> PinTypes { get; }

        /// <summary>The pin group format (only USED when PinGroupPinNames is non-null for PinGroup vector format shifting).</summary>
        /// <returns>The pin group format (only USED when PinGroupPinNames is non-null for PinGroup vector format shifting).</returns>
        public PinGroupFormat Format { get; }

        /// <summary>The pin items (only USED when PinGroupPinNames is non-null).</summary>
        /// <returns>The pin items (only USED when PinGroupPinNames is non-null)</returns>
        public IReadOnlyList<string> PinGroupPinNames { get; }

        /// <summary>The offset from the start of the pins once we start counting from the first lane (the first digital channel on the first black at (0, 0)).</summary>
        /// <returns>The offset from the start of the pins once we start counting from the first lane (the first digital channel on the first black at (0, 0)).</returns>
        public ushort StartIndex { get; }

        /// <summary>Constructor for non-PinGroups (single pin, pin alias), and also for PinGroups (but this is then used for the first pin in the list, then also passed to (name, pinGroupPinNames).</summary>
        /// <param name="name">The name of the 'pin', such as 'PinA', 'chan0', etc.</param>
        /// <param name="format">The optional VectorFormat is only used if pinGroupPins is not null (because pin 'groups' exist).</param>
        /// <param name="pinGroupPinNames">A non-null value of pinGroupPins creates a 'PinGroup' with pins named according to pinGroupPins which must be specified per-digital-channel. The non-PinGroup version of this function fills this in with the single primary constructor's name.</param>
        /// <param name="pinTypes">The enumerable 'pin types' used to specify the pin types in the PinItem.</param>
        public PinItem(string name, PinGroupFormat format, IEnumerable<string> pinGroupPinNames, IEnumerable<PinType> pinTypes)
        {
            // This constructor never assigns StartIndex, so it stays 0. Only the StartIndex copy
            // constructor gives a pin item a different start.
            Name = name;
            Format = format;
            // This must run before GetTotalPinCount is used below, because the count comes from
            // this list. A null list stays null, which makes the item a single pin.
            PinGroupPinNames = pinGroupPinNames?.ToList();

            if (pinTypes == null)
            {
                // When no types are given, every pin gets Parallel. For example, a group of three
                // names gets three Parallel entries, and a single pin gets one.
                pinTypes = Enumerable.Repeat(PinType.Parallel, GetTotalPinCount());
            }

            // The types are snapshotted into a new list, so later changes to the caller's sequence
            // are not seen here.
            PinTypes = pinTypes.ToList();

            // If the pinTypes for each contained pin do not match the total pin count: assert the pin item is malformed.
            Log.Assert(0, PinTypes.Count == GetTotalPinCount(), "Incorrect number of pin types.");
        }

        /// <summary>Constructor for non-PinGroups (single pin, pin alias), and also for PinGroups (but this is then used for the first pin in the list, then also passed to (name, pinGroupPinNames).</summary>
        /// <param name="name">The name of the 'pin', such as 'PinA', 'chan0', etc.</param>
        /// <param name="format">The optional VectorFormat is only used if pinGroupPins is not null (because pin 'groups' exist).</param>
        /// <param name="pinType">The pin type of this PinItems pins.</param>
        public PinItem(string name, PinGroupFormat format, PinType pinType) : this(name, format, null, pinType.ToEnumerable())
        {
        }

        /// <summary>Constructor required by PatternFileStreamer (creates a PinItem directly from its copy)</summary>
        /// <param name="pinItem">The PinItem being copied (or referenced) when constructing this PinItem.</param>
        public PinItem(PinItem pinItem)
        {
            Name = pinItem.Name;
            // The copy shares the same PinTypes and PinGroupPinNames list instances as the source.
            // No new lists are made.
            PinTypes = pinItem.PinTypes;
            Format = pinItem.Format;
            PinGroupPinNames = pinItem.PinGroupPinNames;
            StartIndex = pinItem.StartIndex;
        }

        /// <summary>
        /// Constructor that allows a new pin item to replace the set of pin types while only messing with the new value.
        /// </summary>
        /// <param name="pinItem">The PinItem being copied when constructing this PinItem.</param>
        /// <param name="newPinTypes">The new enumerable 'pin types' used to specify the pin types in the PinItem.</param>
        public PinItem(PinItem pinItem, IEnumerable<PinType> newPinTypes) : this(pinItem)
        {
            // The replacement types are checked against the pin count copied from the source item.
            // For example, a group of four names needs exactly four types.
            PinTypes = newPinTypes.ToList();

            // If the new pinTypes for each contained pin do not match the total pin count: assert the pin item is malformed.
            Log.Assert(0, PinTypes.Count == GetTotalPinCount(), "Incorrect number of pin types.");
        }

        /// <summary>
        /// Constructor that allows a modified copy of the PinItem to be created with a replacement vector format.
        /// </summary>
        /// <param name="pinItem">The PinItem being copied when constructing this PinItem.</param>
        /// <param name="newFormat">The new VectorFormat (replaces the old one) to be used if pinGroupPins is not null (because pin 'groups' exist).</param>
        public PinItem(PinItem pinItem, PinGroupFormat newFormat) : this(pinItem)
        {
            Format = newFormat;
        }

        /// <summary>
        /// Constructor that allows a modified copy of the PinItem to be created with a different starting index.
        /// </summary>
        /// <param name="pinItem">The PinItem being copied when constructing this PinItem.</param>
        /// <param name="newStartIndex">The new start index</param>
        public PinItem(PinItem pinItem, ushort newStartIndex) : this(pinItem)
        {
            // Every other property comes from the source, so this copy only moves the item's
            // position in the pin index range.
            StartIndex = newStartIndex;
        }

        /// <summary>Determines whether this PinItem is a PinGroup (pinGroupPinNames != null).</summary>
        /// <value>Determines whether this PinItem is a PinGroup (pinGroupPinNames != null).</value>
        public bool IsPinGroup => PinGroupPinNames != null;

        /// <summary>
        /// Gets a list of all the pin names contained within this PinItem (either 1 if a standard pin, or N if a pin group).
        /// </summary>
        /// <returns>A list of all the pin names contained within this PinItem (either 1 if a standard pin, or N if a pin group).</returns>
        public string[] GetAllPinNames()
        {
            // A new array is built on each call, so callers can modify it without changing this
            // item.
            return IsPinGroup ? PinGroupPinNames.ToArray() : new[] { Name };
        }

        /// <summary>
        /// Gets a single pin name from the PinItem. This function is useful
        ///  for when pin items are pin groups (so passing 1-N then indexes
        ///  into the pinGroupPinNames list to get that pin name).
        /// </summary>
        /// <param name="pinItemPinOffset">The optional pin number within the pin (for pin groups)</param>
        /// <returns>The PinItem.Name if pinItemPinOffset equal 0 or a PinGroup, pinGroupPinNames of the pinGroup otherwise.</returns>
        public string GetPinName(int pinItemPinOffset)
        {
            if (IsPinGroup)
            {
                // For groups, the offset indexes the name list directly. An offset below 0 or at
                // or past the count throws from the list indexer.
                return PinGroupPinNames[pinItemPinOffset];
            }
            else if (pinItemPinOffset != 0)
            {
                // A single pin has only offset 0.
                throw new ArgumentOutOfRangeException();
            }
            return Name;
        }

        /// <summary>
        /// Gets the total number of pin names within the pin item 1 if not a pin group, pinGroupPinNames count if a pin group.
        /// </summary>
        /// <returns>The total number of pin names within the pin item 1 if not a pin group, pinGroupPinNames count if a pin group.</returns>
        public ushort GetTotalPinCount()
        {
            // The count is narrowed to ushort. A group with more than 65535 names would wrap to a
            // smaller value.
            return (ushort)(IsPinGroup ? PinGroupPinNames.Count : 1);
        }

        /// <summary>Given a pin index (0,0 lane 0 channel 0 starting), determines whether that pin index is contained within this pin item).</summary>
        /// <param name="pinIndex">The one-dimensional SMU -> REG -> PryB pin index (0-based) to query; whether this PinItem contains that index will be returned.</param>
        /// <returns>True if the PinItem contains a channel with the given index, false otherwise.</returns>
        public bool ContainsPinIndex(int pinIndex)
        {
            // The range is half-open and the sum is computed as int. For example, StartIndex 8
            // with 4 pins contains indexes 8 through 11 but not 12.
            return (pinIndex >= StartIndex) && (pinIndex < StartIndex + GetTotalPinCount());
        }
    }
}
