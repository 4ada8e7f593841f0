using System.Linq;
using Telsarel.Interface.WMC.Eplan.Ribbon;
using Eplan.EplApi.ApplicationFramework;
using Eplan.EplApi.System;
using Telsarel.Interface.WMC.Infrastructure;

namespace Telsarel.Interface.WMC.Eplan;

/// <summary>
/// EPLAN Add-In Module for Galvitec Configurator Interface
/// </summary>
/// <seealso cref="Eplan.EplApi.ApplicationFramework.IEplAddIn" />
public class AddInModule : IEplAddIn
{
    /// <summary>
    /// Both handlers are created once in the constructor and kept for the add-in's lifetime, so
    /// OnInitGui and OnUnregister can call them without null checks in practice.
    /// </summary>
    private MainEndHandler _onMainEndHandler;
    private MainStartHandler _onMainStartHandler;

    /// <summary>
    /// Set only by OnRegister. OnInitGui uses it so the main-start handler runs only when the
    /// add-in was registered in this same session.
    /// </summary>
    private bool _hasBeenRegisterdInCurrentSession;

    /// <summary>
    /// Initializes a new instance of the <see cref="AddInModule"/> class.
    /// </summary>
    public AddInModule()
    {
        _onMainStartHandler = new MainStartHandler();
        _onMainEndHandler = new MainEndHandler();
    }

    /// <summary>
    /// Called when [register].
    /// </summary>
    /// <param name="bLoadOnStart">if set to <c>true</c> [b load on start].</param>
    /// <returns></returns>
    public bool OnRegister(ref bool bLoadOnStart)
    {
        // Asks EPLAN to load this add-in on every later start, not just the session in which it
        // was registered.
        bLoadOnStart = true;
        _hasBeenRegisterdInCurrentSession = true;
        return true;
    }

    /// <summary>
    /// Called when [unregister].
    /// </summary>
    /// <returns></returns>
    public bool OnUnregister()
    {
        // The Addin needs to be unregistered completely, so no ribbons should left
        RibbonManager.RemoveRibbon();

        // Unregistering runs the same end-of-session handling as closing EPLAN, after the ribbon
        // is already removed.
        _onMainEndHandler?.OnEplanMainEnd(null);

        return true;
    }

    /// <summary>
    /// Called when [initialize].
    /// </summary>
    /// <returns></returns>
    public bool OnInit()
    {
        // The version may be an empty string when EPLAN reports fewer than two dot-separated
        // parts.
        Startup.Init(GetEplanMajorMinorVersion());
        Startup.InitializeConfiguration();
        return true;
    }

    /// <summary>
    /// Called when [gui initialize].
    /// </summary>
    /// <returns></returns>
    public bool OnInitGui()
    {
        // The ribbon is set up before the main-start handler runs.
        RibbonManager.Init();

        if (_hasBeenRegisterdInCurrentSession)
        {
            _onMainStartHandler?.OnEplanMainFrameAvailable(null);
        }

        return true;
    }

    /// <summary>
    /// Called when [exit].
    /// </summary>
    /// <returns></returns>
    public bool OnExit()
    {
        return true;
    }

    /// <summary>
    /// EPLAN delivers the version information, as described in Section 4 Version Support.
    /// Because the nightly builds can contain incompatible changes, it is not suitable for checking software components.
    /// This should be based only on the major and minor numbers is determined
    /// </summary>
    /// <returns></returns>
    private string GetEplanMajorMinorVersion()
    {
        var app = new EplApplication();
        // For example, "2.9.4.1234" gives "2.9", so builds of the same major and minor release
        // share one value.
        var version = app.Version.Split('.');

        // zero main, first with wich the minor number starts
        return version.Count() >= 2
            ? $"{version[0]}.{version[1]}"
            : string.Empty;
    }

}
