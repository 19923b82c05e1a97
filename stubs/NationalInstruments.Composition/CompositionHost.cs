// Stand-in for the host's composition container (NationalInstruments.Composition): a plain container the host (or a test) fills by hand.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reflection;

namespace NationalInstruments.Composition
{
    /// <summary>
    /// A container holding exported values by contract type; it creates instances with their public parameterless
    /// constructor, sets their [Import] properties from the exported values and then calls
    /// <see cref="IPartImportsSatisfiedNotification.OnImportsSatisfied"/>.
    /// </summary>
    public class CompositionHost : ICompositionHost
    {
        private readonly Dictionary<Type, object> _exportedValues = new Dictionary<Type, object>();

        /// <summary>
        /// Adds (or replaces) the shared value exported as <typeparamref name="T"/>.
        /// </summary>
        public void AddExportedValue<T>(T value)
        {
            _exportedValues[typeof(T)] = value;
        }

        /// <inheritdoc/>
        public T CreateInstance<T>()
        {
            var instance = Activator.CreateInstance<T>();
            foreach (var property in typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (property.GetCustomAttribute<ImportAttribute>() != null && TryGetExportedValue(property.PropertyType, out object value))
                {
                    property.SetValue(instance, value);
                }
            }

            (instance as IPartImportsSatisfiedNotification)?.OnImportsSatisfied();
            return instance;
        }

        /// <inheritdoc/>
        public T GetSharedExportedValue<T>()
        {
            if (!TryGetExportedValue(typeof(T), out object value))
            {
                throw new InvalidOperationException("No value is exported as " + typeof(T).FullName + ".");
            }

            return (T)value;
        }

        private bool TryGetExportedValue(Type contract, out object value)
        {
            if (_exportedValues.TryGetValue(contract, out value))
            {
                return true;
            }

            value = this;
            return contract == typeof(ICompositionHost);
        }
    }
}
