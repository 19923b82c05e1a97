// Stand-in for the host editor's project items (NationalInstruments.SourceModel.Envoys): an envoy stands for a document in a project, holds
// its services and its embedded documents, and raises the model events its services listen to.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NationalInstruments.Composition;
using NationalInstruments.Core;

namespace NationalInstruments.SourceModel.Envoys
{
    /// <summary>
    /// A document in a project.
    /// </summary>
    public class Envoy
    {
        private readonly List<object> _services = new List<object>();
        private readonly List<Envoy> _embeddedEnvoys = new List<Envoy>();
        private readonly TransactionManager _ownTransactionManager = new TransactionManager();

        /// <summary>
        /// Creates an envoy named <paramref name="name"/> for <paramref name="referenceElement"/> (null when the document is not
        /// loaded; then its <see cref="ReferencedFileService"/> tells where it is stored) and attaches the element to it.
        /// </summary>
        public Envoy(string name, Element referenceElement, ICompositionHost host = null)
        {
            Name = new QualifiedName(name);
            Host = host;
            ReferenceElement = referenceElement;
            _services.Add(new ReferencedFileService(this));
            referenceElement?.AttachToEnvoy(this);
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public QualifiedName Name { get; }

        /// <summary>
        /// Gets the host that creates the documents of this envoy's embedded envoys.
        /// </summary>
        public ICompositionHost Host { get; }

        /// <summary>
        /// Gets the loaded document's root element, or null.
        /// </summary>
        public Element ReferenceElement { get; }

        /// <summary>
        /// Gets the loaded document's root element as a definition, or null.
        /// </summary>
        public Definition ReferenceDefinition => ReferenceElement as Definition;

        /// <summary>
        /// Gets the transaction manager of the document (of the envoy itself when none is loaded).
        /// </summary>
        public TransactionManager TransactionManager => ReferenceElement?.TransactionManager ?? _ownTransactionManager;

        /// <summary>
        /// Gets the envoys of the documents embedded in this one.
        /// </summary>
        public IEnumerable<Envoy> EmbeddedEnvoys => _embeddedEnvoys;

        /// <summary>
        /// Gets the services of type <typeparamref name="T"/> (the file service and the attached envoy services).
        /// </summary>
        public IEnumerable<T> QueryService<T>() => _services.OfType<T>();

        /// <summary>
        /// Attaches a service.
        /// </summary>
        public void AddService(EnvoyService service) => _services.Add(service);

        /// <summary>
        /// Creates a new definition of the kind <paramref name="createInfo"/> names, through the static factory method marked with a
        /// matching <see cref="ExportDefinitionFactoryAttribute"/>, and embeds an envoy for it in this one.
        /// </summary>
        public Envoy AddNewEmbeddedDefinitionReference(EnvoyCreateInfo createInfo)
        {
            var factory = FindDefinitionFactory(createInfo.ModelDefinitionType)
                ?? throw new InvalidOperationException("No definition factory for " + createInfo.ModelDefinitionType + ".");
            var definition = (Element)factory.Invoke(null, new object[] { new ElementCreateInfo(Host) });
            var envoy = new Envoy(createInfo.Name, definition, Host);
            _embeddedEnvoys.Add(envoy);
            return envoy;
        }

        /// <summary>
        /// Tells the services that the document was loaded.
        /// </summary>
        public void RaiseModelLoaded() => Services.ForEach(s => s.RaiseModelLoaded(this));

        /// <summary>
        /// Tells the services that the document is closing.
        /// </summary>
        public void RaiseModelClosing() => Services.ForEach(s => s.RaiseModelClosing(this));

        /// <summary>
        /// Tells the services that the project is closing.
        /// </summary>
        public void RaiseProjectClose() => Services.ForEach(s => s.RaiseProjectClose(this));

        private List<EnvoyService> Services => _services.OfType<EnvoyService>().ToList();

        private static MethodInfo FindDefinitionFactory(BindingKeyword keyword)
        {
            var stubs = typeof(Envoy).Assembly;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly != stubs && !assembly.GetReferencedAssemblies().Any(a => a.Name == stubs.GetName().Name))
                {
                    continue;
                }

                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }

                foreach (var method in types.SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static)))
                {
                    var attribute = method.GetCustomAttribute<ExportDefinitionFactoryAttribute>();
                    if (attribute != null && attribute.Name == keyword.Name && (attribute.Namespace == null || attribute.Namespace == keyword.Namespace))
                    {
                        return method;
                    }
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Tells where a referenced document is stored and whether it is loaded or has unsaved changes.
    /// </summary>
    public interface IReferencedFileService
    {
        bool ReferencedFileLoaded { get; }

        string StoragePath { get; }

        bool IsDirty { get; }
    }

    /// <summary>
    /// The file service of an envoy; the host sets the path and the dirty flag.
    /// </summary>
    public class ReferencedFileService : IReferencedFileService
    {
        private readonly Envoy _envoy;

        public ReferencedFileService(Envoy envoy)
        {
            _envoy = envoy;
        }

        /// <inheritdoc/>
        public bool ReferencedFileLoaded => _envoy.ReferenceElement != null;

        /// <inheritdoc/>
        public string StoragePath { get; set; }

        /// <inheritdoc/>
        public bool IsDirty { get; set; }
    }

    /// <summary>
    /// Envoy helpers.
    /// </summary>
    public static class EnvoyExtensions
    {
        /// <summary>
        /// Gets the envoy's file service, or null.
        /// </summary>
        public static IReferencedFileService GetReferencedFileService(this Envoy envoy) => envoy.QueryService<IReferencedFileService>().FirstOrDefault();
    }
}
