using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.DynamicProperties;
using NationalInstruments.Semiconductor.Specifications;
using NationalInstruments.SourceModel;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Represents the power pin level sets as a list.
    /// </summary>
    public sealed class PowerPinLevelSetsModel : Content
    {
        /// <summary>
        /// Owns the PowerPinLevelSetModel children; PinLevelSets is a typed view over this
        /// collection.
        /// </summary>
        private readonly OwnerComponentCollection _components;

        /// <summary>
        /// Initializes a new instance of the <see cref="PowerPinLevelSetsModel"/> class.
        /// </summary>
        public PowerPinLevelSetsModel()
        {
            _components = new OwnerComponentCollection(this);
        }

        /// <summary>
        /// Creates the specified create info.
        /// </summary>
        /// <param name="elementCreateInfo">The create info.</param>
        /// <returns>A <see cref="PowerPinLevelSetsModel"/>.</returns>
        public static PowerPinLevelSetsModel Create(IElementCreateInfo elementCreateInfo)
        {
            // With a host the host creates the instance, otherwise it is built directly; Init runs
            // in both cases.
            var obj = elementCreateInfo.Host == null
                      ? new PowerPinLevelSetsModel()
                      : elementCreateInfo.Host.CreateInstance<PowerPinLevelSetsModel>();
            obj.Init(elementCreateInfo);
            return obj;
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
        /// Gets the list of power <see cref="PowerPinLevelSetModel"/>.
        /// </summary>
        public IEnumerable<PowerPinLevelSetModel> PinLevelSets
        {
            get
            {
                // OfType is deferred, so each enumeration reflects the components at that moment.
                return _components.OfType<PowerPinLevelSetModel>();
            }
        }

        /// <summary>
        /// Adds a new power pin level set with a default pin. 
        /// </summary>
        /// <returns>The <see cref="PowerPinLevelSetModel"/> that was just added.</returns>
        public PowerPinLevelSetModel AddNewPinLevelSet()
        {
            // The new set starts with the placeholder pin "pin_name"; every other field keeps the
            // default of FormulaBasedPowerPinLevelSet.
            return AddPinLevelSet(new FormulaBasedPowerPinLevelSet
            {
                Pin = "pin_name"
            });
        }

        /// <summary>
        /// Adds an existing power pin level set.
        /// </summary>
        /// <param name="pinLevelSet">The pin level set.</param>
        /// <returns>The <see cref="PowerPinLevelSetModel" /> that was just added.</returns>
        public PowerPinLevelSetModel AddPinLevelSet(IFormulaBasedPowerPinLevelSet pinLevelSet)
        {
            var newlyAdded = new PowerPinLevelSetModel(pinLevelSet);
            // The wrapper, not the passed-in set, becomes the component, and it is also what the
            // caller gets back.
            AddComponent(newlyAdded);
            return newlyAdded;
        }

        /// <summary>
        /// Removes a power pin level set.
        /// </summary>
        /// <param name="pinLevelSetToRemove">The pin level set to remove.</param>
        public void RemovePinLevelSet(PowerPinLevelSetModel pinLevelSetToRemove)
        {
            RemoveComponent(pinLevelSetToRemove);
        }

        /// <summary>
        /// Inserts a power pin level sets at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="pinLevelSet">The pin level set to insert.</param>
        public void InsertPinLevelSet(int index, PowerPinLevelSetModel pinLevelSet)
        {
            InsertComponent(index, pinLevelSet);
        }

        /// <summary>
        /// Moves a power pin level set above this one.
        /// </summary>
        /// <param name="itemToMove">The item to move.</param>
        /// <param name="targetItemToMoveAbove">The target item to move above.</param>
        public void MoveItem(Content itemToMove, Content targetItemToMoveAbove)
        {
            // A null target means move to the end: the target index is then the current component
            // count.
            var targetIndex = targetItemToMoveAbove == null ? Components.Count() : Components.IndexOf(targetItemToMoveAbove);
            MoveComponent(targetIndex, itemToMove);
        }
    }
}
