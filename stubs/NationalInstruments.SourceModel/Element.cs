// Stand-in for the host editor's document framework (NationalInstruments.SourceModel): the element tree with real component lists and owners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NationalInstruments.Composition;
using NationalInstruments.DynamicProperties;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.SourceModel
{
    /// <summary>
    /// A node of a document: it owns its components, knows its owner, and shares the transaction manager of its root.
    /// </summary>
    public abstract class Element
    {
        private OwnerComponentCollection _components;
        private TransactionManager _transactionManager;
        private ITransactionRecruiter _transactionRecruiter;
        private bool _attached;

        /// <summary>
        /// Gets the element that owns this one, or null.
        /// </summary>
        public Element Owner { get; private set; }

        /// <summary>
        /// Gets the components: by default the ones added with <see cref="AddComponent"/> and its siblings.
        /// </summary>
        public virtual IEnumerable<Element> Components => ComponentStore;

        /// <summary>
        /// Gets the name of the XML element this element is saved as.
        /// </summary>
        public virtual XName XmlElementName => XName.Get(GetType().Name);

        /// <summary>
        /// Gets the composition host given at creation, or null.
        /// </summary>
        public ICompositionHost Host { get; private set; }

        /// <summary>
        /// Gets the envoy that references this element, or null.
        /// </summary>
        public Envoy ReferencingEnvoy { get; private set; }

        /// <summary>
        /// Gets the transaction manager of the root of this element's tree (never null).
        /// </summary>
        public TransactionManager TransactionManager
        {
            get
            {
                var root = this;
                while (root.Owner != null)
                {
                    root = root.Owner;
                }

                return root._transactionManager ?? (root._transactionManager = new TransactionManager());
            }
        }

        /// <summary>
        /// Gets the recruiter that enlists this element's changes in the open transaction.
        /// </summary>
        public ITransactionRecruiter TransactionRecruiter => _transactionRecruiter ?? (_transactionRecruiter = new ElementTransactionRecruiter(this));

        internal OwnerComponentCollection ComponentStore
        {
            get => _components ?? new OwnerComponentCollection(this);
            set => _components = value;
        }

        /// <summary>
        /// Registers a property for persistence.
        /// </summary>
        public static PropertySymbol ExposeStaticProperty<TElement>(string name, Func<TElement, object> getter, Action<TElement, object> setter, IElementPropertySerializer serializer, object defaultValue)
            where TElement : Element
        {
            return new PropertySymbol(e => getter((TElement)e), (e, v) => setter((TElement)e, v), serializer);
        }

        /// <summary>
        /// Gets whether this element is left out when its document is saved.
        /// </summary>
        public virtual bool DoNotGenerateThisElement(ElementGenerationOptions options) => false;

        /// <summary>
        /// Gets the components that are saved with this element.
        /// </summary>
        public virtual IEnumerable<Element> ComponentsForGenerate(ElementGenerationOptions options) => Components.Where(c => !c.DoNotGenerateThisElement(options));

        /// <summary>
        /// Initializes a new or parsed element from its create info.
        /// </summary>
        protected virtual void Init(IElementCreateInfo info)
        {
            Host = info?.Host;
        }

        /// <summary>
        /// Called once, when the element is first attached to an envoy.
        /// </summary>
        protected virtual void OnFirstAttach()
        {
        }

        /// <summary>
        /// Appends a component and makes this element its owner.
        /// </summary>
        protected void AddComponent(Element component) => InsertComponent(ComponentStore.Count, component);

        /// <summary>
        /// Inserts a component at <paramref name="index"/> and makes this element its owner.
        /// </summary>
        protected void InsertComponent(int index, Element component)
        {
            ComponentStore.Insert(index, component);
            component.Owner = this;
            TransactionManager.Record(new TransactionItem(this, component, OwnerComponentChangeType.Add));
        }

        /// <summary>
        /// Removes a component; it no longer has an owner.
        /// </summary>
        protected void RemoveComponent(Element component)
        {
            if (ComponentStore.Remove(component))
            {
                component.Owner = null;
                TransactionManager.Record(new TransactionItem(this, component, OwnerComponentChangeType.Remove));
            }
        }

        /// <summary>
        /// Moves a component to the place of the component now at <paramref name="index"/> (or to the end when
        /// <paramref name="index"/> is the count), so that it ends up just above that component.
        /// </summary>
        protected void MoveComponent(int index, Element component)
        {
            int oldIndex = ComponentStore.IndexOf(component);
            if (oldIndex >= 0)
            {
                ComponentStore.Remove(component);
                if (oldIndex < index)
                {
                    index--;
                }
            }

            ComponentStore.Insert(index, component);
            component.Owner = this;
        }

        internal void ClearOwner(Element component)
        {
            component.Owner = null;
            TransactionManager.Record(new TransactionItem(this, component, OwnerComponentChangeType.Remove));
        }

        internal void AttachToEnvoy(Envoy envoy)
        {
            ReferencingEnvoy = envoy;
            if (!_attached)
            {
                _attached = true;
                OnFirstAttach();
            }
        }
    }
}
