// Stand-in of EPLAN's Eplan.EplApi.System: the application object.
namespace Eplan.EplApi.System
{
    public class EplApplication
    {
        public enum QuietModes
        {
            NotActive = 0,
            ShowAllDialogs = 1,
            ShowNoDialogs = 2,
            SourceCodeMode = 3,
        }

        /// <summary>Set by the host: the version string EPLAN reports.</summary>
        public static string HostVersion { get; set; } = "2024.0.3.21408";

        /// <summary>Set by the host.</summary>
        public static QuietModes HostQuietMode { get; set; } = QuietModes.NotActive;

        public string Version => HostVersion;

        public QuietModes QuietMode
        {
            get => HostQuietMode;
            set => HostQuietMode = value;
        }
    }
}
