using System.Collections.Generic;
using System.Linq;
using NationalInstruments;
using NationalInstruments.DynamicProperties;
using NationalInstruments.Semiconductor.Specifications;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Model class for different specification Types.
    /// </summary>
    public sealed class DigitalPinLevelSetsModel : Content
    {
        private readonly OwnerComponentCollection _components;

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalPinLevelSetsModel"/> class.
        /// </summary>
        public DigitalPinLevelSetsModel()
        {
            _components = new OwnerComponentCollection(this);
        }

        /// <summary>
        /// Factory method for digital pin level sets models.
        /// </summary>
        public static DigitalPinLevelSetsModel Create(IElementCreateInfo elementCreateInfo)
        {
            // Without a host the model is constructed directly; with one, the host creates the
            // instance. Init runs in both cases.
            var setting = elementCreateInfo.Host == null
                               ? new DigitalPinLevelSetsModel()
                               : elementCreateInfo.Host.CreateInstance<DigitalPinLevelSetsModel>();
            setting.Init(elementCreateInfo);
            return setting;
        }

        /// <inheritdoc/>
        public override IEnumerable<Element> Components => _components;

        /// <summary>
        /// Get the collection of Pin level sets
        /// </summary>
        public IEnumerable<DigitalPinLevelSetModel> PinLevelSets => _components.OfType<DigitalPinLevelSetModel>();

        /// <summary>
        /// Add a new pin level set to this model.
        /// </summary>
        /// <returns>The created pin level set.</returns>
        public DigitalPinLevelSetModel AddNewPinLevelSet()
        {
            // Set through the backing object, not the Pin property, so the placeholder name skips
            // ValidateIdentifier and records no separate undo step for the name.
            var newPinLevelSet = new FormulaBasedDigitalPinLevelSet
            {
                Pin = "pin_name"
            };

            return AddPinLevelSet(newPinLevelSet);
        }

        /// <summary>
        /// Add a pin level set
        /// </summary>
        /// <param name="pinLevelSet">The input object</param>
        /// <returns>Return an instance of <see cref="DigitalPinLevelSetModel"/> from an instance of <see cref="IFormulaBasedDigitalPinLevelSet"/>.</returns>
        public DigitalPinLevelSetModel AddPinLevelSet(IFormulaBasedDigitalPinLevelSet pinLevelSet)
        {
            // The given object is wrapped as is; later edits through the returned model change it.
            DigitalPinLevelSetModel newlyAdded = new DigitalPinLevelSetModel(pinLevelSet);
            this.AddComponent(newlyAdded);
            return newlyAdded;
        }

        /// <summary>
        /// Remove a pin level set
        /// </summary>
        /// <param name="pinLevelSetToRemove">The input object</param>
        public void RemovePinLevelSet(DigitalPinLevelSetModel pinLevelSetToRemove)
        {
            RemoveComponent(pinLevelSetToRemove);
        }

        /// <summary>
        /// Insert a pinlevelset.
        /// </summary>
        /// <param name="index">The input index</param>
        /// <param name="pinLevelSet">The input pinlevelset</param>
        public void InsertPinLevelSet(int index, DigitalPinLevelSetModel pinLevelSet)
        {
            InsertComponent(index, pinLevelSet);
        }

        /// <summary>
        /// Move an item present in the pinlevelset model.
        /// </summary>
        /// <param name="itemToMove">The input object to move</param>
        /// <param name="targetItemToMoveAbove">The input target pinlevelset above which the object  has to be moved</param>
        public void MoveItem(Content itemToMove, Content targetItemToMoveAbove)
        {
            int targetIndex;
            if (null == targetItemToMoveAbove)
            {
                // A null target moves the item to the end, one past the last current component.
                targetIndex = Components.Count();
            }
            else
            {
                // The index is taken over all Components, not just pin level sets, so other
                // component types shift the position.
                targetIndex = Components.IndexOf(targetItemToMoveAbove);
            }

            MoveComponent(targetIndex, itemToMove);
        }
    }
}
