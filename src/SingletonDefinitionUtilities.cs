using NationalInstruments.Composition;
using NationalInstruments.Core;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using System.ComponentModel.Composition;
using System.Linq;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Utilities for dealing with singleton definitions.
    /// </summary>
    public static class SingletonDefinitionUtilities
    {
        /// <summary>
        /// Creates a shared singleton definition.
        /// </summary>
        /// <param name="project">Project to create a new singleton definition in</param>
        /// <param name="bindingKeyword">Instruments to bind a singleton definition to</param>
        /// <param name="newEnvoyName">Name of the new envoy</param>
        public static void CreateSharedSingletonDefinition(
            Project project,
            BindingKeyword bindingKeyword,
            string newEnvoyName)
        {
            // A default project has nowhere to hold the definition, so a real project must be open
            // before anything is created.
            Log.Assert(
                575117853,
                project != null && !project.IsDefault,
                "There must always be a project.");
            // When an envoy of this name already resolves, nothing is created, so a second call
            // makes no duplicate.
            var singletonEnvoy = TryGetSharedSingletonEnvoy(project, newEnvoyName);
            if (singletonEnvoy == null)
            {
                var activeEnvoy = project.ActiveTargetEnvoy;
                // The add runs as a non-user transaction on the active target's transaction
                // manager.
                using (var txn = activeEnvoy.TransactionManager.BeginTransaction(
                    "Create new singleton definition.",
                    TransactionPurpose.NonUser))
                {
                    var createInfo = EnvoyCreateInfo.CreateForNew(bindingKeyword, newEnvoyName);
                    activeEnvoy.AddNewEmbeddedDefinitionReference(createInfo);
                    txn.CommitAndDiscardUnsafely();
                }
            }
        }

        /// <summary>
        /// Looks in the active target's scope, where the create method adds the definition. Returns
        /// the first match when several resolve and null when none does.
        /// </summary>
        private static Envoy TryGetSharedSingletonEnvoy(Project project, string envoyName)
        {
            return project
                .ActiveTarget
                .TargetScope
                .Resolve(new QualifiedName(envoyName))
                .FirstOrDefault();
        }

        /// <summary>
        /// <para>
        /// Gets the shared singleton definition.
        /// If the document wasn't created, this method will throw an exception.
        /// </para>
        /// <para>
        /// The host parameter is the Platform way of dependency resolution. Withing
        /// Scripting (in platform terms, export callbacks) you always have access
        /// to the host as a parameter. You can then call "GetSharedExportedValue" on
        /// the host to get any type that implements an exported interface. In a similar
        /// way, within a class that has the [Import] property attribute you can use
        /// the platform MEF engine of "MefServices.GetSharedExportedValue".
        /// </para>
        /// </summary>
        /// <param name="host">Container.</param>
        /// <param name="envoyName">Name of the singleton envoy.</param>
        /// <returns>Singleton document.</returns>
        public static Envoy GetSharedSingletonEnvoy(ICompositionHost host, string envoyName)
        {
            // The project comes from the shared document manager, so this sees whichever project
            // is active at the time of the call.
            var documentManager = host.GetSharedExportedValue<IDocumentManager>();
            var project = documentManager.ActiveProject;
            Log.Assert(
                1213842908,
                project != null && !project.IsDefault,
                "There must always be a project.");
            var ret = TryGetSharedSingletonEnvoy(project, envoyName);
            // A missing envoy is reported through the assert. The lookup result, which may be
            // null, is returned as it is.
            Log.Assert(
                3104616368,
                ret != null,
                "There should always be a singleton document or the location we are creating it is wrong.");
            return ret;
        }
    }
}
