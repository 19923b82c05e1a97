// Stand-in for the host editor's document framework (NationalInstruments.SourceModel): attributes that export definition factories and keywords
// (only the definition factory's is read here, by Envoy.AddNewEmbeddedDefinitionReference; the others are inert).
using System;

namespace NationalInstruments.SourceModel
{
    /// <summary>
    /// Marks the static factory method (taking an IElementCreateInfo) that creates a new definition of a kind.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportDefinitionFactoryAttribute : Attribute
    {
        public ExportDefinitionFactoryAttribute(string name)
            : this(name, null)
        {
        }

        public ExportDefinitionFactoryAttribute(string name, string definitionNamespace)
        {
            Name = name;
            Namespace = definitionNamespace;
        }

        public string Name { get; }

        public string Namespace { get; }
    }

    /// <summary>
    /// Names the kind of a definition class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ModelDefinitionTypeAttribute : Attribute
    {
        public ModelDefinitionTypeAttribute(string name, string definitionNamespace)
        {
        }
    }

    /// <summary>
    /// Gives the keywords envoy services bind to for the definitions a factory creates.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, AllowMultiple = true)]
    public sealed class StaticBindingKeywordsAttribute : Attribute
    {
        public StaticBindingKeywordsAttribute(params string[] keywords)
        {
        }
    }
}
