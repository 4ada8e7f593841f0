/*
 * Registers an action that exports the current selection and then opens the configurator in
 * roundtrip mode. It fills the calling context with the start flag, the export file path, the
 * configurator path and the roundtrip start argument, then hands that context to
 * RailConfiguratorInterfaceExport, which writes the file and launches the configurator.
 */
using Eplan.EplApi.ApplicationFramework;
using Eplan.EplApi.Base;
using Telsarel.Interface.WMC.Infrastructure;
using Telsarel.Interface.WMC.Infrastructure.Configuration;
using Telsarel.Interface.WMC.Infrastructure.Telemetry;

namespace Telsarel.Interface.WMC.Eplan.Actions
{
    /// <summary>
    /// Action designed to execute Caedex-Roundtrip:
    ///
    /// Export, followed by launching the configurator app with import parameters
    /// </summary>
    public class CaeRoundtripAction : IEplAction
    {
        /// <summary>
        /// Resolved once, when the action object is constructed; both path lookups in Execute read
        /// from it.
        /// </summary>
        private readonly IConfigManager _configurationManager = ServiceProvider.GetService<IConfigManager>();

        public bool OnRegister(ref string name, ref int ordinal)
        {
            name = Var.CaeRoundtrip;
            ordinal = 20;
            return true;
        }

        public bool Execute(ActionCallingContext context)
        {
            ServiceProvider.GetService<IAppInsightsManager>().TrackEvent("ActionCaeRoundtripClicked");

            context.AddParameter("StartWMC", true.ToString());
            var exportFileName = ActionHelper.GetExportFileName(_configurationManager);
            context.AddParameter("FilePath", exportFileName);

            var designerPath = ActionHelper.GetDesignerPath(_configurationManager);
            context.AddParameter("DesignerPath", designerPath);

            // This argument is placed before the quoted file path on the configurator command
            // line; the plain export-and-start action leaves it out.
            context.AddParameter("StartParameter", Var.CaeRoundtripParam);

            return new RailConfiguratorInterfaceExport().Execute(context);
        }

        public void GetActionProperties(ref ActionProperties actionProperties)
        {
        }
    }
}
