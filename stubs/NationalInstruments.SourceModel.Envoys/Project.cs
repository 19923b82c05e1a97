// Stand-in for the host editor's project (NationalInstruments.SourceModel.Envoys): a project holds its user settings and an active target whose
// envoy embeds the shared documents; it holds what is set on it.
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Composition;
using NationalInstruments.Core;

namespace NationalInstruments.SourceModel.Envoys
{
    /// <summary>
    /// A project.
    /// </summary>
    public class Project
    {
        private readonly Dictionary<string, UserSetting> _userSettings = new Dictionary<string, UserSetting>();

        /// <summary>
        /// Creates a project with one target; <paramref name="host"/> creates its documents.
        /// </summary>
        public Project(ICompositionHost host = null, bool isDefault = false)
        {
            IsDefault = isDefault;
            ActiveTargetEnvoy = new Envoy("Target", null, host);
            ActiveTarget = new Target(ActiveTargetEnvoy);
        }

        /// <summary>
        /// Gets whether this is the editor's default project (no project open).
        /// </summary>
        public bool IsDefault { get; }

        /// <summary>
        /// Gets the active target.
        /// </summary>
        public Target ActiveTarget { get; }

        /// <summary>
        /// Gets the envoy of the active target.
        /// </summary>
        public Envoy ActiveTargetEnvoy { get; }

        /// <summary>
        /// Gets the user setting whose XML element has the local name <paramref name="localName"/>, or null.
        /// </summary>
        public UserSetting GetUserSetting(string localName) => _userSettings.TryGetValue(localName, out var setting) ? setting : null;

        /// <summary>
        /// Stores a user setting under its XML element's local name.
        /// </summary>
        public void SetUserSetting(UserSetting setting)
        {
            _userSettings[setting.XmlElementName.LocalName] = setting;
        }
    }

    /// <summary>
    /// A target of a project.
    /// </summary>
    public class Target
    {
        public Target(Envoy envoy)
        {
            Envoy = envoy;
            TargetScope = new TargetScope(envoy);
        }

        /// <summary>
        /// Gets the target's envoy.
        /// </summary>
        public Envoy Envoy { get; }

        /// <summary>
        /// Gets the scope resolving names of the target's documents.
        /// </summary>
        public TargetScope TargetScope { get; }
    }

    /// <summary>
    /// Resolves names of the documents embedded in a target's envoy.
    /// </summary>
    public class TargetScope
    {
        private readonly Envoy _envoy;

        public TargetScope(Envoy envoy)
        {
            _envoy = envoy;
        }

        /// <summary>
        /// Gets the envoys named <paramref name="name"/>.
        /// </summary>
        public IEnumerable<Envoy> Resolve(QualifiedName name) => _envoy.EmbeddedEnvoys.Where(e => e.Name.Name == name.Name);
    }

    /// <summary>
    /// What a new envoy is created from: the kind of its definition and its name.
    /// </summary>
    public class EnvoyCreateInfo
    {
        private EnvoyCreateInfo(BindingKeyword modelDefinitionType, string name)
        {
            ModelDefinitionType = modelDefinitionType;
            Name = name;
        }

        public BindingKeyword ModelDefinitionType { get; }

        public string Name { get; }

        /// <summary>
        /// Creates the info of a new envoy with a new definition.
        /// </summary>
        public static EnvoyCreateInfo CreateForNew(BindingKeyword modelDefinitionType, string name) => new EnvoyCreateInfo(modelDefinitionType, name);
    }

    /// <summary>
    /// A per-user setting stored in a project.
    /// </summary>
    public class UserSetting : Element
    {
        public UserSetting()
        {
        }

        public UserSetting(Project project)
        {
        }
    }
}
