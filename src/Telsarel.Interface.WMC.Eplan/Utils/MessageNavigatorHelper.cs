/*
 * Opens the message management dialog, choosing the route by the running major version. For
 * version 2022 and later, ToggleNavigator saves a temporary named workspace and checks whether its
 * stored visibility setting for the dialog exists. It then shows or hides the dialog to match and
 * removes the temporary scheme again. Older versions call the dialog manager show action directly.
 */
namespace Telsarel.Interface.WMC.Eplan.Utils
{
    using System;
    using global::Eplan.EplApi.ApplicationFramework;
    using global::Eplan.EplApi.Base;
    using global::Eplan.EplApi.System;

    public class MessageNavigatorHelper
    {
        public void Show()
        {
            CommandLineInterpreter cli = new CommandLineInterpreter();
            if (this.GetActiveEplanMajorVersion() >= 2022)
            {
                this.ToggleNavigator("MsgManagementDlg", true);
            }
            else
            {
                cli.Execute(@"GfDialogManagerShow /DialogName:MsgManagementDlg");
            }
        }

        private bool ToggleNavigator(string navigatorName, bool isVisible)
        {
            CommandLineInterpreter cli = new CommandLineInterpreter();
            SchemeSetting ss = new SchemeSetting();
            Settings stg = new Settings();

            // Combined with the workspace name and dialog name to form the key checked below, e.g.
            // USER.WORKSPACE_BCG.NAMED.dummy.Data.Visibility.MsgManagementDlg.
            string path = "USER.WORKSPACE_BCG.NAMED";
            string temp = "dummy";

            cli.Execute(@"SaveWorkspaceAction /Workspacename:" + temp);

            // Set a path, which settings shall be received
            string pathToSet = path + "." + temp + ".Data.Visibility." + navigatorName;

            if (isVisible)
            {
                if (!stg.ExistSetting(pathToSet))
                {
                    cli.Execute(@"GfDialogManagerShow /DialogName:" + navigatorName);
                }
            }
            else
            {
                if (stg.ExistSetting(pathToSet))
                {
                    cli.Execute(@"GfDialogManagerHide /DialogName:" + navigatorName);
                }
            }

            // Delete Scheme
            ss.Init(path);

            if (ss.CheckIfSchemeExists(temp))
            {
                ss.RemoveScheme(temp);
            }

            // Always returns false, and Show ignores the result.
            return false;
        }

        private int GetActiveEplanMajorVersion()
        {
            if (Version.TryParse(new EplApplication().Version, out var version))
            {
                return version.Major;
            }
            else
            {
                // A version string that cannot be parsed counts as 2022, so Show takes the
                // navigator route.
                return 2022;
            }
        }
    }
}
