// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): resolves the formulas of the providers registered with it.
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// Resolves the dirty formulas of its registered <see cref="IFormulaProvider"/>s; refreshes can be deferred by a nesting counter.
    /// </summary>
    public class FormulaResolver
    {
        private readonly List<IFormulaProvider> _providers = new List<IFormulaProvider>();
        private int _deferRefreshCount;
        private bool _refreshPending;

        /// <summary>
        /// Defers refreshes until the matching <see cref="DecrementDeferRefresh"/>; calls nest.
        /// </summary>
        public void IncrementDeferRefresh()
        {
            _deferRefreshCount++;
        }

        /// <summary>
        /// Ends one deferral; the outermost one performs a refresh that was asked for meanwhile.
        /// </summary>
        public void DecrementDeferRefresh()
        {
            if (_deferRefreshCount > 0)
            {
                _deferRefreshCount--;
            }

            if (_deferRefreshCount == 0 && _refreshPending)
            {
                Refresh();
            }
        }

        /// <summary>
        /// Resolves the dirty formulas of the registered providers, or remembers to do so when refreshes are deferred.
        /// </summary>
        public void Refresh()
        {
            if (_deferRefreshCount > 0)
            {
                _refreshPending = true;
                return;
            }

            _refreshPending = false;
            foreach (var formula in _providers.SelectMany(x => x.Formulas).Distinct().Where(x => x.IsDirty).ToList())
            {
                formula.Resolve();
            }
        }

        /// <summary>
        /// Registers a provider (again is harmless) and, when <paramref name="refresh"/>, refreshes.
        /// </summary>
        public void AddFormulaProvider(IFormulaProvider provider, bool refresh)
        {
            if (!_providers.Contains(provider))
            {
                _providers.Add(provider);
            }

            if (refresh)
            {
                Refresh();
            }
        }

        /// <summary>
        /// Unregisters a provider (when not registered, nothing happens) and, when <paramref name="refresh"/>, refreshes.
        /// </summary>
        public void RemoveFormulaProvider(IFormulaProvider provider, bool refresh)
        {
            _providers.Remove(provider);
            if (refresh)
            {
                Refresh();
            }
        }

        /// <summary>
        /// Gets the formulas the given formulas reference, transitively. The formulas this stand-in resolves are
        /// plain numbers that reference nothing, so the set is empty.
        /// </summary>
        public IEnumerable<Formula> GetAllFormulasUponWhichTheseFormulasDepend(IEnumerable<Formula> formulas)
        {
            return Enumerable.Empty<Formula>();
        }
    }
}
