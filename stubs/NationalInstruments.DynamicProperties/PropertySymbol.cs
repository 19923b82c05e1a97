// Stand-in for the host editor's dynamic properties (NationalInstruments.DynamicProperties): a property registered for persistence.
using System;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.DynamicProperties
{
    /// <summary>
    /// A property of an element type, with its accessors and serializer.
    /// </summary>
    public sealed class PropertySymbol
    {
        private readonly Func<Element, object> _getter;
        private readonly Action<Element, object> _setter;

        public PropertySymbol(Func<Element, object> getter, Action<Element, object> setter, IElementPropertySerializer serializer)
        {
            _getter = getter;
            _setter = setter;
            Serializer = serializer;
        }

        public IElementPropertySerializer Serializer { get; }

        /// <summary>
        /// Gets the property's value on <paramref name="element"/>.
        /// </summary>
        public object GetValue(Element element) => _getter(element);

        /// <summary>
        /// Sets the property's value on <paramref name="element"/>.
        /// </summary>
        public void SetValue(Element element, object value) => _setter(element, value);
    }
}
