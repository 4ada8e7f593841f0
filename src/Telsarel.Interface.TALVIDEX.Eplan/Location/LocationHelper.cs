/*
 * Builds and applies the project's location-level settings for an export.
 * GetAvailableDeviceHierarchiesFromScheme combines the project's device structure scheme with the
 * project's location objects to fill an ExportInfo: which levels are available, plus their ids,
 * names and prefixes. The other methods consume that ExportInfo. SetLocations and
 * CollectAllLocations write the prefixes out, the UpdateExportInfoBasedXml overloads mark levels
 * as selected from an existing XML project, and GetMergedTerminalName assembles a terminal's full
 * designation. ReadLocationNames and ReadLocationForRails copy location properties from an Eplan
 * object into 3D XML items. GetAvailableDeviceHierarchiesFromScheme therefore runs first, since
 * most other methods depend on the IsAvailable flags and prefixes it sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Eplan.EplApi.DataModel;
using Eplan.EplApi.Base;
using Telsarel.Interface.TALVIDEX.Application;
using Telsarel.Interface.TALVIDEX.Eplan.Utils;
using Telsarel.Interface.TALVIDEX.Model.Product.Enumerate;
using Telsarel.Interface.TALVIDEX.Model.Shared;
using RailConfiguratorInterface.Model;
using RailConfiguratorInterface.Model.XmlCommon;
using RailConfiguratorInterface.Model.XmlProjectModel;
using RailConfiguratorInterface.Model.XmlProjectModel3D;
using XmlAttribute3D = RailConfiguratorInterface.Model.XmlProjectModel3D.XmlAttribute;

namespace Telsarel.Interface.TALVIDEX.Eplan.Location
{
    public static class LocationHelper
    {
        /// <summary>
        /// Setting path that holds the name of the last used device structure scheme; it is read at
        /// index 0 before the scheme is initialised.
        /// </summary>
        private const string DeviceHierarchyStructureLastUsed = @"PrjManagementGUI.DeviceStructureScheme.LastUsedMiscDevices";
        /// <summary>
        /// Root setting path of the device structure schemes, passed to ProjectSchemeSetting.Init
        /// in the normal path.
        /// </summary>
        private const string DeviceHierarchyStructure         = @"PrjManagementGUI.DeviceStructureScheme";

        /// <summary>
        /// Get all available locations assigned to the project.
        /// </summary>
        public static ExportInfo GetAvailableDeviceHierarchiesFromScheme(Project project)
        {
            // A fresh ExportInfo starts with every level unavailable. Only the levels that pass
            // both the scheme check and the location-existence check below are switched on.
            ExportInfo exportInfo = new ExportInfo();
            int moreThanOneLevel = 0;
            int maxLocationLevelCount;
            if (moreThanOneLevel == 0)
            {
                maxLocationLevelCount = 0;
            }
            else
            {
                maxLocationLevelCount = 1;
            }

            // The scheme name must be read before Init, because SetLastUsed needs it to pick which
            // scheme's numeric settings are read afterwards.
            string lastUsedSetting  = new ProjectSettings(project).GetStringSetting(DeviceHierarchyStructureLastUsed, 0);
            // Built once and shared by both the try path and the catch path, so each level only
            // needs a dictionary lookup by its serial.
            var    availableLocations = GetLocations(project);

            var projectScheme = new ProjectSchemeSetting();
            // If any scheme call in this block throws, the catch block repeats the same level
            // checks against the raw setting node. Levels already set here before the throw stay
            // set, because the catch only sets flags to true and never clears them.
            try
            {
                projectScheme.Init(DeviceHierarchyStructure, project);
                projectScheme.SetLastUsed(lastUsedSetting);
                // The device tag level does not depend on the scheme or on any location object. It
                // is always marked available with the fixed prefix "-".
                exportInfo.DeviceTag.IsAvailable = true;
                exportInfo.DeviceTag.Name        = VarLocations.DeviceTag;
                exportInfo.DeviceTag.Prefix      = "-";
                var functionalAssigmentAssigned = projectScheme.GetNumericSetting("Functional", 0);
                // A level is taken only when its scheme value passes MathHelper.Between against 0
                // and maxLocationLevelCount with the inclusive flag set. It also needs a location
                // whose type number equals the level's serial.
                if (MathHelper.Instance.Between(functionalAssigmentAssigned, 0, maxLocationLevelCount, true))
                {
                    var functionalAssigmentSerial = 10001;
                    // Without a location object of this type number the level stays unavailable,
                    // even if the scheme assigns it.
                    if (availableLocations.ContainsKey(functionalAssigmentSerial))
                    {
                        exportInfo.FunctionalAssigment.IsAvailable = true;
                        exportInfo.FunctionalAssigment.Id          = functionalAssigmentSerial;
                        exportInfo.FunctionalAssigment.Name        = VarLocations.FunctionalAssigment;
                        // The prefix comes from the location's names, not from the scheme. It can
                        // be null when GetLocationPrefix cannot derive one.
                        exportInfo.FunctionalAssigment.Prefix      = GetLocationPrefix(availableLocations[functionalAssigmentSerial]);
                    }

                }

                // The plant setting maps to HigherLevelFunction, with the same two checks as the
                // functional level.
                var plantAssigned = projectScheme.GetNumericSetting("Plant", 0);
                if (MathHelper.Instance.Between(plantAssigned, 0, maxLocationLevelCount, true))
                {
                    var plantSerial = 10002;
                    if (availableLocations.ContainsKey(plantSerial))
                    {
                        exportInfo.HigherLevelFunction.IsAvailable = true;
                        exportInfo.HigherLevelFunction.Id          = plantSerial;
                        exportInfo.HigherLevelFunction.Name        = VarLocations.HigherLevelFunction;
                        exportInfo.HigherLevelFunction.Prefix      = GetLocationPrefix(availableLocations[plantSerial]);
                    }
                }

                // The place setting maps to InstalationSite.
                var placeAssigned = projectScheme.GetNumericSetting("Place", 0);
                if (MathHelper.Instance.Between(placeAssigned, 0, maxLocationLevelCount, true))
                {
                    int placeSerial = 10003;
                    if (availableLocations.ContainsKey(placeSerial))
                    {
                        exportInfo.InstalationSite.IsAvailable = true;
                        exportInfo.InstalationSite.Id          = placeSerial;
                        exportInfo.InstalationSite.Name        = VarLocations.InstalationSite;
                        exportInfo.InstalationSite.Prefix      = GetLocationPrefix(availableLocations[placeSerial]);
                    }
                }

                // The location setting maps to MountingLocation.
                var locationSetting = projectScheme.GetNumericSetting("Location", 0);
                if (MathHelper.Instance.Between(locationSetting, 0, maxLocationLevelCount, true))
                {
                    var locationSerial = 10004;
                    if (availableLocations.ContainsKey(locationSerial))
                    {
                        exportInfo.MountingLocation.IsAvailable = true;
                        exportInfo.MountingLocation.Id          = locationSerial;
                        exportInfo.MountingLocation.Name        = VarLocations.MountingLocation;
                        exportInfo.MountingLocation.Prefix      = GetLocationPrefix(availableLocations[locationSerial]);
                   }
                }

                // The user-defined setting maps to UserDefinedStructure, keyed by serial 10007. No
                // level in this method uses the serials between 10004 and 10007.
                var userDefined = projectScheme.GetNumericSetting("Userdef", 0);
                if (MathHelper.Instance.Between(userDefined, 0, maxLocationLevelCount, true))
                {
                    var userDefinedSerial = 10007;
                    if (availableLocations.ContainsKey(userDefinedSerial))
                    {
                        exportInfo.UserDefinedStructure.IsAvailable = true;
                        exportInfo.UserDefinedStructure.Id          = userDefinedSerial;
                        exportInfo.UserDefinedStructure.Name        = VarLocations.UserDefinedStructure;
                        exportInfo.UserDefinedStructure.Prefix      = GetLocationPrefix(availableLocations[userDefinedSerial]);
                    }
                }




            }
            catch (Exception)
            {
                // Same root path as DeviceHierarchyStructure, but the settings are read directly
                // through ProjectSettingNode instead of ProjectSchemeSetting.
                const string                    nodeName        = @"PrjManagementGUI.DeviceStructureScheme";
                var                             node            = new global::Eplan.EplApi.DataModel.ProjectSettingNode(project, nodeName);
                // The last used scheme name is read from the node itself. It selects the sub-node
                // whose "Data<" child holds the per-level numeric settings used below.
                var                             settingValue    = node.GetStringSetting(@"LastUsedMiscDevices", 0);
                // An exception thrown here, for example by a missing sub-node, is not caught and
                // propagates out of the method.
                global::Eplan.EplApi.Base.SettingNode   locationSetting = node.GetSubNode(settingValue).GetSubNode(@"Data<");
                // Repeats the device tag setup, because the try block may have thrown before
                // reaching it.
                exportInfo.DeviceTag.IsAvailable = true;
                exportInfo.DeviceTag.Name        = VarLocations.DeviceTag;
                exportInfo.DeviceTag.Prefix      = "-";


                // The level checks mirror the try block exactly, only reading each value from
                // locationSetting instead of projectScheme.
                var functionalAssigmentAssigned = locationSetting.GetNumericSetting("Functional", 0);
                if (MathHelper.Instance.Between(functionalAssigmentAssigned, 0, maxLocationLevelCount, true))
                {
                    var functionalAssigmentSerial = 10001;
                    if (availableLocations.ContainsKey(functionalAssigmentSerial))
                    {
                        exportInfo.FunctionalAssigment.IsAvailable = true;
                        exportInfo.FunctionalAssigment.Id          = functionalAssigmentSerial;
                        exportInfo.FunctionalAssigment.Name        = VarLocations.FunctionalAssigment;
                        exportInfo.FunctionalAssigment.Prefix      = GetLocationPrefix(availableLocations[functionalAssigmentSerial]);

                    }

                }

                var plantAssigned = locationSetting.GetNumericSetting("Plant", 0);
                if (MathHelper.Instance.Between(plantAssigned, 0, maxLocationLevelCount, true))
                {
                    var plantSerial = 10002;
                    if (availableLocations.ContainsKey(plantSerial))
                    {
                        exportInfo.HigherLevelFunction.IsAvailable = true;
                        exportInfo.HigherLevelFunction.Id          = plantSerial;
                        exportInfo.HigherLevelFunction.Name        = VarLocations.HigherLevelFunction;
                        exportInfo.HigherLevelFunction.Prefix      = GetLocationPrefix(availableLocations[plantSerial]);
                    }
                }

                var placeAssigned = locationSetting.GetNumericSetting("Place", 0);
                if (MathHelper.Instance.Between(placeAssigned, 0, maxLocationLevelCount, true))
                {
                    var placeSerial = 10003;
                    if (availableLocations.ContainsKey(placeSerial))
                    {
                        exportInfo.InstalationSite.IsAvailable = true;
                        exportInfo.InstalationSite.Id          = placeSerial;
                        exportInfo.InstalationSite.Name        = VarLocations.InstalationSite;
                        exportInfo.InstalationSite.Prefix      = GetLocationPrefix(availableLocations[placeSerial]);
                    }
                }

                var locationAssigned = locationSetting.GetNumericSetting("Location", 0);
                if (MathHelper.Instance.Between(locationAssigned, 0, maxLocationLevelCount, true))
                {
                    var locationSerial = 10004;
                    if (availableLocations.ContainsKey(locationSerial))
                    {
                        exportInfo.MountingLocation.IsAvailable = true;
                        exportInfo.MountingLocation.Id          = locationSerial;
                        exportInfo.MountingLocation.Name        = VarLocations.MountingLocation;
                        exportInfo.MountingLocation.Prefix      = GetLocationPrefix(availableLocations[locationSerial]);
                    }
                }

                var userDefinedAssigned = locationSetting.GetNumericSetting("Userdef", 0);
                if (MathHelper.Instance.Between(userDefinedAssigned, 0, maxLocationLevelCount, true))
                {
                    var userDefinedSerial = 10007;
                    if (availableLocations.ContainsKey(userDefinedSerial))
                    {
                        exportInfo.UserDefinedStructure.IsAvailable = true;
                        exportInfo.UserDefinedStructure.Id          = userDefinedSerial;
                        exportInfo.UserDefinedStructure.Name        = VarLocations.UserDefinedStructure;
                        exportInfo.UserDefinedStructure.Prefix      = GetLocationPrefix(availableLocations[userDefinedSerial]);
                    }
                }

            }

            // Returned with IsSelected untouched. The UpdateExportInfoBasedXml overloads set that
            // flag later.
            return exportInfo;
        }

        /// <summary>
        /// Maps each location type number to one project location object. For a duplicate type
        /// number, the first object the enumeration yields wins and later ones are skipped, so
        /// ContainsKey lookups in the caller never see a collision.
        /// </summary>
        private static Dictionary<int, global::Eplan.EplApi.DataModel.Location> GetLocations(Project project)
        {

            var         locations = project.GetLocationObjects();
            Dictionary<int, global::Eplan.EplApi.DataModel.Location> result = new Dictionary<int, global::Eplan.EplApi.DataModel.Location>();
            foreach (var location in locations)
            {
                // The type number property is converted to int and used as the key that the fixed
                // serials in GetAvailableDeviceHierarchiesFromScheme are matched against.
                var serial = location.Properties.LOCATION_TYPENAME_NR.ToInt();
                if (!result.ContainsKey(serial))
                {
                    result.Add(serial, location);
                }
            }

            return result;
        }

        /// <summary>
        /// Derives a location's prefix by cutting the full name with prefix at the first ordinal
        /// occurrence of the plain full name. For example, name "A1" and full string "=A1" give
        /// index 1, so the result is "=".
        /// </summary>
        private static string GetLocationPrefix(global::Eplan.EplApi.DataModel.Location location)
        {
            var name       = (string)location.Properties.LOCATION_FULLNAME;
            var fullString = (string)location.Properties.LOCATION_FULLNAME_WITHPREFIX;
            // With no plain name but a prefixed string, the whole prefixed string is returned as
            // the prefix.
            if (string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(fullString))
            {
                return fullString;
            }

            // Both strings missing, or only the prefixed one missing, yields null. Callers store
            // that null as the level's Prefix.
            if(string.IsNullOrEmpty(name) || string.IsNullOrEmpty(fullString))
            {
                return null;
            }

            var index = fullString.IndexOf(name, StringComparison.Ordinal);
            if (index != -1)
            {
                // Everything before the first match is the prefix. If the name starts the full
                // string, index is 0 and the result is an empty string, not null.
                return fullString.Substring(0, index);
            }

            // The plain name does not occur in the prefixed string, so no prefix can be derived.
            return null;
        }

        /// <summary>
        /// Copies each level's prefix into the matching indicator field of the 3D project.
        /// Unavailable levels get string.Empty, so the fields are overwritten on every call, never
        /// left from a previous value.
        /// </summary>
        public static void SetLocations(ExportInfo exportInfo, XmlProject3D xmlProject)
        {
            xmlProject.IEC81346_function_assignmentIndicator =     exportInfo.FunctionalAssigment.IsAvailable ? exportInfo.FunctionalAssigment.Prefix : string.Empty;
            xmlProject.IEC81346_higher_level_assignmentIndicator = exportInfo.HigherLevelFunction.IsAvailable ? exportInfo.HigherLevelFunction.Prefix : string.Empty;
            xmlProject.IEC81346_installation_siteIndicator =       exportInfo.InstalationSite.IsAvailable ? exportInfo.InstalationSite.Prefix : string.Empty;
            xmlProject.IEC81346_location_nameIndicator =           exportInfo.MountingLocation.IsAvailable ? exportInfo.MountingLocation.Prefix : string.Empty;
            xmlProject.IEC81346_user_defined_structureIndicator =  exportInfo.UserDefinedStructure.IsAvailable ? exportInfo.UserDefinedStructure.Prefix : string.Empty;
            xmlProject.IEC81346_device_designationIndicator =      exportInfo.DeviceTag.IsAvailable ? exportInfo.DeviceTag.Prefix : string.Empty;
        }

        /// <summary>
        /// Builds one name/prefix attribute per available level, in a fixed order: functional,
        /// higher-level, installation site, mounting location, user-defined, then device tag. The
        /// list is empty only if no level is available, and the device tag is always available
        /// after GetAvailableDeviceHierarchiesFromScheme.
        /// </summary>
        public static List<IAttribute> CollectAllLocations(ExportInfo exportInfo)
        {
            var allLocations = new List<IAttribute>();
            if (exportInfo.FunctionalAssigment.IsAvailable)
            {
                allLocations.Add(new XmlAttribute3D()
                {
                    Name = exportInfo.FunctionalAssigment.Name,
                    Value = exportInfo.FunctionalAssigment.Prefix
                });
            }

            if (exportInfo.HigherLevelFunction.IsAvailable)
            {
                allLocations.Add(new XmlAttribute3D()
                {
                    Name = exportInfo.HigherLevelFunction.Name,
                    Value = exportInfo.HigherLevelFunction.Prefix
                });
            }

            if (exportInfo.InstalationSite.IsAvailable)
            {
                allLocations.Add(new XmlAttribute3D()
                {
                    Name = exportInfo.InstalationSite.Name,
                    Value = exportInfo.InstalationSite.Prefix
                });
            }
            if (exportInfo.MountingLocation.IsAvailable)
            {
                allLocations.Add(new XmlAttribute3D()
                {
                    Name = exportInfo.MountingLocation.Name,
                    Value = exportInfo.MountingLocation.Prefix
                });
            }

            if (exportInfo.UserDefinedStructure.IsAvailable)
            {
                allLocations.Add(new XmlAttribute3D()
                {
                    Name = exportInfo.UserDefinedStructure.Name,
                    Value = exportInfo.UserDefinedStructure.Prefix
                });
            }

            if (exportInfo.DeviceTag.IsAvailable)
            {
                allLocations.Add(new XmlAttribute3D()
                {
                    Name = exportInfo.DeviceTag.Name,
                    Value = exportInfo.DeviceTag.Prefix
                });
            }
            return allLocations;
        }

        /// <summary>
        /// Marks a level as selected when the first location element of the XML project has a
        /// non-empty attribute with that level's name and the level is available. It indexes
        /// element 0 directly, so Locations must contain at least one element. Flags are only ever
        /// set to true, never cleared.
        /// </summary>
        public static void UpdateExportInfoBasedXml(XmlProject xmlProject, ExportInfo exportInfo)
        {
            foreach (var attribute in xmlProject.Locations.GetElements()[0].Attributes)
            {
                // The else-if chain lets each attribute select at most one level, matched by name
                // against the VarLocations constants.
                if (VarLocations.FunctionalAssigment.Equals(attribute.Name) && !string.IsNullOrEmpty(attribute.Value) &&  exportInfo.FunctionalAssigment.IsAvailable)
                {
                    exportInfo.FunctionalAssigment.IsSelected = true;
                }
                else if (VarLocations.HigherLevelFunction.Equals(attribute.Name) && !string.IsNullOrEmpty(attribute.Value) && exportInfo.HigherLevelFunction.IsAvailable)
                {
                    exportInfo.HigherLevelFunction.IsSelected = true;
                }
                else if (VarLocations.InstalationSite.Equals(attribute.Name) && !string.IsNullOrEmpty(attribute.Value) &&  exportInfo.InstalationSite.IsAvailable)
                {
                    exportInfo.InstalationSite.IsSelected = true;
                }
                else if (VarLocations.MountingLocation.Equals(attribute.Name) && !string.IsNullOrEmpty(attribute.Value) && exportInfo.MountingLocation.IsAvailable)
                {
                    exportInfo.MountingLocation.IsSelected = true;
                }
                else if (VarLocations.UserDefinedStructure.Equals(attribute.Name) && !string.IsNullOrEmpty(attribute.Value) && exportInfo.UserDefinedStructure.IsAvailable)
                {
                    exportInfo.UserDefinedStructure.IsSelected = true;
                }
                else if (VarLocations.DeviceTag.Equals(attribute.Name) && !string.IsNullOrEmpty(attribute.Value) && exportInfo.DeviceTag.IsAvailable)
                {
                    exportInfo.DeviceTag.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// The 3D counterpart: a non-empty indicator field, as written by SetLocations, selects the
        /// matching available level. As with the other overload, IsSelected is never reset to
        /// false.
        /// </summary>
        public static void UpdateExportInfoBasedXml(XmlProject3D xmlProject, ExportInfo exportInfo)
        {
            if (!string.IsNullOrEmpty(xmlProject.IEC81346_function_assignmentIndicator) && exportInfo.FunctionalAssigment.IsAvailable)
            {
                exportInfo.FunctionalAssigment.IsSelected = true;
            }

            if (!string.IsNullOrEmpty(xmlProject.IEC81346_higher_level_assignmentIndicator) && exportInfo.HigherLevelFunction.IsAvailable)
            {
                exportInfo.HigherLevelFunction.IsSelected = true;
            }

            if (!string.IsNullOrEmpty(xmlProject.IEC81346_installation_siteIndicator) && exportInfo.InstalationSite.IsAvailable)
            {
                exportInfo.InstalationSite.IsSelected = true;
            }

            if (!string.IsNullOrEmpty(xmlProject.IEC81346_location_nameIndicator) && exportInfo.MountingLocation.IsAvailable)
            {
                exportInfo.MountingLocation.IsSelected = true;
            }

            if (!string.IsNullOrEmpty(xmlProject.IEC81346_user_defined_structureIndicator) && exportInfo.UserDefinedStructure.IsAvailable)
            {
                exportInfo.UserDefinedStructure.IsSelected = true;
            }

            if (!string.IsNullOrEmpty(xmlProject.IEC81346_device_designationIndicator) && exportInfo.DeviceTag.IsAvailable)
            {
                exportInfo.DeviceTag.IsSelected = true;
            }
        }

        /// <summary>
        /// Concatenates prefix plus value for each available level that has a non-empty value on
        /// the terminal, then the device part. With prefixes "=", "+", "-" and values "A1", "S1",
        /// device designation "K1" and name "3", the result is "=A1+S1-K1:3".
        /// </summary>
        public static string GetMergedTerminalName(XmlItem3D terminal, ExportInfo exportInfo)
        {
            var nameBuilder = new StringBuilder();
            // Levels are appended in the same fixed order as CollectAllLocations, so the merged
            // string's layout follows that order.
            if (exportInfo.FunctionalAssigment.IsAvailable)
            {
                var functionalAssigment = terminal.IEC81346_function_assignment;
                if (!string.IsNullOrEmpty(functionalAssigment))
                {
                    // A null prefix appends nothing, so a level whose prefix could not be derived
                    // contributes only its bare value.
                    nameBuilder.Append(exportInfo.FunctionalAssigment.Prefix).Append(functionalAssigment);
                }
            }

            if (exportInfo.HigherLevelFunction.IsAvailable)
            {
                var higherLevelAssignment = terminal.IEC81346_higher_level_assignment;
                if (!string.IsNullOrEmpty(higherLevelAssignment))
                {
                    nameBuilder.Append(exportInfo.HigherLevelFunction.Prefix).Append(higherLevelAssignment);
                }
            }

            if (exportInfo.InstalationSite.IsAvailable)
            {
                var installationSite = terminal.IEC81346_installation_site;
                if (!string.IsNullOrEmpty(installationSite))
                {
                    nameBuilder.Append(exportInfo.InstalationSite.Prefix).Append(installationSite);
                }
            }

            if (exportInfo.MountingLocation.IsAvailable)
            {
                var locationName = terminal.IEC81346_location_name;
                if (!string.IsNullOrEmpty(locationName))
                {
                    nameBuilder.Append(exportInfo.MountingLocation.Prefix).Append(locationName);
                }
            }

            if (exportInfo.UserDefinedStructure.IsAvailable)
            {
                var userDefinedLocation = terminal.IEC81346_user_defined_structure;
                if (!string.IsNullOrEmpty(userDefinedLocation))
                {
                    nameBuilder.Append(exportInfo.UserDefinedStructure.Prefix).Append(userDefinedLocation);
                }
            }

            // Unlike the location levels, the device part is written whenever the tag is
            // available, even with an empty designation or name. That can produce strings such as
            // "-:" with nothing around the colon.
            if (exportInfo.DeviceTag.IsAvailable)
            {
                nameBuilder.Append(exportInfo.DeviceTag.Prefix);
                
                var location = terminal.IEC81346_device_designation;
                nameBuilder.Append(location).Append(":");

                var name = terminal.name;
                nameBuilder.Append(name);
            }

            return nameBuilder.ToString();
            
        }

        /// <summary>
        /// Same assembly as the XmlItem3D overload, but values are looked up as named attributes.
        /// Each location level falls back to the rail's attribute when the terminal's is missing or
        /// empty.
        /// </summary>
        public static string GetMergedTerminalName(XmlElement terminal, XmlRail rail, ExportInfo exportInfo)
        {
            var nameBuilder = new StringBuilder();
            if (exportInfo.FunctionalAssigment.IsAvailable)
            {
                // FirstOrDefault with ?.Value turns a missing attribute into null, and null is
                // then treated like an empty value by the IsNullOrEmpty checks.
                var functionalAssigment = terminal.Attributes.Where(attribute => attribute.Name == Attribiutes.IEC81346_function_assignment).FirstOrDefault()?.Value;
                if (string.IsNullOrEmpty(functionalAssigment))
                {
                    // The rail value is used only when the terminal has none for this level, so a
                    // terminal's own value always takes precedence.
                    functionalAssigment = rail.Attributes.Where(attribute => attribute.Name == Attribiutes.IEC81346_function_assignment).FirstOrDefault()?.Value;   
                }

                if (!string.IsNullOrEmpty(functionalAssigment))
                {
                    nameBuilder.Append(exportInfo.FunctionalAssigment.Prefix).Append(functionalAssigment);
                }
            }

            if (exportInfo.HigherLevelFunction.IsAvailable)
            {
                var higherLevelAssignment = terminal.Attributes.Where(attribute => attribute.Name == Attribiutes.IEC81346_higher_level_assignment).FirstOrDefault()?.Value;
                if (string.IsNullOrEmpty(higherLevelAssignment))
                {
                    higherLevelAssignment = rail.Attributes.Where(attribute => attribute.Name == Attribiutes.IEC81346_higher_level_assignment).FirstOrDefault()?.Value;
                }

                if (!string.IsNullOrEmpty(higherLevelAssignment))
                {
                    nameBuilder.Append(exportInfo.HigherLevelFunction.Prefix).Append(higherLevelAssignment);
                }
            }

            if (exportInfo.InstalationSite.IsAvailable)
            {
                var installationSite = terminal.Attributes.Where(attribute => attribute.Name == Attribiutes.IEC81346_installation_site).FirstOrDefault()?.Value;
                if (string.IsNullOrEmpty(installationSite))
                {
                    installationSite = rail.Attributes.Where(attribute => attribute.Name == Attribiutes.IEC81346_installation_site).FirstOrDefault()?.Value;
                }
                if (!string.IsNullOrEmpty(installationSite))
                {
                    nameBuilder.Append(exportInfo.InstalationSite.Prefix).Append(installationSite);
                }
            }

            if (exportInfo.MountingLocation.IsAvailable)
            {
                var locationName = terminal.Attributes.Where(attribute => attribute.Name == Attribiutes.IEC81346_location_name).FirstOrDefault()?.Value;
                if (string.IsNullOrEmpty(locationName))
                {
                    locationName = rail.Attributes.Where(attribute => attribute.Name == Attribiutes.IEC81346_location_name).FirstOrDefault()?.Value;
                }
                if (!string.IsNullOrEmpty(locationName))
                {
                    nameBuilder.Append(exportInfo.MountingLocation.Prefix).Append(locationName);
                }
            }

            if (exportInfo.UserDefinedStructure.IsAvailable)
            {
                var userDefinedLocation = terminal.Attributes.Where(attribute => attribute.Name == Attribiutes.IEC81346_user_defined_structure).FirstOrDefault()?.Value;
                if (string.IsNullOrEmpty(userDefinedLocation))
                {
                    userDefinedLocation = rail.Attributes.Where(attribute => attribute.Name == Attribiutes.IEC81346_user_defined_structure).FirstOrDefault()?.Value;
                }
                if (!string.IsNullOrEmpty(userDefinedLocation))
                {
                    nameBuilder.Append(exportInfo.UserDefinedStructure.Prefix).Append(userDefinedLocation);
                }
            }

            // The device designation and name come only from the terminal, with no rail fallback.
            // A missing attribute appends nothing around the colon.
            if (exportInfo.DeviceTag.IsAvailable)
            {
                nameBuilder.Append(exportInfo.DeviceTag.Prefix);
                var location = terminal.Attributes.Where(attribute => attribute.Name == Attribiutes.IEC81346_device_designation).FirstOrDefault()?.Value;
                nameBuilder.Append(location).Append(":");

                var name = terminal.Attributes.Where(attribute => attribute.Name == Attribiutes.NameAttribiute).FirstOrDefault()?.Value;
                nameBuilder.Append(name);
            }

            return nameBuilder.ToString();

        }


        /// <summary>
        /// Fills the 3D item's location fields from the object's placement properties, gated by
        /// each level's IsActive flag rather than IsAvailable. Inactive levels are written as
        /// string.Empty, and the name is always copied.
        /// </summary>
        public static void ReadLocationNames(XmlBaseItem3D xmlItem3D, StorableObject storableObj, ExportInfo exportInfo)
        {
            xmlItem3D.IEC81346_function_assignment = exportInfo.FunctionalAssigment.IsActive ?     P8Utils.GetProperty(storableObj, Properties.Placement3D.PlctFunctionAssignment) : string.Empty;
            xmlItem3D.IEC81346_higher_level_assignment = exportInfo.HigherLevelFunction.IsActive ? P8Utils.GetProperty(storableObj, Properties.Placement3D.PlctHigherLevelAssignment) : string.Empty;
            xmlItem3D.IEC81346_installation_site = exportInfo.InstalationSite.IsActive ?           P8Utils.GetProperty(storableObj, Properties.Placement3D.PlctInstallationSite) : string.Empty;
            xmlItem3D.IEC81346_location_name = exportInfo.MountingLocation.IsActive ?              P8Utils.GetProperty(storableObj, Properties.Placement3D.PlctLocationName) : string.Empty;
            xmlItem3D.IEC81346_user_defined_structure = exportInfo.UserDefinedStructure.IsActive ? P8Utils.GetProperty(storableObj, Properties.Placement3D.PlctUserDefinedStructure) : string.Empty;
            // Read unconditionally, so the property is fetched even when the device tag is
            // inactive and the value is then discarded.
            var rawDeviceDesignation = P8Utils.GetProperty(storableObj, Properties.Placement3D.PlctDeviceDesignation);
            if (rawDeviceDesignation.Contains(":"))
            {
                // Keeps only the text before the first colon. For example, "K1:3" becomes "K1",
                // which stops the terminal part from being duplicated when GetMergedTerminalName
                // later appends ":" and the name.
                rawDeviceDesignation = rawDeviceDesignation.Split(':')[0];
            }
            xmlItem3D.IEC81346_device_designation = exportInfo.DeviceTag.IsActive ? rawDeviceDesignation : string.Empty;
            xmlItem3D.name = P8Utils.GetProperty(storableObj, Properties.Placement3D.PlctName);
        }

        /// <summary>
        /// Rail variant of ReadLocationNames. It is gated by IsAvailable instead of IsActive,
        /// copies the device designation without splitting at ':', and sets no name.
        /// </summary>
        public static void ReadLocationForRails(XmlRail3D xmlItem3D, StorableObject storableObj, ExportInfo exportInfo)
        {
            xmlItem3D.IEC81346_function_assignment = exportInfo.FunctionalAssigment.IsAvailable ? P8Utils.GetProperty(storableObj, Properties.Placement3D.PlctFunctionAssignment) : string.Empty;
            xmlItem3D.IEC81346_higher_level_assignment = exportInfo.HigherLevelFunction.IsAvailable ? P8Utils.GetProperty(storableObj, Properties.Placement3D.PlctHigherLevelAssignment) : string.Empty;
            xmlItem3D.IEC81346_installation_site = exportInfo.InstalationSite.IsAvailable ? P8Utils.GetProperty(storableObj, Properties.Placement3D.PlctInstallationSite) : string.Empty;
            xmlItem3D.IEC81346_location_name = exportInfo.MountingLocation.IsAvailable ? P8Utils.GetProperty(storableObj, Properties.Placement3D.PlctLocationName) : string.Empty;
            xmlItem3D.IEC81346_user_defined_structure = exportInfo.UserDefinedStructure.IsAvailable ? P8Utils.GetProperty(storableObj, Properties.Placement3D.PlctUserDefinedStructure) : string.Empty;
            xmlItem3D.IEC81346_device_designation = exportInfo.DeviceTag.IsAvailable ? P8Utils.GetProperty(storableObj, Properties.Placement3D.PlctDeviceDesignation) : string.Empty;
        }
    }
}
