using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.DynamicProperties;
using NationalInstruments.Semiconductor.Specifications;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Extends <see cref="Content"/> to add simple power sequence items.
    /// </summary>
    public sealed class PowerSequenceModel : Content
    {
        private readonly OwnerComponentCollection _components;

        /// <inheritdoc/>
        public PowerSequenceModel()
        {
            // The collection must exist before any Add, Insert or Move call uses AddComponent and
            // its siblings.
            _components = new OwnerComponentCollection(this);
        }

        /// <inheritdoc/>
        public static PowerSequenceModel Create(IElementCreateInfo elementCreateInfo)
        {
            // With a host the host creates the instance, otherwise it is built directly; Init runs
            // in both cases.
            PowerSequenceModel model = elementCreateInfo.Host == null ? new PowerSequenceModel() : elementCreateInfo.Host.CreateInstance<PowerSequenceModel>();
            model.Init(elementCreateInfo);
            return model;
        }

        /// <inheritdoc />
        public override IEnumerable<Element> Components => _components;

        /// <summary>
        /// The list of power sequence items.
        /// </summary>
        public IEnumerable<PowerSequenceItemModel> PowerSequenceItems
        {
            // OfType is deferred, so each enumeration reflects the current components and their
            // order.
            get { return _components.OfType<PowerSequenceItemModel>(); }
        }

        /// <summary>
        /// Add a new default power sequence item.
        /// </summary>
        public PowerSequenceItemModel AddNewPowerSequenceItem()
        {
            // New items start with the placeholder pin "pin_name" and the two remaining
            // constructor arguments empty.
            FormulaBasedPowerSequenceItemConfiguration newElement = new FormulaBasedPowerSequenceItemConfiguration("pin_name", string.Empty, string.Empty);
            return AddPowerSequenceItem(newElement);
        }

        /// <summary>
        /// Add a new power sequence item based on the specified configuration.
        /// </summary>
        /// <remarks>
        /// This method can be used when items are being referenced and need to be resolved.
        /// </remarks>
        public PowerSequenceItemModel AddPowerSequenceItem(FormulaBasedPowerSequenceItemConfiguration item)
        {
            PowerSequenceItemModel powerSequenceItem = new PowerSequenceItemModel(item);
            // The item model, not the configuration, becomes the component and is returned.
            AddComponent(powerSequenceItem);
            return powerSequenceItem;
        }

        /// <summary>
        /// Removes a power sequence item
        /// </summary>
        public void RemovePowerSequenceItem(PowerSequenceItemModel itemToRemove)
        {
            RemoveComponent(itemToRemove);
        }

        /// <summary>
        /// Inserts a power sequence item to the specific index.
        /// </summary>
        public void InsertPowerSequenceItem(int index, PowerSequenceItemModel item)
        {
            this.InsertComponent(index, item);
        }

        /// <summary>
        /// Reorder the item contents
        /// </summary>
        /// <param name="itemToMove">The item inside component collection to move</param>
        /// <param name="targetItemToMoveAbove">the target item to move above in components collection</param>
        /// <remarks>If "targetItemToMoveAbove" is null, "itemToMove" will be appended to the end of components collection</remarks>
        public void MoveItem(Content itemToMove, Content targetItemToMoveAbove)
        {
            // A null target appends: the index is then the current component count.
            int moveTo = targetItemToMoveAbove == null ? Components.Count() : Components.IndexOf(targetItemToMoveAbove);
            MoveComponent(moveTo, itemToMove);
        }
    }
}
