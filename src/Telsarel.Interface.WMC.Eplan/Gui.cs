/*
 * Builds and removes the application's custom menu entries and toolbar buttons from a list of
 * items, each with a display name, an action name and an icon path. CreateMenuAndToolbar does
 * nothing in source-code quiet mode or offline mode. Otherwise it builds the menu first, then the
 * toolbar, which reverses the caller's list in place. Existing toolbar buttons are kept only when
 * their count and tooltips already match the items; otherwise all of them are removed and added
 * again.
 */
using System.Collections.Generic;
using Eplan.EplApi.Gui;
using Eplan.EplApi.System;

namespace Telsarel.Interface.WMC.Eplan
{
    public class Gui
    {
        public static void CreateMenuAndToolbar(string title, List<MenuItem> menuData)
        {
            if (new EplApplication().QuietMode == EplApplication.QuietModes.SourceCodeMode ||
                EplApplication.InOfflineMode)
            {
                return;
            }
            CreateMenu(title, menuData);
            CreateToolbar(menuData);
        }

        private static void CreateToolbar(List<MenuItem> menuData)
        {
            bool exists = false;
            // List.Reverse works in place, so the caller's list is changed;
            // CheckToolbarWithMenuData relies on this reversed order when it walks the buttons
            // from the last index down.
            menuData.Reverse();
            using (var toolbar = new Toolbar())
            {
                if (toolbar.ExistsToolbar(Var.ToolbarName, ref exists))
                {
                    if(CheckToolbarWithMenuData(menuData, toolbar))
                    {
                        return;
                    }
                    RemoveButtons(toolbar);
                    AddButtons(menuData, toolbar);
                }
                else
                {
                    toolbar.CreateCustomToolbar(Var.ToolbarName, Toolbar.ToolBarDockPos.eToolbarTop, 0, 0, false);
                    AddButtons(menuData, toolbar);
                }
            }
        }

        private static void AddButtons(List<MenuItem> menuData, Toolbar oToolbar)
        {
            foreach (var item in menuData)
            {
                oToolbar.AddButton(Var.ToolbarName, 0, item.ActionName, item.PathToIcon, item.MenuItemName);
            }
        }

        private static void RemoveButtons(Toolbar oToolbar)
        {
            // Removes from the highest index down so that each removal leaves the indices still to
            // be removed unchanged; with 3 buttons it removes 2, 1, then 0.
            for (int i = oToolbar.GetCountOfButtons(Var.ToolbarName); i > 0; i--)
            {
                oToolbar.RemoveButton(Var.ToolbarName, i - 1);
            }
        }

        private static bool CheckToolbarWithMenuData(List<MenuItem> menuData, Toolbar oToolbar)
        {
            int buttonCount = oToolbar.GetCountOfButtons(Var.ToolbarName);
            if (menuData.Count != buttonCount)
            {
                return false;
            }
            foreach (var item in menuData)
            {
                // The reversed list is paired with buttons from the last index down: for items A,
                // B, C the list is C, B, A and is checked against tooltips at indices 2, 1 and 0,
                // so button 0 must show A. The comparison is culture-invariant and case-sensitive.
                string button = oToolbar.GetButtonToolTip(Var.ToolbarName, --buttonCount);
                if (string.Compare(item.MenuItemName, button, System.StringComparison.InvariantCulture) != 0)
                {
                    return false;
                }
            }
            return true;
        }

        public static void RemoveToolbar(string toolbarName)
        {
            bool exists = true;
            using (var toolbar = new Toolbar())
            {
                if (toolbar.ExistsToolbar(toolbarName, ref exists))
                {
                    toolbar.RemoveCustomToolbar(toolbarName);
                }
            }
        }

        public static void RemoveMenu(string menuName)
        {
            var menu = new Menu();
            menu.RemoveMenuItem(menuName, null);
        }

        public static void RemoveMenu(string menuName, string menuActionName)
        {
            var menu = new Menu();
            menu.RemoveMenuItem(menuName, menuActionName);
        }

        public static void UnregisterMenu(string title, List<MenuItem> menuData)
        {
            foreach (var item in menuData)
            {
                Menu menu = new Menu();
                menu.RemoveMenuItem(item.MenuItemName, item.ActionName);
            }
        }

        private static void CreateMenu(string title, List<MenuItem> menuData)
        {
            uint mainMenuId = 0;
            var index = 0;
            var menu = new Menu();
            // A non-zero id means a custom menu with this fixed name and action already exists,
            // and the items are added into it instead of into a new main menu.
            var uIValue = menu.GetCustomMenuId("M-Print PRO Export", "DorsadexMppiAction");
            if (uIValue != 0)
            {
                foreach (var item in menuData)
                {
                    RemoveMenu(item.MenuItemName);
                    // Positions start at 1 here: items A, B, C go to positions 1, 2 and 3 under
                    // the existing menu.
                    menu.AddMenuItem(item.MenuItemName, item.ActionName, "", uIValue, menuData.IndexOf(item) + 1, false, false);
                }
                return;
            }
            foreach (var item in menuData)
            {
                RemoveMenu(item.MenuItemName);
                if (index == 0)
                {
                    // The first item creates the main menu under Utilities with the given title,
                    // and the returned id becomes the parent of the rest; for A, B, C, items B and
                    // C go to positions 1 and 2.
                    mainMenuId = menu.AddMainMenu(title, Menu.MainMenuName.eMainMenuUtilities, item.MenuItemName, item.ActionName, "", 0);
                }
                else
                {
                    menu.AddMenuItem(item.MenuItemName, item.ActionName, "", mainMenuId, menuData.IndexOf(item), false, false);
                }
                index++;
            }
        }
    }
}
