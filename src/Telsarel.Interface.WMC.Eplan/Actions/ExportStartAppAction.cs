/*
 * Registers an action that exports the current selection and starts the configurator on the
 * result. It fills the calling context with the start flag, the export file path and the
 * configurator path, then delegates to RailConfiguratorInterfaceExport. No StartParameter is set,
 * so the configurator gets only the quoted file path as its argument.
 */
using Eplan.EplApi.ApplicationFramework;
using Eplan.EplApi.Base;
using Telsarel.Interface.WMC.Infrastructure;
using Telsarel.Interface.WMC.Infrastructure.Configuration;
using Telsarel.Interface.WMC.Infrastructure.Telemetry;

namespace Telsarel.Interface.WMC.Eplan.Actions
{
    public class ExportStartAppAction : IEplAction
    {
        private readonly IConfigManager _configurationManager = ServiceProvider.GetService<IConfigManager>();

        public bool OnRegister(ref string name, ref int ordinal)
        {
            name = Var.ExportStartApp;
            ordinal = 20;
            return true;
        }

        public bool Execute(ActionCallingContext context)
        {
            ServiceProvider.GetService<IAppInsightsManager>().TrackEvent("ActionExportStartAppClicked");

            // true.ToString() yields "True", which the export's case-insensitive StartWMC check
            // accepts.
            context.AddParameter("StartWMC", true.ToString());
            var exportFileName = ActionHelper.GetExportFileName(_configurationManager);
            context.AddParameter("FilePath", exportFileName);

            var designerPath = ActionHelper.GetDesignerPath(_configurationManager);
            context.AddParameter("DesignerPath", designerPath);

            return new RailConfiguratorInterfaceExport().Execute(context);
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }
    }
}
