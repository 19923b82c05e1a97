using System.Collections.Generic;
using System.Linq;
using NationalInstruments.DynamicProperties;
using NationalInstruments.PatternBasedDigital.Model.Resources;
using NationalInstruments.Semiconductor.Specifications;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Power Sequence item model implementation
    /// </summary>
    public class PowerSequenceItemModel : Content, IFormulaProvider
    {
        private readonly OwnerComponentCollection _components;
        private UnitAwareNumericValue _actualDelay;

        /// <inheritdoc/>
        public PowerSequenceItemModel(FormulaBasedPowerSequenceItemConfiguration configuration)
        {
            // The collection must exist before AddComponent below adds the delay formula to it.
            _components = new OwnerComponentCollection(this);
            Configuration = configuration;
            // This is the only component added here, so Formulas yields just the post-source delay
            // formula unless more FormulaReference components are added.
            AddComponent(PostSourceDelay = new FormulaReference(configuration.PostSourceDelay, LocalizedStrings.PowerSequence_PostSourceDelay));
        }

        /// <inheritdoc/>
        public FormulaBasedPowerSequenceItemConfiguration Configuration { get; }

        /// <inheritdoc/>
        public override IEnumerable<Element> Components => _components;

        /// <summary>
        /// Gets or sets the pin related to the voltage value
        /// </summary>
        public string PinItem
        {
            get { return Configuration.Pin; }

            set
            {
                if (Configuration.Pin != value)
                {
                    // Validation comes before the write, so a rejected name never reaches
                    // Configuration.
                    PatternDefinition.ValidateIdentifier(value);
                    string oldPin = Configuration.Pin;
                    Configuration.Pin = value;
                    // The old value and a setter for Configuration.Pin are enlisted so the
                    // transaction can write either value back.
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        "PinItem",
                        oldPin,
                        value,
                        (c, _) => Configuration.Pin = c,
                        TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// The step delay formula that occurs after the voltage step is complete.
        /// </summary>
        public FormulaReference PostSourceDelay { get; }

        /// <summary>
        /// Gets or sets the actual source delay value as computed by the resolver.
        /// </summary>
        public UnitAwareNumericValue ActualDelay
        {
            get { return _actualDelay; }
            set
            {
                // ActualDelay lives only in this model, not in Configuration, and only a
                // property-changed notice is enlisted, with no old value.
                if (_actualDelay != value)
                {
                    _actualDelay = value;
                    TransactionRecruiter.EnlistPropertyChanged(this, nameof(ActualDelay));
                }
            }
        }

        /// <summary>
        /// The user-supplied comment.
        /// </summary>
        public string Comment
        {
            get { return Configuration.Comment; }

            set
            {
                // No identifier check here: any string, including null or empty, is accepted as a
                // comment.
                if (Configuration.Comment != value)
                {
                    string oldComment = Configuration.Comment;
                    Configuration.Comment = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        "Comment",
                        oldComment,
                        value,
                        (c, _) => Configuration.Comment = c,
                        TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// Gets the owning <see cref="FormulaResolver"/>
        /// </summary>
        public FormulaResolver OwningFormulaResolver { get; set; }

        /// <summary>
        /// Gets whether variables are referenceable
        /// </summary>
        public bool VariablesAreReferenceable => false;

        /// <summary>
        /// Gets the collection of formulas owned by the formula provider.
        /// </summary>
        public IEnumerable<Formula> Formulas
        {
            // Deferred query over the components, so it reflects formulas added later.
            get { return Components.OfType<FormulaReference>().Select(x => x.Formula); }
        }
    }
}
