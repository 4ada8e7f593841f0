/*
 * Registers an EPLAN action that asks the user where to save an export and then hands that path to
 * the regular configurator export. Execute records a telemetry event first. It then shows a save
 * dialog prefilled from ActionHelper's proposed path. Unless the dialog is cancelled, it adds the
 * chosen path to the calling context as the FilePath parameter and delegates to
 * RailConfiguratorInterfaceExport. The configuration manager is resolved once per instance from
 * the service provider.
 */
using Eplan.EplApi.ApplicationFramework;
using Eplan.EplApi.Base;
using Eplan.EplApi.DataModel;
using System.IO;
using System.Windows.Forms;
using Telsarel.Interface.WMC.Infrastructure;
using Telsarel.Interface.WMC.Infrastructure.Configuration;
using Telsarel.Interface.WMC.Infrastructure.Telemetry;
using Telsarel.Interface.WMC.Presentation.Resources;

namespace Telsarel.Interface.WMC.Eplan.Actions
{
  public class ExportSaveAsAction : IEplAction
  {
    private readonly IConfigManager _configurationManager = ServiceProvider.GetService<IConfigManager>();

    public bool OnRegister(ref string name, ref int ordinal)
    {
      // This is the name under which EPLAN invokes the action.
      name = Var.ExportSaveAsAction;
      ordinal = 20;
      return true;
    }

    public bool Execute(ActionCallingContext context)
    {
      var telemetryManager = ServiceProvider.GetService<IAppInsightsManager>();

      telemetryManager.TrackEvent("ActionExportSaveAsClicked");

      // --------------------------------------------------------------------------------
      // ask for file name

      string fileName = AskExportFileName(out bool actionCancelled);

      // Returning false on cancel reports the action as not completed, and no export runs.
      if (actionCancelled)
        return false;

      // --------------------------------------------------------------------------------
      // execute "regular" rail configurator export

      context.AddParameter("FilePath", fileName);
      // The delegated export receives the path through the FilePath parameter added above, and its
      // result becomes this action's result.
      return new RailConfiguratorInterfaceExport().Execute(context);
    }

    public void GetActionProperties(ref ActionProperties actionProperties)
    {
    }

    private string AskExportFileName(out bool cancelled)
    {
      var saveFileDialog = new SaveFileDialog
      {
        Filter = "Galvitec Configurator Export (*" + Var.ExportFileExtension + ")|*" + Var.ExportFileExtension + "|All files (*.*)|*.*",
        FilterIndex = 1,
        RestoreDirectory = true,
        Title = Translations.SaveFileDialogTitle_typeExportFileName
      };

      // When no project is open the proposed path is null. Path.GetDirectoryName and
      // Path.GetFileName then also return null, so the dialog opens without a file name and the
      // directory check below fails.
      string proposedFilePath = ActionHelper.GetExportFileName(_configurationManager);
      string directoryPath = Path.GetDirectoryName(proposedFilePath);

      saveFileDialog.FileName = Path.GetFileName(proposedFilePath);

      // A start folder is set only when the directory exists; for example, a configured exchange
      // directory that was deleted leaves the dialog on its own default.
      if (Directory.Exists(directoryPath))
      {
        saveFileDialog.InitialDirectory = directoryPath;
      }

      DialogResult dialogResult = saveFileDialog.ShowDialog();

      if (dialogResult == DialogResult.OK)
      {
        cancelled = false;

        // The extension is added only when it is missing, and the check ignores case. A typed name
        // "plant" gets Var.ExportFileExtension appended, while a name already ending in that
        // extension, in any casing, is returned unchanged.
        if (string.Equals(Path.GetExtension(saveFileDialog.FileName), Var.ExportFileExtension, System.StringComparison.InvariantCultureIgnoreCase))
        {
          return saveFileDialog.FileName;
        }

        return saveFileDialog.FileName + Var.ExportFileExtension;
      }
      else
      {
        cancelled = true;
        return null;
      }
    }
  }
}
