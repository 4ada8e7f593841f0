/*
 * A window that hosts a WebBrowser and opens the view model's help address once the window has
 * loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telsarel.Interface.WMC.Presentation.Resources;
using Telsarel.Interface.WMC.Presentation.ViewModels;

namespace Telsarel.Interface.WMC.Presentation.Views
{
  /// <summary>
  /// Shows the help page.
  /// </summary>
  public class HelpView : Window
  {
    public HelpView(HelpViewModel viewModel)
    {
      Title = Translations.SubMenu_helpAction;
      Width = 900;
      Height = 700;
      var browser = new WebBrowser();
      Content = browser;
      // HelpUrl is read on Loaded, not in the constructor. A null address throws
      // ArgumentNullException, and a malformed or relative one throws UriFormatException.
      Loaded += (sender, e) => browser.Navigate(new Uri(viewModel.HelpUrl));
    }
  }
}
