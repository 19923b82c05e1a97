using System;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Parser;
using NationalInstruments.PatternBasedDigital.Model.Opcodes;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// This interface represents the inputs and outputs of everything having to with a compiler, vector, import, export, opcodes, etc.
    /// </summary>
    public interface IOpcode
    {
        /// <summary>
        /// Write the opcode string into Opcode portion of the MTF pattern file
        /// </summary>
        /// <param name="target">The target address to output.  This could maybe a label if provided a label, or an export if provided an export</param>
        /// <param name="targetReferenceType">The OpcodeTargetReferenceType enumeration for if the target is a label or export</param>
        /// <returns>The bit stream of the opcode instruction</returns>
        uint AsBitsAndTarget(out string target, out OpcodeTargetReferenceType targetReferenceType);

        /// <summary>
        /// Returns the full opcode as a string.
        /// 
        /// This implementation will state things that are concrete and exists in the low level hardware format.
        /// </summary>
        /// <returns> Fully formed opcode without subroutines </returns>
        string FullOpcodeAsString();

        /// <summary>
        /// Retrieves the name of the opcode.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// If the opcode uses a label, or export symbol, returns that label, or export symbol.
        /// 
        /// This is how the opcodes are "linked", the assembly addresses are resolved later.
        /// 
        /// A destination is the target specified as part of the same vector containing this opcode in the pattern MTF text.
        /// </summary>
        string Target { get; }

        /// <summary>
        /// Returns if the target is a label, or an export.
        /// </summary>
        OpcodeTargetReferenceType TargetReferenceType { get; }

        /// <summary>
        /// Returns some flags specifying what we know about the capability of this specific OpCode.
        /// This can be used to determine if this OpCode is compatible with a particular backend.
        /// </summary>
        OpcodeFlags Flags { get; }

        /// <summary>
        /// This is used to perform a compatibility check on this opcode.
        /// </summary>
        bool IsCompatible(OpcodeFlags opcodeFlag);


        /// <summary>
        /// Think of this is the parser for a given opcode in the MTF reverse compiler.
        /// By parsing here, it forms the creation of the new instance of this opcode and returns that back.
        /// </summary>
        /// <param name="parser">The text parser that is sitting on the opcode and its parameters.</param>
        void ParseDeclaration(TextParser parser);

        /// <summary>
        /// Extra flags specifying additional things about this opcode.
        /// </summary>
        void AddOpcodeFlags(OpcodeFlags flagsToAdd);
    }
}
