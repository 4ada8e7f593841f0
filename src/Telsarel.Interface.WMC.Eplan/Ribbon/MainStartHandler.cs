/*
 * Subscribes to the EPLAN main-start event when constructed. When the event fires, it refreshes
 * the ribbon first and then runs an update check, which can download an installer and ask the user
 * whether to install it.
 */
using Eplan.EplApi.ApplicationFramework;
using Telsarel.Interface.WMC.Eplan.Utils;

namespace Telsarel.Interface.WMC.Eplan.Ribbon
{
    public class MainStartHandler
    {
        private readonly EventHandler _mainStartEventHandler;
        
        public MainStartHandler()
        {
            _mainStartEventHandler = new EventHandler("Eplan.EplApi.OnMainStart");
            _mainStartEventHandler.EplanEvent += OnEplanMainFrameAvailable;
        }

        public void OnEplanMainFrameAvailable(IEventParameter eventParameter)
        {
            RibbonManager.UpdateRibbon();

            new Utils.UpdateHelper().CheckUpdateDecision();
        }
    }
}
