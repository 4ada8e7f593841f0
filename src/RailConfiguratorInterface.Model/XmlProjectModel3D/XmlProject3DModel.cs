/*
 * Root "Project" element for the 3D export, serialized with XmlSerializer. The version, the
 * project name and the IEC 81346 designation indicators are written as attributes named after
 * their properties. Rails are nested under a "Rails" wrapper, one "Rail" element each.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RailConfiguratorInterface.Model.XmlProjectModel3D
{
    [System.Serializable()]
    [XmlRoot("Project", IsNullable = false)]
    public class XmlProject3D : IBaseXmlProject
    {
        [XmlAttribute()]
        public string Version { get; set; }

        [XmlAttribute()]
        public string ProjectName { get; set; }

        // Mapped to PROJECT_PROPERTIES / IEC81346 stereotype
        [XmlAttribute()]
        public string IEC81346_function_assignmentIndicator { get; set; }

        [XmlAttribute()]
        public string IEC81346_higher_level_assignmentIndicator { get; set; }

        [XmlAttribute()]
        public string IEC81346_installation_siteIndicator { get; set; }

        [XmlAttribute()]
        public string IEC81346_location_nameIndicator { get; set; }

        [XmlAttribute()]
        public string IEC81346_user_defined_structureIndicator { get; set; }

        [XmlAttribute()]
        public string IEC81346_device_designationIndicator { get; set; }

        [XmlArray("Rails")]
        [XmlArrayItem("Rail", IsNullable = false)]
        public List<XmlRail3D> Rails3D { get; set; }

        public XmlProject3D()
        {
            // Starting with an empty list lets callers add rails without a null check, and a
            // project with no rails still writes an empty "Rails" wrapper.
            Rails3D = new List<XmlRail3D>();
        }

    }
}
