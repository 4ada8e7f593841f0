/*
 * Defines the 2D, 3D or cancel export choices and a settable sample export folder path.
 */
namespace RailConfiguratorInterface.Model
{
    public enum ExportType
    {
        Export2D,
        Export3D,
        Cancel
    }

    public interface IModel
    {
       string PathToSampleExportFolder { get; set; }
    }
}
