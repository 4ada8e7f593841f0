using System.Xml.Serialization;

namespace Telsarel.Interface.WMC.Eplan.Models
{
    /// <summary>
    /// The update note: the latest version and the installer's download address for each language.
    /// </summary>
    [XmlRoot("VersionInfo")]
    public class VersionInfo
    {
        public string LatestVersion { get; set; }

        /// <summary>
        /// Each DownloadUrl element becomes one entry; its lang attribute names the language and
        /// its text holds the address.
        /// </summary>
        [XmlElement("DownloadUrl")]
        public VersionInfoDownloadUrl[] DownloadUrl { get; set; }
    }

    public class VersionInfoDownloadUrl
    {
        [XmlAttribute]
        public string lang { get; set; }

        [XmlText]
        public string Value { get; set; }
    }
}
