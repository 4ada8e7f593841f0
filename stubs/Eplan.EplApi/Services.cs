// Stand-in of EPLAN's services (Eplan.EplApi.HEServices and the finders of Eplan.EplApi.DataModel): selection,
// object search, device creation, 3D naming and the steps around changes. Plain code on the in-memory project.
using System;
using System.Collections.Generic;
using System.Linq;
using Eplan.EplApi.DataModel;
using Eplan.EplApi.DataModel.E3D;
using Eplan.EplApi.DataModel.EObjects;

namespace Eplan.EplApi.DataModel
{
    public class FunctionsFilter
    {
        internal UniversalPropertyList PropertyList { get; private set; }

        public void SetFilteredPropertyList(FunctionBasePropertyList propertyList) => PropertyList = propertyList;

        internal bool Matches(StorableObject storableObject) =>
            PropertyList == null || PropertyList.Set.All(p => Equals(storableObject.GetRaw(p.Key, 0), p.Value));
    }

    public class DMObjectsFinder
    {
        private readonly Project _project;

        public DMObjectsFinder(Project project) { _project = project; }

        /// <summary>
        /// The filter is ignored here: every article reference of the project is returned.
        /// </summary>
        public ArticleReference[] GetArticleReferences(object filter) => _project.Objects.OfType<ArticleReference>().ToArray();

        public Function[] GetFunctions(FunctionsFilter filter) =>
            _project.Objects.OfType<Function>().Where(f => filter?.Matches(f) ?? true).ToArray();

        /// <summary>
        /// The page filter is ignored in this stub.
        /// </summary>
        public Function[] GetFunctions(FunctionsFilter filter, object pageFilter) => GetFunctions(filter);

        public TerminalStrip[] GetTerminalStrips(FunctionsFilter filter) => GetFunctions(filter).OfType<TerminalStrip>().ToArray();
    }
}

namespace Eplan.EplApi.HEServices
{
    public class SelectionSet
    {
        /// <summary>Set by the host: the current project and the selected objects.</summary>
        public static Project HostProject { get; set; }

        public static List<StorableObject> HostSelection { get; } = new List<StorableObject>();

        public bool LockProjectByDefault { get; set; }

        public bool LockSelectionByDefault { get; set; }

        public Project[] SelectedProjects => HostProject == null ? new Project[0] : new[] { HostProject };

        public StorableObject[] Selection => HostSelection.ToArray();

        /// <summary>The selection and, for a selected project, page or strip, what it holds.</summary>
        public StorableObject[] SelectionRecursive =>
            HostSelection.SelectMany(o => o is Project p ? new StorableObject[] { p }.Concat(p.Objects)
                                        : o is Page page ? new StorableObject[] { page }.Concat(page.Functions)
                                        : new[] { o }).Distinct().ToArray();

        /// <summary>
        /// bAskUser is ignored; no dialog is shown and the host-set project comes back, or null.
        /// </summary>
        public Project GetCurrentProject(bool bAskUser) => HostProject;
    }

    public class DeviceService
    {
        /// <summary>Creates the functions of a part: for a terminal part the terminal with its article reference.</summary>
        public Function[] CreateDevice(Project project, string partNr, string variantNr, FunctionPropertyList properties)
        {
            var terminal = project.Add(new Terminal());
            foreach (var value in properties.Set) terminal.SetRaw(value.Key, 0, value.Value);
            terminal.SetRaw(20188, 0, "45/1/1");
            terminal.AddArticleReference(partNr, variantNr, 1, true);
            var strip = project.Objects.OfType<TerminalStrip>().FirstOrDefault(s => s.Name == (string)terminal.GetRaw(20006, 0));
            if (strip != null) terminal.Link("strip", strip);
            return new Function[] { terminal };
        }

        /// <summary>
        /// Empty in the stub; the device is not updated from parts data.
        /// </summary>
        public void UpdateDevice(StorableObject device) { }
    }

    public class Edit
    {
        /// <summary>
        /// Empty in the stub; nothing is redrawn.
        /// </summary>
        public void RedrawGed() { }
    }

    public class Placement3DService
    {
        public Drilling[] GetDrillingsFromDrillingPattern(Placement3D placement) => placement.Children.OfType<Drilling>().ToArray();
    }

    /// <summary>Names 3D objects: the full name follows the visible name.</summary>
    public class NameService3D : IDisposable
    {
        private readonly List<Function3D> _objects = new List<Function3D>();

        public NameService3D(InstallationSpace installationSpace) { }

        public void AdjustFullName(Function3D function3D) => _objects.Add(function3D);

        public void AdjustVisibleName(Function3D function3D) => _objects.Add(function3D);

        public void EvaluateAndSetAllNames()
        {
            foreach (var o in _objects) o.SetRaw(20001, 0, o.VisibleName);
        }

        public void EvaluateAndSetAllVisibleNames() { }

        public void Dispose() { }
    }

    public class ProjectSettings
    {
        public ProjectSettings(Project project) { }

        /// <summary>
        /// Empty in the stub; no settings are read from the file.
        /// </summary>
        public void ReadSettings(string path) { }
    }

    /// <summary>Project corrections: "TerminalStrips" creates the strip definitions that terminals name and the project lacks.</summary>
    public class ProjectManagement
    {
        public void CorrectProjectItems(Project project, string scheme)
        {
            foreach (var terminal in project.Objects.OfType<Terminal>().Where(t => t.IsMainTerminal && t.TerminalStrip == null).ToList())
            {
                var deviceTag = (string)terminal.GetRaw(20006, 0);
                var strip = project.Objects.OfType<TerminalStrip>().FirstOrDefault(s => s.Name == deviceTag);
                if (strip == null)
                {
                    strip = project.Add(new TerminalStrip());
                    strip.SetRaw(20001, 0, deviceTag);
                    strip.SetRaw(20006, 0, deviceTag);
                }
                terminal.Link("strip", strip);
            }
        }
    }
}
