/*
 * Imports a rail and terminal layout from an XML project model into an EPLAN project, either as 3D
 * placements on mounting rails or as 2D terminal strips and terminals. The 3D path matches rails
 * and devices by object id. It moves or rotates existing placements, creates missing components
 * from the parts database and writes accessory article references onto the matching 2D functions.
 * The 2D path matches strips and terminals by object id, renames them from location-structure
 * prefixes, creates missing ones through the device service with a symbol fallback, and then
 * writes part numbers and properties. Both paths run inside a locking step and an undo step with a
 * progress dialog and return an error count. _project must be set by one of the
 * ImportTerminalsFromFile entry points before either Run method uses it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Eplan.EplApi.Base;
using Telsarel.Interface.WMC.Application;
using Telsarel.Interface.WMC.Application.Models;
using Telsarel.Interface.WMC.Configuration;
using Telsarel.Interface.WMC.Framework;
using Telsarel.Interface.WMC.Notifier;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure;
using Telsarel.Interface.WMC.Eplan.Location;
using Telsarel.Interface.WMC.Eplan.Utils;
using Telsarel.Interface.WMC.Localization.Resources;
using Telsarel.Interface.WMC.GUI.Utils;
using AttributiBaseXml = Telsarel.Interface.WMC.Application;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Connections;
using Eplan.EplApi.DataModel;
using Eplan.EplApi.DataModel.EObjects;
using Eplan.EplApi.DataModel.Helpers;
using Eplan.EplApi.DataModel.MasterData;
using Eplan.EplApi.HEServices;
using Eplan.EplApi.MasterData;
using RailConfiguratorInterface.Model;
using Telsarel.Interface.WMC.Eplan.Utils.Material;
using Eplan.EplApi.DataModel.E3D;
using RailConfiguratorInterface.Model.XmlProjectModel3D;
using XmlProject = RailConfiguratorInterface.Model.XmlProjectModel3D.XmlProject3D;
using XmlProjectModel = RailConfiguratorInterface.Model.XmlProjectModel;
using XmlProjectModel3D = RailConfiguratorInterface.Model.XmlProjectModel3D;
using MountingRail = Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure.MountingRail;

namespace Telsarel.Interface.WMC.Eplan
{
    public class AddinLauncher : IAddin, IService
    {
        /// <summary>
        /// Both services are resolved once, when the instance is constructed, so they must already
        /// be registered with ServiceProvider by then.
        /// </summary>
        private readonly INotifier _notifier = ServiceProvider.GetService<INotifier>();
        private readonly IConfigManager _config = ServiceProvider.GetService<IConfigManager>();
        /// <summary>
        /// Cache of every 2D function in the project. RunImportTerminals3DFromFile fills it before
        /// the rail loop so AddAccessories can find a function by name without querying the project
        /// for each item. It is cleared in that method's finally block, so it only holds data
        /// during a 3D import.
        /// </summary>
        private readonly List<Function> _functions2D = new List<Function>();
        /// <summary>
        /// Target project of the current import. It is assigned by ImportTerminalsFromFile or
        /// ImportTerminalsFromFileForTest, and the Run methods use it without checking it.
        /// </summary>
        private Project _project;
        /// <summary>
        /// Error count for the 2D import. It is reset at the start of RunImportTerminalsFromFile,
        /// incremented only when a terminal or strip cannot be created, and returned at the end.
        /// </summary>
        private int _errorCounter;
        /// <summary>
        /// Position of the current XML terminal within its strip. It is incremented once per outer
        /// terminal before that terminal is processed and reset to 0 after each strip, so the third
        /// terminal of a strip gets 3. The distributed terminals of that terminal are written with
        /// the same value.
        /// </summary>
        private int _devicePositionIndex;

        public void InitServices()
        {
        }

        public bool Import()
        {
            // Registers this instance with ServiceInitializer before the file dialog opens and
            // before Startup.Import runs.
            ServiceInitializer.AddEplanAddin(this);
            var file = GetImportFile();
            // A cancelled dialog yields null, and a path that no longer exists is treated the same
            // way: nothing is imported and the result is false.
            if (string.IsNullOrWhiteSpace(file) || !File.Exists(file))
            {
                return false;
            }
            Startup.Import(file);
            return true;
        }

        private string GetImportFile()
        {
            // Single-file open dialog through EPLAN's decision mechanism, starting in the project
            // data folder from the local configuration.
            var context = new FileSelectDecisionContext()
            {
                Title = Translations.DialogTitle_selectProjectDataFile,
                OpenFileFlag = true,
                CustomDefaultPath = _config.LocalConfig.ProjectDataPath,
                AllowMultiSelect = false,
                DefaultExtension = "txt"
            };
            context.AddFilter("(*.xml)", "*.xml");
            context.AddFilter("All files (*.*)", "*.*");
            var decider = new Decider();
            // Cancel returns null, which Import treats as "no file chosen".
            if (decider.Decide(context) == EnumDecisionReturn.EnumDecisionReturn_Cancel)
            {
                return null;
            }

            // FirstOrDefault yields null when the dialog returned no file.
            return context.GetFiles().FirstOrDefault();
        }

        public bool Export(ExportMode exportMode, IExportModel exportModel)
        {
            Startup.Export(exportMode, exportModel);
            return true;
        }

        public bool Settings(ISettingsModel settingsModel)
        {
            Startup.Settings(settingsModel);
            return true;
        }

        public string GetEplanUserGuiLanguage()
        {
            // The Settings object is disposed as soon as the string value at index 0 of the GUI
            // language setting has been read.
            using (var settings = new Settings())
            {
                return settings.GetStringSetting("USER.SYSTEM.GUI.LANGUAGE", 0);
            }
        }

        /// <summary>
        /// Test entry point. It takes its project from a path instead of the current selection,
        /// then dispatches on the concrete model type, checking the 2D model first. Any other model
        /// type imports nothing and returns 0. GetProject returns null for an empty path, so the
        /// Run methods would then work without a project.
        /// </summary>
        public int ImportTerminalsFromFileForTest(IBaseXmlProject xmlProject, string pathToProject, bool gui = true)
        {
            _project = GetProject(pathToProject);

            if (xmlProject is XmlProjectModel.XmlProject)
            {
                return RunImportTerminalsFromFile(xmlProject as XmlProjectModel.XmlProject, gui);
            }
            else if(xmlProject is XmlProjectModel3D.XmlProject3D)
            {
                return RunImportTerminals3DFromFile(xmlProject as XmlProjectModel3D.XmlProject3D, gui);
            }
            else 
                return 0;
        }


        /// <summary>
        /// Interactive entry point. It imports into the project currently selected in EPLAN and
        /// dispatches on the model type the same way as the test entry point.
        /// </summary>
        public int ImportTerminalsFromFile(IBaseXmlProject xmlProject, bool gui = true)
        {
            _project = P8Utils.GetSelectedProject();
            if (xmlProject is XmlProjectModel.XmlProject)
            {
                return RunImportTerminalsFromFile(xmlProject as XmlProjectModel.XmlProject, gui);
            }
            else if(xmlProject is XmlProjectModel3D.XmlProject3D)
            {
                return RunImportTerminals3DFromFile(xmlProject as XmlProjectModel3D.XmlProject3D, gui);
            }
            else 
                return 0;
        }

        /// <summary>
        /// 3D import. The project is analysed first. Then each XML rail is resolved by object id,
        /// and each item on it is moved and rotated to match the XML, or created when no placement
        /// with that id exists. Accessories are synced for each handled item. Every missing rail,
        /// failed creation or failed part-database entry adds one error to the returned count.
        /// </summary>
        public int RunImportTerminals3DFromFile(XmlProject xmlProject, bool gui = true)
        {
            _notifier.LogInfo(Translations.Import3D_start);
            var errors = 0;
            Progress progress = null;
            try
            {
                // The three using blocks are disposed in reverse order when the block ends, so
                // ProjectReader3D.Instance is released first, then the undo step is closed and the
                // lock is released.
                using (new LockingStep())
                using (var undoStep = new UndoManager().CreateUndoStep())
                using (ProjectReader3D.Instance)
                {
                    // Locks every project object up front so the placements and functions changed
                    // below can be edited.
                    _project.LockAllObjects();

                    // Reads the location hierarchies the project scheme offers and then adjusts
                    // them from the XML. The resulting ExportInfo decides how names of newly
                    // created components are built.
                    var availableHierarchies = LocationHelper.GetAvailableDeviceHierarchiesFromScheme(_project);
                    LocationHelper.UpdateExportInfoBasedXml(xmlProject, availableHierarchies);

                    ConnectionSettings.Init(_project);
                    // AnalyzeProjectCabinets must run before GetAllExistingRails, which reads the
                    // cabinets and rails collected by this analysis.
                    ProjectReader3D.Instance.AnalyzeProjectCabinets(_project);
                    var rails = GetAllExistingRails();
                    _functions2D.AddRange(new DMObjectsFinder(_project).GetFunctions(null));

                    undoStep.SetUndoDescription(Translations.Import_undoDescription);
                    // Each rail gets an equal share of 100 progress units; for example, 4 rails
                    // give 25 units each.
                    double progressStep = 100 / (double)xmlProject.Rails3D.Count;
                    progress = SetUpProgress();
                    foreach (var xmlRail3D in xmlProject.Rails3D)
                    {
                        // Device elements moved on this rail, kept without duplicate
                        // IdentyfyingName values, so that each device is refreshed once after the
                        // rail's items are handled.
                        List<DeviceElement> touchedDevice = new List<DeviceElement>();
                        progress.BeginPart(progressStep, string.Format(Translations.ProgressImport3D_ImportingRail, xmlRail3D.name));
                        // Rails are matched only by object id. An id missing from the project logs
                        // the rail name and counts one error, and that rail's items are skipped.
                        if (rails.ContainsKey(xmlRail3D.objectId))
                        {
                            var rail = rails[xmlRail3D.objectId];
                            // Snapshot of every placement on the rail with its X position relative
                            // to the rail, taken before any item moves. Offsets are compared
                            // against these values.
                            var railModel = BuildModelForRail(rail);
                            foreach (var xmlItem in xmlRail3D.Items)
                            {
                                // The first placement with the item's object id. Null means the
                                // item is not on the rail yet and goes to the creation branch.
                                var analyzedPlacement3D = railModel.Find(p => p.ObjectId.Equals(xmlItem.objectId));
                                if (analyzedPlacement3D != null)
                                {
                                    // Accessory placements are left untouched here. Their data is
                                    // handled through the main item's article references.
                                    if (!analyzedPlacement3D.IsAccessories)
                                    {
                                        // Moves are made only when the difference is over 0.05.
                                        // With an XML offset of 120.00, a current position of
                                        // 119.97 stays put, while 120.10 moves the placement by
                                        // +0.13 along X.
                                        if (Math.Abs(xmlItem.offsetX - analyzedPlacement3D.Position) > 0.05)
                                        {
                                            analyzedPlacement3D.Placement3D.MoveRelative(xmlItem.offsetX - analyzedPlacement3D.Position, 0, 0);
                                            if(!touchedDevice.Any(d => d.IdentyfyingName.Equals(analyzedPlacement3D.DeviceElement.IdentyfyingName)))
                                            {
                                                touchedDevice.Add(analyzedPlacement3D.DeviceElement);
                                            }
                                        }

                                        // Rotation state is judged against the rail's absolute
                                        // transformation. When it differs from the XML flag, the
                                        // placement is turned by π through RotateAt about its own
                                        // center with the center's Y coordinate set to 0.
                                        if (xmlItem.isRotated != Helper3D.IsRotated(analyzedPlacement3D.Placement3D, rail.InternalElement<Placement3D>().AbsoluteTransformation))
                                        {
                                            var center = analyzedPlacement3D.Placement3D.GetCenter(true);
                                            center.Y = 0;
                                            analyzedPlacement3D.Placement3D.RotateAt(0, 0, Math.PI, center);
                                        }

                                        //accessories
                                        AddAccessories(xmlItem.Parts, analyzedPlacement3D.Placement3D);
                                    }
                                }
                                else if(xmlItem.Parts.Any())
                                {
                                    // The first listed part is the main part, and its article
                                    // number decides which component is created.
                                    var mainPart = xmlItem.Parts[0];
                                    var article_no = mainPart.article_no;
                                    // A part already in the parts database is placed directly.
                                    // Otherwise it is added to the database first.
                                    if(MdbHelper.GetInstance.CheckIPartExistInMdbDatabase(article_no))
                                    {
                                        var placement = CreateAndPlaceComponent(article_no, rail, xmlItem, availableHierarchies);
                                        if (placement != null)
                                        {
                                            AddAccessories(xmlItem.Parts, placement);
                                        }
                                        else
                                        {
                                            errors++;
                                        }
                                    }
                                    else
                                    {
                                        // New database parts get their dimensions from the XML
                                        // bounding box. A failure to set them counts one error,
                                        // but placement is still attempted.
                                        var newPart = MdbHelper.GetInstance.AddPartToMdb(article_no);
                                        if (newPart != null)
                                        {
                                            _notifier.LogInfo(string.Format(Translations.Import3D_addParttoDb, article_no));
                                            if (!SetSizeForMdPart(mainPart, newPart))
                                            {
                                                errors++;
                                            }
                                            var placement = CreateAndPlaceComponent(article_no, rail, xmlItem, availableHierarchies);
                                            if(placement != null)
                                            {
                                                AddAccessories(xmlItem.Parts, placement);
                                            }
                                            else
                                            {
                                                errors++;
                                            }
                                        }
                                        else
                                        {
                                            // If the part cannot be added to the database, the
                                            // item is skipped and counted as one error.
                                            _notifier.LogError(string.Format(Translations.Import3D_addParttoDb, article_no));
                                            errors++;
                                        }
                                    }
                                }
                            }

                            // The refresh runs once per rail, after all of its items, and covers
                            // only the devices that were moved.
                            rail.RefreshChildrenProperties(touchedDevice);
                        }
                        else
                        {
                            _notifier.LogError(string.Format(Translations.Import3D_missing_rail, xmlRail3D.name));
                            errors++;
                        }

                        progress.EndPart();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the whole import: the remaining rails are skipped and the
                // exception counts as one error. A dialog is shown only in GUI mode.
                _notifier.LogError(ex.Message);
                errors++;

                string message = string.Format(Translations.ErrorDuringExport_ErrorMessage, ex.Message);
                if (gui)
                {
                    GenerateMessage(message, MessageLevel.Error);
                }
            }
            finally
            {
                // Cleanup runs even after a failure. progress is still null if the exception came
                // before SetUpProgress.
                _functions2D.Clear();
                MdbHelper.DeInit();
                progress?.Dispose();
            }
            return errors;
        }

        /// <summary>
        /// The bounding strings are split on '/' and read as components 0, 1 and 2, which give
        /// width, height and depth as absolute differences. For example, max "100/50/30" and min
        /// "0/10/0" give width 100, height 40 and depth 30. Any exception while splitting, indexing
        /// or converting is logged and returns false.
        /// </summary>
        private bool SetSizeForMdPart(XmlBasePart3DModel mainPart, MDPart mdPart)
        {
            try
            {
                var max = mainPart.boundingMax.Split('/');
                var min = mainPart.boundingMin.Split('/');
                var height = Math.Abs(max[1].StringToDouble() - min[1].StringToDouble());
                var width = Math.Abs(max[0].StringToDouble() - min[0].StringToDouble());
                var depth = Math.Abs(max[2].StringToDouble() - min[2].StringToDouble());
                mdPart.Properties.ARTICLE_HEIGHT = height;
                mdPart.Properties.ARTICLE_WIDTH = width;
                mdPart.Properties.ARTICLE_DEPTH = depth;
            }
            catch(Exception ex)
            {
                _notifier.LogError($"{Translations.Import3D_setSize}{Environment.NewLine}{ex.Message}");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates the component with macro variant 0 and snaps it onto the rail at the XML offset.
        /// Its rotation is then aligned with the XML flag using the same half-turn rule as for
        /// existing placements. A name is set only when the placement is a Function3D. It returns
        /// null when creation failed, and callers count that as an error.
        /// </summary>
        private Placement3D CreateAndPlaceComponent(string partNr, MountingRail mountingRail, XmlItem3D xmlItem, ExportInfo exportInfo)
        {
            var newPlacement3D = CreatePlacement(partNr, 0);
            if(newPlacement3D != null)
            {
                _notifier.LogInfo(string.Format(Translations.Import3D_newcomponent, partNr));
                PlaceNewComponentOnRail(newPlacement3D, mountingRail, xmlItem.offsetX);
                
                if (xmlItem.isRotated != Helper3D.IsRotated(newPlacement3D, mountingRail.InternalElement<Placement3D>().AbsoluteTransformation))
                {
                    var center = newPlacement3D.GetCenter(true);
                    center.Y = 0;
                    newPlacement3D.RotateAt(0, 0, Math.PI, center);
                }

                var placement3D = newPlacement3D as Function3D;
                if (placement3D != null)
                {
                    SetComponent3DName(placement3D, exportInfo, xmlItem);
                }
            }
            return newPlacement3D;
        }

        /// <summary>
        /// Syncs accessory article references from the XML parts onto the 2D function that has the
        /// same name as the placement. The placement must be a Function3D. The function is looked
        /// up in the cache first and then in a fresh project query, which covers components created
        /// during this import that are not in the cache. Nothing happens if no function matches.
        /// </summary>
        private void AddAccessories(List<XmlBasePart3DModel> parts, Placement3D placement3D)
        {
            var function3D = (Function3D)placement3D;
            var function = _functions2D.Find(f => f.Name.Equals(function3D.Name))
                           ?? new DMObjectsFinder(_project).GetFunctions(null).FirstOrDefault(f => f.Name.Equals(function3D.Name));
            if (function != null)
            {
                try
                {
                    // Parts are handled in position order, and position 1 is skipped because it is
                    // the main part that the component was created from.
                    foreach (var part in parts.OrderBy(p => p.position))
                    {
                        if (part.position.Equals(1))
                        {
                            continue;
                        }

                        // The first article reference is excluded from matching. So an accessory
                        // with the same part number as the main part gets its own reference
                        // instead of changing the main part's quantity.
                        var newReference = function.ArticleReferences.ToList().Skip(1).ToList().Find(a => a.PartNr.Equals(part.article_no));
                        if (newReference != null)
                        {
                            // An existing reference is stored again only when its quantity differs
                            // from the XML quantity.
                            if (newReference.Count != part.quantity)
                            {
                                newReference.Count = part.quantity;
                                newReference.StoreToObject();
                            }
                        }
                        else
                        {
                            var mainArticle = function.AddArticleReference(part.article_no);
                            mainArticle.Count = part.quantity;
                            mainArticle.StoreToObject();
                        }
                    }
                }
                catch(Exception ex)
                {
                    // An exception stops the remaining parts, but references already stored stay
                    // in place. The failure is only logged and is not counted by the caller.
                    _notifier.LogError(ex.Message);
                }
            }
        }

        /// <summary>
        /// When location naming is active, prefix and value are appended for each active level in a
        /// fixed order: functional assignment, higher-level function, installation site, mounting
        /// location, user-defined structure, device tag. Then ":" and the item name follow if the
        /// name is not empty. With "=" and "+" active, values "A1" and "S2" and name "K1", the
        /// result is "=A1+S2:K1". Otherwise the bare item name is used. It is written to both
        /// VisibleName and Name.
        /// </summary>
        private static void SetComponent3DName(Function3D function3D, ExportInfo exportInfo, XmlItem3D xmlItem3D)
        {
            string name;
            if (exportInfo.IsLocationActive())
            {
                var stringBuilder = new StringBuilder();

                if (exportInfo.FunctionalAssigment.IsActive)
                {
                    stringBuilder
                        .Append(exportInfo.FunctionalAssigment.Prefix)
                        .Append(xmlItem3D.IEC81346_function_assignment);
                }

                if (exportInfo.HigherLevelFunction.IsActive)
                {
                    stringBuilder
                        .Append(exportInfo.HigherLevelFunction.Prefix)
                        .Append(xmlItem3D.IEC81346_higher_level_assignment);
                }

                if (exportInfo.InstalationSite.IsActive)
                {
                    stringBuilder
                        .Append(exportInfo.InstalationSite.Prefix)
                        .Append(xmlItem3D.IEC81346_installation_site);
                }

                if (exportInfo.MountingLocation.IsActive)
                {
                    stringBuilder
                        .Append(exportInfo.MountingLocation.Prefix)
                        .Append(xmlItem3D.IEC81346_location_name);
                }

                if (exportInfo.UserDefinedStructure.IsActive)
                {
                    stringBuilder
                        .Append(exportInfo.UserDefinedStructure.Prefix)
                        .Append(xmlItem3D.IEC81346_user_defined_structure);
                }

                if (exportInfo.DeviceTag.IsActive)
                {
                    stringBuilder
                        .Append(exportInfo.DeviceTag.Prefix)
                        .Append(xmlItem3D.IEC81346_device_designation);
                }
                if (!string.IsNullOrEmpty(xmlItem3D.name))
                {
                    stringBuilder.Append(":");
                    stringBuilder.Append(xmlItem3D.name);
                }

                name = stringBuilder.ToString();
            }
            else
            {
                name = xmlItem3D.name;
            }
            function3D.VisibleName = name;
            function3D.Name = name;
        }

        private static void PlaceNewComponentOnRail(Placement3D newPlacement3D, MountingRail mountingRail, double offsetX)
        {
            // Prefers the placement's user handle. Only when there is none does it fall back to
            // the source mate named "M4".
            var userHandle = Helper3D.GetUserHandle(newPlacement3D);
            if (userHandle is null)
            {
                userHandle = newPlacement3D.FindSourceMate("M4", true);
            }

            var eplanMountingRail = mountingRail.InternalElement<global::Eplan.EplApi.DataModel.E3D.MountingRail>();
            // Snaps the handle to the rail's base mate, passing offsetX as the first offset
            // argument.
            userHandle.SnapTo(eplanMountingRail.BaseMate, null, offsetX, 0, 0);
        }

        /// <summary>
        /// Returns the target mate named customMate if a source mate with that name exists,
        /// otherwise the target mate named defaultMate.
        /// </summary>
        private static Mate GetSuitableRightMate(Placement3D oPlacement, string defaultMate, string customMate)
        {
            if (oPlacement.GetSourceMates(true).Any(q => q.Name.Equals(customMate)))
            {
                return oPlacement.FindTargetMate(customMate, true);
            }
            else
            {
                return oPlacement.FindTargetMate(defaultMate, true);
            }
        }

        private Placement3D CreatePlacement(string partNr, int macroVariant)
        {
            Component component = null;
            try
            {
                // The component is created with "1" as the count argument, the given macro variant
                // and an empty placement list.
                component = Component.Create(_project, partNr, "1", macroVariant, new List<Placement3D>());
            }
            catch (Exception ex)
            {
                // A creation failure is logged with the part number and leaves the result null.
                _notifier.LogError($"{string.Format(Translations.Import3D_newcomponent_error, partNr)}{Environment.NewLine}{ex.Message}");
            }
            return component;
        }

        /// <summary>
        /// The rail's reference frame is its user handle's transformation when a handle exists,
        /// else the rail's absolute transformation. Every placement of every device element on the
        /// rail is recorded, accessories included and flagged, with its X coordinate in that frame
        /// rounded to 2 decimals.
        /// </summary>
        private static List<Placement3DInfo> BuildModelForRail(MountingRail rail)
        {
            var positionModel = new List<Placement3DInfo>();
            var railPlacement = rail.InternalElement<Placement3D>();
            var userHandle = Helper3D.GetUserHandle(railPlacement);
            var railTransformation = userHandle != null ? userHandle.Transformation : railPlacement.AbsoluteTransformation;
            foreach (var deviceElement in rail.Children.OfType<DeviceElement>())
            {
                foreach (var placementInfo in deviceElement.GetAllPlacements3DWithAccessories<Placement3D>())
                {
                    var point = Helper3D.GetLocation(placementInfo.Placement, railTransformation);
                    positionModel.Add(new Placement3DInfo(deviceElement, placementInfo.Placement, Math.Round(point.X, 2), placementInfo.IsAccessories));                    
                }
            }
            return positionModel;
        }

        private static Progress SetUpProgress()
        {
            // A non-cancellable progress dialog that is shown at once. The caller must dispose it.
            var progress = new Progress("SimpleProgress");
            progress.SetTitle(Translations.ProgressImport_ImportProject);
            progress.SetAllowCancel(false);
            progress.ShowImmediately();
            return progress;
        }

        /// <summary>
        /// Maps the object id of each rail in every analysed cabinet to its rail. Dictionary.Add
        /// throws on a repeated id, and the cabinets must already have been analysed by
        /// ProjectReader3D.
        /// </summary>
        public static Dictionary<string, MountingRail> GetAllExistingRails()
        {
            var rails = new Dictionary<string, MountingRail>();
            var cabinets = ProjectReader3D.Instance.GetAllCabinetsAndRails();
            foreach (var cabinet in cabinets)
            {
                foreach (var rail in cabinet.Value)
                {
                    rails.Add(rail.InternalElement<StorableObject>().GetObjectId(), rail);
                }
            }
            return rails;
        }

        #region -- Import 2D

        /// <summary>
        /// 2D import. Each XML terminal strip is matched by object id and either renamed or
        /// created: from its first part when the part yields a strip, otherwise deferred. Then its
        /// terminals are processed. Deferred strips are created from a symbol at the end, and
        /// existing strips receive their part numbers last. The return value counts only creation
        /// failures; part-number mismatches are reported but not counted.
        /// </summary>
        public int RunImportTerminalsFromFile(XmlProjectModel.XmlProject xmlProject, bool gui = true)
        {
            // Number of error-level EPLAN system messages before the import. The finally block
            // compares it with the count afterwards to decide whether to show a summary dialog.
            var initialErrorCount = new SysMessagesCollection(0, MessageLevel.Error).Count;
            _errorCounter = 0;
            var xmlRails = xmlProject.TerminalStrips.GetElements();
            // All terminals of all strips, used only to size each progress step: 10 terminals give
            // 10 units each. Distributed terminals are not counted separately.
            var terminals = xmlRails.SelectMany(railXml => railXml.Terminals.GetElements()).ToList();
            var unplacedTerminalStrips = new List<KeyValuePair<string, List<PartInfo>>>();
            var placedTerminalStrips = new List<KeyValuePair<TerminalStrip, List<PartInfo>>>();
            var exportInfo = LocationHelper.GetAvailableDeviceHierarchiesFromScheme(_project);
            LocationHelper.UpdateExportInfoBasedXml(xmlProject, exportInfo);

            Progress progress = null;
            _notifier.LogInfo(Translations.Import_start);
            try
            {
                using (new LockingStep())
                {
                    using (var undoStep = new UndoManager().CreateUndoStep())
                    {
                        undoStep.SetUndoDescription(Translations.Import_undoDescription);
                        var progressStep = 100 / (double)terminals.Count;
                        _project.LockAllObjects();
                        // Loads the current terminals and strips into the helper's lookup before
                        // matching by object id.
                        TerminalHelper.GetInstance.ReadTerminalsAndStrips();

                        progress = new Progress("SimpleProgress");
                        progress.SetTitle(Translations.ProgressImport_ImportProject);
                        progress.SetAllowCancel(false);
                        progress.ShowImmediately();

                        // loop through all existing TerminalStrips in the xml data
                        foreach (var xmlRail in xmlRails)
                        {
                            var parts = xmlRail.Parts.GetElements();
                            // Strip lookup uses the object id attribute, or an empty string when
                            // the strip has none.
                            var terminalStripId = GetTerminalStripId(xmlRail);
                            var terminalStrip = TerminalHelper.GetInstance.GetTerminalStripById(terminalStripId);
                            var stripName = GetTerminalStripName(xmlRail, exportInfo);

                            if (parts.Count > 0)
                            {
                                // The first part in Position order supplies the article number for
                                // a new strip.
                                var orderdParts = parts.OrderBy((p) => p.Position);
                                var newPartNumbers = GetNewPartNumbersToPositions(xmlRail.Parts);

                                // For a missing strip, a device is created from the article. If no
                                // TerminalStrip is among the created functions, they are removed
                                // again and the strip is queued for creation from a symbol after
                                // all strips are handled.
                                if (terminalStrip == null)
                                {
                                    var articleNr = orderdParts.First().PartNumber;
                                    var functions = CreateTerminalStrip(xmlRail, articleNr, _project, exportInfo);
                                    var eTerminalStrip = functions.Find(f => f is TerminalStrip) as TerminalStrip;
                                    if (eTerminalStrip != null)
                                    {
                                        _notifier.LogInfo(string.Format(Translations.Import_creatingUnplacedDevice, stripName));

                                        eTerminalStrip.Name = stripName;
                                        eTerminalStrip.SetNewPartNumbers(newPartNumbers);
                                    }
                                    else
                                    {
                                        // Will be created later
                                        foreach (var f in functions)
                                        {
                                            f.Remove();
                                        }

                                        unplacedTerminalStrips.Add(new KeyValuePair<string, List<PartInfo>>(stripName, newPartNumbers));
                                    }
                                }
                                else
                                {
                                    // An existing strip is renamed now. Its part numbers are
                                    // applied only after all terminals have been processed.
                                    terminalStrip.Name = stripName;
                                    placedTerminalStrips.Add(new KeyValuePair<TerminalStrip, List<PartInfo>>(terminalStrip, newPartNumbers));
                                }
                            }
                            else
                            {
                                // if we have no parts
                                // then we can't create a terminal strip
                                if (terminalStrip == null)
                                {
                                    // Without parts there is no article to create from, so the
                                    // strip is queued with an empty part list.
                                    unplacedTerminalStrips.Add(new KeyValuePair<string, List<PartInfo>>(stripName, new List<PartInfo>()));
                                }
                                else
                                {
                                    terminalStrip.Name = stripName;
                                }
                            }

                            // Reads terminals and strips again so the strip renamed or created
                            // above is visible to the terminal lookups below.
                            TerminalHelper.GetInstance.ReadTerminalsAndStrips();

                            foreach (var xmlTerminal in xmlRail.Terminals.GetElements())
                            {
                                _devicePositionIndex++;
                                var terminalName = GetTerminalName(xmlTerminal, xmlRail, exportInfo);
                                progress.BeginPart(progressStep, string.Format(Translations.ProgressImport_ImportingTerminal, terminalName));

                                // Distributed terminals are processed before their main terminal,
                                // and all of them use the same device position index.
                                foreach (var distributedTerminal in xmlTerminal.DistributedTerminals.GetElements())
                                {
                                    ProcessTerminal(distributedTerminal, xmlRail, exportInfo);
                                }

                                ProcessTerminal(xmlTerminal, xmlRail, exportInfo);

                                progress.EndPart();
                            }

                            // Resets the position so numbering starts at 1 again for the next
                            // strip.
                            _devicePositionIndex = 0;
                        }

                        foreach (var unplacedTerminalStrip in unplacedTerminalStrips)
                        {
                            // Queued strips are created from the configured symbol. Each failure
                            // counts one error.
                            var terminalStrip = CreateTerminalStripFromSymbol(_project, unplacedTerminalStrip.Key, unplacedTerminalStrip.Value);
                            if (terminalStrip == null)
                            {
                                _errorCounter++;
                            }
                        }

                        foreach (var placedTerminalStrip in placedTerminalStrips)
                        {
                            // Part numbers for existing strips are written only after their
                            // terminals have been updated.
                            placedTerminalStrip.Key.SetNewPartNumbers(placedTerminalStrip.Value);
                        }
                    }
                }

                // The finish message is logged only when no exception occurred.
                _notifier.LogInfo(Translations.Import_finish);
            }
            catch (Exception e)
            {
                // An exception aborts the remaining strips. It is logged and, in GUI mode, shown,
                // but it is not added to _errorCounter.
                var message = string.Format(Translations.ErrorDuringExport_ErrorMessage, e.Message);
                if (gui)
                {
                    GenerateMessage(message, MessageLevel.Error);
                }

                _notifier.LogError(message);
            }
            finally
            {
                // The summary dialog appears only in GUI mode and only when the number of
                // error-level system messages grew during the import.
                var endErrorCount = new SysMessagesCollection(0, MessageLevel.Error).Count;
                if (endErrorCount > initialErrorCount && gui)
                {
                    _notifier.ShowError(Translations.Import_thereWereSomeErrors, "RailConfiguratorInterface");
                }

                progress?.Dispose();
            }

            return _errorCounter;
        }

        /// <summary>
        /// An existing terminal is updated. For a main terminal that already has an article, the
        /// XML part at position "1" must match it, and its sublevel and distributed terminals are
        /// renamed. A missing terminal is created from its lowest-position part when that part is
        /// in the parts database, or otherwise from a symbol. Both created kinds are flagged as
        /// main terminals before their properties are set.
        /// </summary>
        private void ProcessTerminal(XmlProjectModel.XmlTerminal xmlTerminal, XmlProjectModel.XmlRail strip, ExportInfo exportInfo)
        {
            var terminalId = GetTerminalId(xmlTerminal);
            var eplanTerminal = TerminalHelper.GetInstance.GetTerminalById(terminalId);

            if (eplanTerminal != null)
            {
                // The XML part must have Position exactly "1". If there is none, its part number
                // is null, which never equals an existing PartNr, so the terminal is reported as a
                // mismatch.
                var xmlTerminalFirstPart = xmlTerminal.Parts.GetElements().FirstOrDefault(p => p.Position == "1");
                var terminalExistingFirstPart = eplanTerminal.ArticleReferences.FirstOrDefault();

                if (eplanTerminal.IsMainTerminal)
                {
                    if (terminalExistingFirstPart != null)
                    {
                        if (xmlTerminalFirstPart?.PartNumber != terminalExistingFirstPart?.PartNr)
                        {
                            var message = string.Format(Translations.Import_importaccessory_partnomismatch,
                                xmlTerminal.Attributes.FirstOrDefault((a) => a.Name == AttributiBaseXml.Attribiutes.NameAttribiute)?.Value);
                            _notifier.LogError(message);
                            GenerateMessage(message, MessageLevel.Error);
                            // On a mismatch the terminal is left unchanged: no renaming and no
                            // properties are written, and no error is counted.
                            return;
                        }
                    }

                    foreach (var terminal in TerminalHelper.GetInstance.GetTerminalSublevels(eplanTerminal))
                    {
                        // Only the portion returned by GetDtWithDesignationFromFullDt is compared.
                        // When it differs, string.Replace swaps that portion everywhere it occurs
                        // in the full existing name.
                        string fullNewTerminalName = P8Utils.GetDtWithDesignationFromFullDt(GetTerminalName(xmlTerminal, strip, exportInfo));
                        string fullExistingTerminalName = P8Utils.GetDtWithDesignationFromFullDt(terminal.Name);
                        if (!fullExistingTerminalName.Equals(fullNewTerminalName))
                        {
                            terminal.Name = terminal.Name.Replace(fullExistingTerminalName, fullNewTerminalName);
                        }
                    }

                    foreach (var terminal in TerminalHelper.GetInstance.GetTerminalDistributeds(eplanTerminal))
                    {
                        string fullNewTerminalName = P8Utils.GetDtWithDesignationFromFullDt(GetTerminalName(xmlTerminal, strip, exportInfo));
                        string fullExistingTerminalName = P8Utils.GetDtWithDesignationFromFullDt(terminal.Name);
                        if (!fullExistingTerminalName.Equals(fullNewTerminalName))
                        {
                            terminal.Name = terminal.Name.Replace(fullExistingTerminalName, fullNewTerminalName);
                        }
                    }
                }

                SetTerminalProperties(xmlTerminal, eplanTerminal, strip, exportInfo);
            }
            else
            {
                // Leading and trailing '+' and '-' characters are removed. For example, "+S1-X1:3"
                // becomes "S1-X1:3".
                var newEtname = GetTerminalName(xmlTerminal, strip, exportInfo).Trim('+', '-');
                // Parts are ordered by numeric position, and positions that do not parse sort last
                // as int.MaxValue, so "2", "1", "x" yield the part at "1". The `is var` pattern
                // always matches, so the null check is what rejects a terminal without parts.
                if (xmlTerminal.Parts.GetElements().OrderBy((p) => int.TryParse(p.Position, out var position) ? position : int.MaxValue).FirstOrDefault() is var xmlPart && xmlPart != null && MdbHelper.GetInstance.CheckIPartExistInMdbDatabase(xmlPart.PartNumber))
                {
                    var functions = CreateTerminal(xmlTerminal, newEtname, xmlPart.PartNumber, _project);
                    if (functions.Find(f => f is global::Eplan.EplApi.DataModel.EObjects.Terminal) is global::Eplan.EplApi.DataModel.EObjects.Terminal createdEplanTerminal)
                    {
                        _notifier.LogInfo(string.Format(Translations.Import_creatingUnplacedDevice, xmlPart.PartNumber));
                        // Set before SetTerminalProperties, which overrides it when the XML
                        // carries a main-terminal attribute.
                        createdEplanTerminal.IsMainTerminal = true;
                        SetTerminalProperties(xmlTerminal, createdEplanTerminal, strip, exportInfo);
                    }
                    else
                    {
                        var message = string.Format(Translations.Import_creatingUnplacedDeviceError, xmlPart.PartNumber);
                        _errorCounter++;
                        _notifier.LogError(message);
                        GenerateMessage(message, MessageLevel.Error);
                    }
                }
                else
                {
                    // Used when the terminal has no part or its first part is not in the parts
                    // database. A null result counts one error and skips the property step.
                    var terminal = CreateTerminalFromSymbol(_project, newEtname, GetNewPartNumbersToPositions(xmlTerminal.Parts));
                    if (terminal == null)
                    {
                        _errorCounter++;
                        return;
                    }
                    terminal.IsMainTerminal = true;
                    SetTerminalProperties(xmlTerminal, terminal, strip, exportInfo);
                }
            }
        }

        /// <summary>
        /// Properties are written in this order: part numbers, name (only when changed),
        /// main-terminal flag and distributed flag (each only when its XML attribute is present),
        /// function definition (only when not empty), then position index, rotation, level and part
        /// sorting.
        /// </summary>
        private void SetTerminalProperties(XmlProjectModel.XmlTerminal xmlTerminal, global::Eplan.EplApi.DataModel.EObjects.Terminal eplanTerminal, XmlProjectModel.XmlRail strip, ExportInfo exportInfo)
        {
            var newPartNumbers = GetNewPartNumbersToPositions(xmlTerminal.Parts);
            eplanTerminal.SetNewPartNumbers(newPartNumbers);

            var eTName = GetTerminalName(xmlTerminal, strip, exportInfo);
            if (!eplanTerminal.Name.Equals(eTName))
            {
                eplanTerminal.Name = eTName;
            }

            if (xmlTerminal.Attributes.Any(a => a.Name == AttributiBaseXml.Attribiutes.MainTerminal))
            {
                eplanTerminal.IsMainTerminal = IsMainTerminal(xmlTerminal);
            }

            if (xmlTerminal.Attributes.Any(a => a.Name == AttributiBaseXml.Attribiutes.DistributedTerminal))
            {
                SetDistributedTerminal(eplanTerminal, IsDistributedTerminal(xmlTerminal));
            }

            if (!string.IsNullOrEmpty(GetFunctionDefinition(xmlTerminal)))
            {
                eplanTerminal.Properties.FUNC_CATEGORY_GROUP_ID = GetFunctionDefinition(xmlTerminal);
            }
            // Writes the strip-relative index reached for the current XML terminal.
            eplanTerminal.Properties.FUNC_TERMINALDEVICEPOSITION = _devicePositionIndex;
            SetRotatedTerminal(_project, eplanTerminal, IsRotatedTerminal(xmlTerminal));
            SetTerminalLevel(eplanTerminal, GetTerminalLevel(xmlTerminal));
            SetSortingOfPartsOnTerminalStrip(eplanTerminal, xmlTerminal);
        }

        /// <summary>
        /// The XML parts are sorted numerically, with unparseable positions last, and the i-th part
        /// is paired with the i-th article reference up to the shorter count. The sorting value is
        /// written at property index i+1 only where the part numbers match. For references [A, B]
        /// and parts [A, C], only index 1 is written.
        /// </summary>
        private void SetSortingOfPartsOnTerminalStrip(global::Eplan.EplApi.DataModel.EObjects.Terminal eplanTerminal, XmlProjectModel.XmlTerminal xmlTerminal)
        {
            var parts = xmlTerminal.Parts.GetElements().OrderBy(x => int.TryParse(x.Position, out var position) ? position : int.MaxValue).ToArray();
            if(parts.Length == 0)
            {
                return;
            }
            var id = new AnyPropertyId()
            {
                AsInt = 20104
            };
            for (int i = 0; i < eplanTerminal.ArticleReferences.Length && i < parts.Length; i++)
            {
                id.Index = (short)(i + 1);
                var articleReference = eplanTerminal.ArticleReferences[i];
                var part = parts[i];
                if (articleReference == null || part == null || articleReference.PartNr != part.PartNumber)
                {
                    continue;
                }
                P8Utils.SetProperty(eplanTerminal, id, part.SortingOnTerminalStrip);
            }
        }

        private int GetTerminalLevel(XmlProjectModel.XmlTerminal xmlTerminal)
        {
            // Returns the first Level attribute that parses as an integer, or 0 when none does.
            foreach (var level in xmlTerminal.Attributes.Where((attribute) => attribute.Name == AttributiBaseXml.Attribiutes.Level))
            {
                if (int.TryParse(level.Value, out var result))
                {
                    return result;
                }
            }

            return 0;
        }

        private static string GetFunctionDefinition(XmlProjectModel.XmlTerminal terminal)
        {
            // Returns the value of the first FunctionDefinition attribute, or an empty string when
            // there is none.
            foreach (var attribute in terminal.Attributes.Where((attribute) => attribute.Name == AttributiBaseXml.Attribiutes.FunctionDefinition))
            {
                return attribute.Value;
            }

            return string.Empty;
        }

        private void SetTerminalLevel(global::Eplan.EplApi.DataModel.EObjects.Terminal eplanTerminal, int level)
        {
            // The level is stored as its decimal string.
            P8Utils.SetProperty(eplanTerminal, 20034, level.ToString());
        }

        private global::Eplan.EplApi.DataModel.EObjects.Terminal CreateTerminalFromSymbol(Project project, string name, List<PartInfo> parts)
        {
            // Built-in symbol and library names are used unless the global configuration supplies
            // both a library name and a symbol name.
            var strSymbollName = "X2";
            var strSymbollibName = "IEC_symbol";
            var terminalLibrary = _config.GlobalConfig.TerminalLibrary;
            if (terminalLibrary != null && !string.IsNullOrEmpty(terminalLibrary.LibraryName) && !string.IsNullOrEmpty(terminalLibrary.SymbolName))
            {
                strSymbollibName = terminalLibrary.LibraryName;
                strSymbollName = terminalLibrary.SymbolName;
            }

            return CreateFromSymbol<global::Eplan.EplApi.DataModel.EObjects.Terminal>(project, name, strSymbollibName, strSymbollName, parts);
        }

        private TerminalStrip CreateTerminalStripFromSymbol(Project project, string stripName, List<PartInfo> parts)
        {
            // Built-in names are used unless the strip library configuration supplies both a
            // library name and a symbol name. The part numbers are applied after creation.
            var strSymbollName = "TDEF";
            var strSymbollibName = "SPECIAL";
            var terminalLibrary = _config.GlobalConfig.TerminalStripLibrary;
            if (terminalLibrary != null && !string.IsNullOrEmpty(terminalLibrary.LibraryName) && !string.IsNullOrEmpty(terminalLibrary.SymbolName))
            {
                strSymbollibName = terminalLibrary.LibraryName;
                strSymbollName = terminalLibrary.SymbolName;
            }

            var terminalStrip = CreateFromSymbol<TerminalStrip>(project, stripName, strSymbollibName, strSymbollName, parts);

            if (terminalStrip != null)
            {
                terminalStrip.SetNewPartNumbers(parts);
            }

            return terminalStrip;
        }

        private T CreateFromSymbol<T>(Project project, string name, string strSymbolLibName, string strSymbolName, List<PartInfo> parts)
            where T : Function, new()
        {
            // A new function object of type T is created from variant 0 of the named symbol and
            // then named. Any failure is logged, a message is shown, and the result is null.
            var terminal = new T();
            try
            {
                var hSymbol = new Symbol(new SymbolLibrary(project, strSymbolLibName), strSymbolName);
                var symVar = new SymbolVariant();
                symVar.Initialize(hSymbol, 0);

                terminal.Create(project, symVar);
                terminal.Name = name;

                _notifier.LogInfo(string.Format(Translations.Import_creatingUnplacedDevice, name));
            }
            catch (Exception e)
            {
                _notifier.LogError(e.Message);
                _notifier.LogError(string.Format(Translations.Import_creatingUnplacedDeviceError, name));
                GenerateMessage(Translations.Import_terminalStripError, MessageLevel.Error);
                return null;
            }

            return terminal;
        }

        private static void GenerateMessage(string message, MessageLevel level)
        {
            using (var baseException = new BaseException(message, level))
            {
                baseException.FixMessage();
            }
        }

        /// <summary>
        /// Converts XML parts to PartInfo in element order. It stops at the first part whose
        /// position is not an int or whose quantity is not a uint, and returns the parts collected
        /// so far. For example, positions "1", "2", "x" give two entries. Exceptions are logged at
        /// info level and also return the partial list.
        /// </summary>
        private List<PartInfo> GetNewPartNumbersToPositions(XmlProjectModel.XmlParts xmlParts)
        {
            var newPartNumbers = new List<PartInfo>();

            try
            {
                foreach (var xmlPart in xmlParts.GetElements())
                {
                    if (!int.TryParse(xmlPart.Position, out int position) || !uint.TryParse(xmlPart.Quantity, out uint quantity))
                    {
                        return newPartNumbers;
                    }

                    var newPart = new PartInfo()
                    {
                        PartNr = xmlPart.PartNumber,
                        Position = position,
                        Quantity = quantity
                    };

                    newPartNumbers.Add(newPart);
                }
            }
            catch (Exception e)
            {
                _notifier.LogInfo(string.Format("There was an error while reading the import data: {0}", e.Message));
            }

            return newPartNumbers;
        }

        /// <summary>
        /// Creates a strip device from an article number inside a setting-properties step, named
        /// from the location structure without leading or trailing '+' or '-'. If the device
        /// service creates nothing, the symbol-based strip is added, and that may be null. The
        /// returned list can contain functions that are not strips. The caller then removes them.
        /// </summary>
        private List<Function> CreateTerminalStrip(XmlProjectModel.XmlRail xmlRail, string partNr, Project project, ExportInfo exportInfo)
        {
            var stripName = GetTerminalStripName(xmlRail, exportInfo).Trim('+', '-');
            var createdFunctions = new List<Function>();

            try
            {
                using (var step = new SettingPropertiesManager().CreateSettingPropertiesStep(true))
                {
                    var deviceService = new DeviceService();
                    var functionPropertyList = new FunctionPropertyList();
                    var createdDevice = TryToCreateFunctions(deviceService, functionPropertyList, partNr, project);
                    if (!createdDevice.Any())
                    {
                        createdFunctions.Add(CreateTerminalStripFromSymbol(project, stripName, GetNewPartNumbersToPositions(xmlRail.Parts)));
                    }

                    foreach (var eplanTerminalStrip in createdDevice)
                    {
                        eplanTerminalStrip.Name = stripName;
                    }

                    createdFunctions.AddRange(createdDevice);
                }

                return createdFunctions;
            }
            catch (Exception e)
            {
                _notifier.LogError(e.Message);
                // An exception is logged and shown, and whatever was created before it is
                // returned.
                GenerateMessage(e.Message, MessageLevel.Error);
            }

            return createdFunctions;
        }

        /// <summary>
        /// Sets the terminal designation and the pin or terminal number to the given name before
        /// creating the device, so the created terminal carries that name. If nothing is created,
        /// the symbol-based terminal is added to the list, and it may be null.
        /// </summary>
        private List<Function> CreateTerminal(XmlProjectModel.XmlTerminal xmlTerminal, string name, string part, Project project)
        {
            var createdFunctions = new List<Function>();
            try
            {
                using (var step = new SettingPropertiesManager().CreateSettingPropertiesStep(true))
                {
                    var deviceService = new DeviceService();
                    var functionPropertyList = new FunctionPropertyList();
                    functionPropertyList.FUNC_TERMINALDESIGNATION = name;
                    functionPropertyList.FUNC_PINORTERMINALNUMBER = name;
                    var foundFunctions = TryToCreateFunctions(deviceService, functionPropertyList, part, project);
                    createdFunctions.AddRange(foundFunctions);

                    if (!foundFunctions.Any())
                    {
                        var eTerminal = CreateTerminalFromSymbol(project, name, GetNewPartNumbersToPositions(xmlTerminal.Parts));
                        createdFunctions.Add(eTerminal);
                    }
                }

                return createdFunctions;
            }
            catch (Exception e)
            {
                _notifier.LogError(e.Message);
                GenerateMessage(e.Message, MessageLevel.Error);
            }

            return createdFunctions;
        }

        /// <summary>
        /// First tries CreateDevice. If that throws or returns nothing, it tries
        /// CreateDeviceListItem and keeps the Function objects among its cross-referenced objects.
        /// Exceptions in both attempts are ignored, so the result may be empty. Both calls use "1"
        /// as the count argument.
        /// </summary>
        private static List<Function> TryToCreateFunctions(DeviceService deviceService, FunctionPropertyList propertyList, string partNr, Project project)
        {
            var createdFunctions = new List<Function>();
            try
            {
                createdFunctions.AddRange(deviceService.CreateDevice(project, partNr, "1", propertyList));
            }
            catch (Exception)
            {
            }

            if (!createdFunctions.Any())
            {
                try
                {
                    var result = deviceService.CreateDeviceListItem(project, partNr, "1");
                    if (result.CrossReferencedObjectsAll.Length > 0)
                    {
                        createdFunctions.AddRange(result.CrossReferencedObjectsAll.Where(e => e is Function).OfType<Function>());
                    }
                }
                catch (Exception)
                {
                }
            }

            return createdFunctions;
        }

        private void SetDistributedTerminal(global::Eplan.EplApi.DataModel.EObjects.Terminal terminal, string value)
        {
            var id = new AnyPropertyId();
            // The value written is the "1"/"0" string from IsDistributedTerminal.
            id = (AnyPropertyId)20280;
            P8Utils.SetProperty(terminal, id, value);
        }

        private void SetRotatedTerminal(Project project, global::Eplan.EplApi.DataModel.EObjects.Terminal terminal, bool value)
        {
            // The flag is written to a custom property looked up in the given project, using one
            // of two constant values from Var.
            var rotated = value ? Var.TerminalIsRotated : Var.TerminalIsntRotated;
            P8Utils.SetProperty(terminal, P8Utils.CustomProperty(project, Var.CustomPropertyTerminalRotated), rotated);
        }

        private static string GetTerminalId(XmlProjectModel.XmlTerminal terminal)
        {
            // Returns the value of the first object id attribute, or an empty string when there is
            // none.
            foreach (var attribute in terminal.Attributes.Where((attribute) => attribute.Name == AttributiBaseXml.Attribiutes.ObjectIdAttribiute))
            {
                return attribute.Value;
            }

            return string.Empty;
        }

        private static string GetTerminalStripId(XmlProjectModel.XmlRail rail)
        {
            foreach (var attribute in rail.Attributes.Where((attribute) => attribute.Name == AttributiBaseXml.Attribiutes.ObjectIdAttribiute))
            {
                return attribute.Value;
            }

            return string.Empty;
        }

        private static string GetTerminalStripName(XmlProjectModel.XmlRail rail, ExportInfo exportInfo)
        {
            // Strip names are built from the strip's own attributes with GetMergedName.
            return GetMergedName(rail, exportInfo);
        }

        private static string GetTerminalName(XmlProjectModel.XmlTerminal terminal, XmlProjectModel.XmlRail rail, ExportInfo exportInfo)
        {
            return LocationHelper.GetMergedTerminalName(terminal, rail, exportInfo);
        }

        /// <summary>
        /// Unlike SetComponent3DName, this checks IsAvailable rather than IsActive. A missing
        /// attribute still appends its prefix, because appending a null string adds nothing. With
        /// "=" and "-" available, function assignment "A1", no device tag and name "X1", the result
        /// is "=A1-:X1".
        /// </summary>
        private static string GetMergedName(XmlProjectModel.XmlElement terminal, ExportInfo exportInfo)
        {
            var stringBuilder = new StringBuilder();

            string name = "";
            if (exportInfo.FunctionalAssigment.IsAvailable)
            {
                name = terminal.Attributes.Where((attribute) => attribute.Name == AttributiBaseXml.Attribiutes.IEC81346_function_assignment)
                    .FirstOrDefault()?.Value;
                stringBuilder.Append(exportInfo.FunctionalAssigment.Prefix).Append(name);
            }

            if (exportInfo.HigherLevelFunction.IsAvailable)
            {
                name = terminal.Attributes.Where((attribute) => attribute.Name == AttributiBaseXml.Attribiutes.IEC81346_higher_level_assignment)
                    .FirstOrDefault()?.Value;
                stringBuilder.Append(exportInfo.HigherLevelFunction.Prefix).Append(name);
            }

            if (exportInfo.InstalationSite.IsAvailable)
            {
                name = terminal.Attributes.Where((attribute) => attribute.Name == AttributiBaseXml.Attribiutes.IEC81346_installation_site)
                    .FirstOrDefault()?.Value;
                stringBuilder.Append(exportInfo.InstalationSite.Prefix).Append(name);
            }

            if (exportInfo.MountingLocation.IsAvailable)
            {
                name = terminal.Attributes.Where((attribute) => attribute.Name == AttributiBaseXml.Attribiutes.IEC81346_location_name)
                    .FirstOrDefault()?.Value;
                stringBuilder.Append(exportInfo.MountingLocation.Prefix).Append(name);
            }

            if (exportInfo.UserDefinedStructure.IsAvailable)
            {
                name = terminal.Attributes.Where((attribute) => attribute.Name == AttributiBaseXml.Attribiutes.IEC81346_user_defined_structure)
                    .FirstOrDefault()?.Value;
                stringBuilder.Append(exportInfo.UserDefinedStructure.Prefix).Append(name);
            }

            if (exportInfo.DeviceTag.IsAvailable)
            {
                name = terminal.Attributes.Where((attribute) => attribute.Name == AttributiBaseXml.Attribiutes.IEC81346_device_designation)
                    .FirstOrDefault()?.Value;
                stringBuilder.Append(exportInfo.DeviceTag.Prefix).Append(name);
            }

            name = terminal.Attributes.Where((attribute) => attribute.Name == AttributiBaseXml.Attribiutes.NameAttribiute)
                .FirstOrDefault()?.Value;
            if (!string.IsNullOrEmpty(name))
            {
                stringBuilder.Append(":");
                stringBuilder.Append(name);
            }

            return stringBuilder.ToString();
        }

        private static bool IsMainTerminal(XmlProjectModel.XmlTerminal terminal)
        {
            // Returns the first MainTerminal attribute value that parses as a bool, or false when
            // none does.
            foreach (var attribute in terminal.Attributes.Where((attribute) => attribute.Name == AttributiBaseXml.Attribiutes.MainTerminal))
            {
                if (bool.TryParse(attribute.Value, out var result))
                {
                    return result;
                }
            }

            return false;
        }

        private static bool IsRotatedTerminal(XmlProjectModel.XmlTerminal terminal)
        {
            // Returns the first IsRotated attribute value that parses as a bool, or false when
            // none does.
            foreach (var attribute in terminal.Attributes.Where((attribute) => attribute.Name == AttributiBaseXml.Attribiutes.IsRotated))
            {
                if (bool.TryParse(attribute.Value, out var result))
                {
                    return result;
                }
            }

            return false;
        }

        private static string IsDistributedTerminal(XmlProjectModel.XmlTerminal terminal)
        {
            // Returns "1" as soon as any DistributedTerminal attribute parses as true, and "0"
            // otherwise, including when values are false or unparseable.
            foreach (var attribute in terminal.Attributes.Where((attribute) => attribute.Name == AttributiBaseXml.Attribiutes.DistributedTerminal))
            {
                if (bool.TryParse(attribute.Value, out var result))
                {
                    if (result == true)
                    {
                        return "1";
                    }
                }
            }

            return "0";
        }
        
        private static Project GetProject(string projectPath)
        {
            // An empty path returns null. A path to a missing file throws.
            if (!string.IsNullOrEmpty(projectPath))
            {
                if (!File.Exists(projectPath))
                {
                    throw new Exception(string.Format("Project '{0}' does not exist.", projectPath));
                }

                var projectManager = new ProjectManager { LockProjectByDefault = true };

                foreach (var project in projectManager.OpenProjects)
                {
                    // An already open project is reused when its link file path matches, ignoring
                    // case.
                    if (project.ProjectLinkFilePath.Equals(projectPath, StringComparison.OrdinalIgnoreCase))
                    {
                        return project;
                    }
                }

                // Otherwise the project is opened, and it is locked by default.
                return projectManager.OpenProject(projectPath);
            }

            return null;
        }

        #endregion
    }
}
