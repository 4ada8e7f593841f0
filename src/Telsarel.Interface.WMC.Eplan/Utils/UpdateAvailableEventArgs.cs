using System;

namespace Telsarel.Interface.WMC.Eplan.Utils
{
    public class UpdateAvailableEventArgs : EventArgs
    {
        //
        // Zusammenfassung:
        //     Gets or sets the latest Version
        public System.Version Version { get; set; }
        //
        // Zusammenfassung:
        //     Gets or sets the url to the Download
        public string DownloadUrl { get; set; }
        //
        // Zusammenfassung:
        //     Gets or sets the Path where the MSI was downloaded to
        public string MsiPath { get; set; }
        //
        // Zusammenfassung:
        //     Gets or sets the current Version of the Application
        public System.Version CurrentVersion { get; set; }
        public override string ToString()
        {
            return "WMCInterfaceUpdate:"+ CurrentVersion?.ToString() + "|" + Version?.ToString() + "|" + MsiPath;
        }
    }
}
