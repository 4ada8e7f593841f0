/*
 * Keeps a title and menu list in static fields and, once the constructor has subscribed to the
 * OnMainStart event, builds the menu and toolbar from them when that event fires. A later instance
 * overwrites the static fields that every subscription reads.
 */
using System.Collections.Generic;
using Eplan.EplApi.ApplicationFramework;

namespace Telsarel.Interface.WMC.Eplan
{
    public class MainStartListener
    {
        private static string _title;
        private readonly EventHandler _eventHandler = new EventHandler();
        private static List<MenuItem> _menuData = new List<MenuItem>();

        public MainStartListener(string title, List<MenuItem> menuData)
        {
            _title = title;
            _menuData = menuData;
            _eventHandler.SetEvent("Eplan.EplApi.OnMainStart");
            _eventHandler.EplanEvent += _eventHandler_EplanEvent;

        }

        private static void _eventHandler_EplanEvent(IEventParameter iEventParameter)
        {
            CreateMenuAndToolbar(_title, _menuData);

        }

        public static void CreateMenuAndToolbar(string title, List<MenuItem> menuData)
        {
            Gui.CreateMenuAndToolbar(title, menuData);
        }
    }
}
