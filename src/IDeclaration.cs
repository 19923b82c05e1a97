using System.Collections.Generic;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// This interface is a generic type for subroutines, timesets, import/export, and other declarations.
    /// </summary>
    public interface IDeclaration
    {
        /// <summary>
        /// Gets a list of the declarations for use in a foreach loop.  Prefer this for this for accessing the strings.
        /// </summary>
        IReadOnlyList<string> Items { get; }

        /// <summary>
        /// Gets or sets a string containing all of the declarations.  They should be do need some sort of typical separator, like , or ;
        /// </summary>
        string AsString { get; set; }

        /// <summary>
        /// Returns all of the declarations in an array of strings.
        /// </summary>
        string[] GetItemsAsArray();

        /// <summary>
        /// Sees if the provided declaration is contained in the declarations.
        /// </summary>
        bool Contains(string item);

        /// <summary>
        /// Adds one declaration. It will be unique, all case-sensitive declarations are unique.
        /// </summary>
        void Add(string item);

        /// <summary>
        /// Add a set of items to the declarations.
        /// </summary>
        void AddItems(IEnumerable<string> items);
    }
}
