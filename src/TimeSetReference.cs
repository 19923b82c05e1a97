/*
 * Pairs a fixed name and key with a settable TimeSet link and reference count, which start as null
 * and zero.
 */
namespace NationalInstruments.PatternBasedDigital.Model
{
    public class TimeSetReference
    {
        public TimeSetReference(string name, long key)
        {
            Name = name;
            TimeSet = null;
            RefCount = 0;
            Key = key;
        }
        public long Key { get; private set; }
        public string Name { get; private set; }
        public TimeSet TimeSet { get; set; }
        public int RefCount { get; set; }
    }
}
