using System.Collections.ObjectModel;

namespace RailConfiguratorInterface.Model.Interfaces
{
    /// <summary>
    /// A part's properties are exposed read-only; callers cannot add or remove them here.
    /// </summary>
    public interface IPart
    {
        /// <summary>
        /// List of all Properties that are exported into the sampleRail*.Pil file.
        /// </summary>
        ReadOnlyCollection<IProperty> Properties { get; }
    }
}
