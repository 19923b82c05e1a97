using NationalInstruments.Core;
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Creates FormulaProviderManagementService instances.
    /// </summary>
    [ExportEnvoyServiceFactory(typeof(FormulaProviderManagementService))]
    [BindsToKeyword(FormulaProviderManagementService.FormulaProviderOwnerBindingKeyword)]
    [BindOnLoaded]
    public class FormulaProviderManagementServiceFactory : EnvoyServiceFactory
    {
        /// <inheritdoc/>
        protected override EnvoyService CreateService() => new FormulaProviderManagementService();
    }
}
