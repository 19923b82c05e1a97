using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// A class that contains a list of string values to satisfy pin list requirements.
    /// </summary>
    public class Declaration : IDeclaration
    {
        /// <summary>
        /// The list of strongly-typed references.
        /// </summary>
        private List<string> _items;

        /// <summary>
        /// Items in hashset
        /// </summary>
        private HashSet<string> _itemsSet;

        /// <summary>
        /// Default constructor that initializes the Items List and ItemsSet.
        /// </summary>
        public Declaration()
        {
            // The list keeps insertion order and duplicates for Items and AsString. The set only
            // serves Contains, so every change must update both.
            _items = new List<string>();
            _itemsSet = new HashSet<string>();
        }

        /// <summary>
        /// Initializes a Declaration with a string representing a comma delimited pin list.
        /// </summary>
        /// <param name="itemsInCommaSeparatedList">a comma delimited pin list used to initialize the Declaration.</param>
        public Declaration(string itemsInCommaSeparatedList) : this()
        {
            // Goes through the AsString setter, so the text is split and trimmed exactly as a
            // later assignment would be.
            AsString = itemsInCommaSeparatedList;
        }

        /// <summary>
        /// Initializes a Declaration with a IEnumerable of pin strings.
        /// </summary>
        /// <param name="items">Items to add to a new Declaration.</param>
        public Declaration(IEnumerable<string> items) : this()
        {
            AddItems(items);
        }

        /// <summary>
        /// Add a pin to the Items of a Pinlist
        /// </summary>
        /// <param name="item">The pin to add</param>
        public void Add(string item)
        {
            // Both collections are written, so a repeated pin appears twice in Items but counts
            // once for Contains.
            _items.Add(item);
            _itemsSet.Add(item);
        }

        /// <summary>
        /// Used to add a list of string items to the Items list at once.
        /// Uses the Items list Add(IEnumerable collection) method.
        /// </summary>
        /// <param name="items">Collection of new items to add to Items.</param>
        public void AddItems(IEnumerable<string> items)
        {
            // A null sequence throws here, before any item is added.
            foreach (var item in items)
            {
                Add(item);
            }
        }

        /// <summary>
        /// Gets the entire pin list as a string[]
        /// </summary>
        /// <returns>The PinList items as a string array</returns>
        public string[] GetItemsAsArray()
        {
            // ToArray returns a new array, so changing it does not alter the declaration.
            return _items.ToArray();
        }

        /// <summary>
        /// List of items (usually pin names) contained in this declaration.
        /// </summary>
        public IReadOnlyList<string> Items => _items;

        /// <summary>
        /// A simple comma delimited string representing the items in the list.
        /// </summary>
        public string AsString
        {
            // The ", " separator lets the setter parse the result back. For example, ["A","B"]
            // gives "A, B", which yields ["A","B"] again.
            get { return string.Join(", ", _items); }
            set
            {
                // Blank entries are dropped and the rest trimmed, so "A, ,B " gives ["A","B"]. A
                // null value throws.
                var items = value.Split(',')
                    .Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => x.Trim()).ToArray();
                // Both collections are replaced, not appended to, and built from the same array so
                // they stay in step.
                _items = new List<string>(items);
                _itemsSet = new HashSet<string>(items);
            }
        }

        /// <summary>
        /// Given an item (usually pin name) check if it is contained inside this declaration.
        /// </summary>
        /// <param name="item">Item (e.g. pin name)</param>
        /// <returns>True if the item can be found within this declaration</returns>
        public bool Contains(string item)
        {
            // The set uses the default string comparer, so the match is case-sensitive.
            return _itemsSet.Contains(item);
        }
    }
}
