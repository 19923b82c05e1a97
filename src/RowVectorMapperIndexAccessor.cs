using System;
using System.Collections.Generic;

namespace NationalInstruments.PatternBasedDigital.Model
{
	/// <summary>
	/// This class consists of getter/setter functions used to index to a given TItem and TParent in
	/// a RowVectorMapper. Used to consolidate getter/setter logic, like handling verbose/non-verbose
	/// mode. For "item" accessors, the TParent you are accessing is assumed to be implied by TItem
	/// (e.g. a TItem of type StreamChunk implies a parent of TStream). This class also consists of a
	/// setter function that must be called in the event of writing to the enumerable that will update
	/// all relevant start indices.
	/// </summary>
	/// <typeparam name="TItem">The type of the items being contained (e.g. StreamChunk for TStream).</typeparam>
	/// <typeparam name="TParent">The type of the container that is containing <typeparamref name="TItem"/>.</typeparam>
	internal class RowVectorMapperIndexAccessor<TItem, TParent> : IComparer<TItem> where TItem : new()
	{
		private readonly Func<TItem, int> _startIndexAccessor;
		private readonly Func<TItem, int, TItem> _startIndexUpdater;
		private readonly Func<TItem, int> _countAccessor;
		private readonly Func<TParent, int> _parentCountAccessor;

		public bool AffectedByScanCollapsedState
		{
			get;
		}

		/// <summary>
		/// Initializes an instance of RowVectorMapperIndexAccessor.
		/// </summary>
		/// <param name="startIndexAccessor">The function that returns the StartIndex of a given item.</param>
		/// <param name="startIndexUpdater">The function that returns an updated <typeparamref name="TItem"/> with a new startIndex provided.</param>
		/// <param name="countAccessor">The function that returns the Count of a given item.</param>
		/// <param name="parentCountAccessor">The function that returns the Count of a given parent.</param>
		/// <param name="affectedByScanCollapsedState">Denotes whether to update start index values for items with scan collapsing.</param>
		public RowVectorMapperIndexAccessor(Func<TItem, int> startIndexAccessor, Func<TItem, int, TItem> startIndexUpdater, Func<TItem, int> countAccessor, Func<TParent, int> parentCountAccessor, bool affectedByScanCollapsedState, List<RowVectorMapperIndexAccessor<TItem, TParent>> indexAccessors)
		{
			_startIndexAccessor = startIndexAccessor;
			_startIndexUpdater = startIndexUpdater;
			_countAccessor = countAccessor;
			_parentCountAccessor = parentCountAccessor;
			AffectedByScanCollapsedState = affectedByScanCollapsedState;
			// Every instance adds itself to the caller's list here, so the caller must not add it
			// again or it will be listed twice.
			indexAccessors.Add(this);
		}

		public int GetStartIndex(TItem item)
		{
			return _startIndexAccessor.Invoke(item);
		}

		public int GetCount(TItem item)
		{
			return _countAccessor.Invoke(item);
		}

		public int GetNextStartIndex(TItem item)
		{
			return _startIndexAccessor.Invoke(item) + _countAccessor.Invoke(item);
		}

		public int GetParentCount(TParent parent)
		{
			return _parentCountAccessor.Invoke(parent);
		}

		// IComparer interface member. Returns difference between StartIndex of two items.
		public int Compare(TItem x, TItem y)
		{
			// Only start indices are compared and counts are ignored, so two items that start at
			// the same index compare as equal.
			return _startIndexAccessor.Invoke(x) - _startIndexAccessor.Invoke(y);
		}

		/// <summary>
		/// Should be called instead of calling BinarySearch on the actual list directly if you also
		/// have an instance of RowVectorMapperIndexAccessor. This function creates an empty item with
		/// the required startIndex parameter and passes it as the value to compare with the actual list
		/// of TItems.
		/// </summary>
		/// <param name="list">List of items</param>
		/// <param name="index">Index for empty item to search for.</param>
		/// <returns>Index of enumerable where item was found (or a bitwise-complement if not found), or the bitwise complement of the sort index if nothing is found.</returns>
		public int BinarySearch(List<TItem> list, int index)
		{
			// The probe is a default TItem with only its start index set, so the search matches on
			// start index alone. For starts 0, 4, 10, searching for 10 returns 2 and searching for
			// 6 returns ~2 (-3), the insertion point.
			return list.BinarySearch(_startIndexUpdater(new TItem(), index), this);
		}

		/// <summary>
		/// Same as the other version, but for slices.
		/// </summary>
		public int BinarySearch(AutoCompressedListSlice<TItem> list, int index)
		{
			return list.BinarySearch(_startIndexUpdater(new TItem(), index), this);
		}

		/// <summary>
		/// Evaluated once per closed generic type, not on every update.
		/// </summary>
		private static readonly bool ItemIsValueType = typeof(TItem).IsValueType;

		/// <summary>
		/// Updates the startIndex of an item of <paramref name="list"/> at index <paramref name="listIndex"/>.
		/// </summary>
		/// <param name="list">The list containing the item.</param>
		/// <param name="listIndex">The index within <paramref name="list"/> of the item to be updated.</param>
		public void UpdateStartIndexFromPrevious(List<TItem> list, int listIndex)
		{
			// The first item always starts at 0. Any other item starts where its predecessor ends:
			// a predecessor at 4 with count 3 gives 7.
			int newStartIndex = listIndex > 0 ? GetNextStartIndex(list[listIndex - 1]) : 0;
			var updatedItem = _startIndexUpdater(list[listIndex], newStartIndex);
			// We have to do this since the new struct value is a copy of what's in the list.
			if (ItemIsValueType)
			{
				// For reference types nothing is written back, so the updater must change the
				// instance it is given.
				list[listIndex] = updatedItem;
			}
		}

		/// <summary>
		/// Updates the start indices of all items in <paramref name="list"/> starting at the specified index.
		/// </summary>
		/// <param name="list">The list containing items to be updated.</param>
		/// <param name="listIndexToBeginUpdate">The index from which to start updating items.</param>
		/// <param name="forScanCollapseOrExpand">Scan collapsing/expanding</param>
		public void UpdateStartIndices(IList<TItem> list, int listIndexToBeginUpdate, bool forScanCollapseOrExpand)
		{
			// Nothing is done when the range starts past the last item. A scan collapse or expand
			// also leaves accessors alone unless they are flagged as affected.
			// listIndexToBeginUpdate must lie between 0 and Count.
			if (listIndexToBeginUpdate == list.Count || (forScanCollapseOrExpand && !AffectedByScanCollapsedState))
			{
				return;
			}
			int currentStartIndex = listIndexToBeginUpdate > 0 ? GetNextStartIndex(list[listIndexToBeginUpdate - 1]) : 0;
			for (int listIndex = listIndexToBeginUpdate; listIndex < list.Count; listIndex++)
			{
				var updatedItem = _startIndexUpdater(list[listIndex], currentStartIndex);
				// We have to do this since the new struct value is a copy of what's in the list.
				if (ItemIsValueType)
				{
					list[listIndex] = updatedItem;
				}
				// The running sum lays items end to end: from 7 with counts 3 and 5, the starts
				// become 7 and 10, and the next would be 15.
				currentStartIndex += GetCount(updatedItem);
			}
		}
	}
}
