using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Onvif
{
    /// <summary>
    /// Writes and reads the SOAP 1.2 envelopes of the ONVIF services. A message contract type
    /// (a request or a response of an operation) is written as its wrapper element, with each body
    /// member in the namespace that its MessageBodyMember attribute names; any other type is
    /// written by its own XML attributes.
    /// </summary>
    public static class SoapSerializator
    {
        public const string SoapNamespace = "http://www.w3.org/2003/05/soap-envelope";

        private static readonly ConcurrentDictionary<Type, XmlSerializer> Serializers = new ConcurrentDictionary<Type, XmlSerializer>();

        /// <summary>
        /// One serializer per type: serializers built with overrides are never collected, so they
        /// are made once.
        /// </summary>
        internal static XmlSerializer GetSerializer(Type type)
        {
            return Serializers.GetOrAdd(type, CreateSerializer);
        }

        private static XmlSerializer CreateSerializer(Type type)
        {
            var contract = type.GetCustomAttribute<MessageContractAttribute>();
            if (contract == null)
            {
                return new XmlSerializer(type);
            }

            var overrides = new XmlAttributeOverrides();
            foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                var bodyMember = field.GetCustomAttribute<MessageBodyMemberAttribute>();
                if (bodyMember == null)
                {
                    continue;
                }

                var element = field.GetCustomAttribute<XmlElementAttribute>();
                var attributes = new XmlAttributes();
                attributes.XmlElements.Add(new XmlElementAttribute(element?.ElementName ?? bodyMember.Name ?? field.Name)
                {
                    Namespace = bodyMember.Namespace
                });
                overrides.Add(type, field.Name, attributes);
            }

            var root = new XmlRootAttribute(contract.WrapperName ?? type.Name) { Namespace = contract.WrapperNamespace };
            return new XmlSerializer(type, overrides, Type.EmptyTypes, root, contract.WrapperNamespace);
        }

        /// <summary>
        /// The XML of a value without declaration, as its serializer writes it.
        /// </summary>
        public static string Serialize<T>(T value)
        {
            var builder = new StringBuilder();
            using (var writer = XmlWriter.Create(builder, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                GetSerializer(typeof(T)).Serialize(writer, value);
            }

            return builder.ToString();
        }

        public static T Clone<T>(T value)
        {
            using (var reader = new StringReader(Serialize(value)))
            {
                return (T)GetSerializer(typeof(T)).Deserialize(reader);
            }
        }

        /// <summary>
        /// A whole envelope: the header's elements (none when null) and the body written from the
        /// message.
        /// </summary>
        public static string BuildEnvelope(XElement header, object body, Type bodyType)
        {
            var builder = new StringBuilder();
            using (var writer = XmlWriter.Create(builder, new XmlWriterSettings { Encoding = Encoding.UTF8 }))
            {
                writer.WriteStartElement("s", "Envelope", SoapNamespace);
                writer.WriteStartElement("s", "Header", SoapNamespace);
                header?.WriteTo(writer);
                writer.WriteEndElement();
                writer.WriteStartElement("s", "Body", SoapNamespace);
                GetSerializer(bodyType).Serialize(writer, body);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            // StringBuilder output declares utf-16; the bytes on the wire are UTF-8.
            return builder.ToString().Replace("encoding=\"utf-16\"", "encoding=\"utf-8\"");
        }

        /// <summary>
        /// Reads the first element of the envelope's body into T. A SOAP fault is raised as the
        /// exception that fits its code.
        /// </summary>
        public static T DeserializeOnvifDataResponse<T>(string envelope)
        {
            XElement content = GetBodyContent(envelope);
            if (content == null)
            {
                throw new EmptySoapResponseException(envelope);
            }

            if (content.Name == XName.Get("Fault", SoapNamespace))
            {
                throw ToException(content);
            }

            try
            {
                using (var reader = content.CreateReader())
                {
                    return (T)GetSerializer(typeof(T)).Deserialize(reader);
                }
            }
            catch (InvalidOperationException ex)
            {
                throw new CantDeserializeOnvifResponseException(ex);
            }
        }

        /// <summary>
        /// The message id that a WS-Addressing reply relates to, without its "urn:uuid:" prefix;
        /// null when the header has none.
        /// </summary>
        public static string ExtractRelatesTo(string envelope)
        {
            var relatesTo = XDocument.Parse(envelope).Root?
                .Elements().FirstOrDefault(e => e.Name.LocalName == "Header")?
                .Elements().FirstOrDefault(e => e.Name.LocalName == "RelatesTo")?.Value.Trim();
            const string prefix = "urn:uuid:";
            return relatesTo != null && relatesTo.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                ? relatesTo.Substring(prefix.Length)
                : relatesTo;
        }

        internal static XElement GetBodyContent(string envelope)
        {
            if (string.IsNullOrWhiteSpace(envelope))
            {
                return null;
            }

            XDocument document;
            try
            {
                document = XDocument.Parse(envelope);
            }
            catch (XmlException ex)
            {
                throw new CantDeserializeOnvifResponseException(ex);
            }

            return document.Root?.Element(XName.Get("Body", SoapNamespace))?.Elements().FirstOrDefault();
        }

        /// <summary>
        /// NotAuthorized and ActionNotSupported subcodes get their own exceptions; any other fault
        /// carries its reason text.
        /// </summary>
        internal static OnvifCameraException ToException(XElement fault)
        {
            var codes = fault.Descendants().Where(e => e.Name.LocalName == "Value").Select(e => e.Value).ToArray();
            var reason = fault.Descendants().FirstOrDefault(e => e.Name.LocalName == "Text")?.Value ?? fault.Value;
            if (codes.Any(code => code.EndsWith("NotAuthorized", StringComparison.Ordinal)))
            {
                return new OnvifAuthorizeException();
            }

            if (codes.Any(code => code.EndsWith("ActionNotSupported", StringComparison.Ordinal)))
            {
                return new OnvifCameraNotSupportedException(reason);
            }

            return new OnvifCameraProtocolException(reason);
        }
    }
}
