using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.DynamicProperties;
using NationalInstruments.Semiconductor.Specifications;
using NationalInstruments.SourceModel;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Represents the PPMU pin level sets as a list.
    /// </summary>
    public sealed class PpmuPinLevelSetsModel : Content
    {
        /// <summary>
        /// Owns the PpmuPinLevelSetModel children; PinLevelSets is a typed view over this
        /// collection.
        /// </summary>
        private readonly OwnerComponentCollection _components;

        /// <summary>
        /// Initializes a new instance of the <see cref="PpmuPinLevelSetsModel"/> class.
        /// </summary>
        public PpmuPinLevelSetsModel()
        {
            _components = new OwnerComponentCollection(this);
        }

        /// <summary>
        /// Creates the specified create info.
        /// </summary>
        /// <param name="elementCreateInfo">The create info.</param>
        /// <returns>A <see cref="PpmuPinLevelSetsModel"/>.</returns>
        public static PpmuPinLevelSetsModel Create(IElementCreateInfo elementCreateInfo)
        {
            // With a host the host creates the instance, otherwise it is built directly; Init runs
            // in both cases.
            var obj = elementCreateInfo.Host == null
                      ? new PpmuPinLevelSetsModel()
                      : elementCreateInfo.Host.CreateInstance<PpmuPinLevelSetsModel>();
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
        /// Gets the list of PPMU <see cref="PpmuPinLevelSetModel"/>.
        /// </summary>
        public IEnumerable<PpmuPinLevelSetModel> PinLevelSets
        {
            get
            {
                // OfType is deferred, so each enumeration reflects the components at that moment.
                return _components.OfType<PpmuPinLevelSetModel>();
            }
        }

        /// <summary>
        /// Adds a new PPMU pin level set with a default pin. 
        /// </summary>
        /// <returns>The <see cref="PpmuPinLevelSetModel"/> that was just added.</returns>
        public PpmuPinLevelSetModel AddNewPinLevelSet()
        {
            // The new set starts with the placeholder pin "pin_name"; every other field keeps the
            // default of FormulaBasedPpmuPinLevelSet.
            return AddPinLevelSet(new FormulaBasedPpmuPinLevelSet
            {
                Pin = "pin_name"
            });
        }

        /// <summary>
        /// Adds an existing PPMU pin level set.
        /// </summary>
        /// <param name="pinLevelSet">The pin level set.</param>
        /// <returns>The <see cref="PpmuPinLevelSetModel" /> that was just added.</returns>
        public PpmuPinLevelSetModel AddPinLevelSet(IFormulaBasedPpmuPinLevelSet pinLevelSet)
        {
            // The set is wrapped, not copied, so edits through the model change the passed-in
            // object.
            var newlyAdded = new PpmuPinLevelSetModel(pinLevelSet);
            AddComponent(newlyAdded);
            return newlyAdded;
        }

        /// <summary>
        /// Removes a PPMU pin level set.
        /// </summary>
        /// <param name="pinLevelSetToRemove">The pin level set to remove.</param>
        public void RemovePinLevelSet(PpmuPinLevelSetModel pinLevelSetToRemove)
        {
            RemoveComponent(pinLevelSetToRemove);
        }

        /// <summary>
        /// Inserts a PPMU pin level sets at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="pinLevelSet">The pin level set to insert.</param>
        public void InsertPinLevelSet(int index, PpmuPinLevelSetModel pinLevelSet)
        {
            InsertComponent(index, pinLevelSet);
        }

        /// <summary>
        /// Moves a PPMU pin level set above this one.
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
