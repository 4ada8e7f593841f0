/*
 * Converts CAEdex documents to and from files and text, and fills CAEdex entries with attributes
 * and references taken from EPLAN 2D and 3D functions and article references. Export writes the
 * document's saved output through gzip decompression into a file or a string, while Import builds
 * a document straight from a file stream. SetEntryNameParts, AddTerminalNumber and
 * SetMarkerAttributes add attributes to one entry, and GetEntryTypeFromProductGroup classifies an
 * article reference into an EntryType. AddFunctionsChildRefs and AddFunction3DChildRefs link an
 * entry to other entries by matching CAE IDs against entries already in the same document, so
 * child entries must be added before these are called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

using Eplan.EplApi.DataModel;
using Eplan.EplApi.Base;
using Eplan.EplApi.Base.Enums;
using Eplan.EplApi.DataModel.E3D;
using Eplan.EplApi.DataModel.EObjects;

using Telsarel.Interface.WMC.Eplan.Models;
using Telsarel.Interface.WMC.Presentation.Resources;

using Windmill.DataExchange.CAEdex;


using FunctionProperties = Eplan.EplApi.DataModel.Properties.Function;
using FunctionBaseProperties = Eplan.EplApi.DataModel.Properties.FunctionBase;

namespace Telsarel.Interface.WMC.Eplan.Utils
{
    /// <summary>
    /// Provides extension methods for writing CAEdex
    /// </summary>
    public static class CAEdexHelper
    {
        /// <summary>
        /// Exports the specified CAEdex document to a file.
        /// </summary>
        /// <param name="caEdexDocument">The CAEdex document.</param>
        /// <param name="path">The path.</param>
        public static void Export(CAEdexDocument caEdexDocument, string path)
        {
            // The target folder is created first so that opening the file cannot fail for a
            // missing directory.
            var dirName = Path.GetDirectoryName(path);

            if (!Directory.Exists(dirName))
            {
                Directory.CreateDirectory(dirName);
            }

            // File.OpenWrite does not truncate an existing file, so deleting it first keeps a
            // longer old file from leaving trailing bytes after the new content.
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            using (FileStream fsOut = File.OpenWrite(path))
            {
                using (Stream xml = new MemoryStream())
                {
                    // The document is saved into memory first, and its output is then decompressed
                    // on the way to disk, so the file receives the decompressed bytes rather than
                    // the saved stream itself.
                    caEdexDocument.Save(xml);

                    if (xml.CanSeek)
                    {
                        // Save leaves the position at the end of the stream, so it is rewound
                        // before it is read back through the gzip stream.
                        xml.Seek(0, SeekOrigin.Begin);
                    }

                    using (Stream zipped = new GZipStream(xml, CompressionMode.Decompress))
                    {
                        zipped.CopyTo(fsOut);
                    }
                }
            }
        }



        /// <summary>
        /// Exports the specified CAEdex document as text.
        /// </summary>
        /// <param name="caEdexDocument">The CAEdex document.</param>
        public static string Export(CAEdexDocument caEdexDocument)
        {
            // Uses the same save-then-decompress path as the file overload, but collects the
            // decompressed bytes in memory and decodes them as text.
            string resultText;
            using (Stream xml = new MemoryStream())
            {
                caEdexDocument.Save(xml);
                if (xml.CanSeek)
                {
                    xml.Seek(0, SeekOrigin.Begin);
                }

                using (Stream zipped = new GZipStream(xml, CompressionMode.Decompress))
                {
                    using (var ms = new MemoryStream())
                    {
                        zipped.CopyTo(ms);
                        // The buffer is rewound after CopyTo so the reader starts from the first
                        // decompressed byte instead of the end.
                        ms.Seek(0, SeekOrigin.Begin);

                        // StreamReader decodes with its default UTF-8 handling and honours a byte
                        // order mark if one is present.
                        var sr = new StreamReader(ms);
                        resultText = sr.ReadToEnd();
                    }
                }
            }

            return resultText;
        }

        /// <summary>
        /// Reads the content of the specified file as a CAEdex document
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public static CAEdexDocument Import(string path)
        {
            CAEdexDocument caEdexDocument = null;
            // The file stream is disposed as soon as the constructor returns, so the document has
            // to read everything it needs inside the constructor.
            using (FileStream fs = File.OpenRead(path))
            {
                caEdexDocument = new CAEdexDocument(fs);
            }
            return caEdexDocument;
        }

        /// <summary>
        /// Sets the entry name parts.
        /// </summary>
        /// <param name="entry">The entry.</param>
        /// <param name="obj">The object.</param>
        public static void SetEntryNameParts(this CAEdexEntry entry, StorableObject obj)
        {
            IFunctionBase functionBase = null;

            // An article reference is resolved to its owning function, so name parts always come
            // from the function and not from the part itself.
            var articleReference = obj as ArticleReference;
            if (articleReference != null)
            {
                functionBase = articleReference.ParentObject as IFunctionBase;
            }
            else
            {
                functionBase = obj as IFunctionBase;
            }

            // If the object is neither an article reference nor a function base, or the parent is
            // not a function base, null is passed on to the overload.
            SetEntryNameParts(entry, functionBase);
        }

        /// <summary>
        /// Added child references of current parent function to entry
        /// </summary>
        /// <param name="function"></param>
        /// <param name="entry"></param>
        public static void AddFunctionsChildRefs(this Function function, CAEdexEntry entry)
        {
            if (function == null)
            {
                return;
            }

            var doc = entry.Document;
            // The first article reference is skipped, so only the additional parts of the function
            // are linked as children.
            foreach (var child in function.ArticleReferences.Skip(1))
            {
                foreach (
                    var refEntry in
                        doc.Entries.Where(e => child.ToStringIdentifier() == e.TryGetCaeID()).ToArray())
                {
                    // Only terminal and unknown entries are linked; other entry types that share
                    // the CAE ID are ignored.
                    if (refEntry.EntryType == EntryType.Terminal || refEntry.EntryType == EntryType.Unknown)
                    {
                        // A stored token id on the child keeps the reference stable across
                        // exports; a fresh GUID is used only when none is stored.
                        string refGuid = child.GetChildRefTokenId();
                        if (String.IsNullOrEmpty(refGuid))
                        {
                            refGuid = System.Guid.NewGuid().ToString();
                        }

                        entry.AddEntryRef(refEntry, refGuid);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the entry name parts.
        /// </summary>
        /// <param name="entry">The entry.</param>
        /// <param name="functionBase">The function base.</param>
        public static void SetEntryNameParts(CAEdexEntry entry, IFunctionBase functionBase)
        {
            // The hierarchy ids decide which of the structure attributes below are written for
            // this function.
            var hierarchyIds = functionBase.GetHierarchyIds();

            var mapping = new Dictionary<string, FunctionBaseProperties>();
            // Each key is a CAEdex attribute name and each value the function property id it is
            // read from.
            mapping.Add(".localFunction", (FunctionBaseProperties)1320);
            mapping.Add(".function", (FunctionBaseProperties)1120);
            mapping.Add(".localLocation", (FunctionBaseProperties)1420);
            mapping.Add(".location", (FunctionBaseProperties)1220);
            mapping.Add(".localProduct", (FunctionBaseProperties)1620);
            mapping.Add(".productDesignation", (FunctionBaseProperties)20003);

            var universalPropertyList = (UniversalPropertyList)null;
            var name = string.Empty;

            // The name is chosen per object kind: a 2D terminal gets its full device tag only on a
            // structuring-function entry, a terminal strip gets none, and other 2D functions get
            // their main device tag.
            var f1D = functionBase as FunctionBase;
            if (f1D != null)
            {
                universalPropertyList = f1D.Properties;
                var terminal = f1D as Terminal;
                if (terminal != null)
                {
                    if (entry.EntryType == EntryType.StructuringFunc)
                    {
                        name = terminal.Properties.FUNC_FULLDEVICETAG;
                    }
                    else
                    {
                        name = string.Empty;
                    }
                }
                else if (f1D is TerminalStrip)
                {
                    name = string.Empty;
                }
                else
                {
                    name = f1D.Properties.FUNC_DEVICETAG_MAIN;
                }
            }

            // For 3D functions a mounting rail uses its full name, a function whose parent is a
            // terminal gets no name, and the rest use the function definition to pick the name
            // part.
            var f3D = functionBase as Function3D;
            if (f3D != null)
            {
                universalPropertyList = f3D.GetSafeUniversalPropertyList();
				var mountingRail = f3D as MountingRail;
				if (mountingRail != null)
				{
					name = mountingRail.Properties.FUNC_FULLNAME;
				}
				else if (f3D.ParentFunction is Terminal)
				{
					name = string.Empty;
				}
				else
				{
					name = GetNameByFunctionDefinition(f3D);
				}
            }

            // When the object is neither a FunctionBase nor a Function3D no property list is
            // available, so the entry is left without any name attributes.
            if (universalPropertyList == null)
            {
                return;
            }

            foreach (var map in mapping)
            {
                // For example, if hierarchyIds holds only the id mapped to .function, the entry
                // receives .function and .productDesignation, since .productDesignation is written
                // regardless of the hierarchy ids.
                if (!hierarchyIds.Contains((int)map.Value) && map.Key != ".productDesignation")
                {
                    continue;
                }
                // A missing or empty property value is written as an empty string, so each
                // selected key still appears on the entry.
                var value = universalPropertyList.get_Property((AnyPropertyId)map.Value).TryGetPropertyValue() ??
                            string.Empty;
                entry.AddAttribute(map.Key, value);
            }

            // Add explicit ".name" attribute if it wasn't already set in the code above
            if (!String.IsNullOrEmpty(name)
                && !entry.Attributes.Any(a => a.name == ".name" && a.value == name))
            {
                // Each explicit .name gets its own new token id, so it cannot be mistaken for a
                // token of another attribute group.
                string tokenId = Guid.NewGuid().ToString();
                entry.AddAttribute(".name", name, tokenId);
            }
        }

        /// <summary>
        /// Gets the name by function definition instead of properties
        /// </summary>
        /// <param name="f3D"></param>
        /// <returns></returns>
        private static string GetNameByFunctionDefinition(Function3D f3D)
        {
            Placement3DPropertyList placement3DPropertyListory = f3D.GetSafePlacement3DPropertyList();
            // Only category and Id are checked here, not Group, so any structuring definition with
            // Id 3 uses the additional identifying name part instead of the device tag.
            if (f3D.FunctionDefinition.FunctionCategory == FunctionCategory.Structuring &&
                            f3D.FunctionDefinition.Id == 3)
            {
                return placement3DPropertyListory.FUNC_ADDITIONALIDENTIFYINGNAMEPART;
            }
            else
            {
                return placement3DPropertyListory.FUNC_DEVICETAG_MAIN;
            }
        }

        /// <summary>
        /// Added child references of current parent function 3d to entry
        /// </summary>
        /// <param name="function3D"></param>
        /// <param name="entry"></param>
        public static void AddFunction3DChildRefs(this Function3D function3D, CAEdexEntry entry)
        {
            var doc = entry.Document;

            // Direct 3D children are collected first and then the 3D children of plane children
            // are appended, so functions placed on a plane one level down are also linked.
            var childs = function3D.Children.OfType<Function3D>().ToList();
            var grandChilds = function3D.Children.OfType<Plane>().SelectMany(p => p.Children.OfType<Function3D>());
            childs.AddRange(grandChilds);
            foreach (var child in childs)
            {
                
                    // A child is first looked up through the CAE IDs of its article references,
                    // and only when none matches through the ID of the function itself; a child
                    // with no matching entry is skipped.
                    var childEntry =
                        doc.Entries.FirstOrDefault(
                            e => child.ArticleReferences.Any(obj => obj.ToStringIdentifier() == e.TryGetCaeID()));

                    if (childEntry == null)
                    {
                        childEntry = doc.Entries.FirstOrDefault(e => child.ToStringIdentifier() == e.TryGetCaeID());

                        if (childEntry == null)
                        {
                            continue;
                        }
                    }

                    // A child entry already referenced by this entry is not added again, so
                    // repeated calls do not create duplicate references.
                    if (!entry.ChildsRefs.Any(c => c.Value.Id == childEntry.Id))
                    {
                        var guid = Guid.NewGuid().ToString();

                        entry.AddEntryRef(childEntry, guid);
                    }

            }
        }

        /// <summary>
        /// Adds metainformation about terminal number to the terminal structuring entry
        /// </summary>
        /// <param name="terminalEntry">Current terminal structuring entry</param>
        /// <param name="f3D">F3D of terminalEntry</param>
        public static void AddTerminalNumber(this CAEdexEntry terminalEntry, Function3D f3D)
        {
            if (f3D.FunctionDefinition.FunctionCategory == FunctionCategory.Structuring &&
                f3D.FunctionDefinition.Group == 1 && f3D.FunctionDefinition.Id == 3 /*terminal strip*/)
            {
                string terminalNumber = string.Empty;
                // The pin number property becomes the terminal number; when it is empty the number
                // stays an empty string.
                var pinNumber = f3D.GetSafePropertyValue((AnyPropertyId)(FunctionProperties)20030);
                if (!pinNumber.IsEmpty)
                {
                    terminalNumber = pinNumber;
                }

                var tier = "1";

                // An existing .name with the same number and a token id is reused, so the tier
                // attribute shares its token. For example, with pin "12" and an existing .name
                // "12" under token "t1", only a tier of "1" is added under "t1".
                var dexName = terminalEntry.Attributes.FirstOrDefault(a =>
                    a.name == ".name" && a.value == terminalNumber && !string.IsNullOrEmpty(a.tokenId));

                string terminalId = dexName == null ? Guid.NewGuid().ToString() : dexName.tokenId;

                // Without a matching .name a new one is written under the new GUID, and the tier
                // below is grouped with it by that same token.
                if (dexName == null)
                {
                    terminalEntry.AddAttribute(".name", terminalNumber, terminalId);
                }

                terminalEntry.AddAttribute(AttributeNames.Tier, tier, terminalId);
            }
        }

        /// <summary>
        /// Adds metainformation about terminal number to the terminal structuring entry
        /// </summary>
        /// <param name="terminalEntry">Current terminal structuring entry</param>
        /// <param name="terminal">Terminal of terminalEntry</param>
        public static void AddTerminalNumber(this CAEdexEntry terminalEntry, Terminal terminal)
        {
            string terminalNumber = string.Empty;

            // When the terminal has no number of its own, the number of a parent terminal is used
            // if that parent has one; otherwise the number stays empty.
            if (terminal.Properties.FUNC_PINORTERMINALNUMBER.IsEmpty)
            {
                if (terminal.ParentFunction is Terminal parentTerminal 
                && !parentTerminal.Properties.FUNC_PINORTERMINALNUMBER.IsEmpty)
                {
                    terminalNumber = parentTerminal.Properties.FUNC_PINORTERMINALNUMBER.ToString();
                }
            }
            else
            {
                terminalNumber = terminal.Properties.FUNC_PINORTERMINALNUMBER.ToString();
                // A main terminal with its own number also gets a .name without a token, in
                // addition to the tokened .name added at the end.
                if (terminal.IsMainTerminal)
                {
                    terminalEntry.AddAttribute(".name", terminalNumber);
                }
            }

            var tier = TerminalLevelHelper.GetCaeDexTier(terminal);
            // The tier and the .name below share one new token, which pairs them. For example,
            // terminal number "3" with tier "2" yields tier "2" and .name "3" under the same GUID,
            // and an empty number still produces an empty .name.
            var terminalId = System.Guid.NewGuid().ToString();
            terminalEntry.AddAttribute(AttributeNames.Tier, tier, terminalId);
            terminalEntry.AddAttribute(".name", terminalNumber, terminalId);
        }

        /// <summary>
        /// Gets the entry type from product group.
        /// </summary>
        /// <param name="articleReference">The article reference.</param>
        /// <returns></returns>
        /// <exception cref="BaseException">Die Artikelnummer hat keine Gültige Produktgruppe. Vorgang abgebrochen</exception>
        public static EntryType GetEntryTypeFromProductGroup(this ArticleReference articleReference)
        {
            // Without an article, for example on a 2D terminal, the type comes from the function
            // definition of the owning 2D or 3D function, and any other owner gives Unknown.
            var article = articleReference.Article;
            // For example 2D terminal
            if (article == null)
            {
                var function = articleReference.ParentObject as Function;
                if (function != null)
                {
                    return GetEntryTypeFromFunctionDefinition(function.FunctionDefinition);
                }

                var function3d = articleReference.ParentObject as Function3D;
                if (function3d != null)
                {
                    return GetEntryTypeFromFunctionDefinition(function3d);
                }

                return EntryType.Unknown;
            }

            if (article.Properties.ARTICLE_PRODUCTGROUP.IsEmpty ||
                article.Properties.ARTICLE_PRODUCTSUBGROUP.IsEmpty)
            {
                // A missing product group or subgroup is reported as a warning message and the
                // reference is classified as Unknown, so the export carries on.
                new BaseException(string.Format(Translations.ErrorMessage_productSubGroupNotSetFor, articleReference.PartNr, articleReference.IdentifyingName), MessageLevel.Warning).FixMessage();
                return EntryType.Unknown;
            }

            if (article.Properties.ARTICLE_PRODUCTGROUP.ToInt() == 3)
            {
                if (article.Properties.ARTICLE_PRODUCTSUBGROUP.IsEmpty)
                {
                    throw new BaseException(
                        string.Format(Translations.ErrorMessage_productSubGroupNotSetFor, articleReference.PartNr,
                            articleReference.IdentifyingName), MessageLevel.Error);
                }

                // For product group 3 the subgroup decides the type; for example, subgroup 9 gives
                // Terminal and subgroup 13 gives StructuringArt, while any subgroup not listed
                // gives Unknown.
                switch (article.Properties.ARTICLE_PRODUCTSUBGROUP.ToInt())
                {
                    case 5:
                        return EntryType.StructuringFunc;
                    case 4:
                    case 6:
                    case 14:
                        return EntryType.Device;
                    case 13:
                        return EntryType.StructuringArt;
                    case 7:
                    case 9:
                        return EntryType.Terminal;
                    case 10:
                        return EntryType.Connection;
                    case 1:
                        return EntryType.Unknown;
                    default:
                        return EntryType.Unknown;
                }
            }

            // Outside group 3 the only combination recognised is group 51 with subgroup 140, which
            // gives StructuringFunc.
            if (article.Properties.ARTICLE_PRODUCTGROUP.ToInt() == 51 &&
                article.Properties.ARTICLE_PRODUCTSUBGROUP.ToInt() == 140)
            {
                return EntryType.StructuringFunc;
            }

            return EntryType.Unknown;
        }

        /// <summary>
        /// Gets entry type from function definition of 3d function
        /// </summary>
        /// <param name="genericDevice3D"></param>
        /// <returns></returns>
        private static EntryType GetEntryTypeFromFunctionDefinition(Function3D genericDevice3D)
        {
            if (genericDevice3D.FunctionDefinition == null)
            {
                return EntryType.Unknown;
            }

            // The function definition designation property is compared first, so a mounting rail
            // matched there becomes StructuringFunc before the category checks can make it a
            // Device.
            if (genericDevice3D.GetSafePropertyValue(FunctionProperties.FUNC_DEFINITION__DESIGNATION) == FDIdentifiers.MountingRail)
            {
                return EntryType.StructuringFunc;
            }

            // Mounting rail and cable categories, and structuring definitions with group 1 and id
            // 3, are classified as Device.
            if (genericDevice3D.FunctionDefinition.FunctionCategory == FunctionCategory.MountingRail ||
                genericDevice3D.FunctionDefinition.FunctionCategory == FunctionCategory.Cable ||
                (genericDevice3D.FunctionDefinition.FunctionCategory == FunctionCategory.Structuring &&
                 genericDevice3D.FunctionDefinition.Group == 1 && genericDevice3D.FunctionDefinition.Id == 3))
            {
                return EntryType.Device;
            }

            return EntryType.Unknown;
        }

        /// <summary>
        /// Builds a category/group/id key from the definition and compares it with the mounting
        /// rail identifier; unlike the 3D overload, a structuring 1/3 definition here gives Unknown
        /// rather than Device.
        /// </summary>
        public static EntryType GetEntryTypeFromFunctionDefinition(FunctionDefinition functionDefinition)
        {
            if (functionDefinition == null)
            {
                return EntryType.Unknown;
            }

            var functionDefinitionId = $"{(int)functionDefinition.FunctionCategory}/{functionDefinition.Group}/{functionDefinition.Id}";
            if(functionDefinitionId == FDIdentifiers.MountingRail)
            {
                return EntryType.StructuringFunc;
            }

            if (functionDefinition.FunctionCategory == FunctionCategory.MountingRail ||
                functionDefinition.FunctionCategory == FunctionCategory.Cable)
            {
                return EntryType.Device;
            }

            return EntryType.Unknown;
        }

        /// <summary>
        /// Sets the marker attributes of the article reference to the entry.
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="article"></param>
        public static void SetMarkerAttributes(this CAEdexEntry entry, ArticleReference article)
        {
            // Markers are visited in reverse order of the mappings, and every marker is written
            // under the same fixed token, which groups them as one set on the entry.
            foreach (var marker in MarkerProperty.GetMappings().Reverse())
            {
                string markerValue = null;
                try
                {
                    // A property that cannot be read or cast to a string throws; the exception is
                    // swallowed and the marker is treated as absent.
                    markerValue = (string)article.Properties.get_Property(marker.Value);
                }
                catch (Exception)
                {
                }

                if (!string.IsNullOrEmpty(markerValue))
                {
                    entry.AddAttribute(marker.Key, markerValue, "MP_01.01");
                }
            }
        }

        /// <summary>
        /// Copies CAEdex markers that are stored as shown in 'MarkerProperty' class and in additional property 'Galvitec.ArticleRef.MarkerChildRefTokenId'
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        public static void CopyMarkerAttributes(ArticleReference source, ArticleReference target)
        {
            var mappings = MarkerProperty.GetMappings();

            // also copy the 'Galvitec.ArticleRef.MarkerChildRefTokenId' property
            mappings.Add("Galvitec.ArticleRef.MarkerChildRefTokenId", "Galvitec.ArticleRef.MarkerChildRefTokenId");

            foreach (var marker in mappings)
            {
                string markerValue = null;
                try
                {
                    markerValue = (string)source.Properties.get_Property(marker.Value);
                }
                catch (Exception)
                {
                }

                // Empty source values are not copied, so the target keeps whatever value it
                // already has for that property.
                if (!string.IsNullOrEmpty(markerValue))
                {
                    target.Properties.set_Property(marker.Value, markerValue);
                }
            }

            // The properties set above are stored to the object once, after all markers have been
            // copied.
            target.StoreToObject();
        }
    }

}
