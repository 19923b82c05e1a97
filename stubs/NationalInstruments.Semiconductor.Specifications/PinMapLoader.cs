// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): reads a .pinmap file (the public pin map XML format).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// Reads the pins, pin groups, relays and relay groups of a .pinmap file: a root &lt;PinMap&gt; with the sections
    /// &lt;Pins&gt; (&lt;DUTPin name=".."/&gt;, &lt;SystemPin name=".."/&gt;), &lt;PinGroups&gt; (&lt;PinGroup name=".."&gt; with
    /// &lt;PinReference pin=".."/&gt;), &lt;Relays&gt; (&lt;SiteRelay name=".."/&gt;, &lt;SystemRelay name=".."/&gt;) and &lt;RelayGroups&gt;
    /// (&lt;RelayGroup name=".."&gt; with &lt;RelayReference relay=".."/&gt;). Elements are matched by local name, whatever their
    /// XML namespace; other sections (instruments, sites, connections) are ignored. A pin reference may name a pin or another pin group.
    /// </summary>
    public class PinMapLoader
    {
        /// <summary>
        /// Loads the pin map file at <paramref name="path"/>.
        /// </summary>
        /// <exception cref="InvalidDataException">The file is not a pin map, lacks a name, has a duplicate name or references an unknown pin or relay.</exception>
        public IPinMap LoadPinMap(string path)
        {
            var root = XDocument.Load(path).Root;
            if (root == null || root.Name.LocalName != "PinMap")
            {
                throw Invalid(path, "the root element is not <PinMap>");
            }

            var pins = Unique(path, Items(root, "Pins", "DUTPin", "SystemPin").Select(x => x.Name.LocalName == "DUTPin"
                ? (IPin)new DUTPin(Name(path, x, "name"))
                : new SystemPin(Name(path, x, "name"))), x => x.Name);
            var relays = Unique(path, Items(root, "Relays", "SiteRelay", "SystemRelay").Select(x => new Relay(Name(path, x, "name"))), x => x.Name);
            var groupElements = Unique(path, Items(root, "PinGroups", "PinGroup"), x => Name(path, x, "name"));

            var pinGroups = new Dictionary<string, IPinGroup>();
            IPinGroup ResolveGroup(string name, HashSet<string> visiting)
            {
                IPinGroup group;
                if (!pinGroups.TryGetValue(name, out group))
                {
                    if (!visiting.Add(name))
                    {
                        throw Invalid(path, "pin group '" + name + "' contains itself");
                    }

                    var members = Children(groupElements[name], "PinReference").SelectMany(x =>
                    {
                        string pinName = Name(path, x, "pin");
                        IPin pin;
                        if (pins.TryGetValue(pinName, out pin))
                        {
                            return new[] { pin };
                        }

                        if (groupElements.ContainsKey(pinName))
                        {
                            return ResolveGroup(pinName, visiting).PinReferences;
                        }

                        throw Invalid(path, "pin group '" + name + "' references the unknown pin '" + pinName + "'");
                    });
                    group = pinGroups[name] = new PinGroup(name, members.Distinct().ToArray());
                }

                return group;
            }

            var relayGroups = Unique(path, Items(root, "RelayGroups", "RelayGroup"), x => Name(path, x, "name")).Select(x =>
                new RelayGroup(x.Key, Children(x.Value, "RelayReference").Select(r =>
                {
                    string relayName = Name(path, r, "relay");
                    Relay relay;
                    if (!relays.TryGetValue(relayName, out relay))
                    {
                        throw Invalid(path, "relay group '" + x.Key + "' references the unknown relay '" + relayName + "'");
                    }

                    return relay;
                }).ToArray())).ToList();

            return new PinMap(pins.Values, groupElements.Keys.Select(x => ResolveGroup(x, new HashSet<string>())).ToList(), relayGroups);
        }

        private static IEnumerable<XElement> Children(XElement parent, params string[] localNames)
        {
            return parent.Elements().Where(x => localNames.Contains(x.Name.LocalName));
        }

        private static IEnumerable<XElement> Items(XElement root, string section, params string[] localNames)
        {
            return Children(root, section).SelectMany(x => Children(x, localNames));
        }

        private static string Name(string path, XElement element, string attribute)
        {
            var value = (string)element.Attribute(attribute);
            if (string.IsNullOrEmpty(value))
            {
                throw Invalid(path, "<" + element.Name.LocalName + "> has no '" + attribute + "' attribute");
            }

            return value;
        }

        private static Dictionary<string, T> Unique<T>(string path, IEnumerable<T> items, Func<T, string> getName)
        {
            var result = new Dictionary<string, T>();
            foreach (var item in items)
            {
                string name = getName(item);
                if (result.ContainsKey(name))
                {
                    throw Invalid(path, "the name '" + name + "' is defined twice");
                }

                result.Add(name, item);
            }

            return result;
        }

        private static InvalidDataException Invalid(string path, string reason)
        {
            return new InvalidDataException(string.Format(CultureInfo.CurrentCulture, "The pin map '{0}' is not valid: {1}.", path, reason));
        }
    }
}
