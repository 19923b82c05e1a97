// Stand-in for the host editor's persistence (NationalInstruments.SourceModel.Persistence): serializers turning property values into text and back.
using System;
using System.Globalization;

namespace NationalInstruments.SourceModel.Persistence
{
    /// <summary>
    /// Reads a value from its text; false when the text is malformed.
    /// </summary>
    public delegate bool TryParseDelegate<T>(string text, out T value);

    /// <summary>
    /// Turns a property value into text and back.
    /// </summary>
    public interface IElementPropertySerializer
    {
        /// <summary>
        /// Gets the text of <paramref name="value"/>.
        /// </summary>
        string Serialize(object value);

        /// <summary>
        /// Reads a value from <paramref name="text"/>; false when the text is malformed.
        /// </summary>
        bool TryDeserialize(string text, out object value);
    }

    /// <summary>
    /// A serializer made of the two functions it is given.
    /// </summary>
    public sealed class ImmutableTypePropertySerializer<T> : IElementPropertySerializer
    {
        private readonly Func<T, string> _toString;
        private readonly TryParseDelegate<T> _tryParse;

        public ImmutableTypePropertySerializer(Func<T, string> toString, TryParseDelegate<T> tryParse)
        {
            _toString = toString;
            _tryParse = tryParse;
        }

        /// <inheritdoc/>
        public string Serialize(object value) => _toString((T)value);

        /// <inheritdoc/>
        public bool TryDeserialize(string text, out object value)
        {
            bool ok = _tryParse(text, out T typed);
            value = ok ? (object)typed : null;
            return ok;
        }
    }

    /// <summary>
    /// Makes serializers.
    /// </summary>
    public static class PropertySerializerHelpers
    {
        /// <summary>
        /// Creates a serializer that writes with <paramref name="toString"/> and reads with <paramref name="tryParse"/>.
        /// </summary>
        public static IElementPropertySerializer CreateSerializerForImmutableType<T>(Func<T, string> toString, TryParseDelegate<T> tryParse)
            => new ImmutableTypePropertySerializer<T>(toString, tryParse);
    }

    /// <summary>
    /// The serializers of the common value types (invariant culture).
    /// </summary>
    public static class PropertySerializers
    {
        public static readonly IElementPropertySerializer StringSerializer = PropertySerializerHelpers.CreateSerializerForImmutableType<string>(
            v => v ?? string.Empty, (string s, out string v) => (v = s) != null);

        public static readonly IElementPropertySerializer BooleanSerializer = PropertySerializerHelpers.CreateSerializerForImmutableType<bool>(
            v => v ? "true" : "false", (string s, out bool v) => bool.TryParse(s, out v));

        public static readonly IElementPropertySerializer IntegerSerializer = PropertySerializerHelpers.CreateSerializerForImmutableType<int>(
            v => v.ToString(CultureInfo.InvariantCulture), (string s, out int v) => int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v));

        public static readonly IElementPropertySerializer LongSerializer = PropertySerializerHelpers.CreateSerializerForImmutableType<long>(
            v => v.ToString(CultureInfo.InvariantCulture), (string s, out long v) => long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v));

        public static readonly IElementPropertySerializer DoubleSerializer = PropertySerializerHelpers.CreateSerializerForImmutableType<double>(
            v => v.ToString("R", CultureInfo.InvariantCulture), (string s, out double v) => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v));

        /// <summary>
        /// Creates the serializer of an enum, by member name.
        /// </summary>
        public static IElementPropertySerializer CreateEnumSerializer<T>()
            where T : struct
            => PropertySerializerHelpers.CreateSerializerForImmutableType<T>(v => v.ToString(), (string s, out T v) => Enum.TryParse(s, out v));
    }
}
