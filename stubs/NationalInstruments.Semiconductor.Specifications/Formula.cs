// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): a formula, the text a user typed for a value and the value it resolves to.
using System;
using System.ComponentModel;
using System.Globalization;

namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// A formula: its <see cref="Definition"/> is what the user typed; a <see cref="FormulaResolver"/> resolves it into
    /// <see cref="Value"/> (base units) or an <see cref="Error"/>. This stand-in resolves a number with an optional
    /// SI-prefixed unit ("10 ns", "1.8 V", "2 mA"); anything else gets an error and no value.
    /// </summary>
    public class Formula : INotifyPropertyChanged
    {
        private string _definition;
        private double _value = double.NaN;
        private string _error;

        /// <summary>
        /// Initializes a new, not yet resolved (dirty) formula.
        /// </summary>
        /// <param name="definition">The text of the formula.</param>
        /// <param name="allowEmpty">Whether an empty definition is a valid (unused) value.</param>
        public Formula(string definition, bool allowEmpty)
        {
            _definition = definition ?? string.Empty;
            AllowEmpty = allowEmpty;
            IsDirty = true;
        }

        /// <inheritdoc/>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the text of the formula; setting another text marks the formula dirty until the next refresh.
        /// </summary>
        public string Definition
        {
            get => _definition;
            set
            {
                if (_definition != value)
                {
                    _definition = value ?? string.Empty;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets the resolved value in base units (NaN when there is none); valid when <see cref="Error"/> is null and the formula is not dirty.
        /// </summary>
        public double Value => _value;

        /// <summary>
        /// Gets the resolution error, or null.
        /// </summary>
        public string Error => _error;

        /// <summary>
        /// Gets or sets the name other formulas reference this formula by.
        /// </summary>
        public string NamespacedSymbol { get; set; }

        /// <summary>
        /// Gets whether other formulas can reference this formula (it has a symbol).
        /// </summary>
        public bool CanBeReferenced => !string.IsNullOrEmpty(NamespacedSymbol);

        /// <summary>
        /// Gets or sets the user's comment.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Gets or sets whether the definition changed since the formula was last resolved.
        /// </summary>
        public bool IsDirty { get; set; }

        /// <summary>
        /// Gets whether an empty definition is allowed.
        /// </summary>
        public bool AllowEmpty { get; }

        /// <summary>
        /// Gets whether the definition is empty.
        /// </summary>
        public bool IsEmpty => string.IsNullOrWhiteSpace(_definition);

        /// <summary>
        /// Resolves the definition into <see cref="Value"/> or <see cref="Error"/> and clears <see cref="IsDirty"/>;
        /// raises PropertyChanged("Value") when the value changes. Called by <see cref="FormulaResolver.Refresh"/>.
        /// </summary>
        public void Resolve()
        {
            UnitAwareNumericValue parsed = null;
            _error = IsEmpty || UnitAwareNumericValue.TryParse(_definition, CultureInfo.InvariantCulture, out parsed)
                ? null
                : string.Format(CultureInfo.CurrentCulture, "'{0}' is not a number with an optional unit.", _definition);
            double value = parsed?.NumericValueInBaseUnits ?? double.NaN;
            IsDirty = false;
            if (!value.Equals(_value))
            {
                _value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }
    }
}
