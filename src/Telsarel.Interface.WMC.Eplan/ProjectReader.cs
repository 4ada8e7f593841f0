/*
 * Reads functions from an EPLAN project, keeping only those on circuit or single-line circuit
 * pages or on no page, and merges them into MergedFunction groups. A reader works on the project
 * given to it or on the current project. Read must run before GetDevices, which otherwise iterates
 * an unset array. GetDevices returns the merged groups whose first winner is a non-terminal
 * function. Static helpers correct and list the project's terminal strips sorted by full name, and
 * can create a strip for each top-level terminal.
 */
using System.Collections.Generic;
using Eplan.EplApi.Base;
using Eplan.EplApi.DataModel;
using Eplan.EplApi.DataModel.EObjects;
using Eplan.EplApi.DataModel.Graphics;
using Eplan.EplApi.HEServices;
using Telsarel.Interface.WMC.Configuration;
using Telsarel.Interface.WMC.Eplan.Utils;
using Telsarel.Interface.WMC.Framework;

namespace Telsarel.Interface.WMC.Eplan
{
    internal class TerminalStripComparer : IComparer<TerminalStrip>
    {
        public int Compare(TerminalStrip x, TerminalStrip y)
        {
            // Orders strips by the text of their full function name, using the current culture's
            // string comparison.
            return x.Properties.FUNC_FULLNAME.ToString().CompareTo(y.Properties.FUNC_FULLNAME);
        }
    }

    public class ProjectReader
    {
        private readonly Project _project;
        private MergedFunction[] _mergedFunctions;

        public ProjectReader()
        {
            // The current project is taken from the selection set once, at construction.
            _project = new SelectionSet().GetCurrentProject(false);
        }

        public ProjectReader(Project project)
        {
            _project = project;
        }

        public Project GetCurrentProject()
        {
            return new SelectionSet().GetCurrentProject(false);
        }

        public Terminal GetTerminalById(string id)
        {
            // Linear scan over every terminal found with an empty functions filter; the first one
            // whose object id equals the given id wins, and null means none matched.
            var terminals = new DMObjectsFinder(_project).GetTerminals(new FunctionsFilter());
            foreach (var t in terminals)
            {
                if (P8Utils.GetObjectId(t) == id)
                {
                    return t;
                }
            }
            return null;
        }

        public void Read(Progress progress)
        {
            var functions = ReadFunctions(_project);

            // merge functions with PP functions
            _mergedFunctions = MergedFunction.CreateMergedFunctions(functions.ToArray());
        }


        /// <summary>
        /// WMC requires a terminal strip for each page and thus for each function.
        /// This method therefore generates the required terminal strips.
        /// </summary>
        private static void GenerateMissingTerminalStrips(Project project, Progress progress)
        {
           var functions = ReadFunctions(project);
            progress.SetNeededSteps(functions.Count);
            foreach (var function in functions)
            {
                progress.Step(1);
                // Only top-level terminal functions get a strip; terminals with a parent function
                // and all other categories are skipped, though each still counts as a progress
                // step.
                if (function.Category != Function.Enums.Category.Terminal || function.ParentFunction != null)
                {
                    continue;
                }
                var terminalStrip = new TerminalStrip();
                if (function.Page != null)
                {
                    terminalStrip.Create(function.Page, new FunctionDefinition(function.Project, Function.Enums.Category.TerminalStrip, 1, 1));
                    terminalStrip.Name = function.Properties.FUNC_FULLDEVICETAG;
                }
            }
        }

        public static List<TerminalStrip> GetTerminalStrips(Project project, Progress progress)
        {
            // Terminal strips are corrected in the project before they are collected.
            new DeviceService().CorrectTerminalStrips(project, true, true, true);
            new FunctionsFilter().Category = Function.Enums.Category.TerminalStrip;
            var terminalStrips = new List<TerminalStrip>(new DMObjectsFinder(project).GetTerminalStrips());
            var wmcConfig = ServiceProvider.GetService<IConfigManager>();
            // Strips placed as symbol fragments are dropped unless the setting reads "true" in any
            // letter case; a missing setting drops them too.
            if (wmcConfig.GlobalConfig.Mapping.TerminalStrips.ExportTerminalStripsWithGraphicalRepresentationType == null ||
                !wmcConfig.GlobalConfig.Mapping.TerminalStrips.ExportTerminalStripsWithGraphicalRepresentationType.ToLower().Equals(true.ToString().ToLower()))
            {
                terminalStrips.RemoveAll(ts => ts.ManualPlacementType == DocumentTypeManager.DocumentType.SymbolFragment);
            }
            terminalStrips.Sort(new TerminalStripComparer());
            return terminalStrips;
        }

        public List<MergedFunction> GetDevices()
        {
            var list = new List<MergedFunction>();
            foreach (var mf in _mergedFunctions)
            {
                var f = mf.FirstWinner as Function;
                // The as-cast yields null when the first winner is not a Function, and such groups
                // are left out along with terminals.
                if (f != null && f.Category != Function.Enums.Category.Terminal)
                {
                    list.Add(mf);
                }
            }
            return list;
        }

        private static List<Function> ReadFunctions(Project project)
        {
            var functionsArray = new DMObjectsFinder(project).GetFunctions(new FunctionsFilter());
            var functions = new List<Function>();
            foreach (var function in functionsArray)
            {
                if (CheckPageType(function))
                {
                    functions.Add(function);
                }
            }
            return functions;
        }

        private static bool CheckPageType(Function function)
        {
            if (function != null)
            {
                // Functions with no page are kept, as are those on circuit or single-line circuit
                // pages; a null function is rejected.
                if (function.Page == null || (function.Page.PageType == DocumentTypeManager.DocumentType.Circuit || function.Page.PageType == DocumentTypeManager.DocumentType.CircuitSingleLine))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
