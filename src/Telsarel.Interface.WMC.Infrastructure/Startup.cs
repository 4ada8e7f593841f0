/*
 * Builds the add-in's shared services in two steps. Init records the EPLAN version and registers a
 * notifier that logs to the configuration folder's log file, plus a telemetry manager that writes
 * through that notifier. InitializeConfiguration loads the local configuration and registers its
 * manager.
 */
using Telsarel.Interface.WMC.Configuration;
using Telsarel.Interface.WMC.Infrastructure.Configuration;
using Telsarel.Interface.WMC.Infrastructure.Logging;
using Telsarel.Interface.WMC.Infrastructure.Telemetry;

namespace Telsarel.Interface.WMC.Infrastructure
{
	/// <summary>
	/// Creates the services of the add-in and registers them in the <see cref="ServiceProvider"/>.
	/// </summary>
	public static class Startup
	{
		public static void Init ( string eplanVersion )
		{
			Var.EplanVersion = eplanVersion;

			var notifier = new Notifier ( CheckConfigurationFolder.GetPathToLogFile () );
			ServiceProvider.RegisterService ( typeof ( INotifier ), notifier );
			// The telemetry manager reuses the notifier created just above, so the notifier must
			// exist first.
			ServiceProvider.RegisterService ( typeof ( IAppInsightsManager ), new AppInsightsManager ( notifier ) );
		}

		public static void InitializeConfiguration ()
		{
			var configManager = new ConfigManager ( CheckConfigurationFolder.GetPathToLocalConfig () );
			configManager.Initialize ();
			// Registration follows Initialize, so if Initialize throws, no IConfigManager is
			// registered.
			ServiceProvider.RegisterService ( typeof ( IConfigManager ), configManager );
		}
	}
}
