/*
 * Builds a CAEdex document in memory from EPLAN project objects and writes it out as a file or as
 * an XML string. Init creates the document, and every other member reads that one field, so Init
 * must be called first. Callers then add document attributes and turn article references or
 * generic devices into entries. Later passes link those entries together: rails get holes and
 * children, loose terminals are grouped into strip entries, terminals get their numbers, bridges
 * are linked to terminal levels, and child refs are added. Each later pass finds its source object
 * by parsing an entry's ".caeId" string back into a StorableObject, so entries must exist before
 * these passes run.
 */
namespace Telsarel.Interface.WMC.Eplan.Models
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows.Media.Media3D;
    using global::Eplan.EplApi.Base;
    using global::Eplan.EplApi.Base.Enums;
    using global::Eplan.EplApi.DataModel;
    using global::Eplan.EplApi.DataModel.E3D;
    using global::Eplan.EplApi.DataModel.EObjects;
    using global::Eplan.EplApi.HEServices;
    using Infrastructure.Logging;
    using Presentation.Resources;
    using Utils;
    using Windmill.DataExchange.CAEdex;

    /// <summary>
    /// Create CAEdex Documents
    /// </summary>
    public class CaedexCreator
    {
        /// <summary>
        /// The document under construction. It stays null until Init runs, and each member other
        /// than Init dereferences it. Calling Init again replaces it, which drops all entries built
        /// so far.
        /// </summary>
        private CAEdexDocument _caeDexDocument;

        /// <summary>
        /// True only when the document's EcadType equals ".panel".
        /// </summary>
        public bool Is3D => _caeDexDocument.EcadType == ".panel";

        /// <summary>
        /// Initializes the CAEdexCreator. Call this before creating the edex document
        /// </summary>
        /// <param name="projectName">Name of the project.</param>
        /// <param name="authoringCaeSource">Info about the document author.</param>
        public void Init(string projectName, string authoringCaeSource)
        {
            // Creates a new, empty document, replacing any previous one.
            _caeDexDocument = new CAEdexDocument(projectName, authoringCaeSource);
        }

        /// <summary>
        /// Adds the document attributes.
        /// </summary>
        /// <param name="ecadTypeValue">Property Value .ecadType2D or .ecadType3D</param>
        /// <param name="project">The project.</param>
        public void AddDocumentAttributes(string ecadTypeValue, Project project)
        {
            _caeDexDocument.AddAttribute(".ecadType", ecadTypeValue);

            // Add Author Id
            var processId = Process.GetCurrentProcess().Id;
            // The author id is the current process id, so it changes from one EPLAN session to the
            // next.
            _caeDexDocument.AddAttribute(".caeId", processId.ToString());

            // The project's full name is stored as the document description.
            _caeDexDocument.AddAttribute(".caeDescription", project.ProjectFullName);

            // The coded separators property is read as a tab-separated list. Its first field is a
            // count, and the indicator strings follow at fixed positions.
            var codedSeparators = project.Properties.PROJ_HIERARCHY_CODEDSEPARATORS.ToString()
                .Split('\t');

            // Returns early unless the first field parses to exactly 16, leaving all six indicator
            // attributes unwritten. GetFullName in AddBridges reads these indicators, so without
            // them the full names it builds contain only the entry's own name parts.
            if (!(int.TryParse(codedSeparators[0], out var sepCount) && sepCount == 16))
            {
                return;
            }

            // Only the odd positions 1, 3, 5, 7, 13 and 15 are used: a local and a non-local
            // indicator for function, location and product. Positions 9 and 11 are not read.
            _caeDexDocument.AddAttribute(".localFunctionIndicator", codedSeparators[1] ?? string.Empty);
            _caeDexDocument.AddAttribute(".functionIndicator", codedSeparators[3]);
            _caeDexDocument.AddAttribute(".localLocationIndicator", codedSeparators[5] ?? string.Empty);
            _caeDexDocument.AddAttribute(".locationIndicator", codedSeparators[7]);
            _caeDexDocument.AddAttribute(".localProductIndicator", codedSeparators[13] ?? string.Empty);
            _caeDexDocument.AddAttribute(".productIndicator", codedSeparators[15]);
        }

        /// <summary>
        /// Converts the article references to entries.
        /// </summary>
        /// <param name="articleReferences">Article reference objects.</param>
        /// <param name="progress">The progress.</param>
        public void CreateEntries(IEnumerable<ArticleReference> articleReferences, Progress progress = null)
        {
            // An array input is reused as it is; any other sequence is materialized once, so it is
            // enumerated only a single time.
            var articleReferencesArray = (articleReferences as ArticleReference[] ?? articleReferences.ToArray());
            // Each reference gets an equal share of the progress bar. For example, 4 references
            // give 25.0 each. An empty input gives 100.0 / 0, which is positive infinity in double
            // arithmetic, but the loop then never runs.
            var niveau1Percent = 100.0 / articleReferencesArray.Count();
            foreach (ArticleReference articleReference in articleReferencesArray)
            {
                // Every iteration is bracketed by BeginPart here and EndPart at the end of the
                // loop body, including the iterations that take no special branch.
                progress?.BeginPart(niveau1Percent,
                    string.Format(Translations.ProgressExport_ProcessingTerminals, articleReference.IdentifyingName));
                // The product group decides the entry type. That type controls two things below:
                // whether marker attributes are set and whether bridge linking is attempted.
                var entryType = CAEdexHelper.GetEntryTypeFromProductGroup(articleReference);
                var entry = _caeDexDocument.AddEntry(entryType);

                // The ".caeId" holds the reference's string identifier. SetMountingRail3D,
                // SetTerminalStrips, AddTerminalNumbers, AddBridges and AddChildRefs all parse it
                // back into the EPLAN object, so it must remain a parseable identifier.
                entry.AddAttribute(".caeId", articleReference.ToStringIdentifier());
                entry.AddAttribute(".code", articleReference.PartNr);

                var manufacturer = articleReference.GetManufacturer();
                entry.AddAttribute(".manufacturer", manufacturer);

                // The name parts come from the article reference. GetFullName in AddBridges later
                // reads them back as ".function", ".location", ".productDesignation" and their
                // local counterparts.
                entry.SetEntryNameParts(articleReference);

                // Marker attributes are written only for Device entries.
                if (entry.EntryType == EntryType.Device)
                {
                    entry.SetMarkerAttributes(articleReference);
                }

                // Holds the parent function's category group id. It stays empty for parents other
                // than Function or Function3D, and in that case no EplanFunction attribute is
                // written.
                var layer = string.Empty;
                switch (articleReference.ParentObject)
                {
                    // For a 2D function, the layer always comes from its category group id. Only
                    // Bridge entries go on to be linked to a rail child entry.
                    case Function function:

                        layer = function.Properties.FUNC_CATEGORY_GROUP_ID;

                        if (entryType != EntryType.Bridge)
                        {
                            break;
                        }

                        // A negative terminal level means there is no related level, so no tier or
                        // link is added.
                        var terminalLevel = articleReference.GetRelatedTerminalLevel();
                        if (terminalLevel >= 0)
                        {
                            var tier = TerminalLevelHelper.GetCaeDexTier(terminalLevel);
                            // Looks for the entry whose ".caeId" matches the function's first
                            // article reference. Only entries already in the document can match,
                            // so that reference must have been converted earlier in this loop or
                            // in an earlier call; otherwise the bridge stays unlinked.
                            var railChildEntry = _caeDexDocument.Entries.FirstOrDefault(e =>
                                e.TryGetCaeID() == function.ArticleReferences?.FirstOrDefault()
                                    ?.ToStringIdentifier());

                            if (railChildEntry != null)
                            {
                                // The token from the bridge article reference is preferred, with a
                                // fresh GUID as the fallback. The same id keys both the entry ref
                                // and the Tier attribute, which is how the two are paired.
                                var railChildEntryRefId = articleReference.GetChildRefTokenId();

                                if (string.IsNullOrEmpty(railChildEntryRefId))
                                {
                                    railChildEntryRefId = Guid.NewGuid().ToString();
                                }

                                railChildEntry.AddEntryRef(entry, railChildEntryRefId);
                                // The tier is derived from the terminal level found above and
                                // stored against the shared ref id.
                                railChildEntry.AddAttribute(AttributeNames.Tier, tier.ToString(), railChildEntryRefId);
                            }
                        }

                        break;
                    // For a 3D placement, the bounding box is expressed in the coordinate frame of
                    // the rail it sits on.
                    case Function3D function3D:

                        layer = function3D.GetSafePropertyValue(Properties.Function.FUNC_CATEGORY_GROUP_ID);

                        // Stays the identity when the placement has no parent. In that case a
                        // warning is raised below and the box is computed in untransformed
                        // coordinates.
                        Matrix3D railTransformation = Matrix3D.Identity;

                        if (function3D.Parent != null)
                        {
                            //the direction of the rail is determined by 'R1'
                            if (function3D.Parent is MountingRail rail && rail.FindTargetMate("R1", false) is LineMate railMate)
                            {
                                // The rail's "R1" line mate supplies the transformation only when
                                // the parent is a MountingRail and that mate exists as a LineMate.
                                railTransformation = railMate.Transformation;
                            }
                            else if (function3D.Parent.Properties.FUNC_CATEGORY_GROUP_ID.ToString() == FDIdentifiers.MountingRail)
                            {
                                //handle strain relief terminals, we use the rotation information from the line mate to the target rail. should work in most cases, if not please add expressions here
                                Mate mate = function3D.Parent.GetTargetMates(false).FirstOrDefault(m => m is LineMate);
                                // A parent in the mounting-rail category that is not a
                                // MountingRail object uses the first line mate of its target
                                // mates. If it has none, the parent's absolute transformation is
                                // used.
                                if (mate != null)
                                {
                                    railTransformation = ((LineMate)mate).Transformation;
                                }
                                else
                                {
                                    railTransformation = function3D.Parent.AbsoluteTransformation;
                                }
                            }
                            else
                            {
                                // Any other parent contributes its absolute transformation.
                                railTransformation = function3D.Parent.AbsoluteTransformation;
                            }
                        }
                        else
                        {
                            var name = function3D.GetSafePropertyValue(Properties.StorableObject.SO_NAME);
                            new BaseException($"Parent of object {name} is null", MessageLevel.Warning).FixMessage();
                        }

                        // The size comes from the box in rail coordinates. The minimum corner is
                        // the untransformed box's location moved by the rail transformation, with
                        // the origin used if the transform yields null.
                        Size3D size3D = function3D.GetBoundingBox(railTransformation);
                        var min = function3D.GetBoundingBox(false).Location.Transform(railTransformation) ?? new Point3D();
                        // For a placement above the rail (min.Z >= 0), the Z range runs from
                        // |min.Z| - size.Z, rounded to 4 places, up to min.Z. For example, min.Z
                        // 10 and size.Z 4 give 6..10.
                        var rz = Math.Round(Math.Abs(min.Z) - size3D.Z, 4);
                        double z2 = min.Z;
                        // Below the rail, the range runs from min.Z up to min.Z + size.Z. For
                        // example, min.Z -3 and size.Z 5 give -3..2.
                        if (min.Z < 0) // Checks if function3D is below or over the MR height
                        {
                            rz = min.Z;
                            z2 = size3D.Z + min.Z;
                        }

                        // X always starts at 0 and ends at the size along X, so only Y and Z carry
                        // position. Y runs from min.Y to min.Y + size.Y.
                        entry.AddAttribute(".boundingMin", .0f, (float) min.Y, (float) rz);
                        entry.AddAttribute(".boundingMax", (float) size3D.X, (float) (min.Y + size3D.Y),
                            (float) z2);
                        break;
                    default:
                        break;
                }

                // A blank layer, including the default empty string, writes no EplanFunction
                // attribute.
                if (!string.IsNullOrWhiteSpace(layer))
                {
                    entry.AddAttribute(AttributeNames.EplanFunction, layer);
                }

                progress?.EndPart();
            }
        }

        /// <summary>
        /// Converts the article references to entries.
        /// </summary>
        /// <param name="genericDevices">Generic Devices.</param>
        /// <param name="progress">the progress.</param>
        public void CreateEntries(IEnumerable<IArticleUser> genericDevices, Progress progress = null)
        {
            // Only items that implement IFunctionBase are processed; all other article users are
            // dropped without a message.
            var functionBases = genericDevices.OfType<IFunctionBase>().ToArray();
            // The progress share is split over the filtered items. With none, the share is
            // infinity and the loop does not run.
            var niveau1Percent = 100.0 / functionBases.Length;
            foreach (IFunctionBase functionBase in functionBases)
            {
                progress?.BeginPart(niveau1Percent,
                    string.Format(Translations.ProgressExport_ProcessingTerminals, functionBase.Name));
                // Since && binds tighter than ||, this skips non-main terminals and whole terminal
                // strips. A main terminal covers its sub-terminals through the joined layer string
                // below.
                if (functionBase is Terminal t && !t.IsMainTerminal ||
                    functionBase is TerminalStrip)
                {
                    progress?.EndPart();
                    continue;
                }

                // These defaults apply when the item is neither a Function nor a Function3D. Such
                // an item still gets a GenericDevice entry, with an empty ".caeId".
                var entryType = EntryType.GenericDevice;
                var layer = string.Empty;
                var caeID = string.Empty;
                var layer3DConn = string.Empty;
                if (functionBase is Function function)
                {

                    // For 2D functions, the type comes from the function definition rather than
                    // from a product group, unlike the article-reference overload.
                    entryType = CAEdexHelper.GetEntryTypeFromFunctionDefinition(function.FunctionDefinition);
                    caeID = function.ToStringIdentifier();
                    // All terminal and sub-terminal reads happen inside a
                    // Terminal.TerminalStripCache scope, which is disposed when the block ends.
                    using (new Terminal.TerminalStripCache())
                    {
                        if (function is Terminal fTerminal)
                        {
                            // The cross-section is kept only when it is set. It is parsed into a
                            // number after the entry is created.
                            if (!fTerminal.Properties.FUNC_CONNECTIONCROSSSECTION.IsEmpty)
                            {
                                layer3DConn = fTerminal.Properties.FUNC_CONNECTIONCROSSSECTION;
                            }

                            if (fTerminal.SubTerminals.Any())
                            {
                                // The main terminal and its sub-terminals are sorted by terminal
                                // level, and their category group ids are joined with "|". For
                                // example, level 1 "A" and level 2 "B" give "A|B".
                                var delimitedLayer = new List<Terminal> {fTerminal};
                                delimitedLayer.AddRange(fTerminal.SubTerminals);
                                layer = string.Join("|",
                                    delimitedLayer.OrderBy(obj => obj.Properties.FUNC_TERMINALLEVEL.ToInt())
                                        .Select(st => st.Properties.FUNC_CATEGORY_GROUP_ID));
                            }
                            else
                            {
                                layer = function.Properties.FUNC_CATEGORY_GROUP_ID;
                            }
                        }
                        else
                        {
                            layer = function.Properties.FUNC_CATEGORY_GROUP_ID;
                        }
                    }
                }

                // For a Function3D, the type, layer and id set here replace any set by the
                // Function branch above.
                if (functionBase is Function3D function3D)
                {
                    entryType = CAEdexHelper.GetEntryTypeFromFunctionDefinition(function3D.FunctionDefinition);
                    layer = function3D.GetSafePropertyValue(Properties.Function.FUNC_CATEGORY_GROUP_ID);
                    caeID = function3D.ToStringIdentifier();
                }

                // An entry is added for every item that was not skipped, even when its id is still
                // empty.
                var entry = _caeDexDocument.AddEntry(entryType);

                entry.AddAttribute(".caeId", caeID);
                // An item that is not a StorableObject passes null here.
                entry.SetEntryNameParts(functionBase as StorableObject);

                if (!string.IsNullOrEmpty(layer3DConn))
                {
                    // The parsed value is cast to float and stored as the terminal cross-section.
                    // Without the Cable group, the parser would not understand unit prefixes.
                    var unitParser = new UnitParser();
                    var param = new ParserParameter { Group = UnitGroup.Cable };   // UnitParser does not know what prefix like "AWG" means, so we must provide additionalk info
                    unitParser.Set(layer3DConn, param);
                    entry.AddAttribute(AttributeNamesExt.TerminalCrossSection, (float)unitParser.GetValue());
                }

                if (functionBase is Function3D placement3D)
                {
                    // This path differs from the article-reference overload. It uses the default
                    // bounding-box overload, transforms only by the parent's absolute
                    // transformation, and sets max Z to min.Z + size.Z with no special case below
                    // the rail. For example, min.Z 10 and size.Z 4 give 10..14.
                    Size3D size3D = placement3D.GetBoundingBox();
                    Point3D point3D = placement3D.GetBoundingBox(false).Location;

                    Matrix3D railTransformation = Matrix3D.Identity;
                    if (placement3D.Parent != null)
                    {
                        railTransformation = placement3D.Parent.AbsoluteTransformation;
                    }
                    else
                    {
                        var name = placement3D.GetSafePropertyValue(Properties.StorableObject.SO_NAME);
                        new BaseException($"Parent of object {name} is null", MessageLevel.Warning).FixMessage();
                    }

                    var min = point3D.Transform(railTransformation) ?? new Point3D();
                    // X starts at 0 here as well, so the X extent is just the size along X.
                    entry.AddAttribute(".boundingMin", 0, (float) min.Y, (float) min.Z);
                    entry.AddAttribute(".boundingMax", (float) size3D.X, (float) (min.Y + size3D.Y),
                        (float) (min.Z + size3D.Z));
                }

                if (!string.IsNullOrWhiteSpace(layer))
                {
                    entry.AddAttribute(AttributeNames.EplanFunction, layer);
                }

                progress?.EndPart();
            }
        }

        /// <summary>
        /// Sets rail specific 3D entries.
        /// </summary>
        public void SetMountingRail3D(Progress progress = null)
        {
            // Processes only Rail entries, in document order, with one progress share per rail.
            var railEntries = _caeDexDocument.Entries.Where(e => e.EntryType == EntryType.Rail).ToArray();
            var niveau1Percent = 100.0 / railEntries.Length;
            foreach (var railEntry in railEntries)
            {
                progress?.BeginPart(niveau1Percent,
                    string.Format(Translations.ProgressExport_AnalyzeProject));
                // The ".caeId" resolves either to an article reference whose parent is a
                // Function3D, or to the Function3D itself. Anything else ends the iteration
                // without output.
                var caeID = railEntry.TryGetAttribute(".caeId");
                var storedObject = StorableObject.FromStringIdentifier(caeID);
                var rail3D = (storedObject as ArticleReference)?.ParentObject as Function3D;

                if (rail3D == null)
                {
                    rail3D = storedObject as Function3D;
                }

                if(rail3D == null)
                {
                    progress?.EndPart();
                    continue;
                }

                // The rotation angle is converted to a whole number. Only -90, 0, 90 and 180
                // select a zero-position formula below.
                var drillingPattern = new Placement3DService().GetDrillingsFromDrillingPattern(rail3D);
                var rotAngle = Convert.ToInt16(rail3D.GetRelativeRotationAngle());

                List<string> failedFunctions = new List<string>();

                // add hole type entries
                if (drillingPattern.Any())
                {
                    // For -90 and 0, the zero position is the smallest drilling X offset. For 90
                    // and 180, it is the rail's X size minus the largest offset, rounded to 2
                    // places. For example, 500 minus 487.5 gives "12.5". Any other angle writes an
                    // empty string.
                    string zeroDistance = string.Empty;
                    switch (rotAngle)
                    {
                        case -90:
                        case 0:
                        {
                            zeroDistance = drillingPattern.Min(d => d.RelativeTransformation.OffsetX).ToString(CultureInfo.InvariantCulture);
                            break;
                        }
                        case 90:
                        case 180:
                        {
                            var maxValue = drillingPattern.Max(d => d.RelativeTransformation.OffsetX);
                            zeroDistance = Math.Round(rail3D.GetBoundingBox(false).SizeX - maxValue,
                                2, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture);
                            break;
                        }
                    }

                    railEntry.AddAttribute(AttributeNamesExt.ZeroPositionRail, zeroDistance);
                }

                // Holes are written in order of X offset, with Y offset breaking ties.
                foreach (var drilling in drillingPattern.OrderBy(d => d.RelativeTransformation.OffsetX)
                             .ThenBy(d => d.RelativeTransformation.OffsetY))
                {
                    var holeType = string.Empty;

                    // The distance from the axis is half the parent's Y size minus the absolute Y
                    // offset. For example, size 35 and offset -10 give 7.5.
                    var sizeY = drilling.Parent.GetBoundingBoxRelative().Size.Y;
                    var offsetX = drilling.RelativeTransformation.OffsetX;
                    var distFromAxis = sizeY / 2 - Math.Abs(drilling.RelativeTransformation.OffsetY);
                    distFromAxis = Math.Round(distFromAxis, 2, MidpointRounding.AwayFromZero); //round to fix precision errors

                    // The first value is always Parameter1. Definition ids 1 and 2 repeat
                    // Parameter1 as the second value, and ids 3 to 6 use Parameter2. Any other id
                    // leaves the second value as NaN and the hole type empty.
                    var hole1Value = drilling.Parameter1;
                    var hole2Value = double.NaN;

                    switch (drilling.FunctionDefinition.Id)
                    {
                        case 2:
                            holeType = AttributeNamesExt.ThreadHole;
                            hole2Value = drilling.Parameter1;
                            break;
                        case 1:
                            holeType = AttributeNamesExt.DrillHole;
                            hole2Value = drilling.Parameter1;
                            break;
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                            holeType = AttributeNamesExt.DrillHole;
                            hole2Value = drilling.Parameter2;
                            break;
                    }

                    // Formatted with the invariant culture as
                    // "offsetX/distFromAxis/value1/value2", for example "12.5/7.5/5.5/5.5". A NaN
                    // value prints as "NaN".
                    var drillingInformation = string.Format(CultureInfo.InvariantCulture, "{0}/{1}/{2}/{3}",
                        offsetX, distFromAxis, hole1Value, hole2Value);
                    railEntry.AddAttribute(holeType, drillingInformation);
                }
                
                // Children are linked in X order. Each child is matched to the entry whose
                // ".caeId" equals any of its article references, and children without an entry are
                // skipped.
                foreach (Function3D railChild in rail3D.Children.OfType<Function3D>().OrderBy(c => c.RelativeTransformation.OffsetX))
                {
                    var railChildEntry = _caeDexDocument.Entries.FirstOrDefault(e =>
                        railChild.ArticleReferences.Any(obj => obj.ToStringIdentifier() == e.TryGetCaeID()));

                    if (railChildEntry == null)
                    {
                        continue;
                    }

                    // A fresh GUID per child keys the entry ref together with its ".isRotated" and
                    // ".offsetX" attributes.
                    var railChildRefId = Guid.NewGuid().ToString();

                    railEntry.AddEntryRef(railChildEntry, railChildRefId);

                    // For angles of 90 and 180, the offset is measured from the opposite end of
                    // the rail.
                    var relativeRotationMatches = rotAngle == 180 || rotAngle == 90;

                    var isRotated = false;
                    // If IsRotated throws InvalidOperationException, the child's name and first
                    // part number are collected and false is written for it.
                    try
                    {
                        isRotated = railChild.IsRotated();
                    }
                    catch (InvalidOperationException)
                    {
                        failedFunctions.Add($"{railChild.Name} / {railChild.ArticleReferences[0].PartNr}");
                    }

                    railEntry.AddAttribute(".isRotated", isRotated, railChildRefId);

                    // The location is taken relative to the rail object.
                    var railChildLocation = railChild.GetLocation(rail3D);

                    var offsetX = railChildLocation.X;

                    if (relativeRotationMatches)
                    {
                        var childSize = railChild.GetBoundingBox();
                        // The offset is mirrored as rail length minus offset minus child width.
                        // For example, 500 - 100 - 12 gives 388.
                        offsetX = rail3D.GetBoundingBox(false).SizeX - offsetX - childSize.X;
                    }

                    railEntry.AddAttribute(".offsetX", (float)offsetX, railChildRefId);
                }

                // For each rail with failures, one Yes/No dialog lists the failed children. The
                // decision result is not used.
                if (failedFunctions.Any())
                {
                    string message = Translations.FaildToGetIsRotatedMessage;
                    message += Environment.NewLine + Environment.NewLine;
                    message += string.Join(Environment.NewLine, failedFunctions);

                    new Decider().Decide(EnumDecisionType.eYesNoDecision, message, Translations.Warning,
                        EnumDecisionReturn.eYES, EnumDecisionReturn.eYES, string.Empty, false, EnumDecisionIcon.eEXCLAMATION);
                }

                progress?.EndPart();
            }
        }

        /// <summary>
        /// Sets terminal strip 2D entries.
        /// </summary>
        public void SetTerminalStrips(Progress progress = null)
        {
            // Only Terminal and FunctElement entries that have no parent yet are grouped here.
            var terminalEntries = _caeDexDocument.Entries
                .Where(e => (e.EntryType == EntryType.Terminal || e.EntryType == EntryType.FunctElement) &&
                             !e.Parents.Any()).ToArray();

            List<(CAEdexEntry SingleTermEntry, ArticleReference ArticleReference, Terminal Terminal)>
                entriesAndTerminals = new
                    List<(CAEdexEntry SingleTermEntry, ArticleReference ArticleReference, Terminal Terminal)>();

            //round 1 - collect function / article reference list to find a fitting parent
            foreach (var singleTerm in terminalEntries)
            {
                // The first lookup uses the article reference's parent terminal. For a 3D parent,
                // the main terminal cross-referenced with the same full name is used instead.
                var terminalReference = StorableObject.FromStringIdentifier(singleTerm.TryGetCaeID()) as ArticleReference;
                Terminal terminal = null;

                if (terminalReference?.ParentObject is Terminal terminalFromArticleReference)
                {
                    terminal = terminalFromArticleReference;
                }

                if (terminalReference?.ParentObject is Function3D ft)
                {
                    var fullName = ft.GetSafePropertyValue(Properties.FunctionBase.FUNC_FULLNAME);

                    terminal = ft.CrossReferencedObjectsAll.OfType<Terminal>().FirstOrDefault(obj => obj.IsMainTerminal && obj.Properties.FUNC_FULLNAME == fullName);
                }

                // lookup by full name failed, try lookup by identifier (full names are not unique)
                if(terminal == null)
                {
                    // Falls back to the ".caeId" itself when it identifies a Terminal, which
                    // happens for entries from the generic-device overload.
                    terminal = StorableObject.FromStringIdentifier(singleTerm.TryGetCaeID()) as Terminal;
                }

                // Entries are recorded even when neither an article reference nor a terminal was
                // found.
                entriesAndTerminals.Add((singleTerm, terminalReference, terminal));
            }

            // round 1.5 - adjust the created list by gathering functions with the same full devicetag
            // the reason is, that a multi-level compilation of functions should look like:
            //  -T1
            //  -T1=Term
            //  -T1=Test
            // and not like:
            //  -T1
            //  -T1(1)=Term
            //  -T1(2)=Test
            // unfortunately the default value of the sortcode property is 1000 for every terminal, and we cant built the full devicetag
            // manually as the separator values that are used might vary / be multichar

            var groups = entriesAndTerminals.GroupBy(o =>
                o.ArticleReference?.ParentObject is FunctionBase fb
                    ? fb.Properties.FUNC_FULLDEVICETAG.ToString()
                    : o.Terminal?.Properties.FUNC_FULLDEVICETAG.ToString()).ToArray();

            // Groups are keyed by full device tag, taken from the article reference's parent
            // function or else from the terminal. Items without either share a null key. Each
            // group gets one progress share.
            var niveau1Percent = 100.0 / groups.Count();
            foreach (var group in groups)
            {
                progress?.BeginPart(niveau1Percent,
                    Translations.ProgressExport_AnalyzeProject);
                CAEdexEntry terminalStripAsEntry = null;

                // Within a group, items are ordered by device position, then sort code, then pin
                // or terminal number using SemiNumericComparer, then article sort code. Empty
                // values count as 0 or "".
                foreach (var entriesAndTerminal in group.OrderBy(t => t.Terminal?.Properties.FUNC_TERMINALDEVICEPOSITION.IsEmpty ?? true ? 0 : t.Terminal.Properties.FUNC_TERMINALDEVICEPOSITION.ToInt())
                                                        .ThenBy(t => t.Terminal?.Properties.FUNC_TERMINALSORTCODE.IsEmpty ?? true ? 0 : t.Terminal.Properties.FUNC_TERMINALSORTCODE.ToInt())
                                                        .ThenBy(t => t.Terminal?.Properties.FUNC_PINORTERMINALNUMBER.IsEmpty ?? true ? "" : t.Terminal.Properties.FUNC_PINORTERMINALNUMBER.ToString(), new SemiNumericComparer())
                                                        .ThenBy(t => t.ArticleReference?.Properties.ARTICLEREF_TERMINALSORTCODE.IsEmpty ?? true ? 0 : t.ArticleReference.Properties.ARTICLEREF_TERMINALSORTCODE.ToInt()))
                {
                    // Entries that already have a parent keep it and are not added to a new strip.
                    if (entriesAndTerminal.SingleTermEntry.Parents.Any())
                    {
                        continue;
                    }

                    //skip functions
                    if (entriesAndTerminal.ArticleReference?.ParentObject is Function3D)
                    {
                        continue;
                    }

                    // The strip entry is created lazily, so a group whose items are all skipped
                    // creates no Rail entry. The strip is named after the first item in the group
                    // that has a terminal.
                    if (terminalStripAsEntry == null)
                    {
                        terminalStripAsEntry = _caeDexDocument.AddEntry(EntryType.Rail);
                        terminalStripAsEntry.SetEntryNameParts(group.FirstOrDefault(o => o.Terminal != null).Terminal);
                    }

                    // A fresh GUID per member keys the entry ref. ".isRotated" is written only
                    // when it is true.
                    var guid = Guid.NewGuid().ToString();
                    terminalStripAsEntry.AddEntryRef(entriesAndTerminal.SingleTermEntry, guid);

                    if (entriesAndTerminal.ArticleReference != null && entriesAndTerminal.ArticleReference.GetIsRotated())
                    {
                        terminalStripAsEntry.AddAttribute(".isRotated", true, guid);
                    }
                }

                progress?.EndPart();

            }
        }

        /// <summary>
        /// Adds the terminal numbers to the terminal entries.
        /// </summary>
        public void AddTerminalNumbers(Progress progress)
        {
            // Only Terminal entries get numbers. The progress text shows the running index, for
            // example "3/40".
            var singleTermEntries = _caeDexDocument.Entries.Where(e => e.EntryType == EntryType.Terminal)
                .ToArray();

            var niveau1Percent = 100.0 / singleTermEntries.Length;
            int i = 0;
            int maxCount = singleTermEntries.Length;

            foreach (var singleTerm in singleTermEntries)
            {
                i++;
                progress?.BeginPart(niveau1Percent, Translations.ProgressExport_ProcessingTerminal + $" {i}/{maxCount}");
                var storableObject = StorableObject.FromStringIdentifier(singleTerm.TryGetCaeID());
                Terminal terminal = null;
                // it should be legal to have multiple single-terminal article references
                // but only the first one should create a terminal piece
                bool isFront = true;

                if (storableObject is ArticleReference terminalReference)
                {
                    if (terminalReference.ParentObject is Terminal terminalFromArticleReference)
                    {
                        if (terminalReference.Properties.ARTICLE_PRODUCTSUBGROUP.IsEmpty)
                        {
                            isFront = terminalReference.ReferencePos == 1;
                        }
                        else
                        {
                            isFront = terminalReference.Properties.ARTICLE_PRODUCTSUBGROUP.ToInt() == 4;
                        }

                        terminal = terminalFromArticleReference;
                    }
                }

                // A ".caeId" that identifies a Terminal directly is used as is.
                if (storableObject is Terminal t)
                {
                    terminal = t;
                }

                if (storableObject is ArticleReference af)
                {
                    // For a 3D placement, the main terminal with the same full name is looked up.
                    // If none is found, numbers come from the placement itself, and the terminal
                    // check below then ends the iteration.
                    if (af.ParentObject is Function3D ft)
                    {
                        var fullName = ft.GetSafePropertyValue(Properties.FunctionBase.FUNC_FULLNAME);

                        terminal = ft.CrossReferencedObjectsAll.OfType<Terminal>()
                            .FirstOrDefault(obj => obj.IsMainTerminal && obj.Properties.FUNC_FULLNAME == fullName);

                        if (terminal == null)
                        {
                            singleTerm.AddTerminalNumber(ft);
                        }
                    }

                }

                if (terminal == null)
                {
                    progress?.EndPart();
                    continue;
                }

                if (!isFront)
                {
                    progress?.EndPart();
                    continue;
                }

                // Numbers are added for the main terminal first, then for each of its
                // sub-terminals.
                singleTerm.AddTerminalNumber(terminal);
                foreach (var subTerminal in terminal.SubTerminals)
                {
                    singleTerm.AddTerminalNumber(subTerminal);
                }

                progress?.EndPart();
            }
        }

        /// <summary>
        /// Collect all additional terminal bridges that are not yet visible in the cae till now. The sadles have to be added as
        /// new entries to the document. Furthermore every connected terminal entry has to get an entryref on the bridge and their
        /// bridged terminal level.
        /// </summary>
        /// <param name="onlySaddleJumperBridges">Defines wheather to collect only jumper bridges.</param>
        /// <param name="notifier">Configured logger.</param>
        /// <param name="progress">Ui progress.</param>
        public void AddBridges(bool onlySaddleJumperBridges, INotifier notifier = null, Progress progress = null)
        {
            // Terminal entries are grouped by the full name built from the document indicators and
            // the entry name parts. Only the first entry per name is kept and resolved back to its
            // object.
            var allEntriesDb = _caeDexDocument.Entries.Where(e => e.EntryType == EntryType.Terminal)
                .GroupBy(GetFullName) //Terminal-Full-Designation
                .Select(o => o.FirstOrDefault())
                .Select(o => StorableObject.FromStringIdentifier(o.TryGetCaeID()))
                .ToList();

            // Terminals are collected from several sources: direct terminal ids, article
            // references whose parent is a terminal or a strip (the strip's first terminal), and
            // 3D placements whose parent function is a terminal or a strip.
            var individualTerminals = allEntriesDb.OfType<Terminal>()
                .ToList();

            var articleReferences = allEntriesDb.OfType<ArticleReference>().ToArray();

            individualTerminals.AddRange(articleReferences.Select(o => o.ParentObject).OfType<Terminal>());

            individualTerminals.AddRange(articleReferences.Select(o => o.ParentObject).OfType<TerminalStrip>()
                .Select(ts => ts.Terminals.FirstOrDefault())
                .Where(t => t != null));

            IEnumerable<Terminal> locatedIndividualTerminals = articleReferences.Select(o => o.ParentObject)
                .OfType<Function3D>().Select(f => f.ParentFunction).OfType<Terminal>();

            individualTerminals.AddRange(locatedIndividualTerminals);

            IEnumerable<Terminal> groupedIndividualTerminals = articleReferences.Select(o => o.ParentObject)
                .OfType<Function3D>().Select(f => f.ParentFunction).OfType<TerminalStrip>()
                .Select(ts => ts.Terminals.FirstOrDefault())
                .Where(t => t != null);

            individualTerminals.AddRange(groupedIndividualTerminals);

            //due to long calc times and frozen UI we improve performance for cached object storing (5alpha4docu / s23722)
            foreach (Terminal terminal in individualTerminals)
            {
                // Null terminals and terminals already on a strip are skipped. For each remaining
                // terminal, a new TerminalStrip with the terminal's name parts is created in its
                // project, inside a CustomLockingVector scope.
                if (terminal == null || terminal.TerminalStrip != null)
                {
                    continue;
                }

                using (new CustomLockingVector())
                {
                    var newTerminalStrip = new TerminalStrip();
                    newTerminalStrip.Create(terminal.Project,
                        new FunctionDefinition(terminal.Project, FunctionCategory.Terminal, 1, 1));
                    newTerminalStrip.NameParts = terminal.NameParts;
                }
            }
            
            // Bridges are gathered from the strip of every terminal that has one after the loop
            // above.
            var allBridges = individualTerminals.Where(o => o?.TerminalStrip != null)
                .SelectMany(t => t.TerminalStrip?.Bridges_Split).ToArray();

            // The divisor is forced to 1 so that an empty bridge list does not divide by zero.
            var niveau1Percent = 100.0 / (allBridges.Length == 0 ? 1 : allBridges.Length);
            int i = 0;
            int maxCount = allBridges.Length;
            foreach (var bridge in allBridges)
            {
                i++;
                progress?.BeginPart(niveau1Percent, Translations.ProgressExport_DeterminingBridges + $" {i}/{maxCount}");
                // Vertical bridges are always skipped. When only saddle jumpers are requested,
                // bridges whose Type is not 7 are skipped too.
                if (bridge.IsVertical)
                {
                    progress?.EndPart();
                    continue;
                }

                if (onlySaddleJumperBridges && bridge.Type != 7)
                {
                    progress?.EndPart();
                    continue;
                }

                using (new Terminal.TerminalStripCache())
                {
                    //collect terminals that are bridged together with Exception +BR-bridge
                    List<Terminal> bridgedTerminals = bridge.Terminals.ToList();

                    // Adds the bridge's Term at the front when it is not already among the bridged
                    // terminals.
                    if (!bridgedTerminals.Contains(bridge.Term))
                    {
                        bridgedTerminals.Insert(0, bridge.Term);
                    }

                    // The filter adds the parent terminals of bridged sub-terminals, so bridge
                    // article references on main terminals are also found.
                    var terminalLevelFilter = new List<Terminal>(bridgedTerminals);

                    if (bridgedTerminals.Any(t => !t.IsMainTerminal))
                    {
                        terminalLevelFilter.AddRange(bridgedTerminals.Where(t => !t.IsMainTerminal)
                            .Select(t => t.ParentFunction)
                            .OfType<Terminal>()
                            .ToList());
                    }

                    // The level comes from the first bridged terminal that has one, defaulting to
                    // 0. It is used to pick the bridge article reference of that level.
                    var bridgedTerminalLevel = bridgedTerminals
                                                   .FirstOrDefault(t => !t.Properties.FUNC_TERMINALLEVEL.IsEmpty)
                                                   ?.Properties.FUNC_TERMINALLEVEL.ToInt() ?? 0;

                    // A matching bridge article reference reuses the entry CreateEntries made for
                    // it. Otherwise a new Bridge entry is added below without a ".caeId".
                    var bridgeArticleReference = terminalLevelFilter.SelectMany(t => t.ArticleReferences)
                        .Where(a => a.GetEntryTypeFromProductGroup() == EntryType.Bridge)
                        .FirstOrDefault(a => a.GetRelatedTerminalLevel() == bridgedTerminalLevel);

                    CAEdexEntry bridgeEntry = null;

                    if (bridgeArticleReference != null)
                    {
                        bridgeEntry =
                            _caeDexDocument.Entries.FirstOrDefault(e =>
                                e.TryGetCaeID() == bridgeArticleReference.ToStringIdentifier());
                    }

                    if (bridgeEntry == null)
                    {
                        bridgeEntry = _caeDexDocument.AddEntry(EntryType.Bridge);
                    }

                    // Each bridge's share of progress is split again among its terminals, guarded
                    // against zero.
                    var niveau2Percent = 100.0 / (bridgedTerminals.Count == 0 ? 1 : bridgedTerminals.Count);
                    int j = 0;
                    int maxCount2 = bridgedTerminals.Count;
                    foreach (var singleTerminal in bridgedTerminals)
                    {
                        j++;
                        progress?.BeginPart(niveau2Percent, string.Format(Translations.ProgressExport_ProcessingBridge_Terminal,
                            string.Format("{0}/{1}", i, maxCount), string.Format("{0}/{1}", j, maxCount2)));
                        // A main terminal is matched through its terminal-type article references,
                        // both 2D and 3D. If it has none, its own identifier is used.
                        if (singleTerminal.IsMainTerminal)
                        {
                            var objectIds = GetAllArticleReferenceIds(singleTerminal).ToList();
                            if (!objectIds.Any())
                            {
                                objectIds.Add(singleTerminal.ToStringIdentifier());
                            }

                            var relevantEntries = _caeDexDocument.Entries.Where(e =>
                                e.EntryType == EntryType.Terminal && objectIds.Contains(e.TryGetCaeID())).ToArray();

                            // Several matching entries trigger a warning, and the first entry is
                            // used.
                            if (relevantEntries.Length > 1)
                            {
                                notifier?.LogWarning($"Terminal {singleTerminal.Name} seems to have unequal parts defined in 2D and 3D ({relevantEntries.First().TryGetCode()} <> {relevantEntries.Last().TryGetCode()})");
                            }

                            var singleTermEntry = relevantEntries.FirstOrDefault();

                            if (singleTermEntry == null)
                            {
                                notifier?.LogWarning(
                                    $"The terminal entry {singleTerminal.Name} to be bridged could not be found.");
                                progress?.EndPart();
                                continue;
                            }

                            // A terminal entry already linked to this bridge entry is not linked
                            // again.
                            if (singleTermEntry.ChildsRefs.Any(c => c.Value.Id == bridgeEntry.Id))
                            {
                                progress?.EndPart();
                                continue;
                            }

                            // The bridge article reference's token is preferred, with a fresh GUID
                            // as the fallback. The tier and the entry ref share this id.
                            string guid = bridgeArticleReference?.GetChildRefTokenId();

                            if (string.IsNullOrEmpty(guid))
                            {
                                guid = Guid.NewGuid().ToString();
                            }

                            var tier = TerminalLevelHelper.GetCaeDexTier(singleTerminal);
                            singleTermEntry.AddAttribute(AttributeNames.Tier, tier, guid);
                            singleTermEntry.AddEntryRef(bridgeEntry, guid);
                        }
                        else
                        {
                            // A sub-terminal is linked through its main terminal's entry. If no
                            // main terminal exists, a warning is logged and the terminal is
                            // skipped.
                            Terminal mainTerminal;
                            if (singleTerminal.ParentFunction is Terminal possibleMainTerminal && possibleMainTerminal.IsMainTerminal)
                            {
                                mainTerminal = possibleMainTerminal;
                            }
                            else
                            {
                                notifier?.LogWarning($"Terminal {singleTerminal.Name} seems to have no main terminal defined. Bridging failed!");
                                progress?.EndPart();
                                continue;
                            }

                            // Unlike the main-terminal branch, there is no fallback to the
                            // terminal's own identifier here.
                            var allArticleReferencesIds = GetAllArticleReferenceIds(mainTerminal);

                            var relevantEntries = _caeDexDocument.Entries.Where(e =>
                                e.EntryType == EntryType.Terminal && allArticleReferencesIds.Contains(e.TryGetCaeID())).ToArray();

                            if (relevantEntries.Count() > 1)
                            {
                                notifier?.LogWarning($"Terminal {singleTerminal.Name} seems to have unequal parts defined in 2D and 3D ({relevantEntries.First().TryGetCode()} <> {relevantEntries.Last().TryGetCode()})");
                            }

                            CAEdexEntry singleTermEntry = relevantEntries.FirstOrDefault();

                            if (singleTermEntry == null)
                            {
                                notifier?.LogWarning(
                                    $"The terminal entry {singleTerminal.Name} to be bridged could not be found.");
                                progress?.EndPart();
                                continue;
                            }

                            if (singleTermEntry.ChildsRefs.Any(c => c.Value.Id == bridgeEntry.Id))
                            {
                                progress?.EndPart();
                                continue;
                            }

                            string guid = bridgeArticleReference?.GetChildRefTokenId();

                            if (string.IsNullOrEmpty(guid))
                            {
                                guid = Guid.NewGuid().ToString();
                            }

                            // The tier is computed from the sub-terminal itself, not the main
                            // terminal, so each level keeps its own tier on the shared entry.
                            var tier = TerminalLevelHelper.GetCaeDexTier(singleTerminal);
                            singleTermEntry.AddAttribute(AttributeNames.Tier, tier, guid);
                            singleTermEntry.AddEntryRef(bridgeEntry, guid);
                        }

                        progress?.EndPart();
                    }
                }

                progress?.EndPart();
            }

            // Concatenates each document indicator with the entry's matching name part, in the
            // order local function, function, local location, location, local product, product.
            // For example, indicators "=", "+", "-" with parts "A1", "B2", "K3" give "=A1+B2-K3".
            string GetFullName(CAEdexEntry e)
            {
                return string.Empty
                       + e.Document.TryGetAttribute(".localFunctionIndicator")
                       + e.TryGetAttribute(".localFunction")
                       + e.Document.TryGetAttribute(".functionIndicator")
                       + e.TryGetAttribute(".function")
                       + e.Document.TryGetAttribute(".localLocationIndicator")
                       + e.TryGetAttribute(".localLocation")
                       + e.Document.TryGetAttribute(".locationIndicator")
                       + e.TryGetAttribute(".location")
                       + e.Document.TryGetAttribute(".localProductIndicator")
                       + e.TryGetAttribute(".localProduct")
                       + e.Document.TryGetAttribute(".productIndicator")
                       + e.TryGetAttribute(".productDesignation");
            }

            // Returns the ids of the terminal's own terminal-type article references, followed by
            // those of the 3D placements that share its full name. The sequence is lazy and is
            // evaluated on each use.
            IEnumerable<string> GetAllArticleReferenceIds(Terminal terminal)
            {
                var objectIdsDb = ((FunctionBase) terminal).ArticleReferences
                    .Where(a => a.GetEntryTypeFromProductGroup() == EntryType.Terminal)
                    .Select(a => a.ToStringIdentifier());

                var objectIds3D = terminal.CrossReferencedObjectsAll.OfType<Function3D>()
                    .Where(f3D =>
                        f3D.GetSafePropertyValue(Properties.FunctionBase.FUNC_FULLNAME) ==
                        ((FunctionBase) terminal).Properties.FUNC_FULLNAME)
                    .SelectMany(f => f.ArticleReferences).Where(a => a.GetEntryTypeFromProductGroup() == EntryType.Terminal)
                    .Select(a => a.ToStringIdentifier());

                return objectIdsDb.Concat(objectIds3D);
            }
        }

        /// <summary>
        /// Creates missing childrefs.
        /// </summary>
        public void AddChildRefs()
        {
            // Every entry whose ".caeId" parses to an object is visited; other entries are
            // skipped.
            foreach (var entry in _caeDexDocument.Entries)
            {
                StorableObject storableObject = null;
                if (!StorableObject.TryParseIdentifier(entry.TryGetCaeID(), ref storableObject))
                {
                    continue;
                }

                // For an article reference, its parent object is used instead. The flag is true
                // only when the reference is its parent's first article reference.
                var ignoreFirstArticleRef = false;
                if (storableObject is ArticleReference articleRef)
                {
                    storableObject = articleRef.ParentObject;
                    ignoreFirstArticleRef =
                        ((IArticleUser) storableObject).ArticleReferences[0] == articleRef; //Check is first ArticleRef in Function
                }

                switch (storableObject)
                {
                    case Function function:
                        // Only the first article reference of a Function adds that function's
                        // child refs, so a function with several references is handled once.
                        if (!ignoreFirstArticleRef)
                        {
                            continue;
                        }

                        function.AddFunctionsChildRefs(entry);

                        break;
                    case Function3D storedFunction3D:
                        // Mounting rails get no child refs from this method.
                        if (storedFunction3D is MountingRail)
                        {
                            break;
                        }

                        storedFunction3D.AddFunction3DChildRefs(entry);
                        // A placement's parent function also adds child refs to this entry when
                        // both first article references carry the same part number.
                        if (storedFunction3D.ParentFunction is Function parentFunction &&
                            parentFunction.ArticleReferences.Any() &&
                            parentFunction.ArticleReferences[0]?.PartNr == storedFunction3D.ArticleReferences[0]?.PartNr)
                        {
                            parentFunction.AddFunctionsChildRefs(entry);
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Determines whether this object has generated document entries.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance has document entries otherwise, <c>false</c>.
        /// </returns>
        public bool HasDocumentEntries()
        {
            // True once at least one entry has been added by any of the methods above.
            return _caeDexDocument.Entries.Any();
        }

        /// <summary>
        /// Exports the CAEdexDocument to file.
        /// </summary>
        /// <param name="filePath">The file path. If the file path is empty, the default directory will be used.</param>
        public void Export(string filePath)
        {
            // check if params are valid
            if (string.IsNullOrWhiteSpace(filePath))
            {
                // Without a path, the file goes to a "Telsarel\Eplan" folder under the temp
                // directory, named after the project with the export extension.
                filePath = Path.Combine(Path.GetTempPath(), "Telsarel", "Eplan",
                    _caeDexDocument.ProjectName + Var.ExportFileExtension);
            }

            // Both given and default paths pass through PathMap.SubstitutePath before the document
            // is written.
            filePath = PathMap.SubstitutePath(filePath);
            CAEdexHelper.Export(_caeDexDocument, filePath);
        }

        /// <summary>
        /// Exports the CAEdexDocument to XmlString.
        /// </summary>
        public string Export()
        {
            // Returns the whole document as a string, using the same helper that writes files.
            return CAEdexHelper.Export(_caeDexDocument);
        }
    }
}
