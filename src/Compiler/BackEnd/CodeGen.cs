/*
 * Abstract base for pattern output generators. It holds the pattern and the options, substitutes
 * default options when none are given, and leaves Generate to subclasses.
 */
namespace NationalInstruments.PatternBasedDigital.Model.Compiler.BackEnd
{
    public abstract class CodeGen
    {
        protected CodeGen(IPattern pattern, Options options)
        {
            Pattern = pattern;
            Options = options ?? new Options();
        }

        protected IPattern Pattern { get; }
        protected Options Options { get; }

        public abstract void Generate();
    }
}
