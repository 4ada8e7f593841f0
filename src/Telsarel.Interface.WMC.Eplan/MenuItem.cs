/*
 * Holds a menu item's display name, action name and icon path. All three are set once in the
 * constructor and exposed read-only.
 */
namespace Telsarel.Interface.WMC.Eplan {
    public class MenuItem {
        private readonly string _menuItemName;
        private readonly string _actionName;
        private readonly string _pathToIcon;

        public MenuItem(string menuName, string actionName, string pathToIcon) {
            _menuItemName = menuName;
            _actionName = actionName;
            _pathToIcon = pathToIcon;
        }

        public string MenuItemName {
            get { return _menuItemName; }
        }

        public string ActionName {
            get { return _actionName; }
        }

        public string PathToIcon {
            get { return _pathToIcon; }
        }
    }
}
