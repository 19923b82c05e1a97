using System.Collections.Generic;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// A dictionary that tells derived classes about every entry added and removed, so that they can keep data derived from the entries.
    /// </summary>
    /// <typeparam name="TKey">The key type.</typeparam>
    /// <typeparam name="TValue">The value type.</typeparam>
    public class InstrumentedDictionary<TKey, TValue>
    {
        /// <summary>
        /// Entries live only here, so every change goes through the members below and derived
        /// classes are always told.
        /// </summary>
        private readonly Dictionary<TKey, TValue> _dictionary = new Dictionary<TKey, TValue>();

        /// <summary>
        /// Called after an entry was added.
        /// </summary>
        protected virtual void OnAdded(TKey key, TValue value)
        {
        }

        /// <summary>
        /// Called when an entry is removed, before it is removed.
        /// </summary>
        protected virtual void OnRemove(TKey key, TValue value)
        {
        }

        /// <summary>
        /// Called after all entries were removed.
        /// </summary>
        protected virtual void OnClear()
        {
        }

        /// <summary>
        /// Gets or sets the value of a key. Replacing a value reports the old entry as removed before the new one as added.
        /// </summary>
        public TValue this[TKey key]
        {
            get => _dictionary[key];
            set
            {
                // Removing first reports the old entry through OnRemove and keeps Add from
                // throwing on an existing key; for a new key nothing is reported here.
                Remove(key);
                _dictionary.Add(key, value);
                OnAdded(key, value);
            }
        }

        /// <summary>
        /// Gets the values.
        /// </summary>
        public ICollection<TValue> Values => _dictionary.Values;

        /// <summary>
        /// Removes the entry of a key.
        /// </summary>
        /// <returns>True if the key existed.</returns>
        public bool Remove(TKey key)
        {
            if (!_dictionary.TryGetValue(key, out var value))
            {
                return false;
            }
            // Called while the entry is still present, so derived data can be updated from it.
            OnRemove(key, value);
            return _dictionary.Remove(key);
        }

        /// <summary>
        /// Gets the value of a key if the key exists.
        /// </summary>
        public bool TryGetValue(TKey key, out TValue value)
        {
            return _dictionary.TryGetValue(key, out value);
        }

        /// <summary>
        /// Removes all entries.
        /// </summary>
        public void Clear()
        {
            _dictionary.Clear();
            // Entries are not reported one by one on clear, so derived data must be reset as a
            // whole.
            OnClear();
        }
    }
}
