using System.Collections.ObjectModel;

namespace RailConfiguratorInterface.Model.Interfaces
{
    /// <summary>
    /// Properties, parts and pins are exposed as read-only collections, so consumers cannot add or
    /// remove entries through this interface.
    /// </summary>
    public interface IConnection
    {
        /// <summary>
        /// List of all Properties that are exported into the sampleRail*.Pil file.
        /// </summary>
        ReadOnlyCollection<IProperty> Properties { get; }

        /// <summary>
        /// All parts that this connection is loged
        /// </summary>
        ReadOnlyCollection<IPart> Parts { get; }

        /// <summary>
        ///  All pins that this conneciton contains
        /// </summary>
        ReadOnlyCollection<ITerminalPin> Pins { get; }
    }
}
