using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Semiconductor.Specifications;
using NationalInstruments.SourceModel;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Represents a single power pin level set.
    /// </summary>
    public class PowerPinLevelSetModel : Content, IPinLevelSet, IFormulaProvider
    {
        /// <summary>
        /// The six formula references wrap the matching raw values of the backing set and are also
        /// added as the model's components.
        /// </summary>
        private readonly OwnerComponentCollection _components;
        private readonly IFormulaBasedPowerPinLevelSet _formulaBasedPowerPinLevelSet;
        private readonly FormulaReference _vfFormulaReference;
        private readonly FormulaReference _icFormulaReference;
        private readonly FormulaReference _ifFormulaReference;
        private readonly FormulaReference _vcFormulaReference;
        private readonly FormulaReference _irangeFormulaReference;
        private readonly FormulaReference _vrangeFormulaReference;

        /// <summary>
        /// Initializes a new instance of the <see cref="PowerPinLevelSetModel" /> class.
        /// </summary>
        /// <param name="powerPinLevelSet">The <see cref="IFormulaBasedPowerPinLevelSet"/> containing the raw values.</param>
        public PowerPinLevelSetModel(IFormulaBasedPowerPinLevelSet powerPinLevelSet)
        {
            // powerPinLevelSet is dereferenced below, so it must not be null. Formulas and
            // FormulaReferences enumerate the components, not these fields.
            _formulaBasedPowerPinLevelSet = powerPinLevelSet;
            _components = new OwnerComponentCollection(this);
            AddComponent(_vfFormulaReference = new FormulaReference(powerPinLevelSet.Vf, "Vf (Voltage)"));
            AddComponent(_icFormulaReference = new FormulaReference(powerPinLevelSet.Ic, "Ic (Current)"));
            AddComponent(_ifFormulaReference = new FormulaReference(powerPinLevelSet.If, "If (Current)"));
            AddComponent(_vcFormulaReference = new FormulaReference(powerPinLevelSet.Vc, "Vc (Voltage)"));
            AddComponent(_irangeFormulaReference = new FormulaReference(powerPinLevelSet.IRange, "I Range (Current)"));
            AddComponent(_vrangeFormulaReference = new FormulaReference(powerPinLevelSet.VRange, "V Range (Voltage)"));
        }

        /// <inheritdoc/>
        public override IEnumerable<Element> Components
        {
            get
            {
                return _components;
            }
        }

        /// <summary>
        /// Gets the backing pin level set, containing the raw formula strings.
        /// </summary>
        public IFormulaBasedPowerPinLevelSet FormulaBasedPowerPinLevelSet
        {
            get
            {
                return _formulaBasedPowerPinLevelSet;
            }
        }

        /// <summary>
        /// Gets or sets the pins belonging to this pin level set.
        /// </summary>
        public string Pin
        {
            get { return _formulaBasedPowerPinLevelSet.Pin; }

            set
            {
                // Setting the same value does nothing: there is no validation and no transaction
                // entry.
                if (_formulaBasedPowerPinLevelSet.Pin != value)
                {
                    // Validation runs before the backing set is changed.
                    PatternDefinition.ValidateIdentifier(value);

                    var oldPin = _formulaBasedPowerPinLevelSet.Pin;
                    // The new value is written first. The enlisted item carries the old and new
                    // values. Its callback writes the value it is given straight to the backing
                    // set, bypassing this setter, so it neither validates nor enlists again.
                    _formulaBasedPowerPinLevelSet.Pin = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        "Pin",
                        oldPin,
                        value,
                        (c, _) => _formulaBasedPowerPinLevelSet.Pin = c,
                        TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// Gets the Vf for the pins in this pin level set.
        /// </summary>
        public FormulaReference Vf
        {
            get { return _vfFormulaReference; }
        }

        /// <summary>
        /// Gets the Ic_max for the pins in this pin level set.
        /// </summary>
        public FormulaReference Ic
        {
            get { return _icFormulaReference; }
        }

        /// <summary>
        /// Gets the If for the pins in this pin level set.
        /// </summary>
        public FormulaReference If
        {
            get { return _ifFormulaReference; }
        }

        /// <summary>
        /// Gets the Vc_max for the pins in this pin level set.
        /// </summary>
        public FormulaReference Vc
        {
            get { return _vcFormulaReference; }
        }

        /// <summary>
        /// Gets the I Range for the pins in this pin level set.
        /// </summary>
        public FormulaReference IRange
        {
            get { return _irangeFormulaReference; }
        }

        /// <summary>
        /// Gets the V Range for the pins in this pin level set.
        /// </summary>
        public FormulaReference VRange
        {
            get { return _vrangeFormulaReference; }
        }

        /// <summary>
        /// Gets or sets the sense setting for the pins in this pin level set.
        /// </summary>
        public DCPowerMeasurementSense Sense
        {
            get
            {
                return _formulaBasedPowerPinLevelSet.Sense;
            }

            set
            {
                // Same pattern as Pin, without validation.
                if (_formulaBasedPowerPinLevelSet.Sense != value)
                {
                    var oldSense = _formulaBasedPowerPinLevelSet.Sense;
                    _formulaBasedPowerPinLevelSet.Sense = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        "Sense",
                        oldSense,
                        value,
                        (c, _) => _formulaBasedPowerPinLevelSet.Sense = c,
                        TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// Gets or sets the comment for the pin level set.
        /// </summary>
        public string Comment
        {
            get
            {
                return _formulaBasedPowerPinLevelSet.Comment;
            }

            set
            {
                // Same pattern as Pin, without validation. Null is compared like any other string.
                if (_formulaBasedPowerPinLevelSet.Comment != value)
                {
                    var oldComment = _formulaBasedPowerPinLevelSet.Comment;
                    _formulaBasedPowerPinLevelSet.Comment = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        "Comment",
                        oldComment,
                        value,
                        (c, _) => _formulaBasedPowerPinLevelSet.Comment = c,
                        TransactionHints.Semantic);
                }
            }
        }

        /// <inheritdoc />
        public FormulaResolver OwningFormulaResolver { get; set; }

        /// <inheritdoc />
        public bool VariablesAreReferenceable { get { return false; } }

        /// <inheritdoc />
        public IEnumerable<Formula> Formulas
        {
            get
            {
                // Evaluated on each enumeration, so it reflects the components present at that
                // time.
                return Components.OfType<FormulaReference>().Select(x => x.Formula);
            }
        }

        /// <inheritdoc />
        public IEnumerable<FormulaReference> FormulaReferences
        {
            get
            {
                return Components.OfType<FormulaReference>();
            }
        }
    }
}
