/*
 * Plugs DataContractSerializer into the XML storage base. Each section is written as an element
 * named after the section, holding the serialized object's content, and is read back from that
 * element. A serializer is built per call with the shared resolver and a surrogate over the binary
 * data storage. Removing a section deletes the binary data ids found inside it from that storage.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;

namespace TelreRex.Client
{
    internal class DataContractStorage : XmlStorage
    {
        private readonly DataContractResolver _dataContractResolver;
        private readonly BinaryDataStorage _binaryDataStorage;
        private readonly ISerializationSurrogateProvider _dataContractSurrogate;

        public DataContractStorage(string name,
                                   System.Version version,
                                   DataContractResolver dataContractResolver,
                                   BinaryDataStorage binaryDataStorage,
                                   System.Security.Cryptography.HashAlgorithm hashAlgorithm,
                                   TextReader textReader = null)
            : base(name, version, hashAlgorithm, textReader)
        {
            _dataContractResolver = dataContractResolver;
            _binaryDataStorage = binaryDataStorage;
            _dataContractSurrogate = new BinaryDataSurrogate(binaryDataStorage);
        }

        protected override T ReadObject<T>(XmlNode section)
        {
            // A serializer is bound to typeof(T), so one is built per call. The false argument
            // skips the root name check, because the element carries the section name rather than
            // a data contract name.
            var settings = new DataContractSerializerSettings {DataContractResolver = _dataContractResolver};
            var ds = new DataContractSerializer(typeof(T), settings);
            ds.SetSerializationSurrogateProvider(_dataContractSurrogate);

            return (T) ds.ReadObject(XmlDictionaryReader.CreateDictionaryReader(new XmlNodeReader(section)), false);
        }

        protected override void WriteObject<T>(T value, XmlWriter writer, string sectionName)
        {
            var settings = new DataContractSerializerSettings { DataContractResolver = _dataContractResolver };
            var ds = new DataContractSerializer(typeof(T), settings);
            ds.SetSerializationSurrogateProvider(_dataContractSurrogate);

            // WriteObjectContent writes only the object's content, so this element is the
            // section's sole wrapper and has no namespace.
            writer.WriteStartElement("", sectionName, "");
            ds.WriteObjectContent(writer, value);
            writer.WriteEndElement();
        }

        protected override void OnRemoveSection(XmlNode section)
        {
            var binaryDataIds = FindBinaryData(section);
            _binaryDataStorage.DeleteBytes(binaryDataIds);
        }

        /// <summary>
        /// Walks the nodes depth-first. A node in the BinaryDataId namespace yields the GUID held
        /// in its first child, or nothing if that text does not parse, and its own children are not
        /// walked.
        /// </summary>
        private System.Collections.Generic.IEnumerable<System.Guid> FindBinaryData(XmlNode section)
        {
            if (section.NamespaceURI == "BinaryDataId")
            {
                if (!System.Guid.TryParse(section.FirstChild?.Value, out var id))
                {
                    return Enumerable.Empty<System.Guid>();
                }
                return Enumerable.Repeat(id, 1);
            }
            return section.ChildNodes.Cast<XmlNode>().SelectMany(FindBinaryData);
        }
    }
}
