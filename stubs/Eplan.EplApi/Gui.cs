// Stand-in of EPLAN's Eplan.EplApi.Gui ribbon: tabs, command groups and commands kept in memory.
using System.Collections.Generic;
using System.Linq;

namespace Eplan.EplApi.Gui
{
    public class RibbonBar
    {
        internal static readonly List<RibbonTab> AllTabs = new List<RibbonTab>();

        public RibbonTab[] Tabs => AllTabs.ToArray();

        public RibbonTab GetTab(string name) => AllTabs.FirstOrDefault(t => t.Name == name);

        public RibbonTab AddTab(string name)
        {
            var tab = new RibbonTab(name);
            AllTabs.Add(tab);
            return tab;
        }

        public RibbonIcon AddIcon(string path) => new RibbonIcon(path);
    }

    public class RibbonIcon
    {
        public RibbonIcon(string path) { Path = path; }

        public string Path { get; }
    }

    public class RibbonTab
    {
        private readonly List<RibbonCommandGroup> _groups = new List<RibbonCommandGroup>();

        internal RibbonTab(string name) { Name = name; }

        public string Name { get; }

        public RibbonCommandGroup[] CommandGroups => _groups.ToArray();

        public RibbonCommandGroup GetCommandGroup(string name) => _groups.FirstOrDefault(g => g.Name == name);

        public RibbonCommandGroup AddCommandGroup(string name)
        {
            var group = new RibbonCommandGroup(this, name);
            _groups.Add(group);
            return group;
        }

        internal void RemoveGroup(RibbonCommandGroup group) => _groups.Remove(group);

        public void Remove() => RibbonBar.AllTabs.Remove(this);
    }

    public class RibbonCommandGroup
    {
        private readonly RibbonTab _tab;
        private readonly Dictionary<int, RibbonCommand> _commands = new Dictionary<int, RibbonCommand>();
        private int _nextId;

        internal RibbonCommandGroup(RibbonTab tab, string name)
        {
            _tab = tab;
            Name = name;
        }

        public string Name { get; }

        public Dictionary<int, RibbonCommand> Commands => new Dictionary<int, RibbonCommand>(_commands);

        /// <summary>
        /// The stub ignores bWithSubCommands and returns the same copy of the group's commands
        /// either way.
        /// </summary>
        public Dictionary<int, RibbonCommand> GetCommands(bool bWithSubCommands) => Commands;

        public RibbonCommand AddCommand(string text, string actionCommandLine) => AddCommand(text, actionCommandLine, null);

        public RibbonCommand AddCommand(string text, string actionCommandLine, RibbonIcon icon)
        {
            var command = new RibbonCommand(this, ++_nextId, text, actionCommandLine, icon);
            _commands.Add(command.Id, command);
            return command;
        }

        internal void RemoveCommand(RibbonCommand command) => _commands.Remove(command.Id);

        public void Remove() => _tab.RemoveGroup(this);
    }

    public class RibbonCommand
    {
        private readonly RibbonCommandGroup _group;

        /// <summary>
        /// The icon argument is dropped, so a command built by this stub has no icon.
        /// </summary>
        internal RibbonCommand(RibbonCommandGroup group, int id, string text, string actionCommandLine, RibbonIcon icon)
        {
            _group = group;
            Id = id;
            Text = text;
            ActionCommandLine = actionCommandLine;
        }

        public int Id { get; }

        public string Text { get; }

        public string ActionCommandLine { get; }

        public void Remove() => _group.RemoveCommand(this);
    }
}
