// Stand-in for the host editor's document framework (NationalInstruments.SourceModel): the list of an element's components.
using System.Collections;
using System.Collections.Generic;

namespace NationalInstruments.SourceModel
{
    /// <summary>
    /// The components of an element; creating it makes it the store that the owner's AddComponent and its siblings write into.
    /// </summary>
    public sealed class OwnerComponentCollection : IEnumerable<Element>
    {
        private readonly List<Element> _items = new List<Element>();
        private readonly Element _owner;

        /// <summary>
        /// Creates the component store of <paramref name="owner"/>.
        /// </summary>
        public OwnerComponentCollection(Element owner)
        {
            _owner = owner;
            owner.ComponentStore = this;
        }

        /// <summary>
        /// Gets the number of components.
        /// </summary>
        public int Count => _items.Count;

        /// <summary>
        /// Gets the component at <paramref name="index"/>.
        /// </summary>
        public Element this[int index] => _items[index];

        /// <summary>
        /// Removes every component; none of them has an owner afterwards.
        /// </summary>
        public void Clear()
        {
            var removed = _items.ToArray();
            _items.Clear();
            foreach (var component in removed)
            {
                _owner.ClearOwner(component);
            }
        }

        public IEnumerator<Element> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal int IndexOf(Element component) => _items.IndexOf(component);

        internal void Insert(int index, Element component) => _items.Insert(index, component);

        internal bool Remove(Element component) => _items.Remove(component);
    }
}
