/*
 * Wraps a deserialized CAEdex object model. The stream constructor buffers the input if needed,
 * gzip-decompresses it when its first two bytes match a fixed pair, validates it against an
 * embedded schema and deserializes it. It then indexes entries by id and builds a map from each
 * child id to its parent entries. The other constructor builds an empty model stamped with the
 * highest version. Adding entries and attributes updates both the model and the indexes, and Save
 * serializes, revalidates and always gzip-compresses the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Windmill.DataExchange.CAEdex.Core;

namespace Windmill.DataExchange.CAEdex
{
    public class CAEdexDocument
    {
        internal readonly Core.CAEdex _core;

        internal Dictionary<string, object> _tags = new Dictionary<string, object>();
        /// <summary>
        /// Keyed by entry id and filled from the parsed file and by AddEntry, so ids stay unique; a
        /// duplicate id in the input makes construction throw.
        /// </summary>
        internal Dictionary<int, CAEdexEntry> _entries = new Dictionary<int, CAEdexEntry>();
        /// <summary>
        /// Maps a child id to every entry whose ChildRef lists it, so one child can have several
        /// parents; the child id need not exist as an entry.
        /// </summary>
        internal Dictionary<int, List<CAEdexEntry>> _childParentRealtionship = new Dictionary<int, List<CAEdexEntry>>();

        /// <summary>
        /// Highest id seen at load, used as the start for generated ids; zero for a new or empty
        /// document.
        /// </summary>
        private int _maxId;

        internal void AddChildParentRelationship(int childId, CAEdexEntry parent)
        {
            // Appends to an existing list, so every parent is kept, including the same parent
            // twice if it lists the child twice.
            if (_childParentRealtionship.ContainsKey(childId))
            {
                _childParentRealtionship[childId].Add(parent);
                return;
            }
            _childParentRealtionship.Add(childId, new List<CAEdexEntry> { parent });
        }

        #region required

        public string ProjectName => _core.projectName;
        public string Author => _core.author;
        public string CreationDate => _core.creationDate.ToString("yyyy-MM-ddTHH:mm:ss");
        public string Version
        {
            get
            {
                string result = string.Empty;
                if (_core.versionSpecified)
                {
                    // Enum member names carry an "Item" prefix, so a member named Item3 yields
                    // "3"; without versionSpecified the result is empty.
                    result = _core.version.ToString().Substring("Item".Length);
                }
                return result;
            }
        }
        public string EcadType
        {
            get
            {
                // Falls back to ".schema" when the document attribute is missing, empty or
                // whitespace.
                string ecadType = TryGetAttribute(".ecadType");
                if (string.IsNullOrWhiteSpace(ecadType))
                {
                    return ".schema";
                }
                return ecadType;
            }
        }

        #endregion

        #region constructors

        public CAEdexDocument(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }
            // IsGzip and the validator both rewind by setting Position, so a non-seekable input is
            // first copied into memory.
            if (stream.CanSeek)
            {
                stream.Seek(0, SeekOrigin.Begin);
            }
            else
            {
                var seekableStream = new MemoryStream();
                stream.CopyTo(seekableStream);
                seekableStream.Position = 0;
                stream = seekableStream;
            }

            Stream gzipOrSameStream = null;
            if (IsGzip(stream))
            {
                // leaveOpen keeps the input stream usable after decompression; the decompressed
                // copy is left at its end and is rewound by validation.
                using (var gzipStream = new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Decompress, true))
                {
                    gzipOrSameStream = new MemoryStream();
                    gzipStream.CopyTo(gzipOrSameStream);
                }
            }
            else
            {
                gzipOrSameStream = stream;
            }

            ValidateCaeDexSchema(gzipOrSameStream);

            // Validation leaves the stream at its end, so it is rewound before deserializing.
            gzipOrSameStream.Position = 0;

            XmlSerializer serializer = new XmlSerializer(typeof(Core.CAEdex));
            _core = (Core.CAEdex)serializer.Deserialize(gzipOrSameStream);

            // Only the decompression buffer created here is disposed; the stream passed in, or its
            // buffered copy, is not.
            if (gzipOrSameStream != stream)
            {
                gzipOrSameStream.Dispose();
            }

            foreach (Core.CAEdexEntry entry in _core.Entry)
            {
                CAEdexEntry parsedEntry = new CAEdexEntry(this, entry);
                _entries.Add(entry.id, parsedEntry);

                // Each ChildRef records this entry as a parent of the referenced id.
                foreach (var childRef in entry.ChildRef)
                {
                    AddChildParentRelationship(childRef.id, parsedEntry);
                }

            }
            // DefaultIfEmpty makes an empty Entry list give 0 instead of throwing.
            _maxId = _core.Entry.Select(a => a.id).DefaultIfEmpty().Max();

            bool IsGzip(Stream s)
            {
                byte[] bytes = new byte[2];

                bool isGzip = false;
                if (s.Read(bytes, 0, 2) == 2)
                {
                    // Decompression is chosen only when both leading bytes match; input shorter
                    // than two bytes counts as not compressed.
                    if (bytes[0] == 31 && bytes[1] == 139)
                    {
                        isGzip = true;
                    }
                }
                // Rewinds so the caller reads from the start, however many bytes were consumed.
                s.Position = 0;
                return isGzip;
            }
        }

        private static void ValidateCaeDexSchema(Stream streamXML)
        {
            if (streamXML == null)
            {
                throw new ArgumentNullException(nameof(streamXML));
            }

            streamXML.Position = 0;

            XmlSchemaSet schemaSet = new XmlSchemaSet();
            // The schema comes from an embedded resource and is added under the empty target
            // namespace, matching the root element's empty namespace.
            using (var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Windmill.DataExchange.CAEDEX.Core.CaeDex.xsd"))
            {
                var schemaXml = XmlReader.Create(stream);
                schemaSet.Add("", schemaXml);
            }

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ValidationType = ValidationType.Schema;
            settings.Schemas = schemaSet;
            // Errors abort by throwing the schema exception; warnings are ignored.
            settings.ValidationEventHandler += (sender, args) =>
            {
                if (args.Severity == XmlSeverityType.Error)
                {
                    throw args.Exception;
                }
            };

            XmlReader reader = XmlReader.Create(streamXML, settings);
            try
            {
                // Reading every node is what drives validation; nothing is kept.
                while (reader.Read()) { }
            }
            catch (XmlException)
            {
                throw;
            }
        }

        public CAEdexDocument(string projectName, string author)
        {
            _core = new Core.CAEdex();
            _core.author = author;
            _core.projectName = projectName;
            _core.creationDate = DateTime.Now;
            // Picks the enum member with the largest number after its "Item" prefix, compared
            // numerically so Item10 ranks above Item9.
            _core.version = System.Enum.GetValues(typeof(CAEdexVersion))
                .OfType<CAEdexVersion>()
                .OrderBy(e => int.Parse(e.ToString().Substring("Item".Length)))
                .Last();

            // Without this flag XmlSerializer omits the version attribute.
            _core.versionSpecified = true;
        }

        #endregion

        #region methods

        public CAEdexEntry AddEntry(EntryType type, int? id = null)
        {
            Core.CAEdexEntry xentry = new Core.CAEdexEntry();
            xentry.type = type.ToString();

            // An explicit id must be free; it does not raise _maxId, and the search loop below
            // skips over it later.
            if (id != null && _entries.ContainsKey(id.Value))
            {
                throw new ArgumentException(nameof(id));
            }
            if (id == null)
            {
                // Post-increment hands out the current _maxId first; after loading ids up to 5
                // that id exists, so the loop tries 6 and leaves _maxId at 7.
                do
                {
                    id = _maxId++;
                }
                while (_entries.ContainsKey(id.Value));
            }

            xentry.id = id.Value;
            CAEdexEntry entry = new CAEdexEntry(this, xentry);
            _core.Entry.Add(xentry);
            _entries.Add(xentry.id, entry);
            return entry;
        }

        public void AddAttribute(string attribtueName, string attribtueValue)
        {
            if (string.IsNullOrEmpty(attribtueName))
            {
                throw new ArgumentNullException(nameof(attribtueName));
            }

            // Inserting at the front makes the newest value win in TryGetAttribute, which takes
            // the first match; a null value is stored as empty.
            _core.Attribute.Insert(0,
                new Core.CAEdexAttribute()
                {
                    name = attribtueName,
                    value = attribtueValue ?? string.Empty
                });
        }

        public string TryGetAttribute(string attributeName)
        {
            // Returns null when no attribute of that name has both a name and a value.
            return Attributes.Where(a => a.Key == attributeName).Select(a => a.Value).FirstOrDefault();
        }

        public IEnumerable<KeyValuePair<string, string>> Attributes
        {
            get
            {
                foreach (var caedexAttribute in _core.Attribute)
                {
                    // Attributes with a null name or value, which loaded files can contain, are
                    // skipped.
                    if (caedexAttribute.name != null && caedexAttribute.value != null)
                    {
                        yield return new KeyValuePair<string, string>(caedexAttribute.name, caedexAttribute.value);
                    }
                }
            }
        }

        public void Save(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            List<Tuple<System.Xml.Linq.XName, string>> namespaces = new List<Tuple<System.Xml.Linq.XName, string>>();
            var xmlns = System.Xml.Linq.XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance");
            // Adds the schema location attribute to the root element during serialization.
            namespaces.Add(new Tuple<System.Xml.Linq.XName, string>(xmlns + "noNamespaceSchemaLocation", "http://schemas.example/CAEdex.xsd"));

            using (MemoryStream memoryStream = new MemoryStream())
            {
                // Output is always compressed; leaveOpen keeps the caller's stream open after the
                // gzip stream is disposed.
                using (var gzipStream = new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Compress, true))
                {
                    Serialize(memoryStream, _core, namespaces);
                    // The serialized XML is checked against the same schema, so a model that fails
                    // validation throws before its XML is copied out.
                    ValidateCaeDexSchema(memoryStream);
                    memoryStream.Position = 0;
                    memoryStream.CopyTo(gzipStream);
                }
            }
        }

        private static void Serialize<T>(Stream stream, T @object, IEnumerable<Tuple<System.Xml.Linq.XName, string>> namespaces) where T : class
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }
            if (@object == null)
            {
                throw new ArgumentNullException(nameof(@object));
            }
            if (namespaces == null)
            {
                throw new ArgumentNullException(nameof(namespaces));
            }

            // With extra root attributes the XML is buffered and rewritten through XDocument;
            // otherwise it goes straight to the target stream.
            Stream baseStream = stream;
            if (namespaces.Any())
            {
                baseStream = new MemoryStream();
            }

            var serializer = new XmlSerializer(typeof(T));
            serializer.Serialize(baseStream, @object);

            if (stream != baseStream)
            {
                baseStream.Position = 0;
                var xdoc = System.Xml.Linq.XDocument.Load(baseStream);
                foreach (var namespaceKeyValue in namespaces)
                {
                    xdoc.Root.Add(new System.Xml.Linq.XAttribute(namespaceKeyValue.Item1, namespaceKeyValue.Item2));
                }

                xdoc.Save(stream);
                baseStream.Dispose();
            }
            // Rewinds so the caller can read or validate the result from the start.
            if (stream.CanSeek)
            {
                stream.Position = 0;
            }
        }

        #endregion

        public IEnumerable<CAEdexEntry> Entries
        {
            get
            {
                // Yields directly from the live dictionary, so adding entries while enumerating
                // throws.
                foreach (KeyValuePair<int, CAEdexEntry> entrykVal in _entries)
                {
                    yield return entrykVal.Value;
                }
            }
        }
    }
}
