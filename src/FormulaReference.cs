/*
 * Wraps a Formula as model content so that edits to its definition, symbol and comment are
 * enlisted with the transaction recruiter for undo and redo. Definition and symbol changes refresh
 * the shared resolver twice over: once when set, and again whenever the enlisted callback replays
 * a value. Comment changes are enlisted but never refresh. The read-only properties forward
 * straight to the wrapped formula.
 */
using System;
using System.ComponentModel;
using NationalInstruments.SourceModel;
using NationalInstruments.Semiconductor.Specifications;

namespace NationalInstruments.PatternBasedDigital.Model
{
    public class FormulaReference : Content
    {
        private readonly Formula _formula;
        private readonly string _displayName;
        /// <summary>
        /// Optional; the two-argument constructor passes null, so no extra notification follows a
        /// definition change.
        /// </summary>
        private readonly Action _onDefinitionChangedCallback;
            
        public FormulaReference(Formula formula, string displayName)
            : this(formula, displayName, null)
        {
        }

        public FormulaReference(Formula formula, string displayName, Action onDefinitionChangedCallback)
        {
            _formula = formula;
            _displayName = displayName;
            _onDefinitionChangedCallback = onDefinitionChangedCallback;
        }

        public Formula Formula => _formula;

        public string DisplayName => _displayName;

        public string Definition
        {
            get => _formula.Definition;
            set
            {
                // Equal values return early, so no empty transaction item is enlisted and the
                // resolver is not refreshed needlessly.
                if (_formula.Definition != value)
                {
                    string oldValue = _formula.Definition;

                    _formula.Definition = value;
                    FormulaManager.Resolver.Refresh();
                    
                    // The callback reapplies the value it is given and refreshes again, so after
                    // undo or redo the resolved values match the restored definition.
                    this.TransactionRecruiter.EnlistPropertyItem(this, "Definition", oldValue, value, 
                        (c, _) =>
                        {
                            _formula.Definition = c;
                            FormulaManager.Resolver.Refresh();
                        }, 
                        TransactionHints.Semantic);

                    // This runs only for a change made through this setter, never when undo or
                    // redo replays a value through the callback above.
                    _onDefinitionChangedCallback?.Invoke();
                }
            }
        }

        public double Value => _formula.Value;

        public string NamespacedSymbol
        {
            get => _formula.NamespacedSymbol;
            set
            {
                if (_formula.NamespacedSymbol != value)
                {
                    string oldValue = _formula.NamespacedSymbol;

                    _formula.NamespacedSymbol = value;
                    FormulaManager.Resolver.Refresh();

                    // Same pattern as Definition: both the direct set and its replay refresh the
                    // resolver.
                    this.TransactionRecruiter.EnlistPropertyItem(this, "NamespacedSymbol", oldValue, value,
                        (c, _) =>
                        {
                            _formula.NamespacedSymbol = c;
                            FormulaManager.Resolver.Refresh();
                        }, 
                        TransactionHints.Semantic);
                }
            }
        }

        public string Comment
        {
            get => _formula.Comment;
            set
            {
                if (_formula.Comment != value)
                {
                    string oldValue = _formula.Comment;

                    _formula.Comment = value;

                    // Enlisted for undo like the other setters, but with no resolver refresh on
                    // set or replay.
                    this.TransactionRecruiter.EnlistPropertyItem(this, "Comment", oldValue, value,
                        (c, _) => _formula.Comment = c,
                        TransactionHints.Semantic);
                }
            }
        }

        public bool IsDirty => _formula.IsDirty;

        public string Error => _formula.Error;

        // Extra helper that you can use to improve the user experience for formulas when populating user-interfaces
        // and deciding what to do about a specification definition.
        public bool ValueIsValid => Error == null && !IsDirty && (AllowEmpty || !IsEmpty);

        public bool AllowEmpty => _formula.AllowEmpty;
        public bool IsEmpty => _formula.IsEmpty;
    }
}
