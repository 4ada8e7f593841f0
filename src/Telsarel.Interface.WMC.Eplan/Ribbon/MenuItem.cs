/*
 * Immutable holder for a ribbon menu entry: its display name, the action it runs and an icon path,
 * all fixed by the constructor.
 */
using System.Windows;
using Telsarel.Interface.WMC.Eplan.Resources;

namespace Telsarel.Interface.WMC.Eplan.Ribbon
{
    public class MenuItem
    {
        public string MenuItemName { get; }

        public string ActionName { get; }

        public string PathToIcon { get; }

        public MenuItem(string menuName, string actionName, string pathToIcon)
        {
            MenuItemName = menuName;
            ActionName = actionName;
            PathToIcon = pathToIcon;
        }
    }
}
