/*
 * Wraps a Core.CAEdexEntry record and reads and writes through it. Child links are kept as
 * ChildRef records that hold a child id and a token id, and they are resolved against the owning
 * document's entry table. Parent links live in a document-side map that AddEntryRef fills.
 * Attributes are name, value and token id triples whose values are written as invariant-culture
 * text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Windmill.DataExchange.CAEdex
{
    /// <summary>
    /// An entry of a <see cref="CAEdexDocument"/>: its attributes, its child refs and, through the document, its parents.
    /// </summary>
    public class CAEdexEntry
    {
        internal readonly Core.CAEdexEntry _core;

        /// <summary>
        /// Only this assembly creates entries, which ties each one to its document.
        /// </summary>
        internal CAEdexEntry(CAEdexDocument document, Core.CAEdexEntry core)
        {
            Document = document;
            _core = core;
        }

        public CAEdexDocument Document { get; }

        /// <summary>
        /// The invariant culture keeps the id's text the same on every machine.
        /// </summary>
        public string Id => _core.id.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// A null or unmatched type gives Unknown. A numeric string such as "7" parses to that
        /// number even when EntryType defines no such member.
        /// </summary>
        public EntryType EntryType => Enum.TryParse(_core.type, out EntryType type) ? type : EntryType.Unknown;

        public IEnumerable<Core.CAEdexEntryAttribute> Attributes => _core.Attribute;

        /// <summary>
        /// The child refs: token id and child entry.
        /// </summary>
        public IEnumerable<KeyValuePair<string, CAEdexEntry>> ChildsRefs =>
            _core.ChildRef.Where(r => Document._entries.ContainsKey(r.id))
                .Select(r => new KeyValuePair<string, CAEdexEntry>(r.tokenId, Document._entries[r.id]));

        /// <summary>
        /// Refs whose id the document does not hold are skipped. A child referenced under two token
        /// ids appears twice.
        /// </summary>
        public IEnumerable<CAEdexEntry> Childs => ChildsRefs.Select(r => r.Value);

        /// <summary>
        /// A missing key gives an empty sequence, never null.
        /// </summary>
        public IEnumerable<CAEdexEntry> Parents =>
            Document._childParentRealtionship.TryGetValue(_core.id, out var parents) ? parents : Enumerable.Empty<CAEdexEntry>();

        /// <summary>
        /// The token ids of the child refs to the child entry.
        /// </summary>
        public string[] GetChildRefTokenIds(CAEdexEntry child)
        {
            // == compares references here, so child must be the same wrapper instance the document
            // holds. No match gives an empty array.
            return ChildsRefs.Where(r => r.Value == child).Select(r => r.Key).ToArray();
        }

        #region attributes

        public void AddAttribute(string attributeName, string attributeValue, string tokenId = null)
        {
            // A null value is stored as "". Attributes are appended with no duplicate check, and
            // the lookups below return the first one added.
            _core.Attribute.Add(new Core.CAEdexEntryAttribute { name = attributeName, value = attributeValue ?? string.Empty, tokenId = tokenId });
        }

        public void AddAttribute(string attributeName, bool attributeValue, string tokenId = null)
        {
            // XmlConvert writes "true" or "false", which TryGetAttributeBool reads back correctly.
            AddAttribute(attributeName, XmlConvert.ToString(attributeValue), tokenId);
        }

        public void AddAttribute(string attributeName, float attributeValue, string tokenId = null)
        {
            AddAttribute(attributeName, attributeValue.ToString(CultureInfo.InvariantCulture), tokenId);
        }

        public void AddAttribute(string attributeName, float x, float y, float z, string tokenId = null)
        {
            // For example, (1, 2.5, 0) is stored as "1|||2.5|||0".
            AddAttribute(attributeName, string.Join("|||", new[] { x, y, z }.Select(v => v.ToString(CultureInfo.InvariantCulture))), tokenId);
        }

        public string TryGetAttribute(string attributeName)
        {
            // This matches on the name alone, whatever the token id.
            return _core.Attribute.FirstOrDefault(a => a.name == attributeName)?.value;
        }

        public string TryGetAttribute(string attributeName, string tokenId)
        {
            // A null tokenId matches only attributes that were added without a token id.
            return _core.Attribute.FirstOrDefault(a => a.name == attributeName && a.tokenId == tokenId)?.value;
        }

        public bool? TryGetAttributeBool(string attributeName, string tokenId)
        {
            var value = TryGetAttribute(attributeName, tokenId);
            // "1" or "true" in any case gives true. Any other text, such as "0", "yes" or "",
            // gives false, and a missing attribute gives null.
            return value == null ? (bool?)null : value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// These shortcuts use the name-only lookup, so they ignore token ids.
        /// </summary>
        public string TryGetCaeID() => TryGetAttribute(AttributeNames.CaeId);

        public string TryGetCode() => TryGetAttribute(AttributeNames.Code);

        public string TryGetName() => TryGetAttribute(AttributeNames.Name);

        #endregion

        /// <summary>
        /// Adds a child ref to the child entry under the token id.
        /// </summary>
        public void AddEntryRef(CAEdexEntry child, string tokenId)
        {
            if (child == null)
            {
                throw new ArgumentNullException(nameof(child));
            }

            // Adding the same child twice adds a second ref, and the child then shows up twice in
            // Childs.
            _core.ChildRef.Add(new Core.CAEdexEntryChildRef { id = child._core.id, tokenId = tokenId });
            // The ref is recorded in the document as well, so that the child's Parents includes
            // this entry.
            Document.AddChildParentRelationship(child._core.id, this);
        }
    }
}
