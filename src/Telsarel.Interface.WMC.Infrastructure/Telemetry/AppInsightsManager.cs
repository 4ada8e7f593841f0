using Telsarel.Interface.WMC.Infrastructure.Logging;

namespace Telsarel.Interface.WMC.Infrastructure.Telemetry
{
	/// <summary>
	/// The Application Insights cloud can't be reached: each tracked event is written to the log.
	/// </summary>
	public class AppInsightsManager : IAppInsightsManager
	{
		private readonly INotifier _notifier;

		public AppInsightsManager ( INotifier notifier )
		{
			_notifier = notifier;
		}

		/// <summary>
		/// Each event becomes one info line, e.g. "Telemetry event: Start" for eventName "Start".
		/// </summary>
		public void TrackEvent ( string eventName )
		{
			_notifier.LogInfo ( $"Telemetry event: {eventName}" );
		}

		/// <summary>
		/// Holds nothing of its own to release; the notifier is not owned here.
		/// </summary>
		public void Dispose ()
		{
		}
	}
}
