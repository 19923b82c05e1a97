// Stand-in for the host editor's document framework (NationalInstruments.SourceModel): one recorded change of a transaction.
namespace NationalInstruments.SourceModel
{
    /// <summary>
    /// A change recorded in a transaction: a property of an element, or a component added to or removed from an owner.
    /// </summary>
    public class TransactionItem
    {
        /// <summary>
        /// Creates a property change.
        /// </summary>
        public TransactionItem(Element element, string propertyName)
        {
            Element = element;
            PropertyName = propertyName;
        }

        /// <summary>
        /// Creates an owner change.
        /// </summary>
        public TransactionItem(Element owner, Element component, OwnerComponentChangeType changeType)
            : this(owner, "Components")
        {
            Component = component;
            ChangeType = changeType;
        }

        /// <summary>
        /// Gets the changed element (the owner for an owner change), or null for an editor change.
        /// </summary>
        public Element Element { get; }

        /// <summary>
        /// Gets the name of the changed property.
        /// </summary>
        public string PropertyName { get; }

        /// <summary>
        /// Gets the added or removed component of an owner change, or null.
        /// </summary>
        public Element Component { get; }

        /// <summary>
        /// Gets how the owner changed.
        /// </summary>
        public OwnerComponentChangeType ChangeType { get; }

        /// <summary>
        /// Views this item as an owner change; it is valid when the item is one and the types fit.
        /// </summary>
        public OwnerComponentChange<TOwner, TComponent> AsOwnerChange<TOwner, TComponent>()
            where TOwner : Element
            where TComponent : Element
        {
            return new OwnerComponentChange<TOwner, TComponent>(Element as TOwner, Component as TComponent, ChangeType);
        }
    }

    /// <summary>
    /// A component added to or removed from an owner.
    /// </summary>
    public struct OwnerComponentChange<TOwner, TComponent>
        where TOwner : Element
        where TComponent : Element
    {
        public OwnerComponentChange(TOwner owner, TComponent component, OwnerComponentChangeType changeType)
        {
            IsValid = owner != null && component != null;
            Component = component;
            ChangeType = changeType;
        }

        /// <summary>
        /// Gets whether this is an owner change of the asked types.
        /// </summary>
        public bool IsValid { get; }

        public TComponent Component { get; }

        public OwnerComponentChangeType ChangeType { get; }
    }
}
