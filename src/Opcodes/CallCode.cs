using NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses;

namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    /// <summary>
    /// Defines a "call" command, which requires a label to be specified.
    /// </summary>
    public class CallCode : JumpBase
    {
        /// <summary>
        /// Call is accepted only with the Match flag, unlike EndLoop, which also allows Source and
        /// Capture. The label may be null, as the cloning constructor passes.
        /// </summary>
        public CallCode(uint opcodeValue, string targetLabel)
            : base(opcodeValue,
                Compiler.FrontEnd.Lex.TokenKind.OpcodeCall,
                OpcodeFlags.Match,
                0x20000000u,
                targetLabel,
                false)
        {
        }

        // This ctor is required for cloning support
        public CallCode() : this(0, null)
        {
        }

        /// <summary>
        /// Gets a localized description of this opcode.
        /// </summary>
        public static string Description
        {
            get { return GetDescription(false); }
        }
    }
}
