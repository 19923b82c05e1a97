namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class NoOp : NationalInstruments.PatternBasedDigital.Model.Opcodes.Opcode
    {
        private const NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags SupportedOpcodeFlags = NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Source | NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Capture | NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Match;
        public static NationalInstruments.PatternBasedDigital.Model.Opcodes.NoOp Singleton { get; } = new NationalInstruments.PatternBasedDigital.Model.Opcodes.NoOp();
        public NoOp(uint opcodeValue) : base(opcodeValue, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodeNoOp, SupportedOpcodeFlags, 0u) { }
        public NoOp() : this(0u) { }
        public void AddCompatibleOpcodeFlags(NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags flagsToAdd) { AddOpcodeFlags(flagsToAdd & SupportedOpcodeFlags); }
        public override void AddOpcodeFlags(NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags flagsToAdd)
        {
            if (ReferenceEquals(this, Singleton))
            {
                throw new System.InvalidOperationException();
            }
            base.AddOpcodeFlags(flagsToAdd);
        }
        public static string Description { get { return null; } }
        public override string Name { get { return string.Empty; } }
    }
}
