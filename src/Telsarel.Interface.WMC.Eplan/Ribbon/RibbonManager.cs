/*
 * Keeps an EPLAN ribbon tab and command group in step with a fixed list of add-in actions. Init
 * fills the shared static MenuData list. UpdateRibbon then finds or creates the tab and group,
 * drops commands whose action is not listed, and adds the listed actions that are missing. Init
 * must run first: with an empty list, UpdateRibbon removes every command in the group and adds
 * none. RemoveRibbon deletes the commands, then the group and tab once they are empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eplan.EplApi.Gui;
using Telsarel.Interface.WMC.Presentation.Resources;
using Telsarel.Interface.WMC.Eplan.Utils;

namespace Telsarel.Interface.WMC.Eplan.Ribbon
{
    public class RibbonManager
    {
        private static readonly String Title = "Galvitec";
        private static readonly String Group = "Galvitec Configurator";

        /// <summary>
        /// Matched against ribbon commands by action name only, so a new label or icon for an
        /// action already on the ribbon is not applied.
        /// </summary>
        private static readonly List<MenuItem> MenuData = new List<MenuItem>();

        public static void Init()
        {
            String addonPath = P8Utils.GetAddonPath();
            // Clearing first lets Init run again without duplicating entries.
            MenuData.Clear();
            MenuData.Add(new MenuItem(Translations.SubMenu_exportActionStartApp, Var.ExportStartApp, addonPath + @"\Resources\export_action.svg"));
            MenuData.Add(new MenuItem(Translations.SubMenu_roundtripAction, Var.CaeRoundtrip, addonPath + @"\Resources\roundtrip_action.svg"));
            MenuData.Add(new MenuItem(Translations.SubMenu_placeAccessoriesAction, Var.PlaceAccessoriesAction, addonPath + @"\Resources\place_3d_terminal_accessories.svg"));
            MenuData.Add(new MenuItem(Translations.SubMenu_importAction, Var.ImportAction, addonPath + @"\Resources\import_action.svg"));
            MenuData.Add(new MenuItem(Translations.SubMenu_settingsAction, Var.SettingsAction, addonPath + @"\Resources\settings_action.svg"));
            MenuData.Add(new MenuItem(Translations.SubMenu_helpAction, Var.HelpAction, addonPath + @"\Resources\help_action.svg"));
        }

        public static void UpdateRibbon()
        {

            var ribbon = new RibbonBar();
            // Reusing a tab or group found by title keeps repeated updates from adding copies.
            var ribbonTab = ribbon.GetTab(Title) ?? ribbon.AddTab(Title);
            var ribbonGroup = ribbonTab.GetCommandGroup(Group) ?? ribbonTab.AddCommandGroup(Group);

            foreach (var command in ribbonGroup.Commands.Values)
            {
                if (MenuData.All(m => m.ActionName != command.ActionCommandLine))
                {
                    command.Remove();
                }
            }

            foreach (var menuItem in MenuData)
            {
                if (ribbonGroup.Commands.Any(c => c.Value.ActionCommandLine == menuItem.ActionName))
                {
                    continue;
                }

                // A command is still added when its icon path is empty or the file is absent, just
                // without an image.
                if (string.IsNullOrEmpty(menuItem.PathToIcon) || !File.Exists(menuItem.PathToIcon))
                {
                    ribbonGroup.AddCommand(menuItem.MenuItemName, menuItem.ActionName);
                    continue;
                }


                var icon = ribbon.AddIcon(menuItem.PathToIcon);
                ribbonGroup.AddCommand(menuItem.MenuItemName, menuItem.ActionName, icon);

            }
        }
        public static void RemoveRibbon()
        {
            var ribbonTab = new RibbonBar().GetTab(Title);
            if (ribbonTab is null)
            {
                return;
            }

            var ribbonGroup = ribbonTab.GetCommandGroup(Group);
            if (!(ribbonGroup is null))
            {
                var ribbonCommands = ribbonGroup.GetCommands(false);
                // The list is read again after each removal, and the loop is capped at the
                // starting count so a command that is not removed cannot keep it running.
                var ribbonCommandsCount = ribbonCommands.Count;
                while (ribbonCommands.Any() && ribbonCommandsCount-- > 0)
                {
                    ribbonCommands.Values.First().Remove();
                    ribbonCommands = ribbonGroup.GetCommands(false);
                }

                if (ribbonGroup.Commands.Count == 0)
                {
                    ribbonGroup.Remove();
                }
            }

            // The tab goes only when it holds no command groups at all, including groups other
            // than this one.
            if (ribbonTab.CommandGroups.Length == 0)
            {
                ribbonTab.Remove();
            }
        }
    }
}
