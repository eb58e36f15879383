/*
 * Keeps one XmlDocument whose root element is named after the storage and carries a Version
 * attribute, with one child element per section. Serialize, Deserialize and RemoveSection lock a
 * shared object, and writes and removals mark the document as changed. Subclasses supply the
 * section format through ReadObject and WriteObject and may react to section removal. CreateSaver
 * hands out a snapshot for writing only when the document's hash differs from the one last loaded
 * or saved, and the saver's failure callback rolls that bookkeeping back.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace TelreRex.Client
{
    internal abstract class XmlStorage
    {
        /// <summary>
        /// Holds a deep copy of the document, so it can be written out while the storage keeps
        /// changing.
        /// </summary>
        internal class XmlStorageSaver
        {
            private readonly XmlDocument _doc;
            private readonly Action _onSaveFailed;

            public string Name { get; }

            public XmlStorageSaver(string name, XmlDocument doc, Action onSaveFailed)
            {
                Name = name;
                _doc = doc;
                _onSaveFailed = onSaveFailed;
            }

            public void Save(TextWriter textWriter)
            {
                _doc.Save(textWriter);
            }

            public void OnSaveFailed()
            {
                _onSaveFailed();
            }
        }

        private readonly System.Version _version;
        private readonly XmlDocument _doc;
        private readonly object _syncRoot = new object();
        private readonly HashAlgorithm _hashAlgorithm;

        /// <summary>
        /// Hash of the document's InnerXml as last loaded or handed to a saver; null for a storage
        /// that started empty.
        /// </summary>
        private byte[] _hash;
        /// <summary>
        /// Set by every write and removal, even those that leave the XML unchanged; the hash check
        /// in CreateSaver catches those cases.
        /// </summary>
        private bool _hasChanges;

        public string Name { get; }

        protected abstract T ReadObject<T>(XmlNode section);
        protected abstract void WriteObject<T>(T value, XmlWriter writer, string sectionName);

        public XmlStorage(string name, System.Version version, HashAlgorithm hashAlgorithm, TextReader textReader = null)
        {
            _version = version;
            _hashAlgorithm = hashAlgorithm;
            Name = name;
            _doc = new XmlDocument();
            if (textReader != null)
            {
                _doc.Load(textReader);
                // Hashing the loaded text means a loaded document that is never modified yields no
                // saver.
                _hash = _hashAlgorithm.ComputeHash(Encoding.UTF8.GetBytes(_doc.InnerXml));
            }
        }

        /// <summary>
        /// Example: rewriting a loaded section with identical content sets _hasChanges, but the new
        /// hash equals _hash, so null is returned. After a real change the new hash is stored and
        /// the flag is cleared before the saver exists, which is why the failure callback restores
        /// both.
        /// </summary>
        internal XmlStorageSaver CreateSaver()
        {
            lock (_syncRoot)
            {
                if (!_hasChanges)
                {
                    return null;
                }

                var hash = _hashAlgorithm.ComputeHash(Encoding.UTF8.GetBytes(_doc.InnerXml));
                if (AreHashesEqual(hash, _hash))
                {
                    return null;
                }

                var oldHash = _hash;
                _hash = hash;
                _hasChanges = false;

                return new XmlStorageSaver(Name, (XmlDocument) _doc.CloneNode(true), () =>
                {
                    _hasChanges = true;
                    _hash = oldHash;
                });
            }
        }

        private bool AreHashesEqual(byte[] hash1, byte[] hash2)
        {
            // Two nulls count as equal, while a null against an array never does.
            if (hash2 == null || hash1 == null)
            {
                return hash1 == hash2;
            }
            return hash1.Length == hash2.Length && hash1.SequenceEqual(hash2);
        }

        public T Deserialize<T>(string sectionName, Func<T> defaultValueFactory)
        {
            lock (_syncRoot)
            {
                return DeserializeInternal(sectionName, defaultValueFactory);
            }
        }

        public void Serialize<T>(T value, string sectionName)
        {
            lock (_syncRoot)
            {
                SerializeInternal(value, sectionName);
                _hasChanges = true;
            }
        }

        public void RemoveSection(string sectionName)
        {
            lock (_syncRoot)
            {
                RemoveSectionInternal(sectionName);
                _hasChanges = true;
            }
        }

        private void RemoveSectionInternal(string sectionName)
        {
            var root = _doc.DocumentElement;
            // Only the first child with this name is removed, and OnRemoveSection sees the node
            // while it is still attached.
            var xmlNode = root?.ChildNodes.Cast<XmlNode>().FirstOrDefault(node => node.Name == sectionName);
            if (xmlNode != null)
            {
                OnRemoveSection(xmlNode);
                root.RemoveChild(xmlNode);
            }
        }

        private T DeserializeInternal<T>(string sectionName, Func<T> defaultValueFactory)
        {
            var root = _doc.DocumentElement;
            var xmlNode = root?.ChildNodes.Cast<XmlNode>().FirstOrDefault(node => node.Name == sectionName);
            if (xmlNode == null)
            {
                // A missing root or section returns the factory's value instead of reading.
                return defaultValueFactory();
            }

            return ReadObject<T>(xmlNode);
        }

        private void SerializeInternal<T>(T value, string sectionName)
        {
            var root = _doc.DocumentElement;
            // The root is created on the first write, named after the storage and stamped with the
            // version given at construction.
            if (root == null)
            {
                root = _doc.CreateElement(Name);
                var versionAttr = _doc.CreateAttribute("Version");
                versionAttr.Value = _version.ToString();
                root.Attributes.Append(versionAttr);
                _doc.AppendChild(root);
            }

            // Both strings come from XmlWriter with default settings, so an unchanged section
            // compares equal and the document is left as it is. A missing section gives an empty
            // string, which never matches.
            var sourceXml = GetXmlString(FindSection(root, sectionName));
            var targetXml = WriteObjectToXmlString(value, sectionName);
            if (sourceXml == targetXml)
            {
                return;
            }

            // Removing the old section also runs OnRemoveSection before the new element is
            // appended as the root's last child.
            RemoveSectionInternal(sectionName);

            using (var writer = root.CreateNavigator().AppendChild())
            {
                WriteObject(value, writer, sectionName);
            }
        }

        private string WriteObjectToXmlString<T>(T value, string sectionName)
        {
            using (var sw = new StringWriter())
            {
                using (var writer = XmlWriter.Create(sw))
                {
                    WriteObject(value, writer, sectionName);
                    writer.Flush();
                    sw.Flush();
                    return sw.ToString();
                }
            }
        }

        private static string GetXmlString(XmlNode node)
        {
            if (node == null)
            {
                return string.Empty;
            }

            using (var sw = new StringWriter())
            {
                using (var writer = XmlWriter.Create(sw))
                {
                    node.WriteTo(writer);
                    writer.Flush();
                    sw.Flush();
                    return sw.ToString();
                }
            }
        }

        private static XmlNode FindSection(XmlElement root, string sectionName)
        {
            if (root == null)
            {
                return null;
            }

            return root.ChildNodes.Cast<XmlNode>().FirstOrDefault(node => node.Name == sectionName);
        }

        protected virtual void OnRemoveSection(XmlNode section) { }

        /// <summary>
        /// Returns null when there is no root, no Version attribute, or text that Version.TryParse
        /// rejects.
        /// </summary>
        public System.Version ReadVersion()
        {
            var versionString = _doc.DocumentElement?.Attributes["Version"]?.Value;
            if (string.IsNullOrEmpty(versionString))
            {
                return null;
            }

            if (!System.Version.TryParse(versionString, out var version))
            {
                return null;
            }

            return version;
        }
    }
}
