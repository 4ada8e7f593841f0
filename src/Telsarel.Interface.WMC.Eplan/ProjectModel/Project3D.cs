/*
 * Builds an XML-ready 3D model of terminal mounting rails from an EPLAN selection, entirely inside
 * the constructor. The constructor takes the project from the first selected object, corrects its
 * terminal strips and caches every 2D function. It then hands the selection to the ProjectReader3D
 * singleton, which supplies the rails. For each rail it gathers rail parts, one item per
 * non-accessory placement (with terminal sublevels and article parts), bridges of matching
 * terminal strips, and deduplicated 2D and 3D connections. 3D placements are matched to 2D
 * functions by name, full name, device tag or merge. The 2D cache exists only while the
 * constructor runs, and the finished model is read through the XmlProject3D property.
 */
using Eplan.EplApi.Base;
using Eplan.EplApi.DataModel;
using Eplan.EplApi.DataModel.E3D;
using Eplan.EplApi.DataModel.EObjects;
using Eplan.EplApi.HEServices;
using RailConfiguratorInterface.Model;
using RailConfiguratorInterface.Model.Interfaces;
using RailConfiguratorInterface.Model.XmlProjectModel3D;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media.Media3D;
using Vec;
using Telsarel.Interface.WMC.Application.ProjectModelInterface;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Connections;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure;
using Telsarel.Interface.WMC.Eplan.Location;
using Telsarel.Interface.WMC.Eplan.Utils;
using Telsarel.Interface.WMC.Framework;
using Telsarel.Interface.WMC.Localization.Resources;
using Telsarel.Interface.WMC.Notifier;
using Function = Eplan.EplApi.DataModel.Function;
using Project = Eplan.EplApi.DataModel.Project;
using MountingRail = Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.MountingRail;
using Terminal = Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.Terminal;


namespace Telsarel.Interface.WMC.Eplan.ProjectModel
{
    /// <summary>
    /// An instance holds a finished export: after construction it only exposes the XmlProject3D
    /// built from the selection.
    /// </summary>
    public class Project3D : IProject3D, IBaseXmlProject
    {
        private readonly INotifier _notifier;
        private readonly XmlProject3D _xmlProject3D;
        /// <summary>
        /// Each entry pairs the device position property of a 2D terminal with the function itself;
        /// for any other function the first item is an empty string. Filled by LoadFunctions2D,
        /// searched by the 3D matching helpers, and cleared in the constructor's finally block, so
        /// the list is empty once construction ends.
        /// </summary>
        private readonly List<Tuple<string, Function>> _functions2D;

        /// <summary>
        /// If selectedObjects is empty, First throws InvalidOperationException before the try
        /// block, so nothing is logged. Any exception inside the try block is logged through the
        /// notifier and rethrown.
        /// </summary>
        public Project3D(IEnumerable<StorableObject> selectedObjects, ExportInfo exportInfo, Progress progress)
        {
            _notifier = ServiceProvider.GetService<INotifier>();
            _xmlProject3D = new XmlProject3D();
            _functions2D = new List<Tuple<string, Function>>();
            // The using block disposes the reader singleton when the constructor exits, after the
            // finally block below has cleared the cache and deinitialised MdbHelper.
            using (ProjectReader3D.Instance)
            {
                progress.SetTitle(Translations.ProgressExport_AnalyzeProject);
                progress.SetAllowCancel(false);
                progress.ShowImmediately();

                progress.BeginPart(5, Translations.ProgressExport_AnalyzeProject);
                // Every selected object is assumed to belong to this single project, which
                // supplies the strips and functions for the whole export.
                Project project = selectedObjects.First().Project;
                _notifier.LogInfo(Translations.LogExport_AnalyzeProject);
                progress.EndPart();

                LocationHelper.SetLocations(exportInfo, _xmlProject3D);

                try
                {
                    progress.BeginPart(20, Translations.ProgressExport_GatheringTerminals);
                    DeviceService dServ = new DeviceService();
                    // Runs before LoadFunctions2D, so functions are cached only after the strip
                    // correction.
                    dServ.CorrectTerminalStrips(project, true, true, true);
                    LoadFunctions2D(project);
                    ConnectionSettings.Init(project, null, null);
                    // Must run before GetAllRailsFromSelection, which returns rails from the
                    // analysis this call triggers.
                    InitCabinetReaderBasedOnSelection(selectedObjects);
                    progress.EndPart();
                    
                    List<MountingRail> rails = ProjectReader3D.Instance.GetAllRailsFromSelection();
                    // With no rails, the user sees an OK-only dialog and the model keeps no rails;
                    // no exception is raised.
                    if (rails.Count == 0)
                    {
                        Decider dec = new Decider();
                        dec.Decide(EnumDecisionType.OKOnly, Translations.Label_export3dNoProjectSelected, Var.ToolbarName, EnumDecisionReturn.OK, EnumDecisionReturn.OK);
                    }
                    else
                    {
                        progress.BeginPart(65, string.Empty);
                        // One step per rail, matching the single Step call in each loop pass.
                        progress.SetNeededSteps(rails.Count);

                        foreach (MountingRail rail in rails)
                        {
                            //progress message
                            progress.SetActionText(string.Format(Translations.ProgressExport_ProcessingTerminals, rail.Name));
                            _notifier.LogInfo(string.Format(Translations.ProgressExport_ProcessingTerminals, rail.Name));
                            progress.Step();

                            //create rail object
                            XmlRail3D xmlRail = new XmlRail3D();
                            // The rail's own 3D placement supplies its location and objectId; its
                            // children are read by the helpers below.
                            Placement3D placement3D = rail.InternalElement<Placement3D>();
                            LocationHelper.ReadLocationForRails(xmlRail, placement3D, exportInfo);
                            xmlRail.objectId = P8Utils.GetObjectId(placement3D);

                            xmlRail.Parts.AddRange(CreateXmlPartsForRail(rail));
                            xmlRail.Items.AddRange(CreateXmlItems3DForRail(rail, exportInfo));
                            // Bridges and connections are built as domain objects first and then
                            // wrapped into their XML models.
                            xmlRail.Bridges.AddRange(GetBridgesForRail(rail, exportInfo).Select(b => new XmlBridge3DModel(b)));
                            xmlRail.Connections.AddRange(GetConnectionsForRail(rail, exportInfo).Select(c => new XmlConnection3DModel(c)));

                            _xmlProject3D.Rails3D.Add(xmlRail);
                        }
                    }

                    progress.EndPart();
                }
                catch (Exception e)
                {
                    _notifier.LogError(e.Message);
                    throw;
                }
                finally
                {
                    // The cache is released whether the export succeeded or threw, so the lists
                    // never outlive one construction.
                    _functions2D.Clear();
                    MdbHelper.DeInit();
                }
            }
        }

        /// <summary>
        /// Sorts the selection into projects, installation spaces and individual 3D placements,
        /// then starts the matching analysis for each non-empty group in that order. Objects of any
        /// other type are ignored.
        /// </summary>
        private static void InitCabinetReaderBasedOnSelection(IEnumerable<StorableObject> sObjects)
        {
            List<InstallationSpace> iSpaces = new List<InstallationSpace>();
            List<Project> projects = new List<Project>();
            List<Placement3D> placements3D = new List<Placement3D>();
            foreach (StorableObject obj in sObjects)
            {
                if (obj is InstallationSpace)
                {
                    iSpaces.Add(obj as InstallationSpace);
                }
                else if (obj is Project)
                {
                    projects.Add(obj as Project);
                }
                else if (obj is Plane)
                {
                    //if mounting panel exists, its children are just plane elements (plane2D and plane3D)
                    if (!sObjects.Any(a => a is MountingPanel))
                    {
                        placements3D.AddRange((obj as Plane).Children); 
                    }
                }
                else if (obj is Placement3D)
                {
                    placements3D.Add(obj as Placement3D);
                }
            }
            if (projects.Count > 0)
            {
                ProjectReader3D.Instance.AnalyzeProjectCabinets(projects);
            }
            if (iSpaces.Count > 0)
            {
                ProjectReader3D.Instance.AnalyzeInstallationSpaceCabinets(iSpaces);
            }
            if (placements3D.Count > 0)
            {
                // Distinct keeps a placement that was picked both directly and through a plane
                // from being analysed twice.
                ProjectReader3D.Instance.AnalyzeCabinets(placements3D.Distinct().ToList());
            }
        }

        /// <summary>
        /// For each terminal on the rail, looks up the first cached 2D function with the same name
        /// as each of its 3D function placements. When that function is a TerminalStrip, every
        /// bridge of the strip is added.
        /// </summary>
        private List<Bridge> GetBridgesForRail(MountingRail rail, ExportInfo exportInfo)
        {
            List<Bridge> bridges = new List<Bridge>();
            List<Function> allFunctions = _functions2D.Select(f => f.Item2).ToList();
            foreach (DeviceElement deviceElement in rail.Children.OfType<DeviceElement>())
            {
                if (!(deviceElement is Terminal))
                    continue;

                foreach (Function3D function3D in deviceElement.GetAllPlacements3D<Function3D>())
                {
                    // Find returns null when no name matches, and null fails the TerminalStrip
                    // test below, so such placements are skipped.
                    Function functionFound = allFunctions.Find(f => f.Name.Equals(function3D.Name));
                    if (!(functionFound is TerminalStrip))
                        continue;

                    foreach (global::Eplan.EplApi.DataModel.EObjects.Terminal.Bridge bridge in TerminalHelper.GetBridges((TerminalStrip)functionFound))
                    {
                        bridges.Add(new Bridge(bridge, exportInfo, true));
                    }
                }
            }
            return bridges;
        }

        /// <summary>
        /// Collects the connections of every non-accessory placement on the rail. 3D connections
        /// are used when a placement has any; otherwise the 2D connections of all cached functions
        /// sharing the placement's name are used.
        /// </summary>
        private List<IConnection> GetConnectionsForRail(MountingRail rail, ExportInfo exportInfo)
        {
            List<IConnection> connections = new List<IConnection>();
            List<WeiConnection3D> connections3D = new List<WeiConnection3D>();
            List<WeiConnection> connections2D = new List<WeiConnection>();

            foreach (DeviceElement deviceElement in rail.Children.OfType<DeviceElement>())
            {
                foreach (PlacementInfo<Placement3D> plInfo in deviceElement.GetAllPlacements3DWithAccessories<Placement3D>())
                {
                    if (plInfo.IsAccessories)
                        continue;

                    Placement3D placement3D = plInfo.Placement;
                    // A placement with its own 3D connections never contributes 2D connections,
                    // even when a same-named 2D function exists.
                    if (placement3D.Connection3Ds.Any())
                    {
                        foreach (Connection3D conn3D in placement3D.Connection3Ds)
                        {
                            WeiConnection3D connClass = new WeiConnection3D(conn3D);
                            // Duplicates are detected with Equals of the wrapper class, so the
                            // same connection reached from two placements is kept once.
                            if (connections3D.All(c => !c.Equals(connClass)))
                            {
                                connections3D.Add(connClass);
                            }
                        }
                    }
                    else
                    {
                        Function3D fun3D = placement3D as Function3D;
                        if (fun3D != null)
                        {
                            foreach (Function func in _functions2D.Select(f => f.Item2).Where(f => f.Name.Equals(fun3D.Name)))
                            {
                                foreach (Connection conn2D in func.Connections)
                                {
                                    WeiConnection connClass = new WeiConnection(conn2D, exportInfo, true);
                                    if (connections2D.All(c => !c.Equals(connClass)))
                                    {
                                        connections2D.Add(connClass);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The result lists all 2D connections first, then all 3D connections.
            connections.AddRange(connections2D);
            connections.AddRange(connections3D);
            return connections;
        }

        /// <summary>
        /// Creates one item per non-accessory placement of each device on the rail. Accessories
        /// attach their first article to the item of their ancestor on the rail. Positions are
        /// measured against the rail's user handle, or the rail's absolute transformation when it
        /// has none.
        /// </summary>
        private List<XmlItem3D> CreateXmlItems3DForRail(MountingRail rail, ExportInfo exportInfo)
        {
            List<XmlItem3D> items = new List<XmlItem3D>(); //item3D = terminal

            Placement3D railPlacement3D = rail.InternalElement<Placement3D>();
            PointMate userHandle = Helper3D.GetUserHandle(railPlacement3D);
            Matrix3D relTransformation = userHandle != null ? userHandle.Transformation : railPlacement3D.AbsoluteTransformation;

            foreach (DeviceElement deviceElement in rail.Children.OfType<DeviceElement>())
            {
                Rail railOf2D = null;
                if (deviceElement is Terminal)
                {
                    // A 2D rail model is built only for terminals whose 3D functions merge to a 2D
                    // terminal; it is later used to find sublevels by name.
                    TerminalStrip ts2D = Get2DTerminalStrip(deviceElement.GetAllPlacements3D<Function3D>());
                    if (ts2D != null)
                        railOf2D = new Rail(ts2D, exportInfo);
                }


                foreach (PlacementInfo<Placement3D> plInfo in deviceElement.GetAllPlacements3DWithAccessories<Placement3D>())
                {
                    // Accessories add no item of their own; they only extend an item already
                    // created earlier in this loop, so an accessory whose parent item is not yet
                    // in the list is dropped.
                    if (plInfo.IsAccessories)
                    {
                        Placement3D parentOnRail = GetParentOnRail(plInfo.Placement);
                        // The item is found by comparing object ids with the accessory's ancestor
                        // placement directly below the rail.
                        XmlItem3D item = items.Find(a => a.objectId == P8Utils.GetObjectId(parentOnRail));
                        if (item != null)
                        {
                            IArticleUser user = plInfo.Placement as IArticleUser;

                            if (user != null && user.ArticleReferences != null && user.ArticleReferences.FirstOrDefault() != null)
                            {
                                // Each article number is added at most once per item, with
                                // quantity 1 and the next free position; an item holding 2 parts
                                // gets the new part at position 3.
                                if (item.Parts.Find(a => a.article_no == user.ArticleReferences.FirstOrDefault().PartNr) == null)
                                {
                                    XmlPart3DModel part = new XmlPart3DModel();
                                    part.article_no = user.ArticleReferences.FirstOrDefault().PartNr;
                                    part.quantity = 1;
                                    part.position = item.Parts.Count + 1;
                                    item.Parts.Add(part);
                                }
                            }
                        }
                    }
                    else
                    {
                        Placement3D placement3D = plInfo.Placement;
                        XmlItem3D item = new XmlItem3D();
                        item.objectId = P8Utils.GetObjectId(placement3D);

                        LocationHelper.ReadLocationNames(item, placement3D, exportInfo);
                        Size3D bBox = Helper3D.GetBoundingBox(placement3D, relTransformation);
                        Point3D location = Helper3D.GetLocation(placement3D, relTransformation);
                        // Rounding a small negative value such as -0.004 yields negative zero, and
                        // Math.Abs turns it into plain zero.
                        double offsetX = Math.Round(location.X, 2);
                        if (offsetX == 0)
                            offsetX = Math.Abs(offsetX);
                        item.offsetX = offsetX;
                        bool isRotated = Helper3D.IsRotated(placement3D, relTransformation); //to compare bounding box on X or Y achse
                        item.isRotated = isRotated;
                        // Reads the property with id 20188; terminal sublevels below copy the same
                        // value.
                        item.DEFpattr4048933848239 = P8Utils.GetProperty(placement3D, new AnyPropertyId(20188));
                        // Non-terminal items keep this value; terminals overwrite it below.
                        item.crossSectionMax = "0";
                        
                        if (deviceElement is Terminal)
                        {
                            ITerminal iTerminal = null;
                            if (railOf2D != null) //terminal found
                            {
                                // The 2D terminal is matched by the item's name, so iTerminal
                                // stays null when no terminal in the 2D rail has that name.
                                iTerminal = railOf2D.Terminals.FirstOrDefault(a => a.Name == item.name);
                            }
                            // A null result (not a Function3D, or no merge) becomes an empty list,
                            // so level and cross-section are read from no functions.
                            List<Function> functions2D = GetFunctions2DFromPlacement3D(plInfo.Placement) ?? new List<Function>();
                            int level = P8Utils.GetTerminalLevel(functions2D);
                            item.level = level;
                            item.crossSectionMax = P8Utils.GetMaxWireCrossSection(functions2D.FirstOrDefault());

                            foreach (Function tlFunc in GetSortedTerminalLevels(placement3D, iTerminal))
                            {
                                level = P8Utils.GetTerminalLevel(tlFunc);
                                // Only 2D functions on a level different from the item's own level
                                // become sublevels; the item's own level is not repeated.
                                if (level != item.level)
                                {
                                    XmlTerminalLevel3DModel subLevel = new XmlTerminalLevel3DModel();
                                    subLevel.level = level;
                                    LocationHelper.ReadLocationNames(subLevel, tlFunc, exportInfo);
                                    subLevel.crossSectionMax = P8Utils.GetMaxWireCrossSection(tlFunc);
                                    subLevel.DEFpattr4048933848239 = item.DEFpattr4048933848239;
                                    item.Sublevels.Add(subLevel);
                                }
                            }
                        }
                        // Inside this branch the placement is never an accessory, so the accessory
                        // flag passed here is always false.
                        item.Parts.AddRange(GetAllPartsForItem(placement3D, bBox, location, isRotated, plInfo.IsAccessories));
                        items.Add(item);
                    }
                }
            }
            // Runs once after all items exist, because the check needs the main article of every
            // item on the rail.
            RemoveDuplicatesOfAccessories(items);
            return items;
        }

        /// <summary>
        /// Walks up the parent chain and returns the last placement below the rail. Returns null
        /// when the direct parent is already the rail, and returns the topmost placement reached
        /// when the chain ends without one.
        /// </summary>
        private Placement3D GetParentOnRail(Placement3D placement)
        {
            Placement3D placementOnRail = null;
            object obj = GetParent(placement);
            // The loop ends as soon as the current parent is an E3D MountingRail.
            while (!(obj as global::Eplan.EplApi.DataModel.E3D.MountingRail != null))
            {
                placementOnRail = obj as Placement3D;
                obj = GetParent(placementOnRail);
                if (obj == null)
                    return placementOnRail;
            }
            return placementOnRail;
        }

        private object GetParent(Placement3D placement)
        {
            return placement.Parent;
        }

        /// <summary>
        /// Returns the 2D terminal strip of the first 3D function that merges with a 2D terminal,
        /// or null when none does.
        /// </summary>
        private TerminalStrip Get2DTerminalStrip(List<Function3D> functions)
        {
            TerminalStrip ts = null;
            foreach (Function3D function3D in functions)
            {
                MergedFunction merged = null;
                try
                {
                    // A failing merge is treated as having no 2D counterpart, and that function is
                    // skipped.
                    merged = new MergedFunction(function3D); //will crash if no merge 2D fount 
                }
                catch (Exception)
                {

                }
                if (merged == null)
                    continue;
                global::Eplan.EplApi.DataModel.EObjects.Terminal t2D = GetTerminal(merged);
                if (t2D != null)
                {
                    return t2D.TerminalStrip;
                }
            }
            return ts;
        }

        /// <summary>
        /// Returns the first 2D terminal among the merged objects, or null when there is none.
        /// </summary>
        private global::Eplan.EplApi.DataModel.EObjects.Terminal GetTerminal(MergedFunction merged)
        {
            global::Eplan.EplApi.DataModel.EObjects.Terminal ter = null;
            foreach (StorableObject merged2d in merged.MergedObjects)
            {
                global::Eplan.EplApi.DataModel.EObjects.Terminal t = merged2d as global::Eplan.EplApi.DataModel.EObjects.Terminal;
                if (t != null)
                {
                    return t;
                }
            }
            return ter;
        }

        /// <summary>
        /// Returns null when the placement is not a Function3D, cannot be merged, or has no merged
        /// objects. Otherwise it returns the merged objects that are functions, which can be an
        /// empty list.
        /// </summary>
        private List<Function> GetFunctions2DFromPlacement3D(Placement3D placement)
        {
            Function3D fun3D = placement as Function3D;
            if (fun3D == null)
            {
                return null;
            }
            MergedFunction merged = null;
            try
            {
                merged = new MergedFunction(fun3D);
            }
            catch (Exception)
            {

            }
            if (merged == null || merged.MergedObjects == null || merged.MergedObjects.Length == 0)
            {
                return null;
            }
            List<Function> functions = new List<Function>();
            try
            {
                 functions = merged.MergedObjects.OfType<Function>().ToList();
            }
            catch (Exception)
            {

            }
            return functions;
        }

        /// <summary>
        /// Builds the item's part list. The first article of the 3D placement becomes the main part
        /// with Y/Z geometry. Further articles come from the 2D function with the same full name,
        /// with that function's first article skipped.
        /// </summary>
        private List<XmlBasePart3DModel> GetAllPartsForItem(Placement3D placement3D, Size3D relativeBoundingBoxPlacement3D,
                                                            Point3D relativeLocationPlacement3D, bool isRotated, bool isAccessories)
        {
            List<XmlBasePart3DModel> listParts = new List<XmlBasePart3DModel>();

            IArticleUser articleUser = placement3D as IArticleUser;
            if (articleUser != null)
            {
                // pos only advances once a main part is written, so for accessories every article
                // hits the pos == 1 branch and none is added.
                int pos = 1;
                foreach (ArticleReference part in articleUser.ArticleReferences)
                {
                    if (pos == 1)
                    {
                        XmlMainPart3DModel part1 = new XmlMainPart3DModel();
                        part1.position = pos;
                        part1.article_no = part.PartNr;
                        part1.quantity = part.Count;
                        double locY1 = relativeLocationPlacement3D.Y;
                        double min = 0;
                        double max = 0;
                        double height = 0;
                        // Worked cases with bounding box Y of 5: not rotated at Y 10 gives max 10,
                        // min 15; rotated at Y 10 gives max 5, min 10; not rotated at Y -10 gives
                        // max -10, min -5.
                        if (!isAccessories)
                        {
                            max = relativeLocationPlacement3D.Y;
                            if (max < 0)
                            {
                                if (isRotated && locY1 > 0)
                                {
                                    min = max;
                                    max = locY1 - relativeBoundingBoxPlacement3D.Y;
                                }
                                else
                                {
                                    min = locY1 + relativeBoundingBoxPlacement3D.Y;
                                }
                            }
                            else
                            {
                                if (isRotated)
                                {
                                    max = locY1 - relativeBoundingBoxPlacement3D.Y;
                                    min = locY1;
                                }
                                else
                                {
                                    min = locY1 + relativeBoundingBoxPlacement3D.Y;
                                }
                            }
                            height = relativeBoundingBoxPlacement3D.X;
                            // A zero-height Y range falls back to the article height centred on
                            // zero: a height of 40 gives max -20 and min 20, and an empty height
                            // gives 0 for both.
                            if (Math.Abs(max - min) < 0.01) //Not bounding box, but articleheight
                            {
                                double regValue = part.Properties.ARTICLE_HEIGHT.IsEmpty == false
                                    ? part.Properties.ARTICLE_HEIGHT.ToDouble()
                                    : 0;
                                max = -regValue / 2;
                                min = regValue / 2;
                            }
                            // A zero X extent falls back to the article width property.
                            if (Math.Abs(height) < 0.01)
                            {
                                height = part.Properties.ARTICLE_WIDTH.ToDouble();
                            }
                            Point3D locB = Helper3D.transform(placement3D.GetBoundingBox(true).Location, placement3D.Parent.AbsoluteTransformation);

                            // With height 6.2, min 15, Z 2 and Z extent 40, boundingMax becomes
                            // "6.2/15.0/42.0"; the X of boundingMin is always 0.
                            part1.boundingMin = "0" + "/" + FormatString(max) + "/" + FormatString(relativeLocationPlacement3D.Z);
                            part1.boundingMax = FormatString(height) + "/" + FormatString(min) + "/"
                                                               + FormatString(relativeLocationPlacement3D.Z + relativeBoundingBoxPlacement3D.Z);
                            listParts.Add(part1);
                            pos++;
                            break; //only the fist article is the main part (main part has geometry data)
                        }
                    }
                }
                // Compares full names as strings, taking the first cached function that matches.
                Function function2D = _functions2D.Find(f => f.Item2.Properties.FUNC_FULLNAME.ToString().Equals(placement3D.Properties.FUNC_FULLNAME.ToString()))?.Item2;
                if (function2D != null)
                {
                    int pos1 = 1;
                    foreach (ArticleReference part in function2D.ArticleReferences)
                    {
                        // The 2D function's first article is the same main article the 3D
                        // placement already supplied, so it is skipped.
                        if (pos1 == 1) //pos 1 is main article
                        {
                            pos1++;
                            continue;
                        }
                        XmlPart3DModel part1 = new XmlPart3DModel();
                        part1.article_no = part.PartNr;
                        part1.quantity = part.Count;
                        // Positions continue after the main part; 2D articles A, B, C become B at
                        // 2 and C at 3.
                        part1.position = pos;
                        pos++;
                        listParts.Add(part1);
                    }
                }
            }
            return listParts;
        }

        /// <summary>
        /// Fills the 2D cache from every function in the project in two passes.
        /// </summary>
        private void LoadFunctions2D(Project project)
        {
            DMObjectsFinder finder = new DMObjectsFinder(project);
            Function[] functions = finder.GetFunctions();
            foreach (Function func in functions)
            {
                if (func is TerminalStrip)
                {
                    TerminalHelper.GetInstance.SetDevicePosition(func as TerminalStrip);
                }
            }
            // The second pass starts only after every strip has gone through SetDevicePosition, so
            // no terminal's device position is read before all strips are processed.
            foreach (Function func in functions)
            {
                if (func is global::Eplan.EplApi.DataModel.EObjects.Terminal)
                {
                    string devicePosition = P8Utils.GetProperty(func, Var.TerminalDevicePositionPropertyNr);
                    _functions2D.Add(new Tuple<string, Function>(devicePosition, func));
                }
                else
                {
                    _functions2D.Add(new Tuple<string, Function>(string.Empty, func));
                }
            }
        }

        /// <summary>
        /// Returns the 2D functions that form the levels of a terminal, sorted with
        /// SortCodeComparer. The list is empty unless the placement is a Function3D with a
        /// same-named cached entry whose device position is non-empty.
        /// </summary>
        private List<Function> GetSortedTerminalLevels(Placement3D placement3D, ITerminal railModelOfTerminal)
        {
            Function3D placement = placement3D as Function3D;
            List<Function> listFunctions = new List<Function>();
            if (placement != null)
            {
                Tuple<string, Function> tuple = _functions2D.Find(
                    t => !string.IsNullOrEmpty(t.Item1) && t.Item2.Name.Equals(placement.Name));
                if (tuple != null)
                {
                    // With a 2D rail terminal, levels are the cached functions named like its
                    // sublevels; without one, they are all functions sharing the device position
                    // and full device tag.
                    if (railModelOfTerminal != null)
                    {
                        if (railModelOfTerminal.SubLevels != null)
                        {
                            foreach (ITerminal subLevel in railModelOfTerminal.SubLevels)
                            {
                                listFunctions.AddRange(_functions2D.FindAll(t => t.Item2.Name.Equals(subLevel.Name)).Select(t => t.Item2));
                            }
                        }
                    }
                    else
                    {
                        string devicePosition = tuple.Item1;
                        listFunctions.AddRange(_functions2D.FindAll(
                            t => t.Item1.Equals(devicePosition) && t.Item2.Properties.FUNC_FULLDEVICETAG.ToString().Equals(placement.Properties.FUNC_FULLDEVICETAG.ToString())).Select(t => t.Item2));
                    }
                    listFunctions.Sort(new SortCodeComparer());
                }
            }
            return listFunctions;
        }

        /// <summary>
        /// Lists the articles of the rail's own non-accessory placements with positions running
        /// across all placements. Only position 1, the first article of the first placement,
        /// carries geometry.
        /// </summary>
        private static List<XmlBasePart3DModel> CreateXmlPartsForRail(MountingRail rail)
        {
            List<XmlBasePart3DModel> partlistRails = new List<XmlBasePart3DModel>();
            int position = 1;
            foreach (PlacementInfo<Placement3D> placementInfo in rail.GetAllPlacements3DWithAccessories<Placement3D>())
            {
                if (placementInfo.IsAccessories) //no accessories in list allowed
                {
                    continue;
                }
                IArticleUser articleUser = placementInfo.Placement as IArticleUser;
                if (articleUser != null)
                {
                    foreach (ArticleReference part in articleUser.ArticleReferences)
                    {
                        XmlMainPart3DModel partRailPart = new XmlMainPart3DModel();
                        partRailPart.position = position;
                        partRailPart.article_no = part.PartNr;
                        partRailPart.quantity = part.Count;
                        if (position == 1)
                        {
                            //only first article has bounding box of placement with geometry data
                            Rect3D size = placementInfo.Placement.BoundingBox;
                            // With Y -17.5, SizeY 35, Z 0 and SizeZ 10, the bounds become
                            // "0/-17.5/0.0" and "<SizeX>/17.5/10.0".
                            partRailPart.boundingMin = "0" + "/" + FormatString(size.Y) + "/" + FormatString(size.Z);
                            partRailPart.boundingMax = FormatString(size.SizeX) + "/" + FormatString(size.Y + size.SizeY) + "/"
                                                       + FormatString(size.Z + size.SizeZ);
                        }
                        partlistRails.Add(partRailPart);
                        position++;
                    }
                }
            }
            return partlistRails;
        }

        /// <summary>
        /// Removes any part after the first from every item when its article number is the main
        /// article of any item on the rail. Items [T1, X] and [T2, T1] become [T1, X] and [T2].
        /// </summary>
        private static void RemoveDuplicatesOfAccessories(List<XmlItem3D> items)
        {
            HashSet<string> mainParts = new HashSet<string>();
            foreach (XmlItem3D item3D in items) //collect all main parts of device (terminal)
            {
                XmlBasePart3DModel firstPart = item3D.Parts.FirstOrDefault();
                if (firstPart != null)
                {
                    mainParts.Add(firstPart.article_no);
                }
            }
            foreach (XmlItem3D item3D in items) //remove accessoriepart if already contains
            {
                // The first part is always kept, because i is 0 only until a part has been added.
                int i = 0; //skip the first article (main article)
                List<XmlBasePart3DModel> items1 = new List<XmlBasePart3DModel>();
                foreach (XmlBasePart3DModel part in item3D.Parts)
                {
                    if (i != 0 && mainParts.Contains(part.article_no))
                    {
                        continue;
                    }
                    items1.Add(part);
                    i++;
                }
                // The filtered list replaces the item's parts; remaining parts keep their position
                // values.
                item3D.Parts = items1;
            }
        }

        /// <summary>
        /// Rounds to two decimals, then prints one decimal with a point and no grouping: 7 gives
        /// "7.0" and 12.04 gives "12.0".
        /// </summary>
        private static string FormatString(double number)
        {
            number = Math.Round(number, 2);
            return number.ToString("0.0", CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Returns "True" or "False", title-cased with the current culture.
        /// </summary>
        private static string FormatBoolToString(bool value)
        {
            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(value.ToString().ToLower());
        }

        /// <summary>
        /// The model built by the constructor; assigned values are discarded, so it always stays
        /// that instance.
        /// </summary>
        public XmlProject3D XmlProject3D
        {
            get { return _xmlProject3D; }
            set
            {
                //not used
            }
        }
    }
}
