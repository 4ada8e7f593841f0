using RailConfiguratorInterface.Model;
using RailConfiguratorInterface.Model.Interfaces;
using RailConfiguratorInterface.Model.XmlCommon;
using System.Collections.ObjectModel;

namespace Telsarel.Interface.WMC.Application.ProjectModelInterface
{
    /// <summary>
    /// Overall project data
    /// </summary>
    public interface IProject : IBaseXmlProject
    {
        /// <summary>
        /// Gets the rails collection.
        /// </summary>
        /// <value>
        /// The rail collection.
        /// </value>
        ReadOnlyCollection<IRail> Rails { get; }

        /// <summary>
        /// Gets the devices.
        /// </summary>
        /// <value>
        /// The all devices.
        /// </value>
        ReadOnlyCollection<IDevice> Devices { get; }

        /// <summary>
        /// The manufacturer's own devices.
        /// </summary>
        /// <value>
        /// The manufacturer's own devices.
        /// </value>
        ReadOnlyCollection<IDevice> WeiDevices { get; }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <value>
        /// The properties.
        /// </value>
        ReadOnlyCollection<IProperty> Properties { get; }
        
        /// <summary>
        /// Gets the locations.
        /// </summary>
        /// <value>
        /// The locations.
        /// </value>
        ReadOnlyCollection<IAttribute> Locations { get; }
    }
}
