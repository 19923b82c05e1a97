using NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses;

namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class ExitLoop : JumpBase
    {
        /// <summary>
        /// Only Match is supported. Unlike the other jump opcodes here, its extra bits include set
        /// bits below the top nibble.
        /// </summary>
        public ExitLoop(uint opcodeValue, string targetLabel)
            : base(opcodeValue,
                Compiler.FrontEnd.Lex.TokenKind.OpcodeExitLoop,
                OpcodeFlags.Match,
                0x700F4000u,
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
        public ExitLoop() : this(0, null)
        {
        }
    }
}
