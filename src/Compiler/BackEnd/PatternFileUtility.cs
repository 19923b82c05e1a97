using NationalInstruments.PatternBasedDigital.Model.Opcodes;

namespace NationalInstruments.PatternBasedDigital.Model.Compiler.BackEnd
{
    public static class PatternFileUtility
    {
        public static IOpcode CreateCommandFromOpcodeBitsAndTarget(uint opcodeBits, string target,
            OpcodeTargetReferenceType targetReferenceType)
        {
            return TdmsDecompiler.CreateCommandFromOpcodeBitsAndTarget(opcodeBits, target, targetReferenceType);
        }
    }
}
