// Stand-in of EPLAN's Eplan.EplApi.ApplicationFramework (the host's add-in, action, event and settings API).
// Plain in-memory objects: only the members that the add-in calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eplan.EplApi.ApplicationFramework
{
    public interface IEplAddIn
    {
        bool OnRegister(ref bool bLoadOnStart);
        bool OnUnregister();
        bool OnInit();
        bool OnInitGui();
        bool OnExit();
    }

    public interface IEplAction
    {
        bool OnRegister(ref string Name, ref int Ordinal);
        bool Execute(ActionCallingContext oActionCallingContext);
        void GetActionProperties(ref ActionProperties actionProperties);
    }

    public class ActionProperties
    {
    }

    public class ActionCallingContext
    {
        private readonly Dictionary<string, string> _parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly ContextParameter _contextParameter = new ContextParameter();

        public void AddParameter(string name, string value) { _parameters[name] = value; }

        public bool GetParameter(string name, ref string value)
        {
            if (!_parameters.TryGetValue(name, out var found)) return false;
            value = found;
            return true;
        }

        public ContextParameter GetContextParameter() => _contextParameter;
    }

    public interface IEventParameter
    {
    }

    public class EventParameterString : IEventParameter
    {
        public string String { get; set; }
    }

    public delegate void EplanEventHandler(IEventParameter iEventParameter);

    /// <summary>Subscribes to a named EPLAN event; the host fires it with <see cref="Fire"/>.</summary>
    public class EventHandler
    {
        private static readonly List<EventHandler> Handlers = new List<EventHandler>();

        private readonly string _eventName;

        public EventHandler(string eventName)
        {
            _eventName = eventName;
            lock (Handlers) Handlers.Add(this);
        }

        public event EplanEventHandler EplanEvent;

        public static void Fire(string eventName, IEventParameter parameter = null)
        {
            List<EventHandler> handlers;
            lock (Handlers) handlers = Handlers.Where(h => h._eventName == eventName).ToList();
            foreach (var handler in handlers) handler.EplanEvent?.Invoke(parameter);
        }
    }

    /// <summary>EPLAN's settings, kept in memory for the session.</summary>
    public class Settings
    {
        private static readonly Dictionary<string, List<string>> Values = new Dictionary<string, List<string>>();

        public bool ExistSetting(string name) { lock (Values) return Values.ContainsKey(name); }

        public int GetCountOfDefaultValues(string name) { lock (Values) return Values.TryGetValue(name, out var v) ? v.Count : 0; }

        public string GetStringSetting(string name, int index)
        {
            lock (Values) return Values.TryGetValue(name, out var v) && index < v.Count ? v[index] : string.Empty;
        }

        public int GetNumericSetting(string name, int index) => int.TryParse(GetStringSetting(name, index), out var i) ? i : 0;

        public void SetStringSetting(string name, string value, int index)
        {
            lock (Values)
            {
                if (!Values.TryGetValue(name, out var v)) Values[name] = v = new List<string>();
                while (v.Count <= index) v.Add(string.Empty);
                v[index] = value;
            }
        }
    }

    /// <summary>
    /// Runs actions by name: the add-in's (the host registers them) and the few of EPLAN's own that the add-in calls.
    /// </summary>
    public class CommandLineInterpreter
    {
        private static readonly Dictionary<string, Func<ActionCallingContext, bool>> Actions =
            new Dictionary<string, Func<ActionCallingContext, bool>>(StringComparer.OrdinalIgnoreCase)
            {
                ["XEsUserPropertiesImportAction"] = ImportUserProperties,
                ["GfDialogManagerShow"] = c => Print("dialog shown", c),
                ["GfDialogManagerHide"] = c => Print("dialog hidden", c),
                ["SaveWorkspaceAction"] = c => true,
            };

        public CommandLineInterpreter() { }

        /// <summary>
        /// bShowProgress is ignored here, so no progress is ever shown, while EPLAN shows a
        /// progress display when it is true.
        /// </summary>
        public CommandLineInterpreter(bool bShowProgress) { }

        /// <summary>
        /// EPLAN offers far more built-in actions than the four listed above, but here any other
        /// name is unknown unless registered, so Execute returns false for it.
        /// </summary>
        public static void Register(string name, Func<ActionCallingContext, bool> action) { lock (Actions) Actions[name] = action; }

        /// <summary>A command line: the action's name, then /Name:Value parameters.</summary>
        public bool Execute(string strAction)
        {
            var parts = strAction.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var context = new ActionCallingContext();
            foreach (var parameter in parts.Skip(1).Where(p => p.StartsWith("/") && p.Contains(":")))
            {
                context.AddParameter(parameter.Substring(1, parameter.IndexOf(':') - 1), parameter.Substring(parameter.IndexOf(':') + 1));
            }
            return Execute(parts[0], context);
        }

        private static bool Print(string what, ActionCallingContext context)
        {
            string name = null;
            context.GetParameter("DialogName", ref name);
            Console.WriteLine($"[EPLAN] {what}: {name}");
            return true;
        }

        /// <summary>Adds the user-defined property definitions of the XML file to the project.</summary>
        private static bool ImportUserProperties(ActionCallingContext context)
        {
            string file = null, projectPath = null;
            context.GetParameter("XMLFile", ref file);
            context.GetParameter("Project", ref projectPath);
            var project = DataModel.ProjectManager.Opened.FirstOrDefault(p => p.ProjectLinkFilePath == projectPath);
            if (project == null || !global::System.IO.File.Exists(file)) return false;
            foreach (var property in global::System.Xml.Linq.XDocument.Load(file).Root.Elements("Property"))
            {
                DataModel.UserDefinedPropertyDefinition.Create(project, (string)property.Attribute("name"),
                    (DataModel.PropertyDefinition.PropertyType)Enum.Parse(typeof(DataModel.PropertyDefinition.PropertyType), (string)property.Attribute("type")));
            }
            return true;
        }

        public bool Execute(string strAction, ActionCallingContext oContext)
        {
            Func<ActionCallingContext, bool> action;
            lock (Actions)
            {
                if (!Actions.TryGetValue(strAction, out action)) return false;
            }
            return action(oContext);
        }
    }
}
