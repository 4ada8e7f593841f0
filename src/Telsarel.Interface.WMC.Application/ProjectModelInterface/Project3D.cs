using RailConfiguratorInterface.Model;
using XmlProject3D = RailConfiguratorInterface.Model.XmlProjectModel3D.XmlProject3D;

namespace Telsarel.Interface.WMC.Application.ProjectModelInterface
{
    /// <summary>
    /// Overall project data. Extensions for 3D representation, contains all the elements with zero length placed on one rail vertically.
    /// </summary>
    public interface IProject3D : IBaseXmlProject
    {
        /// <summary>
        /// Gets or sets the XML project 3D.
        /// </summary>
        /// <value>
        /// The XML project 3D.
        /// </value>
        XmlProject3D XmlProject3D { get; set; }
    }
}
