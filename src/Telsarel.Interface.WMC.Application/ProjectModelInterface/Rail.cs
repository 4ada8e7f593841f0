using RailConfiguratorInterface.Model.Interfaces;
using System.Collections.ObjectModel;

namespace Telsarel.Interface.WMC.Application.ProjectModelInterface
{
    /// <summary>
    /// Rail data
    /// </summary>
    public interface IRail
    {
        /// <summary>
        /// Gets the terminals.
        /// </summary>
        /// <value>
        /// The terminals.
        /// </value>
        ReadOnlyCollection<ITerminal> Terminals { get; }

        /// <summary>
        /// Gets the parts.
        /// </summary>
        /// <value>
        /// The parts.
        /// </value>
        ReadOnlyCollection<IPart> Parts { get; }

        /// <summary>
        /// Gets the bridges.
        /// </summary>
        /// <value>
        /// The bridges.
        /// </value>
        ReadOnlyCollection<IBridge> Bridges { get; }

        /// <summary>
        /// Gets the connections.
        /// </summary>
        /// <value>
        /// The connections.
        /// </value>
        ReadOnlyCollection<IConnection> Connections { get; }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <value>
        /// The properties.
        /// </value>
        ReadOnlyCollection<IProperty> Properties { get; }
    }

    /// <summary>
    /// Terminal data
    /// </summary>
    public interface ITerminal
    {
        /// <summary>
        /// Gets the pins.
        /// </summary>
        /// <value>
        /// The pins.
        /// </value>
        ReadOnlyCollection<IPin> Pins { get; }

        /// <summary>
        /// Gets the parts.
        /// </summary>
        /// <value>
        /// The parts.
        /// </value>
        ReadOnlyCollection<IPart> Parts { get; }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <value>
        /// The properties.
        /// </value>
        ReadOnlyCollection<IProperty> Properties { get; }

        /// <summary>
        /// Terminal sub levels
        /// </summary>
        ReadOnlyCollection<ITerminal> SubLevels { get; }

        /// <summary>
        /// Gets the distributed sub terminals.
        /// </summary>
        /// <value>
        /// The distributed sub terminals.
        /// </value>
        ReadOnlyCollection<ITerminal> DistributedTerminals { get; }

        /// <summary>
        /// Gets the device position.
        /// </summary>
        /// <value>
        /// The device position.
        /// </value>
        string DevicePosition { get; }

        /// <summary>
        /// Gets the terminal name.
        /// </summary>
        string Name { get; }
    }

    /// <summary>
    /// Device Data
    /// </summary>
    public interface IDevice
    {
        /// <summary>
        /// Gets the parts.
        /// </summary>
        /// <value>
        /// The parts.
        /// </value>
        ReadOnlyCollection<IPart> Parts { get; }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <value>
        /// The properties.
        /// </value>
        ReadOnlyCollection<IProperty> Properties { get; }
    }

    /// <summary>
    /// Pin data
    /// </summary>
    public interface IPin
    {
        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <value>
        /// The properties.
        /// </value>
        ReadOnlyCollection<IProperty> Properties { get; }
    }
}
