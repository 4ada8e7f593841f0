using System;
using Telsarel.Interface.WMC.GUI;
using Telsarel.Interface.WMC.Infrastructure;
using Telsarel.Interface.WMC.Infrastructure.Configuration;

namespace Telsarel.Interface.WMC.Presentation.ViewModels
{
  /// <summary>
  /// Carries the local configuration into the settings view and, on OK, back into the local configuration.
  /// </summary>
  public class SettingsViewModel
  {
    private readonly Action _exportSaveAs;
    private readonly IConfigManager _configManager;

    public SettingsViewModel(Action exportSaveAs)
    {
      _exportSaveAs = exportSaveAs;
      // Throws unless InitializeConfiguration has registered the config manager first.
      _configManager = ServiceProvider.GetService<IConfigManager>();
    }

    /// <summary>
    /// Shows the local configuration in the view and handles its OK, cancel and save-as.
    /// </summary>
    public void Attach(ISettingsView view)
    {
      var localConfig = _configManager.LocalConfig;
      view.DesignerFilePath = localConfig.DesignerPath;
      view.ExchangeDataDirectory = localConfig.ExchangeDataDir;
      // The stored int and the enum's underlying values must match; the same cast is used in both
      // directions.
      view.ExchangeDataDirectoryType = (ExchangeDataDirectory)localConfig.ExchangeDataDirType;
      view.ImportMarkers = localConfig.ImportMarkers;
      view.ImportBridges = localConfig.ImportBridges;

      // Edits go into the same LocalConfig object read above and are persisted only on OK. This
      // handler does not close the view.
      view.OnOk += (sender, e) =>
      {
        localConfig.DesignerPath = view.DesignerFilePath;
        // DesignerPathType is derived rather than shown: 0 for a null or empty path, otherwise 1.
        localConfig.DesignerPathType = string.IsNullOrEmpty(view.DesignerFilePath) ? 0 : 1;
        localConfig.ExchangeDataDir = view.ExchangeDataDirectory;
        localConfig.ExchangeDataDirType = (int)view.ExchangeDataDirectoryType;
        localConfig.ImportMarkers = view.ImportMarkers;
        localConfig.ImportBridges = view.ImportBridges;
        _configManager.WriteLocalConfig();
      };
      view.OnCancel += (sender, e) => view.Close();
      view.OnSaveAs += (sender, e) => _exportSaveAs();
    }
  }
}
