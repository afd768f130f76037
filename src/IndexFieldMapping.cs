/*
 * Pairs an index field's name and id with a destination field name, and reads or writes that
 * triple under a caller-given key prefix with its own version number.
 */
using GALRANIA.Common;
using GALRANIA.Common.Kofax;
using System;
using System.Collections.Generic;

namespace TalneVel
{
    internal class IndexFieldMapping
    {
        internal readonly string KofaxFieldName = String.Empty;
        internal readonly int KofaxFieldId = -1;
        internal readonly string DestinationFieldName = String.Empty;

        internal IndexFieldMapping(string kofaxFieldName, int kofaxFieldId, string destinationFieldName)
        {
            this.KofaxFieldName = kofaxFieldName;
            this.KofaxFieldId = kofaxFieldId;
            this.DestinationFieldName = destinationFieldName;
        }

        internal IndexFieldMapping(Deserializer reader, string key, IEnumerable<KfxIndexField> kofaxFields)
        {
            // Only version 0 is known; any other version throws, and ExporterSettings.Deserialize
            // then drops this entry.
            switch (reader.ReadInt32(key + ".Version"))
            {
                case 0:
                    this.KofaxFieldName = reader.ReadString(key + ".KofaxFieldName");
                    this.KofaxFieldId = reader.ReadInt32(key + ".KofaxFieldID");
                    this.DestinationFieldName = reader.ReadString(key + ".DestinationFieldName");
                    break;
                default:
                    throw new Exception("Deserialization: Unexpected version.");
            }
        }

        /// <summary>
        /// Writes version 0 with the same keys the reading constructor expects, including the
        /// spelling KofaxFieldID.
        /// </summary>
        internal void Serialize(Serializer writer, string key)
        {
            writer.Write(key + ".Version", 0);
            writer.Write(key + ".KofaxFieldName", this.KofaxFieldName);
            writer.Write(key + ".KofaxFieldID", this.KofaxFieldId);
            writer.Write(key + ".DestinationFieldName", this.DestinationFieldName);
        }

        public override string ToString()
        {
            // Destination comes first: KofaxFieldName Amount with DestinationFieldName Total gives
            // "Total - Amount".
            return (String.Format("{1} - {0}", this.KofaxFieldName, this.DestinationFieldName));
        }
    }
}
