using System;

namespace Telsarel.Interface.WMC.Infrastructure.Telemetry
{
	/// <summary>
	/// Tracks the usage events of the add-in.
	/// </summary>
	public interface IAppInsightsManager : IService, IDisposable
	{
		/// <summary>
		/// IService lets callers fetch this through ServiceProvider.GetService&lt;T&gt;.
		/// </summary>
		void TrackEvent ( string eventName );
	}
}
