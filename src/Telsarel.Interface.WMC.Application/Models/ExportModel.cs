using RailConfiguratorInterface.Model;
using RailConfiguratorInterface.Model.Interfaces;
using Telsarel.Interface.WMC.Application.ProjectModelInterface;

namespace Telsarel.Interface.WMC.Application.Models
{
    /// <summary>
    /// Export modes
    /// </summary>
    public enum ExportMode
    {
        /// <summary>
        /// Export mode
        /// </summary>
        Export,

        /// <summary>
        /// Save with export as mode
        /// </summary>
        ExportSaveAsDesigner,

        /// <summary>
        /// The designer export mode
        /// </summary>
        ExportDesigner
    }

    /// <summary>
    /// Export Rail Configurator model interface
    /// </summary>
    public interface IExportModel
    {
        /// <summary>
        /// Gets the project data.
        /// </summary>
        /// <value>
        /// The project data.
        /// </value>
        IBaseXmlProject Project { get; }

        /// <summary>
        /// Gets the name of the project.
        /// </summary>
        /// <value>
        /// The name of the project.
        /// </value>
        string ProjectName { get; }

        /// <summary>
        /// Gets the addon version.
        /// </summary>
        /// <value>
        /// The addon version.
        /// </value>
        string AddonVersion { get; }

        /// <summary>
        /// Gets the project path.
        /// </summary>
        /// <value>
        /// The project path.
        /// </value>
        string ProjectPath { get; }

        /// <summary>
        /// Gets the export information settings.
        /// </summary>
        /// <value>
        /// The export information settings.
        /// </value>
        ExportInfo ExportInfo { get; }

    }
}
