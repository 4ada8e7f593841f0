/*
 * Static helpers between the EPLAN API and the add-on. They locate the add-on folder from EPLAN
 * settings, import the add-on's user-defined property definitions into a project, read
 * manufacturer and property values, compute rotation angles, and classify a selection set as panel
 * or schema and by selection kind. Hierarchy lookups read a project property chosen by the
 * function's type, extract five-digit ids in angle brackets and remap some of them through a fixed
 * table. ImportUserDefinedProperties depends on GetAddonPath, and GetEcadTypeValue depends on the
 * recursive HasArticleReferences walk.
 */
using Eplan.EplApi.ApplicationFramework;
using Eplan.EplApi.Base;
using Eplan.EplApi.DataModel;
using Eplan.EplApi.DataModel.E3D;
using Eplan.EplApi.DataModel.EObjects;
using Eplan.EplApi.HEServices;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;


namespace Telsarel.Interface.WMC.Eplan.Utils
{
    /// <summary>
    /// Gets the add-on paths.
    /// </summary>
    public static class P8Utils
    {
        /// <summary>
        /// Project property ids read by GetHierarchyIds: the terminal id is used for terminals and
        /// terminal strips, and the device id for every other function.
        /// </summary>
        private const int HierarchyDeviceTypePropertyId = 10059;
        private const int TerminalHierarchyPropertyId = 10079;
        private const int DeviceHierarchyPropertyId = 10075;

        /// <summary>
        /// Gets the path to the add-on.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.Exception">Can't find Galvitec Configurator Add-on settings!</exception>
        public static string GetAddonPath()
        {
            var configuration = new Settings();
            const string settingName = "STATION.AF.ApiModules.GalvitecConfiguratorInterface";

            // A missing setting is a hard error, while a setting with no values yields null, so
            // callers must handle both outcomes.
            if (!configuration.ExistSetting(settingName))
            {
                throw new Exception("Can't find Galvitec Configurator Add-on settings!");
            }

            // Only the first stored value is used and its directory is returned, so the setting is
            // expected to hold a file path inside the add-on folder.
            if (configuration.GetCountOfDefaultValues(settingName) > 0)
            {return Path.GetDirectoryName(configuration.GetStringSetting(settingName, 0));        }

            return null;
        }

        /// <summary>
        /// Checks if the required properties are existing in the project and importing them.
        /// </summary>
        /// <param name="project">The project.</param>
        public static void ImportUserDefinedProperties(Project project)
        {
            // Any definition whose name starts with Galvitec is taken to mean the import already
            // ran, so nothing is re-imported even if only some of the definitions exist.
            if (project.UserDefinedPropertyDefinitions.Any(d => d.IdentifyingName.StartsWith("Galvitec")))
            {
                return;
            }

            // GetAddonPath throws when the setting is missing, and that exception propagates from
            // here; only a setting without values leads to the silent return below.
            var addonPath = GetAddonPath();
            if (addonPath == null)
            {
                return;
            }

            // The definitions file lives in the Resources folder beside the add-on. The project is
            // addressed by its link file path, and Overwrite 0 is passed to the import action.
            var xmlPath = Path.Combine(addonPath, "Resources", "PcPr.WMC_Properties.xml");
            var context = new ActionCallingContext();
            context.AddParameter("XMLFile", xmlPath);
            context.AddParameter("Project", project.ProjectLinkFilePath);
            context.AddParameter("Overwrite", "0");
            new CommandLineInterpreter(false).Execute("XEsUserPropertiesImportAction", context);
        }

        /// <summary>
        /// Gets the name of the manufacturer.
        /// </summary>
        /// <param name="articleReference">The article reference.</param>
        /// <returns>
        ///   <c>System.String.getManufacturer</c>
        /// </returns>
        public static string GetManufacturer(this ArticleReference articleReference)
        {
            // Falls back in order from manufacturer name to manufacturer property to Unknown. A
            // missing article also yields Unknown, so callers never receive a null or blank
            // string.
            var article = articleReference.Article;
            if (article == null)
            {
                return "Unknown";
            }

            string manufacturer = string.Empty;

            if (!article.Properties.ARTICLE_MANUFACTURER_NAME.IsEmpty)
            {
                manufacturer = article.Properties.ARTICLE_MANUFACTURER_NAME.ToString();
            }

            if (string.IsNullOrWhiteSpace(manufacturer) && !article.Properties.ARTICLE_MANUFACTURER.IsEmpty)
            {
                manufacturer = article.Properties.ARTICLE_MANUFACTURER.ToString();
            }

            if (string.IsNullOrWhiteSpace(manufacturer))
            {
                manufacturer = "Unknown";
            }

            return manufacturer;
        }

        /// <summary>
        /// Gets the internal Value of the given property.
        /// </summary>
        public static string TryGetPropertyValue(this PropertyValue propertyValue)
        {
            // Empty properties and properties whose text is only whitespace both map to null, so
            // callers only need to test for null.
            return propertyValue.IsEmpty || string.IsNullOrWhiteSpace(propertyValue.ToString()) ? null : propertyValue.ToString();
        }

        /// <summary>
        /// Remaps six ids from the hierarchy property. For example, 10002 becomes 1120 and 10007
        /// becomes 1620; any id not listed, including 10006, passes through unchanged.
        /// </summary>
        private static int MapProjectToFunctionId(int projectId)
        {
            switch (projectId)
            {
                case 10001:
                    {
                        return 1320;
                    }

                case 10002:
                    {
                        return 1120;
                    }

                case 10003:
                    {
                        return 1420;
                    }

                case 10004:
                    {
                        return 1220;
                    }

                case 10005:
                    {
                        return 1720;
                    }

                case 10007:
                    {
                        return 1620;
                    }

                default:
                    {
                        return projectId;
                    }
            }
        }

        /// <summary>
        /// Gets the rotation angle.
        /// </summary>
        /// <param name="placement3D">The placement3d.</param>
        /// <returns>
        ///   <c>System.Double.getRotationAngle</c>
        /// </returns>
        public static double GetRelativeRotationAngle(this Placement3D placement3D)
        {
            // Returns the negated rotation of the macro-relative transformation, in degrees. With
            // M21 = 1 and M11 = 0, Atan2 gives pi/2, so the result is -90; results lie between
            // -180 and 180.
            return (-1) * Math.Atan2(placement3D.RelativeTransformationOfMacro.M21, placement3D.RelativeTransformationOfMacro.M11) * (180.0 / Math.PI);
        }

        /// <summary>
        /// Gets the type of the ecad.
        /// </summary>
        /// <param name="selectionSet">The selection set.</param>
        /// <returns>
        ///   <c>System.String.getEcadTypeValue</c>
        /// </returns>
        public static string GetEcadTypeValue(SelectionSet selectionSet)
        {
            // Any 3D placement anywhere in the selection decides .panel at once; otherwise only
            // the first project found is inspected.
            if (selectionSet.SelectionRecursive.OfType<Placement3D>().Any())
            {
                return ".panel";
            }

            Project project = selectionSet.SelectionRecursive.OfType<Project>().FirstOrDefault();
            if (project != null)
            {
                // A project counts as a panel only if some installation space has an article
                // reference somewhere in its subtree, so installation spaces without articles
                // still yield .schema.
                bool hasInstallationSpace = project.InstallationSpaces.Any(i => HasArticleReferences(i));

                if (!hasInstallationSpace)
                {
                    return ".schema";
                }
                else
                {
                    return ".panel";
                }
            }
            else
            {
                return ".schema";
            }
        }


        /// <summary>
        /// Gets the type of the selection kind of the passed selection set.
        /// </summary>
        /// <param name="selectionSet">The selection set.</param>
        /// <returns>The selection kind.</returns>
        public static SelectionKind GetSelectionKind(SelectionSet selectionSet)
        {
            // Checks run in priority order and the first match wins. An installation space counts
            // only if it is directly selected, while projects, pages and devices are searched
            // recursively, so a selection holding both a project and a page reports Project.
            if (selectionSet.Selection.OfType<InstallationSpace>().Any())
            {
                return SelectionKind.Installationspace;
            }

            if (selectionSet.SelectionRecursive.OfType<Project>().Any())
            {
                return SelectionKind.Project;
            }

            if (selectionSet.SelectionRecursive.OfType<Page>().Any())
            {
                return SelectionKind.Page;
            }

            if (selectionSet.SelectionRecursive.OfType<Placement3D>().Any() || selectionSet.SelectionRecursive.OfType<Function>().Any())
            {
                return SelectionKind.Device;
            }

            // Empty covers both an empty selection and a selection holding none of the checked
            // types.
            return SelectionKind.Empty;
        }

        /// <summary>
        /// Gets the hierarchy IDs.
        /// </summary>
        /// <param name="functionBase">The function base.</param>
        public static List<int> GetHierarchyIds(this IFunctionBase functionBase)
        {
            // The function's own project is used; the current project is the fallback when
            // functionBase is null or has no project.
            var project = ((StorableObject)functionBase)?.Project ?? new SelectionSet().GetCurrentProject(false);
            // default project hierarchy
            int projHierarchyDeviceType = HierarchyDeviceTypePropertyId;

            // get hierarchy depending on the function type
            if (functionBase is Terminal || functionBase is TerminalStrip)
            {
                // Terminals and terminal strips read the terminal hierarchy property; mounting
                // rails and all other functions read the device hierarchy property.
                projHierarchyDeviceType = TerminalHierarchyPropertyId;
            }
            else if (functionBase is MountingRail)
            {
                projHierarchyDeviceType = DeviceHierarchyPropertyId;
            }
            else
            {
                projHierarchyDeviceType = DeviceHierarchyPropertyId;
            }

            return GetHierarchyIds(project, projHierarchyDeviceType);
        }


        private static List<int> GetHierarchyIds(Project project, int projHierarchyDeviceType = HierarchyDeviceTypePropertyId)
        {
            // The property text holds five-digit ids in angle brackets. For example,
            // "<10002><10005>" matches 10002 and 10005, which map to [1120, 1720]; text outside
            // the brackets and ids of other lengths are ignored.
            var hierarchy = (string)project.Properties[new AnyPropertyId(projHierarchyDeviceType)];
            var matches = Regex.Matches(hierarchy, "<([0-9]{5})>");
            var ids = new List<int>();
            foreach (Match match in matches)
            {
                // int.Parse cannot fail here because each captured group holds exactly five
                // digits.
                var functionBaseId = MapProjectToFunctionId(int.Parse(match.Groups[1].Value));
                ids.Add(functionBaseId);
            }

            return ids;
        }

        internal static bool HasArticleReferences(Placement3D installationSpace)
        {
            // Depth-first search that stops at the first descendant carrying at least one article
            // reference; each child without references is searched recursively before moving to
            // the next child.
            foreach (Placement3D child in installationSpace.Children)
            {
                if (child is IArticleUser articleUser && articleUser.ArticleReferences.Any())
                {
                    return true;
                }

                if (HasArticleReferences(child))
                {
                    return true;
                }

            }
            return false;

        }
    }
}
