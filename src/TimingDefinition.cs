/*
 * Creates the timing definition element. Init always adds a fresh TimingSheet child, and
 * TimingSheet returns the first such child. The XML element name is the type string in the
 * pattern-based digital namespace, and the first attach turns off background edits on the
 * transaction manager.
 */
using System.Linq;
using System.Xml.Linq;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.PatternBasedDigital.Model
{
	public class TimingDefinition : ReferencedFileDefinition
	{
		public const string ModelDefinitionTypeString = "TimingDefinition";
		private const string ElementName = ModelDefinitionTypeString;

		public override XName XmlElementName => XName.Get(ElementName, PatternBasedDigitalNamespaceSchema.ParsableNamespaceName);

		[ExportDefinitionFactory(ModelDefinitionTypeString)]
		[XmlParserFactoryMethod(ModelDefinitionTypeString, PatternBasedDigitalNamespaceSchema.ParsableNamespaceName)]
		[StaticBindingKeywords(FormulaProviderManagementService.FormulaProviderOwnerBindingKeyword)]
		public static TimingDefinition Create(IElementCreateInfo info)
		{
			var ret = new TimingDefinition();
			ret.Init(info);
			return ret;
		}

		protected override void Init(IElementCreateInfo info)
		{
			base.Init(info);
			var timingSheet = TimingSheet.Create(ElementCreateInfo.ForNew);
			AddComponent(timingSheet);
		}

		/// <summary>
		/// Returns null if the sheet child has been removed. If there is more than one sheet, only
		/// the first is seen.
		/// </summary>
		public TimingSheet TimingSheet => Components.OfType<TimingSheet>().FirstOrDefault();

		protected override void OnFirstAttach()
		{
			base.OnFirstAttach();
			TransactionManager.BackgroundEditsAllowed = false;
		}
	}
}
