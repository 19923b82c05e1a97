using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Semiconductor.Specifications;
using NationalInstruments.SourceModel;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Represents a single PPMU pin level set.
    /// </summary>
    public class PpmuPinLevelSetModel : Content, IPinLevelSet, IFormulaProvider
    {
        private readonly OwnerComponentCollection _components;
        private readonly IFormulaBasedPpmuPinLevelSet _formulaBasedPpmuPinLevelSet;
        private readonly FormulaReference _vfFormulaReference;
        private readonly FormulaReference _ifFormulaReference;
        private readonly FormulaReference _vchFormulaReference;
        private readonly FormulaReference _vclFormulaReference;
        private readonly FormulaReference _irangeFormulaReference;

        /// <summary>
        /// Initializes a new instance of the <see cref="PpmuPinLevelSetModel" /> class.
        /// </summary>
        /// <param name="ppmuPinLevelSet">The <see cref="IFormulaBasedPpmuPinLevelSet"/> containing the raw values.</param>
        public PpmuPinLevelSetModel(IFormulaBasedPpmuPinLevelSet ppmuPinLevelSet)
        {
            // The backing set is held by reference; Pin and Comment read and write it directly, so
            // their changes show through FormulaBasedPpmuPinLevelSet.
            _formulaBasedPpmuPinLevelSet = ppmuPinLevelSet;
            // The collection must exist before the AddComponent calls below.
            _components = new OwnerComponentCollection(this);
            // These five references are the only components added here, so Formulas and
            // FormulaReferences list exactly them unless more are added later.
            AddComponent(_vfFormulaReference = new FormulaReference(ppmuPinLevelSet.Vf, "Vf (Voltage)"));
            AddComponent(_ifFormulaReference = new FormulaReference(ppmuPinLevelSet.If, "If (Current)"));
            AddComponent(_vchFormulaReference = new FormulaReference(ppmuPinLevelSet.Vch, "Vch (Voltage)"));
            AddComponent(_vclFormulaReference = new FormulaReference(ppmuPinLevelSet.Vcl, "Vcl (Voltage)"));
            AddComponent(_irangeFormulaReference = new FormulaReference(ppmuPinLevelSet.IRange, "I Range (Current)"));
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
        public IFormulaBasedPpmuPinLevelSet FormulaBasedPpmuPinLevelSet
        {
            get
            {
                return _formulaBasedPpmuPinLevelSet;
            }
        }

        /// <summary>
        /// Gets or sets the pins belonging to this pin level set.
        /// </summary>
        public string Pin
        {
            get { return _formulaBasedPpmuPinLevelSet.Pin; }

            set
            {
                if (_formulaBasedPpmuPinLevelSet.Pin != value)
                {
                    // Validation comes before the write, so a rejected name never reaches the
                    // backing set.
                    PatternDefinition.ValidateIdentifier(value);

                    var oldPin = _formulaBasedPpmuPinLevelSet.Pin;
                    _formulaBasedPpmuPinLevelSet.Pin = value;
                    // The old value and a setter for the backing Pin are enlisted so the
                    // transaction can write either value back.
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        "Pin",
                        oldPin,
                        value,
                        (c, _) => _formulaBasedPpmuPinLevelSet.Pin = c,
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
        /// Gets the If for the pins in this pin level set.
        /// </summary>
        public FormulaReference If
        {
            get { return _ifFormulaReference; }
        }

        /// <summary>
        /// Gets the Vch for the pins in this pin level set.
        /// </summary>
        public FormulaReference Vch
        {
            get { return _vchFormulaReference; }
        }

        /// <summary>
        /// Gets the Vcl for the pins in this pin level set.
        /// </summary>
        public FormulaReference Vcl
        {
            get { return _vclFormulaReference; }
        }

        /// <summary>
        /// Gets the I Range for the pins in this pin level set.
        /// </summary>
        public FormulaReference IRange
        {
            get { return _irangeFormulaReference; }
        }

        /// <summary>
        /// Gets or sets the comment for the pin level set.
        /// </summary>
        public string Comment
        {
            get
            {
                return _formulaBasedPpmuPinLevelSet.Comment;
            }

            set
            {
                // No identifier check here: any string, including null or empty, is accepted as a
                // comment.
                if (_formulaBasedPpmuPinLevelSet.Comment != value)
                {
                    var oldComment = _formulaBasedPpmuPinLevelSet.Comment;
                    _formulaBasedPpmuPinLevelSet.Comment = value;
                    // Enlisted like Pin, with a setter that writes the backing Comment.
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        "Comment",
                        oldComment,
                        value,
                        (c, _) => _formulaBasedPpmuPinLevelSet.Comment = c,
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
                // Built from the components rather than the fields, so any FormulaReference added
                // later is included too.
                return Components.OfType<FormulaReference>().Select(x => x.Formula);
            }
        }

        /// <inheritdoc />
        public IEnumerable<FormulaReference> FormulaReferences
        {
            get
            {
                // Deferred query; it yields the same references as the Vf, If, Vch, Vcl and IRange
                // properties.
                return Components.OfType<FormulaReference>();
            }
        }
    }
}
