using System.Collections.ObjectModel;

namespace RailConfiguratorInterface.Model.Interfaces
{
    /// <summary>
    /// Pins and properties are exposed read-only, so callers cannot add or remove entries through
    /// this interface.
    /// </summary>
    public interface IBridge
    {
        /// <summary>
        /// List of all Pins that are part of this Rail (TermSysOut =3; Jump bases on the EplParent property).
        /// </summary>
        ReadOnlyCollection<ITerminalPin> TerminalPins { get; }

        /// <summary>
        /// List of all Properties that are exported into the sampleRail*.Pil file.
        /// </summary>
        ReadOnlyCollection<IProperty> Properties { get; }
    }
}
