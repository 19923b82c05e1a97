// Stand-in for the host editor's project items (NationalInstruments.SourceModel.Envoys): services attached to envoys, their factories and
// the attributes binding them (inert: the host, or a test, attaches services with CreateServiceFor).
using System;

namespace NationalInstruments.SourceModel.Envoys
{
    /// <summary>
    /// A service attached to an envoy; it hears when the envoy's document is loaded or closing, or the project closes.
    /// </summary>
    public abstract class EnvoyService
    {
        protected virtual void OnModelLoaded(Envoy associatedEnvoy)
        {
        }

        protected virtual void OnModelClosing(Envoy associatedEnvoy)
        {
        }

        protected virtual void OnProjectClose(Envoy associatedEnvoy)
        {
        }

        internal void RaiseModelLoaded(Envoy envoy) => OnModelLoaded(envoy);

        internal void RaiseModelClosing(Envoy envoy) => OnModelClosing(envoy);

        internal void RaiseProjectClose(Envoy envoy) => OnProjectClose(envoy);
    }

    /// <summary>
    /// Creates envoy services.
    /// </summary>
    public abstract class EnvoyServiceFactory
    {
        /// <summary>
        /// Creates a service and attaches it to <paramref name="envoy"/>.
        /// </summary>
        public EnvoyService CreateServiceFor(Envoy envoy)
        {
            var service = CreateService();
            envoy.AddService(service);
            return service;
        }

        protected abstract EnvoyService CreateService();
    }

    /// <summary>
    /// Exports an envoy service factory for the given service type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportEnvoyServiceFactoryAttribute : Attribute
    {
        public ExportEnvoyServiceFactoryAttribute(Type serviceType)
        {
        }
    }

    /// <summary>
    /// Binds a service factory to the envoys whose documents carry the keyword.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BindsToKeywordAttribute : Attribute
    {
        public BindsToKeywordAttribute(string keyword)
        {
        }
    }

    /// <summary>
    /// Creates the service when the envoy's document is loaded.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BindOnLoadedAttribute : Attribute
    {
    }
}
