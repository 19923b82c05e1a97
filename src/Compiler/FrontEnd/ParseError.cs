namespace NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd
{
    /// <summary>
    /// Syntax errors of the pattern source text parser; <see cref="CompileException.ErrorCode"/> holds the value.
    /// </summary>
    public enum ParseError
    {
        /// <summary>
        /// No error.
        /// </summary>
        None = 0,

        /// <summary>
        /// A token is longer than the maximum token size.
        /// </summary>
        MaxTokenSizeExceeded,

        /// <summary>
        /// An opcode argument is missing.
        /// </summary>
        CommandArgumentMissing,

        /// <summary>
        /// An opcode argument is not of the expected kind.
        /// </summary>
        CommandArgumentInvalid,

        /// <summary>
        /// A pin group format is not one of b, u or x.
        /// </summary>
        InvalidPinGroupFormat,

        /// <summary>
        /// A vector's time set is neither a name nor a dash.
        /// </summary>
        InvalidTimeSetRef,

        /// <summary>
        /// The pattern declaration is missing.
        /// </summary>
        PatternDeclarationNotFound,

        /// <summary>
        /// A comment is where no comment is allowed.
        /// </summary>
        UnexpectedComment,

        /// <summary>
        /// The file ends where another token is expected.
        /// </summary>
        UnexpectedEndOfFile,

        /// <summary>
        /// A token is not the one expected.
        /// </summary>
        UnexpectedToken,

        /// <summary>
        /// A declaration keyword is unknown.
        /// </summary>
        UnknownDeclaration,

        /// <summary>
        /// An opcode is unknown.
        /// </summary>
        UnknownOpcode
    }
}
