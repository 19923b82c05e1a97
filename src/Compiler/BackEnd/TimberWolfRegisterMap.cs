using System;

namespace NationalInstruments.PatternBasedDigital.Model.Compiler.BackEnd
{
    /// <summary>
    /// Timberwolf Register Map - this class defines masks & data for all opcode registers (uint32's).
    /// There are entries for all opcodes pertaining to older hardware, e
    /// </summary>
    /// <remarks>These masks are all little endian unless explicitly specified.</remarks>
    [CLSCompliant(false)]
    public static class TimberWolfRegisterMap
    {
        // Timeset index bit position
        public const UInt16 TimeSetBitPosition = 23;

        // This bit mask & value is the same for all commands
        public const UInt32 TimeSetMask = 0x0F80_0000;

        // Use Previous Time Set to the vector (0x1F)
        public const UInt32 TimeSetPrevious = 0x0F80_0000;

        // Command bit position
        private const UInt16 CommandBitPosition = 28;

        // This bit mask & values are the same for all commands
        public const UInt32 CommandBitmask = 0xF000_0000;

        /// <summary>
        /// The command lives in the top nibble, bits 28-31. Compare (opcode &amp; CommandBitmask)
        /// for equality with one of these values. Nop is zero, so a bitwise AND test cannot detect
        /// it.
        /// </summary>
        public const UInt32 CommandNop = 0x0000_0000;              // Pure NOP (0xNNN0_0000)
        public const UInt32 CommandRepeat = 0x1000_0000;           // Repeat a vector
        public const UInt32 CommandJumpSubRoutine = 0x2000_0000;   // Jump to a sub-routine, stacks the next instruction
        public const UInt32 CommandReturnSubRoutine = 0x3000_0000; // Pops the stack to return to the next instruction
        public const UInt32 CommandSetLoop = 0x4000_0000;          // Repeat the following block (in block mode until the loop pushed address)
        public const UInt32 CommandEndLoop = 0x5000_0000;          // In block mode, marks the address to end the loop at
        public const UInt32 CommandModifyCpuFlags = 0x6000_0000;   // Useful for:
                                                                   // 1. Setting/Clearing sequence flags 0-3
                                                                   // 2. Setting/Clearing Source Event/Trigger flags 0-3
                                                                   // 3. Rig MODE_STATUS[16] => SEQ_TRIG0 for SSR put/get flag.
                                                                   // 4. Network Sync - Multi-Thread forces all other threads to halt or quit.
        public const UInt32 CommandJump = 0x7000_0000;             // Jumps to the provided new program counter based on CPU flags
        public const UInt32 CommandSetEvent = 0x9000_0000;         // Adds an event to the event queue (fifo) (fifo depth 1)
        public const UInt32 CommandWriteReg = 0xA000_0000;         // Writes the value to the source registers [0-15] - Ex. INT_MASK_REG
        public const UInt32 CommandSendMemory = 0xB000_0000;       // TDCS pin states that get output under FE control. Can be operated when the engine is running.
        public const UInt32 CommandReceiveMemory = 0xC000_0000;    // This controls the TDCS engine.

        /// <summary>
        /// This has the same value as CommandBitmask, so only an equality test after masking
        /// identifies it.
        /// </summary>
        public const UInt32 CommandControl = 0xF000_0000;          // Engine controls to run, stop, et cetera.

        // CommandReceiveMemory bits
        /// <summary>
        /// Halts the engine immediately when set to true.
        /// No other bits will be evaluated, Group, Wave, Time set will be ignored.
        /// </summary>
        /// <remarks>There is also a MODE_CONTROL.stop, via "CommandModifyCpuFlags".</remarks>
        public const UInt32 ReceiveMemoryStopEngine = 0x8000;

        /// <summary>
        /// This is a granular start engine. Path A, B, C, or D only.
        /// Using only TDC, simply sets TDC_MEMORY_BLOCKS.start_ready when asserted,
        /// Rig option must set TDC_MEMORY_BLOCKS.start_ready, as well as other FE's through REM instructions.
        /// </summary>
        /// <remarks>There is also a MODE_CONTROL.start, via "CommandModifyCpuFlags"</remarks>
        public const UInt32 ReceiveMemoryStartEngine = 0x4000;

        // 9 bits : 111_111_111
        public const UInt32 ReceiveMemoryWaveformBitsMask = 0x1FF;

        // CommandSendMemory bits
        public const UInt32 SendMemoryWaveformBitsMask = 0x1FF;

        // Jump conditional bits are bits 16-19
        public const UInt16 JumpConditionBitPosition = 16;
        // And this is the mask after shifting this 1 nibble wide bitmask from the correct bit position.
        //  000_0_0000_0000_0000_1111_0000_0000_0000
        // 0xFFF0_FFFF
        public const UInt32 JumpConditionMask = 0x000F_0000;

        /// <summary>
        /// Each condition is a 4-bit value shifted left by 16, e.g. OnFail is 9 &lt;&lt; 16 =
        /// 0x0009_0000. CpuFlag0 is zero, so a cleared field reads as CpuFlag0. Compare the masked
        /// field for equality rather than testing single bits.
        /// </summary>
        public const UInt32 JumpConditionCpuFlag0 = 0x0000_0000;
        public const UInt32 JumpConditionCpuFlag1 = 0x0001_0000;
        public const UInt32 JumpConditionCpuFlag2 = 0x0002_0000;
        public const UInt32 JumpConditionCpuFlag3 = 0x0003_0000;

        public const UInt32 JumpConditionSeqTrig0 = 0x0004_0000;
        public const UInt32 JumpConditionSeqTrig1 = 0x0005_0000;
        public const UInt32 JumpConditionSeqTrig2 = 0x0006_0000;
        public const UInt32 JumpConditionSeqTrig3 = 0x0007_0000;

        public const UInt32 JumpConditionOnMatch = 0x0008_0000;
        public const UInt32 JumpConditionOnFail = 0x0009_0000;

        // 0000_1111_0000_0000_0000_0000
        public const UInt32 JumpConditionAlways = 0x000F_0000;

        // Jump Invert Condition bit position
        private const UInt16 JumpInvertConditionBitPosition = 15;
        /// <summary>
        /// This is bit 15, 1 &lt;&lt; 15, one bit below the condition field.
        /// </summary>
        public const UInt32 JumpInvertConditionMask = 0x0000_8000;
        public const UInt32 JumpInvertConditionEnabled = 0x0000_8000;

        // Jump Pop Loop Stack bit position
        private const UInt16 JumpPopLoopStackBitPosition = 14;
        /// <summary>
        /// This is bit 14, 1 &lt;&lt; 14.
        /// </summary>
        public const UInt32 JumpPopLoopStackMask = 0x0000_4000;

        // Jump Address Imported bit position
        private const UInt16 JumpAddressIsImportedBitPosition = 13;
        /// <summary>
        /// This is bit 13, 1 &lt;&lt; 13.
        /// </summary>
        public const UInt32 JumpAddressIsImportedMask = 0x0000_2000;
        public const UInt32 JumpAddressIsImportedEnabled = 0x0000_2000;
        /// <summary>
        /// The jump address takes bits 0-12, so it ranges over 0-8191.
        /// </summary>
        public const UInt32 JumpAddressMask = 0x0000_1FFF;

        // Repeat and set loop Indirect bit position //
        private const UInt16 RepeatAndSetLoopIndirectBitPosition = 19;
        /// <summary>
        /// This is bit 19, the same bit as the top bit of the jump condition field. Its meaning
        /// depends on the command nibble.
        /// </summary>
        public const UInt32 RepeatAndSetLoopIndirectEnabled = 0x0008_0000;

        // Repeat Count Register bits
        public const UInt32 RepeatCountMask = 0x0000_FFFF;

        // Repeat Register
        public const UInt32 RepeatRegisterMask = 0x0000_000F;

        // Control - Used for starting/stop things like FE/Start,Clock/hints,Memory,Time of Launch.
        public const UInt16 ControlActionMask = 0x000F;
        /// <summary>
        /// The control action is the low nibble. Halt sets all four bits.
        /// </summary>
        public const UInt16 ControlActionKeepAlive = 0x0000;
        public const UInt16 ControlActionSetSourcePinState = 0x0001;
        public const UInt16 ControlActionScanStartStop = 0x0002;
        public const UInt16 ControlActionHalt = 0x000F;

        public const UInt16 ControlSourcePinState0BitPosition = 4;
        public const UInt16 ControlSourcePinState1BitPosition = 8;
        /// <summary>
        /// The two source pin states are 3 bits each: 0x70 is 7 &lt;&lt; 4 (bits 4-6) and 0x700 is
        /// 7 &lt;&lt; 8 (bits 8-10), so each ranges over 0-7.
        /// </summary>
        public const UInt32 SourcePinState0Mask = 0x0000_0070;
        public const UInt32 SourcePinState1Mask = 0x0000_0700;

        // Trigger event command mode configuration
        // this is that really weird behavior where setting reg 10 bit 1 causes a trigger event to be generated
        // rather than modifying the state of the register.
        private const UInt16 SetEventCommandModeBitPosition = 18;
        /// <summary>
        /// This is bit 18, 1 &lt;&lt; 18.
        /// </summary>
        public const UInt32 SetEventCommandModeTriggerEnabled = 0x0004_0000;


        /// <summary>
        /// Returns true if the opcode is a scan opcode.
        /// Seems like an okay way to test.
        /// </summary>
        public static bool IsScanOpcode(UInt32 opcode)
        {
            // RepeatRegisterMask has the same value, 0xF, as ControlActionMask, so this compares
            // the control action nibble of a Control opcode.
            return ((opcode & CommandBitmask) == CommandControl) && ((opcode & RepeatRegisterMask) == ControlActionScanStartStop);
        }
    }
}
