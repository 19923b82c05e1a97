// Stand-in for the host editor's persistence (NationalInstruments.SourceModel.Persistence): attributes naming parser factories and parsable namespaces
// (inert: the stand-in host parses no XML).
using System;

namespace NationalInstruments.SourceModel.Persistence
{
    /// <summary>
    /// Marks the static factory method (taking an IElementCreateInfo) that creates an element for an XML element name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class XmlParserFactoryMethodAttribute : Attribute
    {
        public XmlParserFactoryMethodAttribute(string elementName, string elementNamespace)
        {
        }
    }

    /// <summary>
    /// Marks a namespace schema class with its XML namespace and current version text.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ParsableNamespaceSchemaAttribute : Attribute
    {
        public ParsableNamespaceSchemaAttribute(string namespaceName, string version)
        {
        }
    }
}
