/*
 * Stores settings as strings in the host's CustomProperties under "id.key" names. Serializer turns
 * ints and bools into text and Deserializer parses them back, so both must be given the same id.
 * Dispose does nothing in either class, so a using block only marks the scope.
 */
using System;
using System.Globalization;

using Kofax.ReleaseLib;

namespace GALRANIA.Common
{
    public class ExporterInfo
    {
        public ExporterInfo(string id, string label)
        {
            this.Id = id;
            this.Label = label;
        }

        public string Id { get; }

        public string Label { get; }
    }

    /// <summary>
    /// Writes settings into the host's custom properties, each key kept under the exporter's id
    /// so that two connectors' settings never mix.
    /// </summary>
    public class Serializer : IDisposable
    {
        private readonly string m_Id;
        private readonly CustomProperties m_Properties;

        public Serializer(string id, CustomProperties properties)
        {
            this.m_Id = id;
            this.m_Properties = properties;
        }

        public void Write(string key, int value)
        {
            // The invariant culture keeps the digits and minus sign readable by ReadInt32 whatever
            // the machine's culture.
            this.Write(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public void Write(string key, bool value)
        {
            // bool.ToString gives "True" or "False", which ReadBoolean's bool.Parse accepts.
            this.Write(key, value.ToString());
        }

        public void Write(string key, string value)
        {
            // An existing value under the same key is overwritten.
            this.m_Properties[this.m_Id + "." + key] = value;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Reads what Serializer wrote. A key that isn't there throws.
    /// </summary>
    public class Deserializer : IDisposable
    {
        private readonly string m_Id;
        private readonly CustomProperties m_Properties;

        public Deserializer(string id, CustomProperties properties)
        {
            this.m_Id = id;
            this.m_Properties = properties;
        }

        public int ReadInt32(string key)
        {
            // Text that is not an integer makes int.Parse throw FormatException.
            return int.Parse(this.ReadString(key), CultureInfo.InvariantCulture);
        }

        public bool ReadBoolean(string key)
        {
            return bool.Parse(this.ReadString(key));
        }

        public string ReadString(string key)
        {
            return this.m_Properties[this.m_Id + "." + key];
        }

        public void Dispose()
        {
        }
    }
}
