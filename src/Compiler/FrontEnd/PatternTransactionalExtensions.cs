using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Parser;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Sema;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;

namespace NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd
{
    /// <summary>
    /// Extensions to the <see cref="IPattern" />
    /// For use by the transactional model
    /// Contains Sema and Frontend stuff needed by the transactional model,
    /// but not by the (non-freezable) model creation pipeline.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class PatternTransactionalExtensions
    {
        /// <summary>
        /// Considers the string to be a vector command and parses it for complete validity using the usual
        /// parsing rules (if it's not a vector command, parsing will fail). Then uses it to set the vector command
        /// of the specified <see cref="IPattern"/>.
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        /// <param name="vectorIndex">Index of the vector.</param>
        /// <param name="command">The pattern command.</param>
        public static void SetVectorCommandAsString(this IPattern pattern, int vectorIndex, string command)
        {
            using (TextReader reader = new StringReader(command))
            {
                // The command text is parsed on its own, with a fresh Options(true), against the
                // existing pattern. No pin map is given.
                TextParser parser = new TextParser(reader, pattern, new Options(true));
                parser.ParseVectorCommandForModify(vectorIndex);
            }
        }

        /// <summary>
        /// Validates the pattern after a range of vectors has been deleted.
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        /// <param name="indexOfFirstVectorAfterDeletedRange">The index of first vector after deleted range.</param>
        public static void ValidateOkAfterRangeDeleted(this IPatternTransactional pattern, int indexOfFirstVectorAfterDeletedRange)
        {
            // No pin map is passed; range-deletion validation only reads opcodes from the pattern.
            new SemanticAnalyzer(pattern, new Options(true), null).ValidateOkAfterRangeDeleted(indexOfFirstVectorAfterDeletedRange);
        }

        /// <summary>
        /// Validates if it is OK to insert given number of vectors at given index.
        /// Does not check timeset-level constraints - only pattern level ones, such as not being able to add more vectors to keep alive pattern.
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        /// <param name="insertIndex">Index of the vector.</param>
        /// <param name="count">Number of vectors to insert.</param>
        public static void ValidateOkToInsertVectors(this IPatternTransactional pattern, int insertIndex, int count)
        {
            if (pattern.IsKeepAlivePattern)
            {
                // The limit applies to the count after insertion. For example, 15 existing vectors
                // plus 2 new ones gives 17, which is over the limit of 16 and throws.
                if (pattern.VectorCount + count > SemanticAnalyzer.KeepAlivePatternVectorCountLimit)
                {
                    throw new CompileException(SemaError.ExceededKeepAlivePatternVectorCountLimit, SemanticAnalyzer.KeepAlivePatternVectorCountLimit);
                }

                // Only appending at the very end is rejected. Inserts before the last vector pass
                // this check as long as the count limit holds.
                if (insertIndex == pattern.VectorCount)
                {
                    // this must be the case of appending a vector at end, which is the only place it's possible to add
                    // a keep alive vector, since a keep alive vector must be the last keep alive pattern vector.
                    throw new CompileException(SemaError.OnlyLastVectorInKeepAlivePatternCanHaveKeepAliveOpcode, Token.GetTokenName(TokenKind.OpcodeKeepAlive));
                }
            }
        }

        /// <summary>
        /// Validates if it is OK to set a given new vector label.
        /// Does not check for any timeset-level constraints - only pattern level ones, such as not being able to have labels in a keep alive pattern.
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        /// <param name="newLabel">The pattern's new label. May be null or empty string to remove the label.</param>
        public static void ValidateOkToSetLabel(this IPatternTransactional pattern, string newLabel)
        {
            if (pattern.IsKeepAlivePattern)
            {
                // Null or empty means the label is being removed. Removal is always allowed, even
                // in a keep alive pattern.
                if (!string.IsNullOrEmpty(newLabel))
                {
                    throw new CompileException(SemaError.LabelsNotAllowedInKeepAlivePattern);
                }
            }
        }

        /// <summary>
        /// Validates if it is okay to set a given new vector timeset.
        /// Does not check for any timeset-level constraints - only pattern level ones, such as having to use keep-alive timeset in keep alive pattern.
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        /// <param name="timeSet">The new timeset.</param>
        public static void ValidateOkToSetTimeSet(this IPatternTransactional pattern, string timeSet)
        {
            if (pattern.IsKeepAlivePattern)
            {
                // This is an exact ordinal comparison with "-". Null, empty and any declared
                // timeset name are all rejected for keep alive patterns.
                if (timeSet != "-")
                {
                    throw new CompileException(SemaError.InvalidTimeSetKeepAlivePatternAllowsOnlyDash, timeSet);
                }
            }
        }

        /// <summary>
        /// Validates if it is okay for the pin item to have the desired pin states if the containing pattern is a keep alive pattern.
        /// This does not check the timeset this item is in, so does not check timeset's pins - only pattern's.
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        /// <param name="vectorIndex">Index of the vector.</param>
        /// <param name="scanIndex">Index of the scan.</param>
        /// <param name="pinItemIndex">Index of the pin item.</param>
        /// <param name="edgeXIndex">The index of edge x.</param>
        /// <param name="userInputString">The user input.</param>
        public static void ValidatePinItemPinStatesOk(this IPatternTransactional pattern, int vectorIndex, int scanIndex, int pinItemIndex, int edgeXIndex, string userInputString)
        {
            if (pattern.IsKeepAlivePattern)
            {
                // This checks the states already stored in the pattern at that location.
                // userInputString is used only in the error message.
                if (!pattern.GetPinItemPinStates(vectorIndex, scanIndex, pinItemIndex, edgeXIndex).All(SemanticAnalyzer.AllowedPinStatesForKeepAlivePatterns.Contains))
                {
                    throw new CompileException(SemaError.InvalidPinStateForKeepAlivePattern, userInputString, string.Join(", ", SemanticAnalyzer.AllowedPinStatesForKeepAlivePatterns.Select(x => PinStateConverter.PinStateToString(x, true))));
                }
            }
        }

        /// <summary>
        /// Validates if it is okay for the pin item to have the desired pin states if the containing pattern is a keep alive pattern.
        /// This does not check the timeset this item is in, so does not check timeset's pins - only pattern's.
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        /// <param name="pinStateLocation">The pin state.</param>
        /// <param name="userInputString">The user input.</param>
        public static void ValidatePinStateOk(this IPatternTransactional pattern, PinStateLocation pinStateLocation, string userInputString)
        {
            if (pattern.IsKeepAlivePattern)
            {
                // Like the pin item check, this reads the model's current state at the location
                // rather than parsing userInputString.
                if (!SemanticAnalyzer.AllowedPinStatesForKeepAlivePatterns.Contains(pattern.GetPinState(pinStateLocation)))
                {
                    throw new CompileException(SemaError.InvalidPinStateForKeepAlivePattern, userInputString, string.Join(", ", SemanticAnalyzer.AllowedPinStatesForKeepAlivePatterns.Select(x => PinStateConverter.PinStateToString(x, true))));
                }
            }
        }
    }
}
