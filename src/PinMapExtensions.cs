namespace NationalInstruments.PatternBasedDigital.Model
{
    using System.Collections.Generic;
    using NationalInstruments.Semiconductor.Specifications;

    /// <summary>
    /// Provides utility methods on <see cref="IPinMap"/>.
    /// </summary>
    public static class PinMapExtensions
    {
        /// <summary>
        /// Gets all pin group names containing the requested pin.
        /// </summary>
        /// <param name="pinMap">The pin map.</param>
        /// <param name="pinName">The pin name.</param>
        /// <returns>All pin group names.</returns>
        public static IEnumerable<string> GetPinGroupsContainingPin(this IPinMap pinMap, string pinName)
        {
            // Results are yielded lazily, so the pin map is scanned again on every enumeration, in
            // pin map group order.
            foreach (var group in pinMap.GetPinGroups)
            {
                // A null reference means the group does not contain the pin; each matching group
                // is returned once.
                if (group.TryGetPinReferenceByName(pinName) != null)
                {
                    yield return group.Name;
                }
            }
        }

        /// <summary>
        /// Gets all relay group names having a specified relay.
        /// </summary>
        /// <param name="pinMap">The pin map.</param>
        /// <param name="relayName">The relay name.</param>
        /// <returns>All containing relay groups.</returns>
        public static IEnumerable<string> GetRelayGroupsContainingRelay(this IPinMap pinMap, string relayName)
        {
            foreach (var group in pinMap.RelayGroups)
            {
                // A null reference means the relay is not in this group; matching is left entirely
                // to the group lookup.
                if (group.TryGetRelayReferenceByName(relayName) != null)
                {
                    yield return group.Name;
                }
            }
        }
    }
}
