namespace NationalInstruments.PatternBasedDigital.Model
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using NationalInstruments.Semiconductor.Specifications;
    using NationalInstruments.SourceModel;

    /// <summary>
    /// DutBringupModel - This is a model acting as the content of a BindingElement
    /// It is a sealed class, i.e. this model is expected to have no extensibility.
    /// </summary>
    public sealed class DutBringupModel : Content
    {
        #region Fields
        private readonly OwnerComponentCollection _components;

        // Values for each of the input properties.
        /// <summary>
        /// User readable dut bringup name.
        /// </summary>
        private string _name = string.Empty;

        /// <summary>
        /// Dut bringup comment.
        /// </summary>
        private string _comment = string.Empty;

        /// <summary>
        /// Specifies the pattern name of the dut bringup pattern.
        /// </summary>
        private string _dutBringupPatternName = string.Empty;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="DutBringupModel"/> class.
        /// </summary>
        public DutBringupModel()
        {
            // The typed accessors below call Single(), so exactly one of each component must be
            // added here; a missing or duplicated type makes them throw.
            _components = new OwnerComponentCollection(this);
            AddComponent(new RelayConfigurationModel());
            AddComponent(new ContinuityModel());
            AddComponent(new PowerSequenceModel());
        }

        /// <summary>
        /// Creates the model from the stored XML element.
        /// </summary>
        /// <param name="elementCreateInfo">The info used to instantiate the model.</param>
        /// <returns>A new instance of the <see cref="DutBringupModel"/> class.</returns>
        public static DutBringupModel Create(IElementCreateInfo elementCreateInfo)
        {
            // Without a host the model is constructed directly; otherwise the host creates the
            // instance.
            var model = elementCreateInfo.Host == null ? new DutBringupModel() : elementCreateInfo.Host.CreateInstance<DutBringupModel>();
            // Init runs after construction, so the three components already exist when it runs.
            model.Init(elementCreateInfo);
            return model;
        }

        /// <summary>
        /// Provides a mechanism for associating <see cref="Content"/> with an
        /// owning <see cref="Element"/>.  Rather than maintaining the components as
        /// a list for each model it is extremely preferable to simply return the
        /// <see cref="OwnerComponentCollection"/> subclass provided in the
        /// parameter that owns the components but is a read-only collection.
        /// </summary>
        public override IEnumerable<Element> Components => _components;

        /// <summary>
        /// Gets the relay configuration model.
        /// </summary>
        public RelayConfigurationModel RelayConfigurationModel => _components.OfType<RelayConfigurationModel>().Single();

        /// <summary>
        /// Gets the continuity model.
        /// </summary>
        public ContinuityModel ContinuityModel => _components.OfType<ContinuityModel>().Single();

        /// <summary>
        /// Gets the power sequence model.
        /// </summary>
        public PowerSequenceModel PowerSequenceModel => _components.OfType<PowerSequenceModel>().Single();

        /// <summary>
        /// Gets or sets the readable name of the dut bringup source.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                // Equal values are skipped, so setting the current value enlists nothing in the
                // transaction.
                if (_name != value)
                {
                    var oldValue = _name;
                    _name = value;
                    // The undo callback writes the field directly rather than going through the
                    // setter, so restoring a value does not enlist a new item.
                    TransactionRecruiter.EnlistPropertyItem(this, nameof(Name), oldValue, value, (c, _) => _name = c);
                }
            }
        }

        /// <summary>
        /// Gets or sets the comment of this source
        /// </summary>
        public string Comment
        {
            get
            {
                return _comment;
            }

            set
            {
                if (_comment != value)
                {
                    var oldValue = _comment;
                    _comment = value;
                    // Same pattern as Name: the callback assigns the field, not the property.
                    TransactionRecruiter.EnlistPropertyItem(this, nameof(Comment), oldValue, value, (c, _) => _comment = c);
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the dut bringup pattern
        /// </summary>
        public string DutBringupPatternName
        {
            get
            {
                return _dutBringupPatternName;
            }

            set
            {
                if (_dutBringupPatternName != value)
                {
                    var oldValue = _dutBringupPatternName;
                    _dutBringupPatternName = value;
                    // Same pattern as Name: the callback assigns the field, not the property.
                    TransactionRecruiter.EnlistPropertyItem(this, nameof(DutBringupPatternName), oldValue, value, (c, _) => _dutBringupPatternName = c);
                }
            }
        }

        /// <summary>
        /// Saves the model to the provided stream.
        /// </summary>
        /// <param name="stream">The stream to save to.</param>
        public void Save(Stream stream)
        {
            // Name is not copied into the saved configuration; only the comment and pattern name
            // are.
            var model = new FormulaBasedDutBringupConfiguration() { Comment = Comment, DutBringupPatternName = DutBringupPatternName };
            model.RelayConfiguration.RelayConfigurationName = this.RelayConfigurationModel.RelayConfigurationName;
            model.RelayConfiguration.PostDelay = this.RelayConfigurationModel.RelayConfigurationDelay;
            // Times are formatted with the invariant culture so the file does not depend on the
            // machine locale, e.g. 0.5 is written as "0.5", never "0,5".
            model.ContinuityTest.SetApertureTime(this.ContinuityModel.ApertureTime.ToString(CultureInfo.InvariantCulture));
            model.ContinuityTest.SetSettlingTime(this.ContinuityModel.SettlingTime.ToString(CultureInfo.InvariantCulture));
            // Items are added in collection order, so the saved file keeps the order shown in the
            // model.
            foreach (var continuityItem in this.ContinuityModel.ContinuityItems)
            {
                model.ContinuityTest.AddContinuityTestItem(continuityItem.Configuration);
            }

            foreach (var powerSequenceItem in this.PowerSequenceModel.PowerSequenceItems)
            {
                // Power sequence items keep their collection order, which is the sequence order
                // written to the file.
                model.PowerSequence.AddPowerSequenceItem(powerSequenceItem.Configuration);
            }

            // The writer writes to the caller's stream; this method neither opens nor disposes it.
            new DutBringupFileWriter().WriteDutBringup(model, stream);
        }
    }
}
