// Stand-in for the host's composition container (NationalInstruments.Composition): creates parts and hands out shared exported values.
namespace NationalInstruments.Composition
{
    /// <summary>
    /// The container that creates parts and holds the shared exported values.
    /// </summary>
    public interface ICompositionHost
    {
        /// <summary>
        /// Creates a new instance of <typeparamref name="T"/> with its imports satisfied.
        /// </summary>
        T CreateInstance<T>();

        /// <summary>
        /// Gets the shared value exported as <typeparamref name="T"/>.
        /// </summary>
        T GetSharedExportedValue<T>();
    }
}
