namespace Telsarel.Interface.WMC.Presentation.ViewModels
{
  /// <summary>
  /// The help page shown by the help view.
  /// </summary>
  public class HelpViewModel
  {
    /// <summary>
    /// Must be an absolute URI; HelpView passes it to new Uri.
    /// </summary>
    public string HelpUrl { get; set; }
  }
}
