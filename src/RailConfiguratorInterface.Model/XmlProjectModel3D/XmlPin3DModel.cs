/*
 * Pin entry for XmlSerializer, with both values written as attributes: "name" keeps the property's
 * lowercase name, and ObjectId is renamed to "objectId".
 */
using System.Xml.Serialization;

namespace RailConfiguratorInterface.Model.XmlProjectModel3D
{
    [System.Serializable()]
    public class XmlPin3DModel
    {
        [XmlAttribute]
        public string name { get; set; }

        [XmlAttribute("objectId")]
        public string ObjectId { get; set; }
    }
}
