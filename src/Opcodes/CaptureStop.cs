using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex;

namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class CaptureStop : Opcode
    {
        /// <summary>
        /// Unlike CaptureStart, all three flags are supported and there is no target, so this
        /// prints as its bare name plus any flags.
        /// </summary>
        public CaptureStop(uint opcodeValue)
            : base(opcodeValue,
                TokenKind.OpcodeCaptureStop,
                OpcodeFlags.Source | OpcodeFlags.Capture | OpcodeFlags.Match,
                0xC0008000u)
        {
        }

        // This ctor is required for cloning support
        public CaptureStop() : this(0)
        {
        }

        /// <summary>
        /// Gets a localized description of this opcode.
        /// </summary>
        public static string Description
        {
            get { return null; }
        }
    }
}
