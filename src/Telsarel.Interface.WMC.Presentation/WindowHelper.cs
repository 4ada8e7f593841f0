using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;

namespace Telsarel.Interface.WMC.Presentation
{
  public static class WindowHelper
  {
    /// <summary>
    /// Makes EPLAN's main window the owner of the window.
    /// </summary>
    public static void SetEplanAsOwner(Window window)
    {
      // The current process's main window becomes owner, so this window stays above it and
      // minimizes with it.
      new WindowInteropHelper(window).Owner = Process.GetCurrentProcess().MainWindowHandle;
    }
  }
}
