/*
 * Holds read-only code-generation settings: whether header and per-vector comments are emitted,
 * and the maximum number of vectors per pin-state, instruction and comment block. By default both
 * comment settings are on and every limit is 10000.
 */
using System.Diagnostics.CodeAnalysis;

namespace NationalInstruments.PatternBasedDigital.Model.Compiler.BackEnd
{
    [ExcludeFromCodeCoverage]
    public class Options
    {
        public Options()
        {
            GenerateHeaderComments = true;
            GenerateVectorComments = true;
            MaxVectorsPerPinStateBlock = 10000;
            MaxVectorsPerInstructionBlock = 10000;
            MaxVectorsPerCommentBlock = 10000;
        }

        /// <summary>
        /// Runs the parameterless constructor first, so a non-positive limit keeps its default of
        /// 10000. For example, passing 0 for the pin-state limit leaves it at 10000, while passing
        /// 500 replaces it. The two flags are always overwritten.
        /// </summary>
        public Options(bool generateHeaderComments, bool generateVectorComments,
            int maxVectorsPerPinStateBlock, int maxVectorsPerInstructionBlock, int maxVectorsPerCommentBlock)
            : this()
        {
            GenerateHeaderComments = generateHeaderComments;
            GenerateVectorComments = generateVectorComments;
            if (maxVectorsPerPinStateBlock > 0)
            {
                MaxVectorsPerPinStateBlock = maxVectorsPerPinStateBlock;
            }
            if (maxVectorsPerInstructionBlock > 0)
            {
                MaxVectorsPerInstructionBlock = maxVectorsPerInstructionBlock;
            }
            if (maxVectorsPerCommentBlock > 0)
            {
                MaxVectorsPerCommentBlock = maxVectorsPerCommentBlock;
            }
        }

        public bool GenerateHeaderComments { get; }
        public bool GenerateVectorComments { get; }
        public int MaxVectorsPerPinStateBlock { get; }
        public int MaxVectorsPerInstructionBlock { get; }
        public int MaxVectorsPerCommentBlock { get; }
    }
}
