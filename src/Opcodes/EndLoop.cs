using NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses;

namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class EndLoop : JumpBase
    {
        /// <summary>
        /// End-loop is accepted with Source, Capture and Match, while Call and ExitLoop allow only
        /// Match.
        /// </summary>
        public EndLoop(uint opcodeValue, string targetLabel)
            : base(opcodeValue,
                Compiler.FrontEnd.Lex.TokenKind.OpcodeEndLoop,
                OpcodeFlags.Source | OpcodeFlags.Capture | OpcodeFlags.Match,
                0x50000000u,
                targetLabel,
                false)
        {
        }

        /// <summary>
        /// Gets a localized description of this opcode.
        /// </summary>
        public static string Description
        {
            get { return GetDescription(false); }
        }

        // This ctor is required for cloning support
        public EndLoop() : this(0, null)
        {
        }
    }
}
