/*
 * Exposes one static formula resolver, shared by all code that reads FormulaManager.Resolver.
 */
using NationalInstruments.Semiconductor.Specifications;

namespace NationalInstruments.PatternBasedDigital.Model
{
    public static class FormulaManager
    {
        public static readonly FormulaResolver Resolver = new FormulaResolver();
    }
}
