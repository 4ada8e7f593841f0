/*
 * Subscribes to the EPLAN main-end event when constructed. When the event fires, it records an
 * exit telemetry event, disposes the telemetry manager and removes the ribbon.
 */
using Eplan.EplApi.ApplicationFramework;
using Telsarel.Interface.WMC.Infrastructure;
using Telsarel.Interface.WMC.Infrastructure.Telemetry;

namespace Telsarel.Interface.WMC.Eplan.Ribbon
{
    public class MainEndHandler
    {
        private readonly EventHandler _mainEndEventHandler;

        public MainEndHandler()
        {
            _mainEndEventHandler = new EventHandler("Eplan.EplApi.OnMainEnd");
            _mainEndEventHandler.EplanEvent += OnEplanMainEnd;
        }

        public void OnEplanMainEnd(IEventParameter iEventParameter)
        {
            // Tracking must stay ahead of the Dispose call on the next line; swapping them would
            // use the manager after it is disposed.
            ServiceProvider.GetService<IAppInsightsManager>().TrackEvent("Exit");
            ServiceProvider.GetService<IAppInsightsManager>().Dispose();
            RibbonManager.RemoveRibbon();
        }
    }
}
