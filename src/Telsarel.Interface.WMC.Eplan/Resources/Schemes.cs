namespace Telsarel.Interface.WMC.Eplan.Resources
{
    /// <summary>
    /// Project settings schemes loaded into the project by the actions.
    /// </summary>
    public static class Schemes
    {
        /// <summary>
        /// Project correction scheme "TerminalStrips": creates the terminal strip definitions that are missing.
        /// </summary>
        public static string ProjectCorrectionSchemeTerminalStrips =>
@"<?xml version=""1.0"" encoding=""utf-8""?>
<Settings>
  <CAT id=""PROJECT"">
    <MOD id=""ProjectCorrection"">
      <Setting name=""SCHEMES.TerminalStrips.Data.CreateTerminalStripDefinitions"" type=""bool""><Val>1</Val></Setting>
    </MOD>
  </CAT>
</Settings>
";
    }
}
