/*
 * Registers an EPLAN action that logs a telemetry event and then shows the help dialog modally,
 * owned by the EPLAN window, with its view model set to the configured help address.
 */
using Eplan.EplApi.ApplicationFramework;
using Telsarel.Interface.WMC.Infrastructure;
using Telsarel.Interface.WMC.Infrastructure.Telemetry;
using Telsarel.Interface.WMC.Presentation;
using Telsarel.Interface.WMC.Presentation.ViewModels;
using Telsarel.Interface.WMC.Presentation.Views;

namespace Telsarel.Interface.WMC.Eplan.Actions
{
    /// <summary>
    /// This command opens the help view
    /// </summary>
    public class WmcInterfaceHelp : IEplAction
    {
        public bool OnRegister(ref string Name, ref int Ordinal)
        {
            Name = Var.HelpAction;
            // This uses the same ordinal, 20, as the settings action.
            Ordinal = 20; // Ordinary places in the Addins Menu. See also IEplMenu
            return true;
        }
        
        public bool Execute(ActionCallingContext oActionCallingContext)
        {
            ServiceProvider.GetService<IAppInsightsManager>().TrackEvent("ActionHelpClicked");
            var helpView = new HelpView(new HelpViewModel { HelpUrl = Var.HelpUrl });
            WindowHelper.SetEplanAsOwner(helpView);
            helpView.ShowDialog();
            // Returns true only after the modal dialog closes, because ShowDialog blocks until
            // then.
            return true;
        }
        
        public void GetActionProperties(ref ActionProperties actionProperties) {}
    }
}
