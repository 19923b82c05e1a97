using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Semiconductor.Specifications;
using NationalInstruments.SourceModel;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Represents a single digital pin level set.
    /// </summary>
    public class DigitalPinLevelSetModel : Content, IPinLevelSet, IFormulaProvider
    {
        private readonly OwnerComponentCollection _components;
        private readonly IFormulaBasedDigitalPinLevelSet _formulaBasedDigitalPinLevelSet;
        private readonly FormulaReference _vilFormulaReference;
        private readonly FormulaReference _vihFormulaReference;
        private readonly FormulaReference _volFormulaReference;
        private readonly FormulaReference _vohFormulaReference;
        private readonly FormulaReference _vtermFormulaReference;
        private readonly FormulaReference _iolFormulaReference;
        private readonly FormulaReference _iohFormulaReference;
        private readonly FormulaReference _vcomFormulaReference;

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalPinLevelSetModel"/> class.
        /// </summary>
        /// <param name="digitalPinLevelSet">The <see cref="IFormulaBasedDigitalPinLevelSet"/> containing the raw values.</param>
        public DigitalPinLevelSetModel(IFormulaBasedDigitalPinLevelSet digitalPinLevelSet)
        {
            // The backing set is held, not copied, so every setter below writes straight into the
            // object the caller passed in.
            _formulaBasedDigitalPinLevelSet = digitalPinLevelSet;
            _components = new OwnerComponentCollection(this);
            // Components are added in this order (Vih, Vil, Voh, Vol, Vterm, Vcom, Iol, Ioh), and
            // Formulas and FormulaReferences enumerate them in the same order, not in field order.
            AddComponent(_vihFormulaReference = new FormulaReference(digitalPinLevelSet.Vih, "Vih"));
            AddComponent(_vilFormulaReference = new FormulaReference(digitalPinLevelSet.Vil, "Vil"));
            AddComponent(_vohFormulaReference = new FormulaReference(digitalPinLevelSet.Voh, "Voh"));
            AddComponent(_volFormulaReference = new FormulaReference(digitalPinLevelSet.Vol, "Vol"));
            AddComponent(_vtermFormulaReference = new FormulaReference(digitalPinLevelSet.Vterm, "Vterm"));
            AddComponent(_vcomFormulaReference = new FormulaReference(digitalPinLevelSet.Vcom, "Vcom"));
            AddComponent(_iolFormulaReference = new FormulaReference(digitalPinLevelSet.Iol, "Iol"));
            AddComponent(_iohFormulaReference = new FormulaReference(digitalPinLevelSet.Ioh, "Ioh"));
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
        public IFormulaBasedDigitalPinLevelSet FormulaBasedDigitalPinLevelSet
        {
            get
            {
                return _formulaBasedDigitalPinLevelSet;
            }
        }

        /// <summary>
        /// Gets or sets the pins belonging to this pin level set.
        /// </summary>
        public string Pin
        {
            get { return _formulaBasedDigitalPinLevelSet.Pin; }

            set
            {
                // Equal values return early, so assigning the current pin records no empty undo
                // step.
                if (_formulaBasedDigitalPinLevelSet.Pin != value)
                {
                    // Validation runs before the backing value is touched, so if it throws,
                    // neither Pin nor the transaction log changes.
                    PatternDefinition.ValidateIdentifier(value);

                    var oldPin = _formulaBasedDigitalPinLevelSet.Pin;
                    // The new value is applied first and then enlisted with old and new values; on
                    // undo or redo the callback writes the backing set directly, with no
                    // revalidation and no new transaction entry.
                    _formulaBasedDigitalPinLevelSet.Pin = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        "Pin",
                        oldPin,
                        value,
                        (c, _) => _formulaBasedDigitalPinLevelSet.Pin = c,
                        TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// Gets the output driver termination mode to use when driving the specific pins in these settings.
        /// </summary>
        public TerminationMode TerminationMode
        {
            get
            {
                return _formulaBasedDigitalPinLevelSet.TerminationMode;
            }

            set
            {
                // Same pattern as Pin, without identifier validation: any enum value the caller
                // passes is stored.
                if (_formulaBasedDigitalPinLevelSet.TerminationMode != value)
                {
                    var oldTerminationMode = _formulaBasedDigitalPinLevelSet.TerminationMode;
                    _formulaBasedDigitalPinLevelSet.TerminationMode = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        "TerminationMode",
                        oldTerminationMode,
                        value,
                        (c, _) => _formulaBasedDigitalPinLevelSet.TerminationMode = c,
                        TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// Gets the Vil for the pins in this pin level set.
        /// </summary>
        public FormulaReference Vil
        {
            get { return _vilFormulaReference; }
        }

        /// <summary>
        /// Gets the Vih for the pins in this pin level set.
        /// </summary>
        public FormulaReference Vih
        {
            get { return _vihFormulaReference; }
        }

        /// <summary>
        /// Gets the Vol for the pins in this pin level set.
        /// </summary>
        public FormulaReference Vol
        {
            get { return _volFormulaReference; }
        }

        /// <summary>
        /// Gets the Voh for the pins in this pin level set.
        /// </summary>
        public FormulaReference Voh
        {
            get { return _vohFormulaReference; }
        }

        /// <summary>
        /// Gets the Vterm for the pins in this pin level set.
        /// </summary>
        public FormulaReference Vterm
        {
            get { return _vtermFormulaReference; }
        }

        /// <summary>
        /// Gets the Iol_max for the pins in this pin level set.
        /// </summary>
        public FormulaReference Iol
        {
            get { return _iolFormulaReference; }
        }

        /// <summary>
        /// Gets the Ioh_max for the pins in this pin level set.
        /// </summary>
        public FormulaReference Ioh
        {
            get { return _iohFormulaReference; }
        }

        /// <summary>
        /// Gets the Vcom for the pins in this pin level set.
        /// </summary>
        public FormulaReference Vcom
        {
            get { return _vcomFormulaReference; }
        }

        /// <summary>
        /// Gets or sets the comment for the pin level set.
        /// </summary>
        public string Comment
        {
            get
            {
                return _formulaBasedDigitalPinLevelSet.Comment;
            }

            set
            {
                // Equal values, including two nulls, return early, so no undo step is recorded.
                if (_formulaBasedDigitalPinLevelSet.Comment != value)
                {
                    var oldComment = _formulaBasedDigitalPinLevelSet.Comment;
                    _formulaBasedDigitalPinLevelSet.Comment = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        "Comment",
                        oldComment,
                        value,
                        (c, _) => _formulaBasedDigitalPinLevelSet.Comment = c,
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
                // Built lazily over Components, so each enumeration reflects the components
                // present at that moment.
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
