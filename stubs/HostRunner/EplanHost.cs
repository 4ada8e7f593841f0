// Stand-in of the EPLAN host program: loads the add-in assembly, registers it and its actions by reflection,
// calls the add-in and fires the events in EPLAN's order, runs an action and ends the session.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Eplan.EplApi.ApplicationFramework;
using Eplan.EplApi.Base;
using Eplan.EplApi.DataModel;
using Eplan.EplApi.EServices;
using Eplan.EplApi.Gui;
using Eplan.EplApi.HEServices;

namespace Eplan.HostRunner
{
    public class EplanHost
    {
        public const string AddInSetting = "STATION.AF.ApiModules.GalvitecConfiguratorInterface";

        private readonly TextWriter _out;
        private readonly List<IEplAddIn> _addIns = new List<IEplAddIn>();

        public EplanHost(TextWriter output)
        {
            _out = output;
        }

        public Dictionary<string, IEplAction> Actions { get; } = new Dictionary<string, IEplAction>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// EPLAN's main start, then the add-in registered and loaded in the running session as EPLAN does
        /// (OnRegister, OnInit, actions, OnInitGui): the add-in itself does its main-start work then.
        /// </summary>
        public void Start(string addInPath)
        {
            Guarded(() => Eplan.EplApi.ApplicationFramework.EventHandler.Fire("Eplan.EplApi.OnMainStart"));
            addInPath = Path.GetFullPath(addInPath);
            new Settings().SetStringSetting(AddInSetting, addInPath, 0);
            var assembly = Assembly.LoadFrom(addInPath);
            Type[] loaded;
            try
            {
                loaded = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // the WPF windows do not load here (no WPF under Mono)
                loaded = e.Types.Where(t => t != null).ToArray();
            }
            var types = loaded.Where(Loads).Where(t => t.IsClass && !t.IsAbstract).ToList();

            foreach (var type in types.Where(t => typeof(IEplAddIn).IsAssignableFrom(t)))
            {
                var addIn = (IEplAddIn)Activator.CreateInstance(type);
                var loadOnStart = false;
                // The flag set here is ignored and every add-in found is initialised. EPLAN uses
                // it to decide loading at later starts.
                addIn.OnRegister(ref loadOnStart);
                _addIns.Add(addIn);
            }

            foreach (var addIn in _addIns) addIn.OnInit();

            foreach (var type in types.Where(t => typeof(Message).IsAssignableFrom(t)))
            {
                var message = (Message)Activator.CreateInstance(type);
                string creator = null;
                IMessage.Region region = 0;
                IMessage.Classification classification = 0;
                int id = 0, ordinal = 0;
                message.OnRegister(ref creator, ref region, ref id, ref classification, ref ordinal);
                PrjMessagesRegisteredCollection.Registered[((int)region, id)] = message;
            }

            foreach (var type in types.Where(t => typeof(IEplAction).IsAssignableFrom(t)))
            {
                var action = (IEplAction)Activator.CreateInstance(type);
                string name = null;
                var ordinal = 0;
                // The ordinal is ignored: a later action with the same name replaces the earlier
                // one. EPLAN keeps the higher ordinal.
                if (!action.OnRegister(ref name, ref ordinal) || string.IsNullOrEmpty(name)) continue;
                Actions[name] = action;
                CommandLineInterpreter.Register(name, action.Execute);
            }

            foreach (var addIn in _addIns) Guarded(() => addIn.OnInitGui());
        }

        /// <summary>Opens a project file and makes it the current project, selected as a whole or by the objects named.</summary>
        public Project Open(string projectPath, IEnumerable<int> selection)
        {
            var project = ProjectManager.Open(projectPath);
            SelectionSet.HostProject = project;
            PathInfo.HostMacros = Path.GetDirectoryName(project.ProjectLinkFilePath);
            SelectionSet.HostSelection.Clear();
            var numbers = selection?.ToList() ?? new List<int>();
            SelectionSet.HostSelection.AddRange(numbers.Count == 0
                ? new StorableObject[] { project }
                : numbers.Select(n => StorableObject.FromStringIdentifier($"{project.DatabaseIdentifier}/{n}")).Where(o => o != null));
            return project;
        }

        /// <summary>Prints the project's messages with their message class's text.</summary>
        public void PrintMessages(Project project)
        {
            foreach (var message in PrjMessagesCollection.Of(project))
            {
                PrjMessagesRegisteredCollection.Registered.TryGetValue((message.GetGroup(), message.GetId()), out var registered);
                var text = registered?.GetMessageText().Replace("%1!s!", message.Text) ?? message.Text;
                _out.WriteLine($"Project message {message.GetGroup()}/{message.GetId()}: {text} [{message.Object1}]");
            }
        }

        /// <summary>Runs an action by name with Name=Value parameters.</summary>
        public bool Run(string actionName, IEnumerable<string> parameters)
        {
            var context = new ActionCallingContext();
            foreach (var parameter in parameters)
            {
                var i = parameter.IndexOf('=');
                if (i > 0) context.AddParameter(parameter.Substring(0, i), parameter.Substring(i + 1));
            }
            _out.WriteLine($"Action {actionName}:");
            var result = false;
            Guarded(() => result = new CommandLineInterpreter().Execute(actionName, context));
            _out.WriteLine($"Action {actionName} returned {result}");
            return result;
        }

        /// <summary>Ends the session: main end, then the add-ins' exit.</summary>
        public void End()
        {
            Guarded(() => Eplan.EplApi.ApplicationFramework.EventHandler.Fire("Eplan.EplApi.OnMainEnd"));
            foreach (var addIn in _addIns) Guarded(() => addIn.OnExit());
        }

        private static bool Loads(Type type)
        {
            try
            {
                typeof(object).IsAssignableFrom(type); // sets up the parent classes
                return true;
            }
            catch (TypeLoadException)
            {
                return false; // a WPF window: no WPF under Mono
            }
        }

        /// <summary>EPLAN catches what an add-in throws and reports it.</summary>
        private void Guarded(Action call)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                _out.WriteLine($"EPLAN: the add-in raised {e.GetType().Name}: {e.Message}");
                if (Environment.GetEnvironmentVariable("HOST_TRACE") != null) _out.WriteLine(e);
            }
        }

        public void PrintRibbon()
        {
            var tabs = new RibbonBar().Tabs;
            if (tabs.Length == 0) _out.WriteLine("Ribbon: (empty)");
            foreach (var tab in tabs)
            {
                _out.WriteLine($"Ribbon tab: {tab.Name}");
                foreach (var group in tab.CommandGroups)
                {
                    _out.WriteLine($"  Group: {group.Name}");
                    foreach (var command in group.Commands.Values)
                    {
                        _out.WriteLine($"    Command: {command.Text} -> {command.ActionCommandLine}");
                    }
                }
            }
        }

        public void PrintActions()
        {
            _out.WriteLine("Registered actions: " + string.Join(", ", Actions.Keys.OrderBy(k => k)));
        }
    }
}
