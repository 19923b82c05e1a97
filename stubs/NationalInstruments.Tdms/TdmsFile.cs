// Stand-in for the NI TDMS library (NationalInstruments.Tdms): a file of channel groups, channels and properties, kept
// in a binary layout of the stand-in's own (not TDMS 2.0): signature string "NationalInstruments.Tdms stand-in 1",
// file name, properties, Int32 group count, then per group: name, properties, Int32 channel count, then per channel:
// name, Byte data type, Int32 value count, values. Properties: Int32 count, then per property: name, Byte data type,
// value. Strings are length-prefixed UTF-8 (BinaryWriter); numbers little endian; Boolean one byte. Data type codes:
// 1 String, 2 U8, 3 U16, 4 U32, 5 I32, 6 Boolean.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace NationalInstruments.Tdms
{
    /// <summary>
    /// A TDMS file: a name, properties and channel groups, loaded when opened and written by <see cref="Save"/>.
    /// </summary>
    public sealed class TdmsFile : IDisposable
    {
        private const string Signature = "NationalInstruments.Tdms stand-in 1";

        private readonly string _path;
        private readonly TdmsFileOptions _options;
        private readonly List<TdmsProperty> _properties = new List<TdmsProperty>();
        private readonly List<TdmsChannelGroup> _groups = new List<TdmsChannelGroup>();
        private string _name;
        private bool _disposed;

        /// <summary>
        /// Opens a file. An existing file is loaded; for <see cref="TdmsFileAccess.ReadWrite"/> a missing file is created empty.
        /// </summary>
        /// <exception cref="FileNotFoundException">The file is opened for reading and does not exist.</exception>
        /// <exception cref="FormatException">The file is not a file of this layout (corrupt, truncated or of another kind).</exception>
        public TdmsFile(string path, TdmsFileOptions options)
        {
            _path = path ?? throw new ArgumentNullException(nameof(path));
            _options = options ?? throw new ArgumentNullException(nameof(options));
            if (File.Exists(path))
            {
                Load();
            }
            else if (options.Access == TdmsFileAccess.Read)
            {
                throw new FileNotFoundException(string.Format(CultureInfo.InvariantCulture, "The TDMS file '{0}' does not exist.", path), path);
            }
            else
            {
                _name = Path.GetFileNameWithoutExtension(path);
                Save();
            }
        }

        /// <summary>
        /// Gets or sets the file's name (stored in the file).
        /// </summary>
        public string Name
        {
            get => _name;
            set
            {
                MarkModified();
                _name = value;
            }
        }

        /// <summary>
        /// Gets how the file was opened.
        /// </summary>
        public TdmsFileAccess Access => _options.Access;

        /// <summary>
        /// Gets whether anything changed since the file was opened or last saved.
        /// </summary>
        public bool IsModified { get; private set; }

        /// <summary>
        /// Adds a file property, replacing one of the same name.
        /// </summary>
        public TdmsProperty AddProperty(string name, TdmsPropertyDataType dataType, object value)
        {
            MarkModified();
            return TdmsProperty.Set(_properties, name, dataType, value);
        }

        /// <summary>
        /// Gets the file property of that name, or null if there is none.
        /// </summary>
        public TdmsProperty GetProperty(string name)
        {
            return _properties.Find(p => p.Name == name);
        }

        /// <summary>
        /// Adds a channel group, or returns the group of that name if there is one.
        /// </summary>
        public TdmsChannelGroup AddChannelGroup(string name)
        {
            TdmsChannelGroup group = GetChannelGroup(name);
            if (group == null)
            {
                MarkModified();
                group = new TdmsChannelGroup(this, name);
                _groups.Add(group);
            }
            return group;
        }

        /// <summary>
        /// Gets the channel group of that name, or null if there is none.
        /// </summary>
        public TdmsChannelGroup GetChannelGroup(string name)
        {
            return _groups.Find(g => g.Name == name);
        }

        /// <summary>
        /// Gets the channel groups in file order.
        /// </summary>
        public IReadOnlyList<TdmsChannelGroup> GetChannelGroups()
        {
            return _groups.AsReadOnly();
        }

        /// <summary>
        /// Writes the whole file to disk.
        /// </summary>
        /// <exception cref="InvalidOperationException">The file was opened for reading.</exception>
        public void Save()
        {
            CheckWritable();
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
                {
                    writer.Write(Signature);
                    writer.Write(_name ?? string.Empty);
                    WriteProperties(writer, _properties);
                    writer.Write(_groups.Count);
                    foreach (TdmsChannelGroup group in _groups)
                    {
                        writer.Write(group.Name);
                        WriteProperties(writer, group.Properties);
                        writer.Write(group.Channels.Count);
                        foreach (TdmsChannel channel in group.Channels)
                        {
                            writer.Write(channel.Name);
                            writer.Write((byte)channel.DataType);
                            writer.Write(channel.Values.Count);
                            foreach (object value in channel.Values)
                            {
                                WriteValue(writer, value);
                            }
                        }
                    }
                }
                File.WriteAllBytes(_path, stream.ToArray());
            }
            IsModified = false;
        }

        /// <summary>
        /// Closes the file; unsaved changes are dropped.
        /// </summary>
        public void Dispose()
        {
            _disposed = true;
        }

        /// <summary>
        /// Records a change; throws when the file was opened for reading.
        /// </summary>
        internal void MarkModified()
        {
            CheckWritable();
            IsModified = true;
        }

        /// <summary>
        /// Gets the CLR type of a data type code (the values of <see cref="TdmsDataType"/> and <see cref="TdmsPropertyDataType"/>).
        /// </summary>
        internal static Type GetElementType(int dataType)
        {
            switch (dataType)
            {
                case 1: return typeof(string);
                case 2: return typeof(byte);
                case 3: return typeof(ushort);
                case 4: return typeof(uint);
                case 5: return typeof(int);
                case 6: return typeof(bool);
                default: throw new FormatException("Unknown TDMS data type " + dataType + ".");
            }
        }

        private void CheckWritable()
        {
            if (Access != TdmsFileAccess.ReadWrite || _disposed)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "The TDMS file '{0}' is not open for writing.", _path));
            }
        }

        private void Load()
        {
            byte[] bytes = File.ReadAllBytes(_path);
            try
            {
                using (var reader = new BinaryReader(new MemoryStream(bytes), Encoding.UTF8))
                {
                    if (reader.ReadString() != Signature)
                    {
                        throw new FormatException("Unknown file signature.");
                    }
                    _name = reader.ReadString();
                    ReadProperties(reader, _properties);
                    for (int g = reader.ReadInt32(); g > 0; g--)
                    {
                        var group = new TdmsChannelGroup(this, reader.ReadString());
                        ReadProperties(reader, group.Properties);
                        for (int c = reader.ReadInt32(); c > 0; c--)
                        {
                            string name = reader.ReadString();
                            var channel = new TdmsChannel(this, name, (TdmsDataType)reader.ReadByte());
                            for (int v = reader.ReadInt32(); v > 0; v--)
                            {
                                channel.Values.Add(ReadValue(reader, (int)channel.DataType));
                            }
                            group.Channels.Add(channel);
                        }
                        _groups.Add(group);
                    }
                    if (reader.BaseStream.Position != bytes.Length)
                    {
                        throw new FormatException("Unexpected data after the last group.");
                    }
                }
            }
            catch (Exception e)
            {
                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "'{0}' is not a valid TDMS file: {1}", _path, e.Message), e);
            }
        }

        private static void WriteProperties(BinaryWriter writer, List<TdmsProperty> properties)
        {
            writer.Write(properties.Count);
            foreach (TdmsProperty property in properties)
            {
                writer.Write(property.Name);
                writer.Write((byte)property.DataType);
                WriteValue(writer, property.Value);
            }
        }

        private static void ReadProperties(BinaryReader reader, List<TdmsProperty> properties)
        {
            for (int p = reader.ReadInt32(); p > 0; p--)
            {
                string name = reader.ReadString();
                int dataType = reader.ReadByte();
                properties.Add(new TdmsProperty(name, (TdmsPropertyDataType)dataType, ReadValue(reader, dataType)));
            }
        }

        private static void WriteValue(BinaryWriter writer, object value)
        {
            switch (value)
            {
                case byte b: writer.Write(b); break;
                case ushort u16: writer.Write(u16); break;
                case uint u32: writer.Write(u32); break;
                case int i32: writer.Write(i32); break;
                case bool flag: writer.Write(flag); break;
                default: writer.Write((string)value ?? string.Empty); break;
            }
        }

        private static object ReadValue(BinaryReader reader, int dataType)
        {
            switch (dataType)
            {
                case 2: return reader.ReadByte();
                case 3: return reader.ReadUInt16();
                case 4: return reader.ReadUInt32();
                case 5: return reader.ReadInt32();
                case 6: return reader.ReadBoolean();
                default: return reader.ReadString();
            }
        }
    }
}
