namespace NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// This class contains the compiler options used to control the behavior of the compiler front-end.
    /// </summary>
    public class Options
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Options"/> class.
        /// </summary>
        /// <param name="fromUserInput">if set to <c>true</c>, indicates that the parser is being called from user input; otherwise, the parser is being called from a file.</param>
        public Options(bool fromUserInput)
        {
            // The property is get-only, so this is the one place its value is set. Instances built
            // with the parameterless constructor always report false, treating the pattern source
            // as a file.
            FromUserInput = fromUserInput;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Options" /> class.
        /// </summary>
        public Options() : this(false)
        {
        }

        /// <summary>
        /// Indicates whether or not the pattern source is from user input.
        /// </summary>
        [SuppressMessage("Design", "CA1721:PropertyNamesShouldNotMatchGetMethods", Justification = "This is a well-known pattern in .NET.")]
        public bool FromUserInput { get; }
    }
}
