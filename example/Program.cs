using System;
using NationalInstruments.PatternBasedDigital.Model;
using NationalInstruments.PatternBasedDigital.Model.Compiler.BackEnd;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd;
using NationalInstruments.SourceModel;
using BackEndOptions = NationalInstruments.PatternBasedDigital.Model.Compiler.BackEnd.Options;
using FrontEndOptions = NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Options;

namespace NationalInstruments.PatternBasedDigital.Example
{
    /// <summary>
    /// The host's part: creates a pattern document as the editor does, then compiles source text with a pin map into a
    /// binary pattern file, or loads a binary pattern file and writes its source text. Prints the pattern name and vector count.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Runs "compile &lt;source&gt; &lt;pinmap&gt; &lt;out.digipat&gt;" or "decompile &lt;in.digipat&gt; &lt;out.digipatsrc&gt;".
        /// </summary>
        /// <returns>0 on success, 1 on an error, 2 on wrong arguments.</returns>
        public static int Main(string[] args)
        {
            bool compile = args.Length == 4 && args[0] == "compile";
            bool decompile = args.Length == 3 && args[0] == "decompile";
            if (!compile && !decompile)
            {
                Console.Error.WriteLine("Usage: Example compile <source.digipatsrc> <pins.pinmap> <out.digipat>");
                Console.Error.WriteLine("       Example decompile <in.digipat> <out.digipatsrc[.gz]>");
                return 2;
            }

            try
            {
                PatternDefinition pattern = PatternDefinition.Create(ElementCreateInfo.ForNew);
                if (compile)
                {
                    pattern.FromTextFile(args[1], new FrontEndOptions(), args[2]);
                    pattern.ToBinaryFile(args[3], new BackEndOptions());
                }
                else
                {
                    pattern.FromBinaryFile(args[1]);
                    pattern.ToTextFile(args[2], new BackEndOptions());
                }
                Console.WriteLine("{0}: {1} vectors", pattern.PatternName, pattern.VectorCount);
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("{0}: {1}", e.GetType().Name, e.Message);
                return 1;
            }
        }
    }
}
